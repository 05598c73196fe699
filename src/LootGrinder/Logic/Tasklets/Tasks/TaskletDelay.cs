/*
 * Waits a number of milliseconds of game time and then hands a wrapped tasklet to TaskletManager,
 * saving and restoring the remaining time together with that tasklet.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.IO;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic;

namespace LootGrinder.Logic.Tasklets.Tasks
{
    public class TaskletDelay : Tasklet
    {
        private int timer;
        private Tasklet tasklet;

        public override TaskletType TaskType { get { return TaskletType.DELAY; } }

        /// <summary>
        /// Used when loading, where Read fills in timer and tasklet.
        /// </summary>
        public TaskletDelay() { }

        public TaskletDelay(int milliseconds, Tasklet tasklet)
        {
            this.timer = milliseconds;
            this.tasklet = tasklet;
        }

        /// <summary>
        /// ElapsedGameTime.Milliseconds is the millisecond part of the frame time. With 100 ms and
        /// 16 ms frames the timer goes 84, 68, down to 4, then -12 on the seventh frame, which
        /// fires. The timer must drop below zero, so one that lands on exactly 0 waits a frame
        /// more.
        /// </summary>
        public override bool Update(GameTime gameTime)
        {
            timer -= gameTime.ElapsedGameTime.Milliseconds;

            if (timer < 0)
            {
                if (tasklet != null)
                {
                    TaskletManager.Instance.AddTasklet(tasklet);
                    // Cleared so the wrapped tasklet is queued only once, even if Update keeps
                    // being called.
                    tasklet = null;
                }

                return true;
            }

            return false;
        }

        public override void Write(BinaryWriter writer)
        {
            // Layout: the remaining timer as Int32, then the wrapped tasklet's TaskType name, then
            // that tasklet's own data. Read must consume them in the same order.
            writer.Write(this.timer);
            writer.Write(this.tasklet.TaskType.ToString());
            this.tasklet.Write(writer);
        }

        public override void Read(BinaryReader reader)
        {
            this.timer = reader.ReadInt32();
            String taskletType = reader.ReadString();
            // Parses the name case-insensitively, then GenerateTasklet builds an empty instance
            // for the nested Read.
            TaskletType type = (TaskletType)Enum.Parse(typeof(TaskletType), taskletType, true);
            this.tasklet = Tasklet.GenerateTasklet(type);
            this.tasklet.Read(reader);
        }
    }
}
