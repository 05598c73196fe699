/*
 * Builds the trigger list for a monster's specialty move. It picks one enemy target, shows the
 * monster's specialty name as dialog and plays a flash animation. It then adds an attack using
 * formula 2 against that single target, resets the ATB gauge and marks the action complete.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Graphics;

using LootGrinder.Graphics.Animations;

using LootGrinder.Logic.Spells;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Tasklets.Tasks;




namespace LootGrinder.Logic.Battles.Actions.MonsterActions
{
    public class SpecialtyAction : MonsterAction
    {
        #region Constants
        public const short DAMAGE_FORMULA = 2;
        #endregion

        #region Constructors
        public SpecialtyAction() : base() { }
        #endregion

        #region Methods
        public override List<IActionTrigger> Perform(MonsterActor monster)
        {
            Actor target = AITactition.ChooseEnemyTarget(monster);

            // When no enemy can be targeted, this returns null rather than an empty list, so
            // callers must handle null.
            if (target == null)
                return null;
            
            List<Actor> targets = new List<Actor>(1);
            targets.Add(target);

            List<IActionTrigger> triggers = new List<IActionTrigger>();
            triggers.Add(new TaskletTrigger(new TaskletDialog(monster.Monster.SpecialtyName)));
            triggers.Add(new AnimationTrigger(AnimationType.MONSTER_FLASH, new Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.PLAY));

            triggers.Add(new AttackTrigger(DAMAGE_FORMULA, monster, targets, null));
            triggers.Add(new ResetATBTrigger());

            triggers.Add(new CompleteTrigger());
            return triggers;
        }
        #endregion
    }
}
