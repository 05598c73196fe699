/*
 * Abstract base for animation effects that save and load themselves through binary streams; the
 * type defaults to UNKNOWN.
 */
using System.IO;

namespace LootGrinder.Graphics.Animations.Effects
{
    public abstract class AnimationEffect
    {
        public virtual AnimationEffectType AnimType
        {
            get { return AnimationEffectType.UNKNOWN; }
        }

        public abstract void Write(BinaryWriter writer);
        public abstract void Read(BinaryReader reader);
    }
}
