using System.IO;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using LootGrinder.Graphics.Effects;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Battles.Actions.HeroActions;
using LootGrinder.Logic.Battles;
using static LootGrinder.Logic.Items.Weapon;

namespace LootGrinder.Logic.Jobs.Abilities
{
    /// <summary>
    /// Ability to cast, up to a certain level.
    /// </summary>
    public class JobAbilityPearlMagic : JobAbility, ISpellCaster
    {
        // Attributes
        private int level;


        // Properties
        public override JobAbilityTypes JobAbilityType
        {
            get { return JobAbilityTypes.PEARL_MAGIC; }
        }

        public AttackCategory CastType
        {
            get { return AttackCategory.WHITE; }
        }

        public ParticleType OnCastParticleType
        {
            get { return ParticleType.CAST_PEARL; }
        }

        /// <summary>
        /// Silence blocks this ability.
        /// </summary>
        public override bool SilenceEffected
        {
            get { return true; }
        }


        // Methods
        /// <summary>
        /// Intantiates a blank instance used when deserializing.
        /// </summary>
        public JobAbilityPearlMagic()
        {
        }

        /// <summary>
        /// A level of -1 means no cap. Values 1 to 6 limit the castable spell level.
        /// </summary>
        public JobAbilityPearlMagic(int level)
        {
            this.ActionButtonFrame = new Rectangle(252, 202, 125, 85);
            this.level = level;
            this.AbilityUIHandler = AbilityUIHandleTypes.SPELL_MENU;
        }

        public override string Description()
        {
            // Both -1 and 6 describe the full set. JobPearlWizard uses -1 for its primary ability
            // and 6 for the level-6 unlock. ToString only special-cases -1, so level 6 shows
            // "Pearl Magic 6".
            if (level == -1 || level == 6)
                return "Ability to cast all Pearl Magic";
            else
                return "Ability to cast Pearl Magic up to level " + level;
        }


        public override void OnEquip(HeroActor owner)
        {
        }


        public override void OnUnEquip(HeroActor owner)
        {
        }


        /// <summary>
        /// The MAGIC_READY minor action runs while the CAST major action is being processed.
        /// </summary>
        public override void EnqueueActions(HeroActor hero, List<Actor> targets)
        {
            // Enqueue a single ready action to get the more magical
            // feel and presentation.

            // first a minor action to say you are ready to cast magic
            BattleManager.Instance.EnqueueMinorAction(
                new HeroAction(hero, HeroActionType.MAGIC_READY, null));
            // second is the major action to cast magic
            BattleManager.Instance.EnqueueMajorAction(
                new HeroAction(hero, HeroActionType.CAST, targets));
        }


        // Serialization
        public override void Write(BinaryWriter writer)
        {
            // Only the level is saved. The frame and UI handler are rebuilt in Read and must match
            // the values set in the constructor.
            writer.Write(level);
        }


        /// <summary>
        /// Method to read in the data and instantiate this object.
        /// </summary>
        /// <param name="reader"></param>
        public override void Read(BinaryReader reader)
        {
            this.ActionButtonFrame = new Rectangle(252, 202, 125, 85);
            this.level = reader.ReadInt32();
            this.AbilityUIHandler = AbilityUIHandleTypes.SPELL_MENU;
        }


        public override string ToString()
        {
            if (level == -1)
                return "Pearl Magic";
            else
                return "Pearl Magic " + level;
        }
    }
}
