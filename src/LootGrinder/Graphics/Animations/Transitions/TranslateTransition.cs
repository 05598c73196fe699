using System.IO;
using LootGrinder.Logic.Actors;
using Microsoft.Xna.Framework;

namespace LootGrinder.Graphics.Animations.Transitions
{
    /// <summary>
    /// A transition object that moves an active actor from a place to another.
    /// </summary>
    class TranslateTransition : Transition
    {
        private int deltaX;             // Distance to the right to travel.
        private int deltaY;             // Distance downwards to travel.
        private int duration;           // Total time to travel.
        private int current;            // Tracks remaining time.
        private Vector2 originalLocation;  // Initial position.
        private Vector2 finalLocation;       // Final position.

        public override TransitionType TransType
        {
            get { return TransitionType.TRANSLATE; }
        }

        public TranslateTransition()
        {
        }

        /// <summary>
        /// Creates a new TranslateTransition that moves by the given distances over the given time.
        /// </summary>
        /// <param name="deltaX">Distance to the right to travel.</param>
        /// <param name="deltaY">Distance downwards to travel.</param>
        /// <param name="milliseconds">Amount of time to travel for.</param>
        public TranslateTransition(int deltaX, int deltaY, int milliseconds)
        {
            this.deltaX = deltaX;
            this.deltaY = deltaY;

            this.duration = milliseconds;
            this.current = milliseconds;
        }

        public override void Update(Actor owner, GameTime gameTime)
        {
            if (current == duration)
            {
                originalLocation = owner.GetPosition().Position;
                finalLocation = new Vector2(owner.GetPosition().Position.X + deltaX, owner.GetPosition().Position.Y + deltaY);
            }

            if (current > 0)
            {
                current -= gameTime.ElapsedGameTime.Milliseconds;
                float delta = (float)current / (float)duration;

                if (delta < 0)
                {
                    delta = 0;
                }
                else if (delta > 1)
                {
                    delta = 1;
                }

                Vector2 p = Vector2.Lerp(
                    originalLocation, 
                    finalLocation, 
                    1.0f - delta);

                owner.GetPosition().Position = p;
            }
            else
            {
                owner.GetPosition().Position = finalLocation;
            }
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write(deltaX);
            writer.Write(deltaY);
            writer.Write(duration);
            writer.Write(current);

            writer.Write(originalLocation.X);
            writer.Write(originalLocation.Y);
            writer.Write(finalLocation.X);
            writer.Write(finalLocation.Y);
        }

        public override void Read(BinaryReader reader)
        {
            deltaX = reader.ReadInt32();
            deltaY = reader.ReadInt32();
            duration = reader.ReadInt32();
            current = reader.ReadInt32();

            originalLocation = new Vector2();
            originalLocation.X = reader.ReadSingle();
            originalLocation.Y = reader.ReadSingle();

            finalLocation = new Vector2();
            finalLocation.X = reader.ReadSingle();
            finalLocation.Y = reader.ReadSingle();
        }
    }
}
