/*
 * Lists spell elements with display names, and keeps UNKNOWN (0) separate from NONE (1).
 */
namespace LootGrinder.Logic.Spells
{
    public enum ElementType
    {
        [ContentVariable("Unknown")]
        UNKNOWN = 0,
        [ContentVariable("None")]
        NONE,
        [ContentVariable("Air")]
        AIR,
        [ContentVariable("Evil")]
        EVIL,
        [ContentVariable("Earth")]
        EARTH,
        [ContentVariable("Fire")]
        FIRE,
        [ContentVariable("Holy")]
        HOLY,
        [ContentVariable("Poison")]
        POISON,
        [ContentVariable("Water")]
        WATER,
        /// <summary>
        /// END takes 9, one past WATER.
        /// </summary>
        END,
    }
}
