/*
 * Defines a job that sets its stat modifiers, experience table, allowed weapon and armor types,
 * primary ability and texture position in its constructor, then reports which abilities its
 * current level unlocks. GetUnlockedAbilities reads CurrentLevel and builds a new list on every
 * call.
 */
using static LootGrinder.Logic.Items.Armor;
using static LootGrinder.Logic.Items.Weapon;
using LootGrinder.Logic.Jobs.Abilities;
using System.Collections.Generic;

namespace LootGrinder.Logic.Jobs
{
    public class JobDiamondWizard : Job
    {
        public override JobType JobType => JobType.DIAMOND_WIZARD;

        public JobDiamondWizard() : base()
        {
            Name = "Diamond Wizard";
            StrengthModifier = -9;
            AgilityModifier = 0;
            VitalityModifier = -2;
            MagicModifier = 31;
            Experience = new short[] { 10, 20, 30, 50, 70, 100, 450 };
            EquipableWeapons = new List<WeaponType>
            {
                WeaponType.EMPTY,
                WeaponType.DAGGER,
                WeaponType.STAFF,
            };
            EquipableArmor = new List<ArmorType>
            {
                ArmorType.EMPTY,
                ArmorType.ACCESSORY,
                ArmorType.LIGHT_BODY,
                ArmorType.LIGHT_HEADGEAR
            };
            PrimaryAbility = new JobAbilityDiamondMagic(-1);

            TexturePosition = 2;
        }

        public override List<JobAbility> GetUnlockedAbilities()
        {
            List<JobAbility> list = new List<JobAbility>();

            // Only the highest Diamond Magic tier reached is added. At level 4 the chain stops at
            // the third branch and adds tier 4 alone, and below level 1 no tier is added.
            if (this.CurrentLevel >= 6)
            {
                list.Add(new JobAbilityDiamondMagic(6));
            }
            else if (this.CurrentLevel >= 5)
            {
                list.Add(new JobAbilityDiamondMagic(5));
            }
            else if (this.CurrentLevel >= 4)
            {
                list.Add(new JobAbilityDiamondMagic(4));
            }
            else if (this.CurrentLevel >= 3)
            {
                list.Add(new JobAbilityDiamondMagic(3));
            }
            else if (this.CurrentLevel >= 2)
            {
                list.Add(new JobAbilityDiamondMagic(2));
            }
            else if (this.CurrentLevel >= 1)
            {
                list.Add(new JobAbilityDiamondMagic(1));
            }

            // This check sits outside the else-if chain, so at level 7 or higher the list holds
            // both tier 6 magic and the magic bonus, while at level 6 it holds tier 6 only.
            if (this.CurrentLevel >= 7)
            {
                list.Add(new JobAbilityMagicBonus(20));
            }

            return list;
        }
    }
}
