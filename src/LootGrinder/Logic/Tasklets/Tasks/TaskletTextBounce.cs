/*
 * Animates a string one character at a time. Each character drops from above a center point,
 * bounces up and back down, holds and then stops, and each one starts once the character before it
 * has finished its drop. Update advances every started character and returns true when the last
 * one is done, and Draw renders each character at its current position. Write and Read store every
 * per-character array with a length prefix.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using LootGrinder.Graphics.UI;

namespace LootGrinder.Logic.Tasklets.Tasks {
    public class TaskletTextBounce : Tasklet {
        /// <summary>
        /// Phase lengths in milliseconds: a 180 ms drop of 35 pixels, two 80 ms moves of 17.5
        /// pixels each, then a 550 ms hold.
        /// </summary>
        private const int FULL_BOUNCE_TIME = 180;
        private const int SMALL_BOUNCE_TIME = 80;
        private const int END_TIME = 550;
        private const float BOUNCE_TRANSLATE = 35f;
        private const float BOUNCE_HALF_TRANSLATE = BOUNCE_TRANSLATE / 2f;

        private string[] number;
        private Vector2[] origin;
        private Vector2[] position;
        private int[] timer;
        private int[] animationPosition;
        private Color color;

        public override TaskletType TaskType {
            get { return TaskletType.TEXT_BOUNCE; }
        }

        public TaskletTextBounce() : base() {
        }

        public TaskletTextBounce(string text, Vector2 centerPosition, Color color) : this() {
            this.color = color;
            number = new string[text.Length];
            origin = new Vector2[text.Length];
            position = new Vector2[text.Length];
            timer = new int[text.Length];
            animationPosition = new int[text.Length];

            for(int i = 0; i < text.Length; i++) {
                number[i] = text.Substring(i, 1);
                // Characters sit 20 pixels apart around index Length / 2. For "123" the offsets
                // are -20, 0 and 20, so X is center - 30, center - 10 and center + 10. Each
                // character starts 55 pixels above the center and lands 20 pixels above it.
                int dist = (i - (text.Length / 2)) * 20;
                origin[i] = new Vector2(centerPosition.X + dist - 10, centerPosition.Y - BOUNCE_TRANSLATE - 20);
                position[i] = origin[i];
                timer[i] = FULL_BOUNCE_TIME;
                animationPosition[i] = 0;
            }
        }

        public override bool Update(GameTime gameTime) {
            for(int i = 0; i < number.Length; i++) {
                // Chains the characters: each one waits until the previous one has left phase 0,
                // so their starts are staggered by about 180 ms.
                if(i == 0 || animationPosition[i - 1] > 0) {
                    if(timer[i] > 0) {
                        timer[i] -= gameTime.ElapsedGameTime.Milliseconds;
                        // Phases 0 to 1 and 1 to 2 each get 80 ms, phase 2 to 3 gets the 550 ms
                        // hold, and phase 3 to 4 sets the timer to 0. After that, the timer > 0
                        // check freezes the character.
                        if(timer[i] <= 0) {
                            animationPosition[i]++;
                            if(animationPosition[i] < 3) {
                                timer[i] = SMALL_BOUNCE_TIME;
                            }
                            else if(animationPosition[i] == 3) {
                                timer[i] = END_TIME;
                            }
                            else {
                                timer[i] = 0;
                            }
                        }

                        if(animationPosition[i] == 0) {
                            // The weight goes from 0 to 1 as the timer falls from 180 to 0; with
                            // 90 ms left, the character is 17.5 pixels below its origin.
                            float weight = 1f - ((float)timer[i] / (float)FULL_BOUNCE_TIME);
                            position[i].Y = origin[i].Y + MathHelper.Lerp(0, BOUNCE_TRANSLATE, weight);
                        }
                        else if(animationPosition[i] == 1) {
                            float weight = 1f - ((float)timer[i] / (float)SMALL_BOUNCE_TIME);
                            // Rises from 35 to 17.5 pixels below the origin. A phase that has just
                            // started has a full timer and a weight of 0, so it begins exactly
                            // where the previous phase ended.
                            position[i].Y = origin[i].Y + BOUNCE_TRANSLATE - MathHelper.Lerp(0, BOUNCE_HALF_TRANSLATE, weight);
                        }
                        else if(animationPosition[i] == 2) {
                            float weight = 1f - ((float)timer[i] / (float)SMALL_BOUNCE_TIME);
                            // Falls back toward 35 pixels below the origin. The hold phase does
                            // not move the character, so it stays where the last phase-2 frame put
                            // it.
                            position[i].Y = origin[i].Y + BOUNCE_HALF_TRANSLATE + MathHelper.Lerp(0, BOUNCE_HALF_TRANSLATE, weight);
                        }
                    }
                }
            }

            // Only the step from phase 3 to 4 sets a timer to exactly 0, and the last character
            // starts last, so this signals that the whole string is done.
            if(timer[number.Length - 1] == 0) return true;
            return false;
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch) {
            for(int i = 0; i < number.Length; i++) {
                UIManager.Instance.DrawTextWithShadow(spriteBatch, number[i], position[i], FontType.FONT_18, color);
            }
        }

        public override void Write(BinaryWriter writer) {
            writer.Write(number.Length);
            for(int i = 0; i < number.Length; i++) writer.Write(number[i]);

            writer.Write(origin.Length);
            for(int i = 0; i < origin.Length; i++) {
                Vector2 vec = origin[i];
                writer.Write(vec.X);
                writer.Write(vec.Y);
            }

            writer.Write(position.Length);
            for(int i = 0; i < position.Length; i++) {
                Vector2 vec = position[i];
                writer.Write(vec.X);
                writer.Write(vec.Y);
            }

            writer.Write(timer.Length);
            for(int i = 0; i < timer.Length; i++) writer.Write(timer[i]);

            writer.Write(animationPosition.Length);
            for(int i = 0; i < animationPosition.Length; i++) writer.Write(animationPosition[i]);

            writer.Write(color.R);
            writer.Write(color.G);
            writer.Write(color.B);
            writer.Write(color.A);
        }

        /// <summary>
        /// Mirrors the order used by Write and sizes each array from its stored count.
        /// </summary>
        public override void Read(BinaryReader reader) {
            int count = reader.ReadInt32();
            number = new string[count];
            for(int i = 0; i < count; i++) number[i] = reader.ReadString();

            count = reader.ReadInt32();
            origin = new Vector2[count];
            for(int i = 0; i < count; i++) origin[i] = new Vector2(reader.ReadSingle(), reader.ReadSingle());

            count = reader.ReadInt32();
            position = new Vector2[count];
            for(int i = 0; i < count; i++) position[i] = new Vector2(reader.ReadSingle(), reader.ReadSingle());

            count = reader.ReadInt32();
            timer = new int[count];
            for(int i = 0; i < count; i++) timer[i] = reader.ReadInt32();

            count = reader.ReadInt32();
            animationPosition = new int[count];
            for(int i = 0; i < count; i++) animationPosition[i] = reader.ReadInt32();

            color = new Color(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
        }
    }
}
