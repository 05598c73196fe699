/*
 * Defines the Pearl Wizard job. Its constructor sets the name, stat modifiers, experience table,
 * allowed weapon and armor types, primary ability and texture slot. GetUnlockedAbilities builds a
 * fresh ability list from CurrentLevel on each call.
 */
using System.Collections.Generic;
using LootGrinder.Logic.Jobs.Abilities;
using static LootGrinder.Logic.Items.Armor;
using static LootGrinder.Logic.Items.Weapon;

namespace LootGrinder.Logic.Jobs
{
    /// <summary>
    /// Pearl Wizard job
    /// </summary>
    public class JobPearlWizard : Job
    {
        public override JobType JobType
        {
            get { return JobType.PEARL_WIZARD; }
        }

        /// <summary>
        /// Construct a new PearlWizard job
        /// </summary>
        public JobPearlWizard()
            : base()
        {
            // Magic gets by far the largest modifier, and strength gets the only negative one.
            Name = "Pearl Wizard";
            StrengthModifier = -7;
            AgilityModifier = 1;
            VitalityModifier = 0;
            MagicModifier = 25;

            Experience = new short[] { 10, 20, 30, 50, 70, 100, 300 };

            List<WeaponType> eqWeapons = new List<WeaponType>();
            eqWeapons.Add(WeaponType.EMPTY);
            eqWeapons.Add(WeaponType.ROD);
            eqWeapons.Add(WeaponType.STAFF);
            EquipableWeapons = eqWeapons;

            List<ArmorType> eqArmor = new List<ArmorType>();
            eqArmor.Add(ArmorType.EMPTY);
            eqArmor.Add(ArmorType.ACCESSORY);
            eqArmor.Add(ArmorType.LIGHT_BODY);
            eqArmor.Add(ArmorType.LIGHT_HEADGEAR);
            EquipableArmor = eqArmor;

            PrimaryAbility = new JobAbilityPearlMagic(-1);

            TexturePosition = 1;
        }

        public override List<JobAbility> GetUnlockedAbilities()
        {
            List<JobAbility> abilities = new List<JobAbility>();

            // The else-if chain adds only the highest Pearl Magic tier reached, capped at 6. Level
            // 4 yields only tier 4, levels 6 and above yield tier 6, and levels below 1 yield
            // none.
            if (CurrentLevel >= 6)
            {
                abilities.Add(new JobAbilityPearlMagic(6));
            }
            else if (CurrentLevel >= 5)
            {
                abilities.Add(new JobAbilityPearlMagic(5));
            }
            else if (CurrentLevel >= 4)
            {
                abilities.Add(new JobAbilityPearlMagic(4));
            }
            else if (CurrentLevel >= 3)
            {
                abilities.Add(new JobAbilityPearlMagic(3));
            }
            else if (CurrentLevel >= 2)
            {
                abilities.Add(new JobAbilityPearlMagic(2));
            }
            else if (CurrentLevel >= 1)
            {
                abilities.Add(new JobAbilityPearlMagic(1));
            }

            // This is a separate check, not part of the chain, so at level 7 the list holds two
            // abilities: Pearl Magic 6 plus a 15% magic bonus.
            if (CurrentLevel >= 7)
            {
                abilities.Add(new JobAbilityMagicBonus(15));
            }

            // A new list is built on every call, so callers can change it without affecting the
            // job.
            return abilities;
        }
    }
}
