/*
 * Defines a job ability that, when used, queues a DEFEND hero action for the given targets and
 * resets the hero's ATB. It saves no data, so Read only restores the fixed button frame and UI
 * handler that the constructor also sets.
 */
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Battles.Actions.HeroActions;
using LootGrinder.Logic.Actors;

namespace LootGrinder.Logic.Jobs.Abilities
{
    /// <summary>
    /// Ability to defend oneself for a turn.
    /// </summary>
    public class JobAbilityFortify : JobAbility
    {
        ///<inheritdoc />
        public override JobAbilityTypes JobAbilityType
        {
            get
            { 
                return JobAbilityTypes.FORTIFY;
            }
        }

        /// <summary>
        /// New instance of an ability to fortify.
        /// </summary>
        public JobAbilityFortify()
            : base()
        {
            // The frame is 125 by 85 at (380, 202), the same size as Mug's; the handler is NONE,
            // where Mug uses single-monster target selection.
            ActionButtonFrame = new Rectangle(380, 202, 125, 85);
            AbilityUIHandler = AbilityUIHandleTypes.NONE;
        }

        ///<inheritdoc />
        public override string Description()
        {
            return "Defends oneself incredible for a turn";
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
            // This is queued as a major action, with no minor READY action before it as in Mug.
            BattleManager.Instance.EnqueueMajorAction(
                        new HeroAction(hero, HeroActionType.DEFEND, targets));

            // The ATB is reset right after queuing, not when the queued action later runs.
            hero.GetATB().Reset();
        }

        ///<inheritdoc />
        public override void Write(BinaryWriter writer)
        {
        }

        ///<inheritdoc />
        public override void Read(BinaryReader reader)
        {
            // These must match the constructor's values, because Write stores nothing and this is
            // the only state a loaded instance receives.
            ActionButtonFrame = new Rectangle(380, 202, 125, 85);
            AbilityUIHandler = AbilityUIHandleTypes.NONE;
        }

        ///<inheritdoc />
        public override string ToString()
        {
            return "Fortify";
        }
    }
}
