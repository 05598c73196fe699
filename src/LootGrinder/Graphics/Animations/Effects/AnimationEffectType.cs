/*
 * Lists animation effect kinds, with UNKNOWN as 0 and END as 4.
 */
namespace LootGrinder.Graphics.Animations.Effects
{
    public enum AnimationEffectType
    {
        UNKNOWN = 0,
        FLASH,
        MONSTER_DEATH,
        SPRITE_ANIMATION,
        END
    }
}
