/*
 * Holds a SpriteEffects value that lets an animation flip or otherwise change how a sprite is
 * drawn, and stores it in a binary stream as the enum member's name. Read expects the string
 * layout that Write produces and parses it without regard to case.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace LootGrinder.Graphics.Animations.Effects
{
    /// <summary>
    /// Effect to give an animation control over the sprite animation
    /// </summary>
    public class SpriteAnimationEffect : AnimationEffect
    {
        public SpriteEffects SpriteEffect;
        public override AnimationEffectType AnimType
        {
            get { return AnimationEffectType.SPRITE_ANIMATION; }
        }
        public SpriteAnimationEffect() : base() { }
        public SpriteAnimationEffect(SpriteEffects effect)
            : base() 
        {
            SpriteEffect = effect;
        }
        public override void Write(BinaryWriter writer)
        {
            writer.Write(SpriteEffect.ToString());
        }
        public override void Read(BinaryReader reader)
        {
            string spriteEffectStr = reader.ReadString();
            // Enum.Parse throws if the stored text does not name a SpriteEffects member, so a
            // corrupt or foreign stream fails here instead of producing a default value.
            SpriteEffect = (SpriteEffects)Enum.Parse(typeof(SpriteEffects), spriteEffectStr, true);
        }
    }
}
