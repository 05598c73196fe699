/*
 * Sets up the thief job's fixed stat modifiers, experience table, allowed weapon and armor types
 * and steal as its primary ability, and lists which extra abilities its current level unlocks.
 */
using static LootGrinder.Logic.Items.Armor;
using static LootGrinder.Logic.Items.Weapon;
using LootGrinder.Logic.Jobs.Abilities;
using System.Collections.Generic;

namespace LootGrinder.Logic.Jobs
{
    public class JobThief : Job
    {
        public override JobType JobType => JobType.THIEF;

        public JobThief() : base()
        {
            Name = "Thief";
            StrengthModifier = 1;
            AgilityModifier = 16;
            VitalityModifier = 2;
            MagicModifier = -6;
            Experience = new short[] { 20, 30, 50, 75, 150, 300 };
            EquipableWeapons = new List<WeaponType>
            {
                WeaponType.EMPTY,
                WeaponType.DAGGER,
            };
            EquipableArmor = new List<ArmorType>
            {
                ArmorType.EMPTY,
                ArmorType.ACCESSORY,
                ArmorType.LIGHT_BODY,
                ArmorType.MEDIUM_BODY,
                ArmorType.LIGHT_HEADGEAR
            };
            PrimaryAbility = new JobAbilitySteal();

            TexturePosition = 4;
        }

        public override List<JobAbility> GetUnlockedAbilities()
        {
            // A new list with new ability objects is built on every call, so callers may change
            // the result without touching the job.
            List<JobAbility> list = new List<JobAbility>();

            // The checks do not stop at the first match, so every lower tier is added too; a level
            // 3 thief gets evade bonus, escape and alert, in that order, highest level first.
            if (this.CurrentLevel >= 6)
            {
                list.Add(new JobAbilityMug());
            }

            if (this.CurrentLevel >= 5)
            {
                list.Add(new JobAbilityAttribute(5, 0, 0, 0));
            }

            if (this.CurrentLevel >= 4)
            {
                list.Add(new JobAbilitySteal());
            }

            if (this.CurrentLevel >= 3)
            {
                list.Add(new JobAbilityEvadeBonus(8));
            }

            if (this.CurrentLevel >= 2)
            {
                list.Add(new JobAbilityEscape());
            }

            // A level below 1 skips every check and returns an empty list.
            if (this.CurrentLevel >= 1)
            {
                list.Add(new JobAbilityAlert());
            }

            return list;
        }
    }
}
