using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LootGrinder.Graphics.UI.Widgets
{
    /// <summary>
    /// A rectangular hit area whose edges can be widened by Buffer pixels on every side. The
    /// one-argument constructor leaves Buffer at zero.
    /// </summary>
    public class TouchSpot
    {
        public Vector2 Position
        {
            get { return new Vector2(dim.Location.X, dim.Location.Y); }
            // Fractions are truncated toward zero. Only the location moves; the size stays.
            set { dim.X = (int)value.X; dim.Y = (int)value.Y; }
        }
        /// <summary>
        /// The variable that provides additional space around the touch spot
        /// </summary>
        public short Buffer { get; set; }
        Rectangle dim;
        public TouchSpot(Rectangle dimension)
        {
            dim = dimension;
        }
        /// <summary>
        /// TouchSpot that takes in a bufferSpace allowing the touch spot to suffer the pixel to be
        /// pixel perfect when actual contact happens
        /// </summary>
        /// <param name="dimension"></param>
        /// <param name="bufferSpace"></param>
        public TouchSpot(Rectangle dimension, short bufferSpace)
        {
            dim = dimension;
            Buffer = bufferSpace;
        }
        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
        }
        /// <summary>
        /// All four edges are inclusive. With dim (10, 20, 30, 40) and Buffer 5, X from 5 to 45 and
        /// Y from 15 to 65 count as touched.
        /// </summary>
        public bool Touched(Vector2 touchPosition)
        {
            if (touchPosition.X >= dim.X - Buffer
                && touchPosition.X <= dim.X + dim.Width + Buffer
                && touchPosition.Y >= dim.Y - Buffer
                && touchPosition.Y <= dim.Y + dim.Height + Buffer)
            {
                return true;
            }
            return false;
        }
    }
    
}
