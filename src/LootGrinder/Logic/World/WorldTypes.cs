/*
 * Kinds of world area, bracketed by UNKNOWN and an END marker.
 */
namespace LootGrinder.Logic.World
{
    public enum WorldTypes
    {
        UNKNOWN = 0,
        FIELD,
        MOUNTAIN,
        FOREST,
        DESERT,
        DUNGEON,
        CAVE,
        TOWER,
        TOMB,
        END
    }
}
