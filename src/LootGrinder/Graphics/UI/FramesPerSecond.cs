/*
 * Counts drawn frames per second of game time. Update adds each frame's elapsed game time and Draw
 * raises a counter. Once more than one second has gathered, the counter is published as FPS and
 * started again, so both methods must be called every frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace LootGrinder.Graphics.UI
{
    public static class FramesPerSecond
    {
        /// <summary>
        /// Last published count; stays 0 until the first full second has passed.
        /// </summary>
        private static int frameRate = 0;
        private static int frameCounter = 0;

        private static TimeSpan elapsedTime = TimeSpan.Zero;

        public static int FPS
        {
            get { return frameRate; }
        }

        public static void Update(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;

            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                // Subtracts one second instead of zeroing, so the overshoot carries over; e.g.
                // 1.02 s leaves 0.02 s toward the next window.
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }

        public static void Draw(GameTime gameTime)
        {
            frameCounter++;
        }
    }
}
