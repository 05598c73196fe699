/*
 * Base class for queued game tasks. Update advances one frame and, as TaskletDelay uses it,
 * returns true once the task is finished. Write and Read save and restore a task's state.
 * GenerateTasklet builds an empty tasklet from a TaskletType so that Read can then fill it, so a
 * loader calls them in that order.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;
using System.IO;
using LootGrinder.Logic;
using LootGrinder.Utility;

namespace LootGrinder.Logic.Tasklets.Tasks
{
    public abstract class Tasklet
    {
        public abstract bool Update(GameTime gameTime);

        public abstract void Write(BinaryWriter writer);
        public abstract void Read(BinaryReader reader);

        public virtual TaskletType TaskType { get { return TaskletType.UNKNOWN; } }

        /// <summary>
        /// Covers only the seven listed types. Any other value, including the UNKNOWN returned by
        /// the default TaskType, throws NotImplementedException, so a new subclass needs a case
        /// here to be loadable.
        /// </summary>
        public static Tasklet GenerateTasklet(TaskletType taskType)
        {
            Tasklet tasklet = null;

            switch (taskType)
            {
                case TaskletType.CHANGE_SCREEN: tasklet = new TaskletChangeScreen(); break;
                case TaskletType.DELAY: tasklet = new TaskletDelay(); break;
                case TaskletType.DIALOG: tasklet = new TaskletDialog(); break;
                case TaskletType.PARTICLE_EFFECT: tasklet = new TaskletParticleEffect(); break;
                case TaskletType.POINTS_BOUNCE: tasklet = new TaskletPointsBounce(); break;
                case TaskletType.TEXT_BOUNCE: tasklet = new TaskletTextBounce(); break;
                case TaskletType.SOUND: tasklet = new TaskletSound(); break;
                default: throw new NotImplementedException("Tasklet Type Not Generatable: " + taskType.ToString());
            }

            return tasklet;
        }

        public virtual void Initialize()
        {
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
        }
    }
}
