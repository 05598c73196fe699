using System;
using Microsoft.Xna.Framework;

namespace LootGrinder.Utility
{
    public static class UtilityMath
    {
        /// <summary>
        /// Every overload without a Random argument shares this instance. System.Random is meant
        /// for use from one thread at a time.
        /// </summary>
        private static Random random = new Random();

        public static Random Random
        {
            get { return random; }
        }

        /// <summary>
        /// Returns a float in [ min, max ]
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static float RandomFloat(float min, float max)
        {
            return MathHelper.Lerp(min, max, (float)random.NextDouble());
        }

        /// <summary>
        /// Returns a float in [ min, max ]
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static float RandomFloat(Random rand, float min, float max)
        {
            return MathHelper.Lerp(min, max, (float)rand.NextDouble());
        }

        /// <summary>
        /// Returns an int in [ min, max ]
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static int RandomInt(int min, int max)
        {
            // Random.Next excludes its upper bound, hence max + 1. For example, RandomInt(1, 6)
            // gives 1 to 6. A max of int.MaxValue wraps to int.MinValue and makes Next throw
            // ArgumentOutOfRangeException.
            return random.Next(min, max + 1);
        }

        /// <summary>
        /// Returns an int in [ min, max ]
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static int RandomInt(Random rand, int min, int max)
        {
            return rand.Next(min, max + 1);
        }

        /// <summary>
        /// Returns a random float in [ -h, h ]
        /// </summary>
        /// <param name="h"></param>
        /// <returns></returns>
        private static float RandomRange(float h)
        {
            return MathHelper.Lerp(-h, h, (float)random.NextDouble());
        }

        /// <summary>
        /// Returns the sum of count rolls of a die with the given number of sides
        /// </summary>
        /// <param name="count"></param>
        /// <param name="sides"></param>
        public static int Dice(int count, int sides)
        {
            // For example, Dice(2, 6) gives 2 to 12. A count of zero or less gives 0.
            int sum = 0;
            for (int i = 0; i < count; i++)
            {
                // [ 1, sides ]
                sum += RandomInt(1, sides);
            }

            return sum;
        }

        /// <summary>
        /// Takes a caller-supplied Random, so a seeded generator gives repeatable rolls.
        /// </summary>
        public static int Dice(Random rand, int count, int sides)
        {
            int sum = 0;
            for (int i = 0; i < count; i++)
            {
                sum += RandomInt(rand, 1, sides);
            }

            return sum;
        }
    }
}
