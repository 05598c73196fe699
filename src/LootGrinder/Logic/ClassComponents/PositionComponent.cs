/*
 * Holds an actor's 2D position as a component that does nothing each frame, and saves or restores
 * that position as two floats, X then Y.
 */
using Microsoft.Xna.Framework;
using System;
using LootGrinder.Logic.Actors;
using System.IO;

namespace LootGrinder.Logic.ClassComponents
{
    public class PositionComponent : ClassComponent
    {
        private Vector2 position;

        /// <summary>
        /// Type of ClassComponent.
        /// </summary>
        public override ComponentType ComponentType
        {
            get { return ComponentType.POSITION; }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Constructs a new PositionComponent.
        /// </summary>
        /// <param name="owner">The Actor that contains the PositionComponent.</param>
        /// <param name="pos">Initial position of PositionComponent.</param>
        public PositionComponent(Actor owner, Vector2 pos)
            : base(owner)
        {
            position = pos;
        }

        public override void Update(GameTime gameTime) { }

        /// <summary>
        /// Writes X then Y as 4-byte floats, and Read consumes them in the same order, so the two
        /// methods must change together.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(position.X);
            writer.Write(position.Y);
        }

        public void Read(BinaryReader reader)
        {
            // Assigns the parts of the field itself, because Vector2 is a struct and its X and Y
            // can't be set through the Position property.
            position.X = reader.ReadSingle();
            position.Y = reader.ReadSingle();
        }
    }
}
