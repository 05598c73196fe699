/* SpellAction is an action that a monster performs when it casts one of its spells.
   This can be either on itself or the player.
*/
using System;
using System.Collections.Generic;
using System.Linq;
using LootGrinder.Logic.Battles.Actions;
using LootGrinder.Logic.Actors;
using LootGrinder.Utility;
using LootGrinder.Logic.Spells;
using static LootGrinder.Graphics.Animations.Animation;
using LootGrinder.Logic.Tasklets.Tasks;
using LootGrinder.Graphics.Animations;

namespace LootGrinder.Logic.Battles.Actions.MonsterActions
{
    public class SpellAction : MonsterAction
    {
        public const short DAMAGE_FORMULA = 2;

        public SpellAction()
        {
        }
        /// <summary>
        /// Returns null, with no triggers at all, when the monster has no spells, is silenced, the
        /// chosen spell cannot be found or no target is picked; otherwise it returns an ordered
        /// trigger list that always ends by resetting the ATB and completing the action.
        /// </summary>
        public override List<IActionTrigger> Perform(MonsterActor monster)
        {
            // Make sure the monster can cast spells
            if (monster.Monster.Spells.Count == 0 || monster.GetStatus().HasSilence)
            {
                return null;
            }
            // Shuffle the spells around first
            List<string> spells = UtilityCollection.ShuffleList<string>(
                UtilityMath.Random.NextDouble(), monster.Monster.Spells);
            // Choose the first spell
            Spell spell = SpellBook.GetSpell(spells[0]);
            // A spell name with no SpellBook entry ends the action the same way as having no
            // spells.
            if (spell == null) return null;
            // Acquire the spell's target
            Actor target = null;
            // The hero and single-ally target types go through ChooseAllieTarget, SELF targets the
            // caster, and every other type goes through ChooseEnemyTarget.
            if (spell.TargetType == Spell.SpellTargetType.HERO_MULTI ||
                spell.TargetType == Spell.SpellTargetType.HERO_SINGLE ||
                spell.TargetType == Spell.SpellTargetType.HERO_MULTI_ONLY ||
                spell.TargetType == Spell.SpellTargetType.SINGLE_ALLY)
            {
                target = AITactition.ChooseAllieTarget(monster);
            }
            else if (spell.TargetType == Spell.SpellTargetType.SELF)
            {
                target = monster;
            }
            else
            {
                target = AITactition.ChooseEnemyTarget(monster);
            }
            if (target == null) return null;
            // Only one actor is put in the list, even for the multi-target types, so the count
            // passed on below is always 1.
            List<Actor> targets = new List<Actor>(1) { target };
            List<IActionTrigger> triggers = new List<IActionTrigger>();
            // Casting down to exactly zero is allowed: with 10 MP and a cost of 10, 10 - 10 = 0
            // passes and leaves the monster at 0 MP.
            if (monster.GetAttributeMonster().CurrentMagicPoints - spell.MPCost >= 0)
            {
                // Take MP off monster first
                monster.GetAttributeMonster().ChangeMagicPoints((short)-spell.MPCost);
                // Make a spell dialog
                triggers.Add(new TaskletTrigger(
                    new TaskletDialog(spell.Name)));
                
                // Make the sprite flicker with alpha
                triggers.Add(new AnimationTrigger(
                    AnimationType.MONSTER_FLASH, 
                    new AnimationHelper(), 
                    AnimationTrigger.AnimationInsertionType.PLAY)); // Queue this up
                // Cast spell
                List<Object> extra = new List<object>(2);
                // The spell goes at index 0 and the target count at index 1 of the extra list
                // handed to AttackTrigger along with the spell's own damage formula.
                extra.Add(spell);
                extra.Add(targets.Count);
                triggers.Add(new AttackTrigger(spell.DamageFormula, monster, targets,
                    extra));
            }
            else
            {
                // A failed cast still shows the spell name and the flash, then waits 1500 before
                // and after the out-of-magic message, and takes no MP.
                triggers.Add(new TaskletTrigger(
                    new TaskletDialog(spell.Name)));
                triggers.Add(new AnimationTrigger(
                    AnimationType.MONSTER_FLASH,
                    new AnimationHelper(),
                    AnimationTrigger.AnimationInsertionType.PLAY)); // Queue this up
                triggers.Add(new WaitTrigger(1500));
                // Not enough Magic!
                triggers.Add(new TaskletTrigger(
                    new TaskletDialog("Not enough Magic Points!")));
                triggers.Add(new WaitTrigger(1500));
            }
            // Both branches reach these two triggers, so the ATB is reset and the action completes
            // whether or not the spell went off.
            triggers.Add(new ResetATBTrigger());
            triggers.Add(new CompleteTrigger());
            return triggers;
        }
    }
}
