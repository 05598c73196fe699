/*
 * Lists tasklet kinds, from UNKNOWN at 0 to END at 8.
 */
namespace LootGrinder.Logic.Tasklets.Tasks
{
    public enum TaskletType
    {
        UNKNOWN = 0,
        CHANGE_SCREEN,
        DELAY,
        DIALOG,
        PARTICLE_EFFECT,
        POINTS_BOUNCE,
        TEXT_BOUNCE,
        SOUND,
        END
    }
}
