/*
 * Gives an actor a hit box: a stored width and height placed so that the owner's sprite origin
 * sits on the owner's position, with point hit tests and a binary save and load of the size.
 * DoesTarget wraps DoesCollide with an optional dead check for heroes and monsters, and both rely
 * on GetFrame, which reads the owner's current position and sprite on every call, so the box
 * follows the actor without any update step.
 */
using LootGrinder.Logic.Actors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace LootGrinder.Logic.ClassComponents
{
    /// <summary>
    /// Holds the bounding dimensions of an Actor in a desired order of rectangle.
    /// This should really only be instantiated in the instance of an Actor since it is such 
    /// a specific value.
    /// </summary>
    public class BoundingComponent : ClassComponent
    {
        public override ComponentType ComponentType
        {
            get { return ComponentType.BOUNDING; }
        }

        /// <summary>
        /// Width in X and height in Y; the box's location is never stored here.
        /// </summary>
        Point dim;
        public BoundingComponent(Actor owner, Point dim) : base(owner) 
        { 
            this.dim = dim;
        }
        public override void Update(GameTime gameTime)
        {

        }
        public void Write(BinaryWriter writer)
        {
            writer.Write(dim.X);
            writer.Write(dim.Y);
        }
        public void Read(BinaryReader reader)
        {
            // Arguments are evaluated left to right, so the first Int32 becomes the width,
            // matching the order Write uses.
            dim = new Point(reader.ReadInt32(), reader.ReadInt32());
        }
        public void Draw(SpriteBatch spriteBatch, GameTime gameTime, float layerDepth)
        {

        }
        /// <summary>
        /// When considerDeath is true, a dead hero or dead monster is never a target; other actor
        /// types skip the dead check and go straight to the hit test.
        /// </summary>
        public bool DoesTarget(Vector2 pos, bool considerDeath)
        {
            if (owner.ActorType == ActorType.HERO && considerDeath)
            {
                if (owner.GetAttributeHero().IsDead)
                {
                    return false;
                }
            }
            else if (owner.ActorType == ActorType.MONSTER && considerDeath)
            {
                if (owner.GetAttributeMonster().IsDead)
                {
                    return false;
                }
            }
            return DoesCollide(pos);
        }
        public bool DoesCollide(Vector2 pos)
        {
            Rectangle rect = GetFrame();
            // Edges are inclusive on all four sides; with position (100,50), origin (16,32) and
            // size (32,48) the frame is (84,18,32,48), so x = 116 still counts as a hit.
            if (pos.X >= rect.X && pos.X <= rect.X + rect.Width
                && pos.Y >= rect.Y && pos.Y <= rect.Y + rect.Height)
            {
                return true;
            }
            return false;
        }
        public Rectangle GetFrame()
        {
            Vector2 pos = owner.GetPosition().Position;
            Vector2 origin = owner.GetSprite().Origin;
            return new Rectangle((int)(pos.X - origin.X), (int)(pos.Y - origin.Y), dim.X, dim.Y);
        }
    }
}
