/*
 * Keeps one shared list of tasklets and drives them once per frame. Update advances each tasklet,
 * and any whose Update returns true is removed and announced with a queued TaskletDoneEvent. Draw
 * renders every tasklet inside a single sprite batch under the camera transform.
 * ClearCurrentInfoDialog drops dialog tasklets directly, without posting done events.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using LootGrinder.Logic.Tasklets.Tasks;
using LootGrinder.Graphics.Cameras;
using Microsoft.Xna.Framework.Graphics;
using LootGrinder.Logic.Events;

namespace LootGrinder.Logic.Tasklets
{
    // Tasklet Manager - it is a singleton.
    // It is responsible for drawing and updating all of the tasklets.
    public class TaskletManager
    {
        // singleton
        private static readonly TaskletManager instance = new TaskletManager();
        public static TaskletManager Instance
        {
            get
            {
                return instance;
            }
        }

        // Tasklets
        private List<Tasklet> tasklets = new List<Tasklet>();
        public List<Tasklet> Tasklets
        {
            get { return tasklets; }
        }

        // Private constructor
        private TaskletManager()
        {
        }

        // initialize all tasklets
        public void Initialize()
        {
            
        }

        // update all tasklets
        public void Update(GameTime gameTime)
        {
            // Left null until a tasklet finishes, so frames where nothing finishes allocate no
            // list.
            List<Tasklet> toDelete = null;

            // update and check to see if they are done
            for (int i = 0; i < tasklets.Count; i++)
            {
                // Finished tasklets are only collected here, because removing them mid-loop would
                // shift indices and skip the next entry.
                if (tasklets[i].Update(gameTime))
                {
                    if (toDelete == null)
                    {
                        toDelete = new List<Tasklet>(1);
                        toDelete.Add(tasklets[i]);
                    }
                    else
                        toDelete.Add(tasklets[i]);
                }
            }

            // remove and post done events
            if (toDelete != null)
            {
                for (int i = 0; i < toDelete.Count; i++)
                {
                    tasklets.Remove(toDelete[i]);
                    // The event is queued rather than sent, so listeners see it later and after
                    // the tasklet has already left the list.
                    EventManager.Instance.QueueEvent(new TaskletDoneEvent(toDelete[i]));
                }
            }
        }

        // draw all tasklets
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            try
            {
                // Back-to-front sorting lets tasklets layer by depth, and the camera transform
                // maps their world positions to the screen.
                spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend,
                        SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, null, Camera.Instance.Transform);

                for (int i = 0; i < tasklets.Count; i++)
                {
                    tasklets[i].Draw(gameTime, spriteBatch);
                }
            }
            finally
            {
                // Placed in finally so that an exception from a tasklet's Draw does not leave the
                // batch open.
                spriteBatch.End();
            }
        }

        // add a tasklet to the tasklet queue
        public void AddTasklet(Tasklet tasklet)
        {
            this.Tasklets.Add(tasklet);
        }

        // clear all current info dialogs
        public void ClearCurrentInfoDialog()
        {
            // Dialogs are gathered first and removed afterwards, for the same index-shifting
            // reason as in Update.
            List<TaskletDialog> toDelete = new List<TaskletDialog>();
            for (int i = 0; i < tasklets.Count; i++)
                if (tasklets[i] is TaskletDialog)
                    toDelete.Add(tasklets[i] as TaskletDialog);

            for (int i = 0; i < toDelete.Count; i++)
                tasklets.Remove(toDelete[i]);
        }
    }
}
