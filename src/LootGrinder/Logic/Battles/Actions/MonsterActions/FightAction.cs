/*
 * Turns a monster's fight turn into a list of triggers in a fixed order: flash the monster, attack
 * the chosen enemy with damage formula 1, reset the ATB gauge and mark the action complete.
 */
using System.Collections.Generic;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Battles.Formulas;
using LootGrinder.Logic.Jobs.Abilities;
using LootGrinder.Logic.Spells;
using LootGrinder.Graphics.Animations;
using LootGrinder.Graphics.Effects;
using static LootGrinder.Logic.Items.Weapon;

namespace LootGrinder.Logic.Battles.Actions.MonsterActions
{
    public class FightAction : MonsterAction
    {
        public const short DAMAGE_FORMULA = 1;

        public FightAction() : base()
        {
        }

        public override List<IActionTrigger> Perform(MonsterActor monster)
        {
            Actor target = AITactition.ChooseEnemyTarget(monster);
            // With no enemy to target, null is returned instead of a list, so callers must check
            // for null.
            if (target == null)
                return null;

            List<Actor> targets = new List<Actor>(1);
            targets.Add(target);

            List<IActionTrigger> triggers = new List<IActionTrigger>();
            triggers.Add(new AnimationTrigger(AnimationType.MONSTER_FLASH, new Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.PLAY));
            triggers.Add(new AttackTrigger(FightAction.DAMAGE_FORMULA, monster, targets, null));
            triggers.Add(new ResetATBTrigger());
            triggers.Add(new CompleteTrigger());

            return triggers;
        }
    }
}
