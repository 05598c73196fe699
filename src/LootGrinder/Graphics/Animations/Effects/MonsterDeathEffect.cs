using System.IO;
using Microsoft.Xna.Framework;

namespace LootGrinder.Graphics.Animations.Effects
{
    /// <summary>
    /// An animation used for the Monster Sprites to fade out after
    /// they are dead.
    /// </summary>
    public class MonsterDeathEffect : AnimationEffect
    {
        /// <summary>
        /// Time used to completely fade the sprite to nothing and be removed
        /// from rendering.
        /// </summary>
        public const int TIME = 1600;

        /// <summary>
        /// Time remaining.
        /// </summary>
        int time_remaining;

        /// <summary>
        /// Saved start time.
        /// </summary>
        int start_time;

        ///<inheritdoc />
        public override AnimationEffectType AnimType
        {
            get { return AnimationEffectType.MONSTER_DEATH; }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public MonsterDeathEffect() : base()
        {
        }

        /// <summary>
        /// New instance of a monster death effect anim.
        /// </summary>
        /// <param name="time"></param>
        public MonsterDeathEffect(int time)
        {
            // Both start at the same value; the default constructor leaves them at zero, so Update
            // then returns Transparent at once.
            start_time = time;
            time_remaining = time;
        }

        /// <summary>
        /// The color being used to update the alpha. Not visible with
        /// a spot color of HotPink.
        /// </summary>
        Color color = Color.HotPink;

        /// <summary>
        /// This animation updates the sprite by progressively fading the color's
        /// alpha value to zero.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <returns></returns>
        public Color Update(GameTime gameTime)
        {
            if (time_remaining <= 0)
                return Color.Transparent;

            // The ratio is taken before the time is reduced, so the first call returns full alpha.
            // With 1600 ms and 33 ms updates, the second call gives 255 × 1567 / 1600 = 249.7,
            // truncated to 249.
            float ratio = (float)time_remaining / (float)start_time;
            
            // Update the time, elapsed
            time_remaining -= gameTime.ElapsedGameTime.Milliseconds;

            // Only alpha changes; the red, green and blue of color stay as set.
            color.A = (byte)(255 * ratio);

            return color;
        }

        ///<inheritdoc />
        public override void Write(BinaryWriter writer)
        {
            // Order must match Read: two ints, then R, G, B and A as single bytes.
            writer.Write(time_remaining);
            writer.Write(start_time);
            writer.Write(color.R);
            writer.Write(color.G);
            writer.Write(color.B);
            writer.Write(color.A);
        }

        ///<inheritdoc />
        public override void Read(BinaryReader reader)
        {
            time_remaining = reader.ReadInt32();
            start_time = reader.ReadInt32();
            // Arguments are evaluated left to right, so the bytes fill R, G, B, A in the order
            // written.
            color = new Color(reader.ReadByte(), reader.ReadByte(),
                reader.ReadByte(), reader.ReadByte());
        }
    }
}
