using System.Collections.Generic;

using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Tasklets.Tasks;
using LootGrinder.Graphics.Animations;
using static LootGrinder.Graphics.Animations.Animation;

namespace LootGrinder.Logic.Battles.Actions.MonsterActions
{
    /// <summary>
    /// Goblin Punch monster action.
    /// </summary>
    public class GoblinPunchAction : MonsterAction
    {
        // Attributes
        public const short DAMAGE_FORMULA = 80;


        // Methods
        public override List<IActionTrigger> Perform(MonsterActor monster)
        {
            // Determine the target(s).
            Actor target = AITactition.ChooseEnemyTarget(monster);
            // If there is no target, do nothing.
            if (target == null)
                return null;
            List<Actor> targets = new List<Actor>(1);
            targets.Add(target);


            // Formulate the tasklet list and the trigger list and return it.
            List<IActionTrigger> finals = new List<IActionTrigger>();

            // Perform a dialog tasklet for the action name
            finals.Add(new TaskletTrigger(new TaskletDialog("Goblin Punch")));

            // Perform an animation to flash.
            finals.Add(new AnimationTrigger(AnimationType.MONSTER_FLASH, new AnimationHelper(),
                                            AnimationTrigger.AnimationInsertionType.PLAY));

            // Perform the attack.
            finals.Add(new AttackTrigger(DAMAGE_FORMULA, monster, targets, null));

            // Reset the monster's ATB so it does not do an action until full status again.
            finals.Add(new ResetATBTrigger());

            // Mark completing this action.
            finals.Add(new CompleteTrigger());

            return finals;
        }
    }
}
