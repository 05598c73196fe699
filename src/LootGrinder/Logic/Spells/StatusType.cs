using System.Collections.Generic;

namespace LootGrinder.Logic.Spells
{
    /// <summary>
    /// List of every conceivable status a game can have.
    /// </summary>
    public enum StatusType
    {
        NONE = 0,
        DARKNESS,
        ZOMBIE,
        POISON,
        FLOAT,
        MINI,
        TOAD,
        STONE,
        ILLUSION,
        SILENCE,
        BERSERK,
        CHARM,
        PARALYZE,
        SLEEP,
        AGING,
        REGEN,
        SLOW,
        HASTE,
        STOP,
        AEGIS,
        ARMOR,
        REFLECT,
        /// <summary>
        /// END is 22, one past REFLECT, so it can bound loops over every status.
        /// </summary>
        END
    }
}
