using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Battles.Actions.HeroActions;
using LootGrinder.Logic.Actors;
using LootGrinder.Graphics.Animations.Effects;
using LootGrinder.Graphics.UI.Screens;

namespace LootGrinder.Logic.Jobs.Abilities
{
    /// <summary>
    /// Job ability for a thief. You can Mug the enemy and get a random steal
    /// from the monster
    /// </summary>
    public class JobAbilityMug : JobAbility
    {
        public const short DAMAGE_FORMULA = 67;

        ///<inheritdoc />
        public override JobAbilityTypes JobAbilityType
        {
            get
            {
                return JobAbilityTypes.MUG;
            }
        }

        /// <summary>
        /// New instance of an ability to Mug.
        /// </summary>
        public JobAbilityMug()
            : base()
        {
            // Neither the frame nor the handler is serialized. Read sets the same values, and the
            // two places must be kept in step.
            ActionButtonFrame = new Rectangle(0, 373, 125, 85);
            // Mug targets one monster.
            AbilityUIHandler = AbilityUIHandleTypes.TARGET_SELECTION_MONSTER_SINGLE;
        }

        ///<inheritdoc />
        public override string Description()
        {
            return "Ability to attack and steal from an enemy";
        }

        ///<inheritdoc />
        public override void OnEquip(HeroActor owner)
        {
        }

        ///<inheritdoc />
        public override void OnUnEquip(HeroActor owner)
        {
        }

        ///<inheritdoc />
        public override void EnqueueActions(HeroActor hero, List<Actor> targets)
        {
            // Process the minor action while we are processing the major action
            BattleManager.Instance.EnqueueMinorAction(
                        new HeroAction(hero, HeroActionType.READY, null));

            // ATTACK is queued before STEAL, and both use the same targets. This gives a hit and a
            // steal from one command.
            BattleManager.Instance.EnqueueMajorAction(
                        new HeroAction(hero, HeroActionType.ATTACK, targets));

            // This will allow the player to steal and do the attack at the same time
            BattleManager.Instance.EnqueueMajorAction(
                        new HeroAction(hero, HeroActionType.STEAL, targets));
        }

        ///<inheritdoc />
        public override void Write(BinaryWriter writer)
        {
        }

        ///<inheritdoc />
        public override void Read(BinaryReader reader)
        {
            // Write stores nothing for this ability, so Read only restores the fixed frame and
            // single-monster targeting.
            ActionButtonFrame = new Rectangle(0, 373, 125, 85);
            AbilityUIHandler = AbilityUIHandleTypes.TARGET_SELECTION_MONSTER_SINGLE;
        }

        ///<inheritdoc />
        public override string ToString()
        {
            return "Mug";
        }
    }
}
