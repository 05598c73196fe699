/*
 * Lists hero jobs, each tagged with a display name that may contain spaces. NONE is 0 and END is
 * 5.
 */
namespace LootGrinder.Logic.Jobs
{
    public enum JobType
    {
        [ContentVariable("NONE")]
        NONE = 0,
        [ContentVariable("Diamond Wizard")]
        DIAMOND_WIZARD,
        [ContentVariable("Pearl Wizard")]
        PEARL_WIZARD,
        [ContentVariable("Thief")]
        THIEF,
        [ContentVariable("Warrior")]
        WARRIOR,
        END
    }
}
