/*
 * Wraps a monster's turn as a LOGIC action. Perform declines once the battle manager reports the
 * battle ending or ended; otherwise it forwards to the monster's current action and returns that
 * action's result.
 */
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Battles.Actions;
using LootGrinder.Logic.Battles.Actions.MonsterActions;
using Microsoft.Xna.Framework;

namespace LootGrinder.Logic.Battles.Actions.MonsterActions
{
    public class AIAction : IAction
    {
        private MonsterActor monster;
        public MonsterActor Monster
        {
            get { return monster; }
        }

        public AIAction(MonsterActor monster) : base(ActionType.LOGIC)
        {
            this.monster = monster;
        }

        public override bool Perform(GameTime gameTime)
        {
            // Checked first so no monster acts once the battle has begun to close.
            if (BattleManager.Instance.Ending || BattleManager.Instance.Ended)
            {
                return false;
            }

            return monster.GetAction().PerformMonsterAction();
        }
    }
}
