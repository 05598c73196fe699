/*
 * Abstract base for transitions that are updated against an owning Actor and the game time, and
 * that save and restore their state through a matching binary Write/Read pair.
 */
using System.IO;

using Microsoft.Xna.Framework;

using LootGrinder.Logic.Actors;

namespace LootGrinder.Graphics.Animations.Transitions
{
    /// <summary>
    /// Abstract class to define transition objects.
    /// </summary>
    public abstract class Transition
    {
        // Properties
        public virtual TransitionType TransType
        {
            // Subclasses that do not override this property report UNKNOWN.
            get { return TransitionType.UNKNOWN; }
        }


        // Methods
        public abstract void Update(Actor owner, GameTime gameTime);


        public abstract void Write(BinaryWriter writer);
        public abstract void Read(BinaryReader reader);
    }
}
