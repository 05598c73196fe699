using System;
using System.IO;
using Microsoft.Xna.Framework;
using LootGrinder.Graphics.UI;

namespace LootGrinder.Logic.Tasklets.Tasks
{
    /// <summary>
    /// This Tasklet is used to change the UIManagers current screen to a
    /// new screen.
    /// </summary>
    public class TaskletChangeScreen : Tasklet
    {
        // Type of screen
        ScreenType screenType;

        ///<inheritdoc />
        public override TaskletType TaskType
        {
            get { return TaskletType.CHANGE_SCREEN; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TaskletChangeScreen() : base()
        {
        }

        /// <summary>
        /// Construct with a specified screen.
        /// </summary>
        /// <param name="screen">ScreenType</param>
        public TaskletChangeScreen(ScreenType screen)
        {
            screenType = screen;
        }

        ///<inheritdoc />
        public override bool Update(GameTime gameTime)
        {
            // Update returns true on its first call, right after the screen change is issued.
            UIManager.Instance.ChangeScreen(screenType);

            return true;
        }

        ///<inheritdoc />
        public override void Write(BinaryWriter writer)
        {
            // Saved by enum name, not number. Reordering ScreenType members keeps saved data
            // readable, but renaming one breaks loading.
            writer.Write(screenType.ToString());
        }

        ///<inheritdoc />
        public override void Read(BinaryReader reader)
        {
            String str = reader.ReadString();
            // The parse ignores case. A name no longer defined in ScreenType throws
            // ArgumentException.
            screenType = (ScreenType)Enum.Parse(typeof(ScreenType), str, true);
        }
    }
}
