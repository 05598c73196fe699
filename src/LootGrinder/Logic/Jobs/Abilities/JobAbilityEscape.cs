/*
 * Job ability that lets a hero try to run from battle. If the current formation's ToEscape value
 * is zero, it only shows a dialog. Otherwise it queues a RUN hero action and holds the hero's ATB
 * gauge. It saves no state, so Read only restores the same button frame and UI handler that the
 * constructor sets.
 */
using System.Collections.Generic;
using System.Linq;
using LootGrinder.Logic.Actors;
using Microsoft.Xna.Framework;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Battles.Actions.HeroActions;
using LootGrinder.Logic.Tasklets.Tasks;
using LootGrinder.Logic.Tasklets;

namespace LootGrinder.Logic.Jobs.Abilities
{
    public class JobAbilityEscape : JobAbility
    {
        public override JobAbilityTypes JobAbilityType { get { return JobAbilityTypes.ESCAPE; } }

        public JobAbilityEscape()
        {
            this.ActionButtonFrame = new Rectangle(393, 93, 119, 85);
            this.AbilityUIHandler = AbilityUIHandleTypes.NONE;
        }

        public override string Description()
        {
            return "An ability that makes it quicker to escape";
        }

        public override void OnEquip(HeroActor owner)
        {
        }

        public override void OnUnEquip(HeroActor owner)
        {
        }

        public override void EnqueueActions(HeroActor hero, List<Actor> targets)
        {
            if (BattleManager.Instance.Formation.ToEscape == 0)
            {
                TaskletManager.Instance.AddTasklet(new TaskletDialog("Unable to run from battle!"));
                return;
            }

            BattleManager.Instance.EnqueueMajorAction(new HeroAction(hero, HeroActionType.RUN, targets));
            // Holding the gauge stops the hero's ATB from queuing another action while the run is
            // pending.
            hero.GetATB().WaitForAction(true);
        }

        public override void Write(System.IO.BinaryWriter writer)
        {
        }

        /// <summary>
        /// Write stores nothing, so nothing is read from the reader here.
        /// </summary>
        public override void Read(System.IO.BinaryReader reader)
        {
            this.ActionButtonFrame = new Rectangle(393, 93, 119, 85);
            this.AbilityUIHandler = AbilityUIHandleTypes.NONE;
        }

        public override string ToString()
        {
            return "Escape";
        }
    }
}
