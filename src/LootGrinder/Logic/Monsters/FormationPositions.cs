/*
 * Lists formation rows, FRONT and BACK, between UNKNOWN and END.
 */
namespace LootGrinder.Logic.Monsters
{
    public enum FormationPositions
    {
        UNKNOWN = 0,
        FRONT,
        BACK,
        END,
    }
}
