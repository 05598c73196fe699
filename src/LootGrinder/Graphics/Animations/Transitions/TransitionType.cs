/*
 * Lists transition kinds: only TRANSLATE sits between UNKNOWN and END.
 */
namespace LootGrinder.Graphics.Animations.Transitions
{
    public enum TransitionType
    {
        UNKNOWN = 0,
        TRANSLATE,
        END
    }
}
