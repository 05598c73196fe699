using System;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using LootGrinder.Graphics.UI;

namespace LootGrinder.Logic.Tasklets.Tasks
{
    /// <summary>
    /// Tasklet that takes care of displaying battle dialog.
    /// </summary>
    public class TaskletDialog : Tasklet
    {
        // Attributes
        public const int MIN_WAIT = 1500;
        private string text1;
        private string text2;
        private Vector2 position1;
        private Vector2 position2;
        private int timer;


        // Properties
        public override TaskletType TaskType
        {
            get { return TaskletType.DIALOG; }
        }

        public int Timer
        {
            get { return timer; }
        }

        /// <summary>
        /// Vertical shift applied to the bubble and both lines when drawing; it is saved and
        /// restored with the tasklet.
        /// </summary>
        public int YOffset
        {
            get;
            set;
        }


        /// <summary>
        /// Intantiates a blank instance used for deserializing.
        /// </summary>
        public TaskletDialog()
        {
        }

        /// <summary>
        /// Instantiates a new instance of a Dialog Tasklet with
        /// the given text. First centers it and if its too long,
        /// wraps it to cover the next line.
        /// Then, adjusts its timer according to the lenght of the text.
        /// </summary>
        /// <param name="text"></param>
        public TaskletDialog(string text)
        {
            // Set the default timer amount according to the length.
            // First, determine the length of the text.
            SpriteFont font = UIManager.Instance.GetFont(FontType.DEFAULT);
            Vector2 length = font.MeasureString(text);
            // Display time scales with the full unwrapped width at 3500 ms per 800 px. For
            // example, a 400 px string gets 1750 ms, and anything under about 343 px gets
            // MIN_WAIT.
            timer = Math.Max(MIN_WAIT, (int)(length.X / 800f * 3500f));

            // Determine if it needs to be wrapped or not
            text1 = text;
            // Each pass cuts at the last space of the already shortened text1, so the first line
            // loses one word per pass. text2 is always the rest of the original text after that
            // cut. Text with no space stays on one line whatever its width.
            while (length.X > DeviceManager.Instance.RenderScreenWidth - 20)
            {
                int space = text1.LastIndexOf(" ");
                if (space == -1)
                    break;
                else
                {
                    text1 = text.Substring(0, space);
                    text2 = text.Substring(space + 1);
                }
                length = font.MeasureString(text1);
            }

            // Set the draw positions for the first text
            position1 = new Vector2((800f - length.X) / 2f, 20);
            if (text2 != null)
            {
                // With two lines, the first moves up to y = 5 and the second sits at y = 35, 30 px
                // apart, both inside the 66 px bubble.
                position1.Y -= 15;
                // Determine the length of the second text and
                // set the drawing position for the second text
                length = font.MeasureString(text2);
                position2 = new Vector2((800f - length.X) / 2f, 35);
            }

        }


        // Methods
        /// <summary>
        /// Subtracts the timer by the elapsed time. If the timer reaches zero,
        /// the state of this tasklet is complete.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <returns></returns>
        public override bool Update(GameTime gameTime)
        {
            // Milliseconds is only the 0 to 999 component of the elapsed span. Once the timer is
            // at or below zero, every later call returns true.
            this.timer -= gameTime.ElapsedGameTime.Milliseconds;
            if (this.timer <= 0)
                return true;
            else
                return false;
        }


        /// <summary>
        /// Draws the speech bubble if not null and then the text.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="spriteBatch"></param>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Get the offset for drawing.
            Vector2 offset = new Vector2(0, YOffset);

            // Draw the empty speech bubble
            spriteBatch.Draw(UIManager.Instance.GeneralTexture, offset,
                            new Rectangle(0, 0, 800, 66), Color.White);
            // Draw the text.
            UIManager.Instance.DrawTextWithShadow(spriteBatch, text1, position1 + offset,
                                                  FontType.DEFAULT, Color.White);
            if (text2 != null)
                UIManager.Instance.DrawTextWithShadow(spriteBatch, text2, position2 + offset,
                                                      FontType.DEFAULT, Color.White);
        }


        /// <summary>
        /// Writes the instance out to a serializable object.
        /// </summary>
        /// <param name="writer"></param>
        public override void Write(BinaryWriter writer)
        {
            // putting with the first text in case we only have the one text
            writer.Write(text1);
            // Field order here must match Read exactly. text1 must be non-null, because
            // BinaryWriter rejects a null string, so a blank instance needs Read or the text
            // constructor first.
            writer.Write(position1.X);
            writer.Write(position1.Y);

            // Write the second text
            if (text2 != null)
            {
                writer.Write(text2);
                writer.Write(position2.X);
                writer.Write(position2.Y);
            }
            else
            {
                // writing this in case we need to know that there was only one
                writer.Write("none");
            }

            // Write the timer.
            writer.Write(timer);
            // Write YOffset
            writer.Write(YOffset);
        }


        /// <summary>
        /// Overrided method that reads in data and instantiates a tasklet using that info.
        /// </summary>
        /// <param name="reader"></param>
        public override void Read(BinaryReader reader)
        {
            // Read in the text first
            text1 = reader.ReadString();
            // Arguments are evaluated left to right, so X is read before Y, matching the write
            // order.
            position1 = new Vector2(reader.ReadSingle(), reader.ReadSingle());

            // Read in the second text if there is one
            string second = reader.ReadString();
            if (second != "none")
            {
                text2 = second;
                position2 = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            }

            // Read in the timer.
            timer = reader.ReadInt32();
            // Read YOffset.
            YOffset = reader.ReadInt32();
        }
    }
}
