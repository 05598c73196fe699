/*
 * Defines the steal job ability. It has no equip or unequip effects and stores no data. The UI has
 * the player pick a single monster as the target. In battle, it queues a minor READY action
 * followed by a major STEAL action against the chosen targets. Its button frame and UI handler are
 * set both in the constructor and in Read, so a loaded instance ends up configured the same as a
 * new one.
 */
using System.Collections.Generic;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Battles.Actions.HeroActions;

namespace LootGrinder.Logic.Jobs.Abilities
{
    public class JobAbilitySteal : JobAbility
    {
        #region Constants
        public const short DAMAGE_FORMULA = 67;
        #endregion Constants
        #region Properties
        public override JobAbilityTypes JobAbilityType { get { return JobAbilityTypes.STEAL; } }
        #endregion Properties

        public JobAbilitySteal()
        {
            ActionButtonFrame = new Microsoft.Xna.Framework.Rectangle(380, 288, 125, 85);
            AbilityUIHandler = AbilityUIHandleTypes.TARGET_SELECTION_MONSTER_SINGLE;            
        }

        public override string Description()
        {
            return "Ability to steal from an enemy";
        }

        #region Abstract Methods
        public override void OnEquip(HeroActor owner)
        {
            //Nothing to do.
        }


        public override void OnUnEquip(HeroActor owner)
        {
            //Nothing to do.
        }

        public override void EnqueueActions(HeroActor hero, List<Actor> targets)
        {
            // The READY action goes on the minor queue with no targets, while the steal itself
            // carries the target list on the major queue.
            BattleManager.Instance.EnqueueMinorAction(new HeroAction(hero, HeroActionType.READY, null));
            BattleManager.Instance.EnqueueMajorAction(new HeroAction(hero, HeroActionType.STEAL, targets));
        }

        public override void Write(System.IO.BinaryWriter writer)
        {
            //Nothing to do.
        }

        public override void Read(System.IO.BinaryReader reader)
        {
            // Nothing is consumed from the stream, matching Write, so only the fields the
            // constructor sets are restored here.
            ActionButtonFrame = new Microsoft.Xna.Framework.Rectangle(380, 288, 125, 85);
            AbilityUIHandler = AbilityUIHandleTypes.TARGET_SELECTION_MONSTER_SINGLE;
        }

        public override string ToString()
        {
            return "Steal";
        }
        #endregion Abstract Methods 
    }
}
