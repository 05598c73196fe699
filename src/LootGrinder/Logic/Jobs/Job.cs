using System.Collections.Generic;
using static LootGrinder.Logic.Items.Armor;
using static LootGrinder.Logic.Items.Weapon;
using LootGrinder.Logic.Jobs.Abilities;

namespace LootGrinder.Logic.Jobs
{
    /// <summary>
    /// Base for all jobs. Each subclass constructor fills the stats, experience table, allowed
    /// equipment, primary ability and texture position, and MaxLevel depends on Experience being
    /// set.
    /// </summary>
    public abstract class Job
    {
        #region Attributes
		/// <summary>
		/// Name.
		/// </summary>
        public string Name { get; set;}
		/// <summary>
		/// Current level.
		/// </summary>
        public byte CurrentLevel { get; set; }
		/// <summary>
		/// Current amount of experience.
		/// </summary>
        public short CurrentExperience { get; set; }
		/// <summary>
		/// Strength skill modifier.
		/// </summary>
        public short StrengthModifier { get; set; }
		/// <summary>
		/// Vitality skill modifier.
		/// </summary>
        public short VitalityModifier { get; set; }
		/// <summary>
		/// Magic skill modifier.
		/// </summary>
        public short MagicModifier { get; set; }
		/// <summary>
		/// Agility skill modifier.
		/// </summary>
        public short AgilityModifier { get; set; }        
		/// <summary>
		/// Experience that needs to pass each level.
		/// </summary>
        public short[] Experience { get; set; }
		/// <summary>
		/// List of weapons that can be equipped.
		/// </summary>
        public List<WeaponType> EquipableWeapons { get; set; }
		/// <summary>
		/// List of armor that can be equipped.
		/// </summary>
        public List<ArmorType> EquipableArmor { get; set; } 
        /// <summary>
        /// Primary ability of the job, available at level 0.
        /// </summary>
        public JobAbility PrimaryAbility { get; set; }
        /// <summary>
        /// Texture position, used to determine which pixel is the right one to be taked from the icon texture.
        /// </summary>
        public byte TexturePosition { get; set; }
        #endregion Attributes

        #region Properties
		/// <summary>
		/// Job type. DIAMOND_WIZARD, PEARL_WIZARD, THIEF, WARRIOR.
		/// </summary>
        public abstract JobType JobType { get; }
        /// <summary>
        /// Maxium level that the job can level up.
        /// </summary>
        public int MaxLevel { get { return Experience.Length; } }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Gets the unlocked abilities of the job.
        /// </summary>
        /// <returns>Unlocked abilities.</returns>
        public abstract List<JobAbility> GetUnlockedAbilities();

        /// <summary>
        /// Takes an instance from a job type,
        /// </summary>
        /// <param name="jobType">input type.</param>
        public static Job JobTypeToJob(JobType jobType)
        {
            switch (jobType)
            {
                case JobType.DIAMOND_WIZARD:
                    return new JobDiamondWizard();
                case JobType.PEARL_WIZARD:
                    return new JobPearlWizard();
                case JobType.THIEF:
                    return new JobThief();
                case JobType.WARRIOR:
                    return new JobWarrior();                
            }
            // Returns null for any JobType without a case above, so callers must check the result
            // before using it.
            return null;
        }
        #endregion Methods
    }

    public class JobWarrior : Job
    {
        #region Properties
        public override JobType JobType { get { return JobType.WARRIOR; } }
        #endregion Properties

        #region Constructor
        public JobWarrior()
        {
            Name = "Warrior";
            StrengthModifier = 23;
            AgilityModifier = 1;
            VitalityModifier = 20;
            MagicModifier = -14;

            // Six entries give a MaxLevel of 6, which matches the highest unlock check in
            // GetUnlockedAbilities. Values must stay within the short range.
            Experience = new short[] { 20, 30, 50, 100, 150, 350 };

            List<WeaponType> weapons = new List<WeaponType>();
            // EMPTY is listed so that a contains check on this list also accepts EMPTY.
            weapons.Add(WeaponType.EMPTY);
            weapons.Add(WeaponType.DAGGER);
            weapons.Add(WeaponType.SWORD);
            EquipableWeapons = weapons;

            List<ArmorType> armors = new List<ArmorType>();
            // As with weapons, EMPTY is listed so that a contains check on this list also accepts
            // EMPTY.
            armors.Add(ArmorType.EMPTY);
            armors.Add(ArmorType.ACCESSORY);
            armors.Add(ArmorType.LIGHT_BODY);
            armors.Add(ArmorType.MEDIUM_BODY);
            armors.Add(ArmorType.HEAVY_BODY);
            armors.Add(ArmorType.LIGHT_HEADGEAR);
            armors.Add(ArmorType.MEDIUM_HEADGEAR);
            armors.Add(ArmorType.HEAVY_HEADGEAR);
            armors.Add(ArmorType.SHIELD);
            EquipableArmor = armors;

            PrimaryAbility = new JobAbilityFortify();

            TexturePosition = 3;
        }
        #endregion Constructor
        /// <summary>
        /// Gets the unlocked abilites.
        /// </summary>
        public override List<JobAbility> GetUnlockedAbilities()
        {
            List<JobAbility> result = new List<JobAbility>();
            
            // The thresholds add up, so a level 6 warrior gets all six abilities. Checks run from
            // the highest level down, so the newest unlock comes first in the list. Level 0
            // returns an empty list. Every call builds new ability instances.
            if (CurrentLevel >= 6)
            {
                List<WeaponType> weapons = new List<WeaponType>(1);
                weapons.Add(WeaponType.SWORD);

                // An unlock that grants only weapons passes an empty armor list rather than null.
                result.Add(new JobAbilityEquippable("Swords", weapons, new List <ArmorType>()));
            }
			
            if (CurrentLevel >= 5)
            {
                List<ArmorType> armors = new List<ArmorType>(2);
                armors.Add(ArmorType.HEAVY_BODY);
                armors.Add(ArmorType.HEAVY_HEADGEAR);

                // An unlock that grants only armor passes an empty weapon list rather than null.
                result.Add(new JobAbilityEquippable("Hvy Body/Head", new List<WeaponType>(), armors));
            }

            if (CurrentLevel >= 4)
            {
                result.Add(new JobAbilityTwoHanded());
            }

            if (CurrentLevel >= 3)
            {
                List<ArmorType> armors = new List<ArmorType>(1);                
                armors.Add(ArmorType.SHIELD);

                result.Add(new JobAbilityEquippable("Shields", new List<WeaponType>(), armors));
            }

            if (CurrentLevel >= 2)
            {
                result.Add(new JobAbilityFortify());
            }

            if (CurrentLevel >= 1)
            {
                result.Add(new JobAbilityTaunt());
            }

            return result;
        }
    }
}
