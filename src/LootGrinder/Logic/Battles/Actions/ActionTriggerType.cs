/*
 * Lists action trigger kinds, from UNKNOWN at 0 to END at 7.
 */
namespace LootGrinder.Logic.Battles.Actions
{
    public enum ActionTriggerType
    {
        UNKNOWN = 0,
        COMPLETE,
        RESET_ATB,
        ANIMATION,
        ATTACK,
        WAIT,
        TASKLET,
        END
    }
}
