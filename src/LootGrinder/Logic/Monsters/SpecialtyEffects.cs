/*
 * Lists special attack effects with explicit values 0 through 6, so reordering the declarations
 * keeps each number. Each member after UNKNOWN tags a display string with the same two
 * assembly-qualified names, Sword from LootGrinder and System.String from mscorlib.
 */
using System;

namespace LootGrinder.Logic.Monsters
{
    public enum SpecialtyEffects
    {
        [ContentVariable("unknown", "unknown")]
        UNKNOWN = 0,
        [ContentVariable("Damage*1.5", "LootGrinder.Logic.Equipment.Weapons.Sword, LootGrinder", "System.String, mscorlib")]
        DAMAGE_1_5 = 1,
        [ContentVariable("Tohit*100", "LootGrinder.Logic.Equipment.Weapons.Sword, LootGrinder", "System.String, mscorlib")]
        TOHIT_100 = 2,
        [ContentVariable("Tohit*100, Ignore Defense", "LootGrinder.Logic.Equipment.Weapons.Sword, LootGrinder", "System.String, mscorlib")]
        TOHIT_100_DEF_PIERCE = 3,
        [ContentVariable("Poison 15%", "LootGrinder.Logic.Equipment.Weapons.Sword, LootGrinder", "System.String, mscorlib")]
        INFLICT_POISON = 4,
        [ContentVariable("Sleep 15%", "LootGrinder.Logic.Equipment.Weapons.Sword, LootGrinder", "System.String, mscorlib")]
        INFLICT_SLEEP = 5,
        [ContentVariable("Silence 15%", "LootGrinder.Logic.Equipment.Weapons.Sword, LootGrinder", "System.String, mscorlib")]
        INFLICT_SILENCE = 6,
        /// <summary>
        /// END has no explicit value, so it takes 7, one past INFLICT_SILENCE.
        /// </summary>
        END,
    }
}
