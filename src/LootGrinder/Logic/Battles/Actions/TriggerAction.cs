using Microsoft.Xna.Framework;

using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Tasklets.Tasks;

namespace LootGrinder.Logic.Battles.Actions
{
    /// <summary>
    /// An action that belongs to no actor: it fires a single trigger when the BattleManager reaches it
    /// (used for the messages and the screen change that end a battle).
    /// </summary>
    public class TriggerAction : IAction
    {
        #region Properties
        private IActionTrigger trigger;
        #endregion

        #region Constructors
        public TriggerAction(IActionTrigger trigger) : base(ActionType.LOGIC)
        {
            this.trigger = trigger;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Hands a TaskletTrigger's tasklet to the TaskletManager. A dialog also holds the queue
        /// (BattleManager.Wait) for as long as it shows, so the next action waits for it; pressing A
        /// clears both the dialog and the wait.
        /// </summary>
        /// <returns>Always false: the queue is held by the wait, not by blocking.</returns>
        public override bool Perform(GameTime gameTime)
        {
            // Any other kind of trigger is ignored, and false is still returned.
            if (trigger is TaskletTrigger)
            {
                Tasklet task = (trigger as TaskletTrigger).Task;
                TaskletManager.Instance.AddTasklet(task);

                // Other tasklets are handed over without holding the queue.
                if (task is TaskletDialog)
                {
                    BattleManager.Instance.Wait((task as TaskletDialog).Timer);
                }
            }

            return false;
        }
        #endregion
    }
}
