/*
 * Makes a color blink between a half-brightness copy of the base color and a fixed flash color
 * until a millisecond countdown runs out, then returns the base color unchanged. The constructor
 * splits the total time into four intervals, Update picks the phase from the time left, and Write
 * and Read store the state in one fixed order.
 */
using System.IO;
using LootGrinder.Logic;
using LootGrinder.Logic.Actors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LootGrinder.Graphics.Animations.Effects {
    public class FlashAnimationEffect : AnimationEffect {
        private Color flashColor;
        private int time_remaining;
        private int interval;

        public override AnimationEffectType AnimType {
            get { return AnimationEffectType.FLASH; }
        }

        public FlashAnimationEffect() {
        }

        public FlashAnimationEffect(Color flashColor, int time) {
            this.flashColor = flashColor;
            time_remaining = time;

            interval = time / 4;
        }

        public Color Update(GameTime gameTime, Color baseColor) {
            if(time_remaining <= 0) return baseColor;
            time_remaining -= gameTime.ElapsedGameTime.Milliseconds;
            // Integer division truncates toward zero. With time 800 the interval is 200, so 700
            // left gives 3 and the flash color, and 500 left gives 2 and the dimmed base. A small
            // negative remainder such as -50 also gives 0.
            int position = time_remaining / interval;

            if(position % 2 == 0) {
                return new Color(baseColor.R / 2, baseColor.G / 2, baseColor.B / 2, baseColor.A);
            }

            // Writes the base alpha into the stored flash color itself, so the flash fades with
            // the base and Write later stores that alpha.
            flashColor.A = baseColor.A;
            return flashColor;
        }

        public override void Write(BinaryWriter writer) {
            writer.Write(flashColor.R);
            writer.Write(flashColor.G);
            writer.Write(flashColor.B);
            writer.Write(flashColor.A);
            writer.Write(time_remaining);
            writer.Write(interval);
        }

        public override void Read(BinaryReader reader) {
            flashColor = new Color(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
            time_remaining = reader.ReadInt32();
            interval = reader.ReadInt32();
        }
    }
}
