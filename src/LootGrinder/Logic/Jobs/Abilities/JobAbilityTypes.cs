/*
 * Declares two enums for job abilities. AbilityUIHandleTypes lists target-selection and menu
 * choices. JobAbilityTypes lists the abilities, and each one is tagged with a ContentVariable that
 * holds a lowercase key and assembly-qualified type names.
 */
namespace LootGrinder.Logic.Jobs.Abilities
{
    /// <summary>
    /// UNKNOWN (0) and NONE (1) are separate members. Each target group has SINGLE, MULTI and
    /// MULTI_ONLY forms, and END comes out as 10.
    /// </summary>
    public enum AbilityUIHandleTypes
    {
        UNKNOWN = 0,
        NONE,
        TARGET_SELECTION_MONSTER_SINGLE,
        TARGET_SELECTION_MONSTER_MULTI,
        TARGET_SELECTION_MONSTER_MULTI_ONLY,
        TARGET_SELECTION_HERO_SINGLE,
        TARGET_SELECTION_HERO_MULTI,
        TARGET_SELECTION_HERO_MULTI_ONLY,
        SPELL_MENU,
        ITEM_MENU,
        END
    }

    public enum JobAbilityTypes // if this type changes, update the ContentImporter as well
    {
        /// <summary>
        /// UNKNOWN is the only member with two strings, and its second string is "null" instead of
        /// a type name.
        /// </summary>
        [ContentVariable("unknown", "null")]
        UNKNOWN = 0,
        /// <summary>
        /// Every member from ALERT through TWO_HANDED names a class in the LootGrinder assembly and
        /// the same AbilityWriter as its third string. These are plain strings that the compiler
        /// does not check, so renaming or moving a class still builds but leaves the string naming
        /// a missing type.
        /// </summary>
        [ContentVariable("alert", "LootGrinder.Logic.Jobs.Abilities.JobAbilityAlert, LootGrinder", "LootGrinder.ContentProcessor.AbilityWriter, LootGrinder.ContentProcessor")]
        ALERT,
        /// <summary>
        /// The key does not always match the member name: "attributebonus" maps to ATTRIBUTE and
        /// JobAbilityAttribute, and "mugger" maps to MUG and JobAbilityMug.
        /// </summary>
        [ContentVariable("attributebonus", "LootGrinder.Logic.Jobs.Abilities.JobAbilityAttribute, LootGrinder", "LootGrinder.ContentProcessor.AbilityWriter, LootGrinder.ContentProcessor")]
        ATTRIBUTE,
        [ContentVariable("diamondmagic", "LootGrinder.Logic.Jobs.Abilities.JobAbilityDiamondMagic, LootGrinder", "LootGrinder.ContentProcessor.AbilityWriter, LootGrinder.ContentProcessor")]
        DIAMOND_MAGIC,
        [ContentVariable("equippable", "LootGrinder.Logic.Jobs.Abilities.JobAbilityEquippable, LootGrinder", "LootGrinder.ContentProcessor.AbilityWriter, LootGrinder.ContentProcessor")]
        EQUIPPABLE,
        [ContentVariable("escape", "LootGrinder.Logic.Jobs.Abilities.JobAbilityEscape, LootGrinder", "LootGrinder.ContentProcessor.AbilityWriter, LootGrinder.ContentProcessor")]
        ESCAPE,
        [ContentVariable("evadebonus", "LootGrinder.Logic.Jobs.Abilities.JobAbilityEvadeBonus, LootGrinder", "LootGrinder.ContentProcessor.AbilityWriter, LootGrinder.ContentProcessor")]
        EVADE_BONUS,
        [ContentVariable("fortify", "LootGrinder.Logic.Jobs.Abilities.JobAbilityFortify, LootGrinder", "LootGrinder.ContentProcessor.AbilityWriter, LootGrinder.ContentProcessor")]
        FORTIFY,
        [ContentVariable("mpbonus", "LootGrinder.Logic.Jobs.Abilities.JobAbilityMPBonus, LootGrinder", "LootGrinder.ContentProcessor.AbilityWriter, LootGrinder.ContentProcessor")]
        MP_BONUS,
        [ContentVariable("mugger", "LootGrinder.Logic.Jobs.Abilities.JobAbilityMug, LootGrinder", "LootGrinder.ContentProcessor.AbilityWriter, LootGrinder.ContentProcessor")]
        MUG,
        [ContentVariable("pearlmagic", "LootGrinder.Logic.Jobs.Abilities.JobAbilityPearlMagic, LootGrinder", "LootGrinder.ContentProcessor.AbilityWriter, LootGrinder.ContentProcessor")]
        PEARL_MAGIC,
        [ContentVariable("steal", "LootGrinder.Logic.Jobs.Abilities.JobAbilitySteal, LootGrinder", "LootGrinder.ContentProcessor.AbilityWriter, LootGrinder.ContentProcessor")]
        STEAL,
        [ContentVariable("taunt", "LootGrinder.Logic.Jobs.Abilities.JobAbilityTaunt, LootGrinder", "LootGrinder.ContentProcessor.AbilityWriter, LootGrinder.ContentProcessor")]
        TAUNT,
        [ContentVariable("twohanded", "LootGrinder.Logic.Jobs.Abilities.JobAbilityTwoHanded, LootGrinder", "LootGrinder.ContentProcessor.AbilityWriter, LootGrinder.ContentProcessor")]
        TWO_HANDED,
        /// <summary>
        /// END is 14, one past TWO_HANDED.
        /// </summary>
        END
    }
}
