using System;

using LootGrinder.Logic.Jobs;

namespace LootGrinder.Logic
{
    /// <summary>
    /// Experience tables of the heroes and their jobs.
    /// <para>
    /// Hero experience is cumulative (HeroActor.CurrentXP is never reset): the threshold of a level is the
    /// total experience needed to leave it. Job experience counts per level (Job.CurrentExperience is reset
    /// on each job level) and Job.Experience holds what each level needs.
    /// </para>
    /// </summary>
    public static class ExperienceCalculator
    {
        private const byte MAX_LEVEL = 99;

        /// <summary>
        /// Base hit points per hero level (scaled by vitality: BaseHP * (vitality + 32) / 32).
        /// </summary>
        public static readonly short[] BaseHP = BuildTable(20, 30);

        /// <summary>
        /// Base magic points per hero level (scaled by magic: BaseMP * (magic + 32) / 32).
        /// </summary>
        public static readonly short[] BaseMP = BuildTable(5, 5);

        /// <summary>
        /// Whether a hero of the given level has gathered enough experience to gain a level.
        /// </summary>
        public static bool DidLevel(byte level, int currentXP)
        {
            return level < MAX_LEVEL && currentXP >= ThresholdXPForLevel(level);
        }

        /// <summary>
        /// The total experience a hero needs to leave the given level.
        /// </summary>
        public static int ThresholdXPForLevel(byte level)
        {
            return 5 * level * level * (level + 1);
        }

        /// <summary>
        /// Whether the job's current level is passed with the given experience.
        /// </summary>
        public static bool DidJobLevel(Job job, byte level, short exp)
        {
            return level < job.MaxLevel && exp >= job.Experience[level];
        }

        /// <summary>
        /// The experience the job's given level needs; at the maximum level, the last level's.
        /// </summary>
        public static short ThresholdXPForJobLevel(Job job, byte level)
        {
            return job.Experience[Math.Min(level, job.MaxLevel - 1)];
        }

        /// <summary>
        /// A table for levels 0 to 99 growing by the same amount each level.
        /// </summary>
        private static short[] BuildTable(int start, int perLevel)
        {
            short[] table = new short[MAX_LEVEL + 1];
            for (int i = 0; i < table.Length; i++)
            {
                table[i] = (short)(start + perLevel * i);
            }
            return table;
        }
    }
}
