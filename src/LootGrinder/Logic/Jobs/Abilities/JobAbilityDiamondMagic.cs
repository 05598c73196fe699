/*
 * Defines the Diamond Magic job ability, which opens the spell menu and queues a spell cast for a
 * hero. As an ISpellCaster it reports black-category casting with the diamond cast particle, and
 * silence blocks it. Its only saved state is the level, which bounds the spells the description
 * calls castable.
 */
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Battles.Actions.HeroActions;
using System.Collections.Generic;
using System.IO;
using LootGrinder.Logic.Items;
using LootGrinder.Graphics.Effects;
using static LootGrinder.Logic.Items.Weapon;
using Microsoft.Xna.Framework;

namespace LootGrinder.Logic.Jobs.Abilities
{
    public class JobAbilityDiamondMagic : JobAbility, ISpellCaster
    {
        /// <summary>
        /// -1 means every level. Description also treats 6 as every level, while ToString drops the
        /// number only for -1, so level 6 still shows as "Diamond Magic 6".
        /// </summary>
        private int level;

        public override JobAbilityTypes JobAbilityType
        {
            get { return JobAbilityTypes.DIAMOND_MAGIC; }
        }

        public AttackCategory CastType
        {
            get { return AttackCategory.BLACK; }
        }

        public ParticleType OnCastParticleType
        {
            get { return ParticleType.CAST_DIAMOND; }
        }

        public override bool SilenceEffected
        {
            get { return true; }
        }

        /// <summary>
        /// Leaves level at 0 and the button frame and handler unset; Read fills them in when
        /// loading.
        /// </summary>
        public JobAbilityDiamondMagic()
            :base()
        {
        }

        public JobAbilityDiamondMagic(int level)
            : base()
        {
            ActionButtonFrame = new Rectangle(126, 202, 125, 85);
            this.level = level;
            AbilityUIHandler = AbilityUIHandleTypes.SPELL_MENU;
        }

        public override string Description()
        {
            if (level == -1 || level == 6)
                return "Ability to cast all Diamond Magic";
            return "Ability to cast Diamond Magic up to level " + level;
        }

        public override void OnEquip(HeroActor owner)
        {
        }

        public override void OnUnEquip(HeroActor owner)
        {
        }

        /// <summary>
        /// The minor MAGIC_READY action is queued before the major CAST action that carries the
        /// targets.
        /// </summary>
        public override void EnqueueActions(HeroActor hero, List<Actor> targets)
        {
            BattleManager.Instance.EnqueueMinorAction(new HeroAction(hero, HeroActionType.MAGIC_READY));
            BattleManager.Instance.EnqueueMajorAction(new HeroAction(hero, HeroActionType.CAST, targets));
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write(level);
        }

        public override void Read(BinaryReader reader)
        {
            // Restores the same button frame and handler the level constructor sets, since Write
            // saves only the level.
            ActionButtonFrame = new Rectangle(126, 202, 125, 85);
            level = reader.ReadInt32();
            AbilityUIHandler = AbilityUIHandleTypes.SPELL_MENU;
        }

        public override string ToString()
        {
            if (level == -1)
                return "Diamond Magic";
            return "Diamond Magic " + level;
        }
    }
}
