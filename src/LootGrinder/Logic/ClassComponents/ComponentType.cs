/*
 * Lists component kinds, UNKNOWN at 0 through STATUS at 9, with no END member.
 */
namespace LootGrinder.Logic.ClassComponents
{
    public enum ComponentType
    {
        UNKNOWN = 0,
        ACTION,
        ATB,
        ATTRIBUTES_HERO,
        ATTRIBUTES_MONSTER,
        BOUNDING,
        EQUIPMENT,
        POSITION,
        SPRITE,
        STATUS
    }
}
