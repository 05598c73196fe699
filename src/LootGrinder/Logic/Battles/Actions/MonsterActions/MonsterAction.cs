/*
 * Base for monster actions, where Perform builds the trigger list that a monster's action runs.
 */
using System.Collections.Generic;

using LootGrinder.Logic.Actors;

namespace LootGrinder.Logic.Battles.Actions.MonsterActions
{
    public abstract class MonsterAction
    {
        // Methods
        public abstract List<IActionTrigger> Perform(MonsterActor monster);
    }
}
