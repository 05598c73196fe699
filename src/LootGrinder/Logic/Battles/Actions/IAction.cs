using Microsoft.Xna.Framework;
using LootGrinder.Logic.Actors;

namespace LootGrinder.Logic.Battles.Actions
{
    /// <summary>
    /// An action is a command given by a player which can comes with its targets.
    /// Therefore player just have to Perform an action.
    /// It is also known as a DECISION object.
    /// </summary>
    public abstract class IAction
    {
        /// <summary>
        /// Fixed at construction.
        /// </summary>
        private ActionType actionType;
        
        /// <summary>
        /// Carries out the decision for one frame of game time.
        /// </summary>
        public abstract bool Perform(GameTime gameTime);

        public IAction(ActionType actionType)
        {
            this.actionType = actionType;
        }
    }
}
