/*
 * Checks the progression rules through the game's shared singletons. The hero and job tests each
 * create a hero with ActorFactory, feed it experience through ChangeExp or ChangeJobExp, and check
 * level, experience and stats. Each of those heroes is disposed in a finally block. The loot test
 * saves the global Player LootChance and restores it afterwards, because GenerateLoot raises it on
 * every miss and resets it on every hit.
 */
using System.Collections.Generic;
using System.Linq;
using LootGrinder.Logic;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Jobs;
using LootGrinder.Utility;
using Microsoft.Xna.Framework;
using Xunit;

namespace LootGrinder.Tests
{
    /// <summary>
    /// The rules a battle's rewards rest on: hero level thresholds and HP/MP growth, job levels and the
    /// abilities they teach, and the loot generator.
    /// </summary>
    [Collection("Game")]
    public class ProgressRulesTests
    {
        public ProgressRulesTests(GameFixture game)
        {
            // xUnit builds a new instance for each test, so the characters are reloaded before
            // every test.
            LogicCore.Instance.LoadCharacters();
        }

        /// <summary>
        /// Level 1 levels up at 10 XP and level 7 at 1960 XP. Level 99 never levels up, even with
        /// int.MaxValue.
        /// </summary>
        [Theory]
        [InlineData(1, 9, false)]
        [InlineData(1, 10, true)]
        [InlineData(7, 1959, false)]
        [InlineData(7, 1960, true)]
        [InlineData(99, int.MaxValue, false)]
        public void HeroLevelsAtItsThreshold(byte level, int xp, bool levels)
        {
            Assert.Equal(levels, ExperienceCalculator.DidLevel(level, xp));
        }

        [Fact]
        public void HeroLevelUpRaisesHpAndMpUpToLevel99()
        {
            // The thresholds must rise strictly at every step from level 1 to 99, or a single gain
            // could skip levels.
            for (byte level = 1; level < 99; level++)
                Assert.True(ExperienceCalculator.ThresholdXPForLevel((byte)(level + 1)) > ExperienceCalculator.ThresholdXPForLevel(level));

            HeroActor hero = ActorFactory.Instance.CreateHero(Vector2.Zero, 0, "Rule");
            try
            {
                var attributes = hero.GetAttributeHero();
                short hp = attributes.MaxHitPoints, mp = attributes.MaxMagicPoints;
                // Current HP is set to 10 so the heal can be measured: a rise from hp to the new
                // maximum should leave 10 plus that rise.
                attributes.CurrentHitPoints = 10;

                Assert.False(hero.ChangeExp(9));
                Assert.Equal(1, hero.Level);
                Assert.True(hero.ChangeExp(1));
                Assert.Equal(2, hero.Level);
                // Hero XP is a running total (9 + 1 = 10) and is not reset when the hero levels
                // up.
                Assert.Equal(10, hero.CurrentXP);
                Assert.True(attributes.MaxHitPoints > hp);
                Assert.True(attributes.MaxMagicPoints > mp);
                Assert.Equal(10 + attributes.MaxHitPoints - hp, attributes.CurrentHitPoints);    // the rise is healed

                hero.Level = 98;
                // A level's threshold is the total XP that leaves that level, so one XP short of
                // ThresholdXPForLevel(98) plus one more reaches 99.
                hero.CurrentXP = ExperienceCalculator.ThresholdXPForLevel(98) - 1;
                Assert.True(hero.ChangeExp(1));
                Assert.Equal(99, hero.Level);
                Assert.True(attributes.MaxHitPoints > 0);
                // At 99, even short.MaxValue gives no level.
                Assert.False(hero.ChangeExp(short.MaxValue));
                Assert.Equal(99, hero.Level);
            }
            finally
            {
                // Disposing in finally keeps a failed assert from leaving the hero registered in
                // the shared factory.
                ActorFactory.Instance.DisposeActor(hero);
            }
        }

        [Theory]
        [InlineData(JobType.WARRIOR)]
        [InlineData(JobType.THIEF)]
        [InlineData(JobType.PEARL_WIZARD)]
        [InlineData(JobType.DIAMOND_WIZARD)]
        public void JobLevelsTeachAbilitiesAndCarryLeftOver(JobType type)
        {
            HeroActor hero = ActorFactory.Instance.CreateHero(Vector2.Zero, 0, "Rule");
            try
            {
                string learned;
                Assert.False(hero.ChangeJobExp(50, out learned));     // no job: nothing to gain

                hero.ChangeJob(type, false);
                Job job = hero.CurrentJob;
                // need[i] is the XP that takes the job from level i to i + 1. Job experience
                // counts within the current level and restarts at 0 after each level.
                short[] need = job.Experience;

                Assert.False(hero.ChangeJobExp((short)(need[0] - 1), out learned));
                Assert.Equal(0, job.CurrentLevel);
                Assert.True(hero.ChangeJobExp(1, out learned));
                Assert.Equal(1, job.CurrentLevel);
                Assert.Equal(0, job.CurrentExperience);
                Assert.Equal(job.GetUnlockedAbilities()[0].ToString(), learned);

                // Two levels at once: the left-over passes on and both abilities are named.
                Assert.True(hero.ChangeJobExp((short)(need[1] + need[2] + 5), out learned));
                // For example, need[1] + need[2] + 5 passes two thresholds and leaves 5 over.
                Assert.Equal(3, job.CurrentLevel);
                Assert.Equal(5, job.CurrentExperience);
                // Learned abilities are joined with ", ", so two levels give two names.
                Assert.Equal(2, learned.Split(", ").Length);

                // The last level: no more levels and the threshold stays the last one.
                job.CurrentLevel = (byte)job.MaxLevel;
                Assert.False(hero.ChangeJobExp(1000, out learned));
                Assert.Equal(job.MaxLevel, job.CurrentLevel);
                // At MaxLevel the threshold is held at the last entry of Experience.
                Assert.Equal(need[need.Length - 1], ExperienceCalculator.ThresholdXPForJobLevel(job, (byte)job.MaxLevel));
            }
            finally
            {
                ActorFactory.Instance.DisposeActor(hero);
            }
        }

        [Fact]
        public void LootGeneratorFindsRealItemsAndResetsItsChance()
        {
            int saved = Player.Instance.LootChance;
            try
            {
                Player.Instance.LootChance = 0;
                List<Item> found = new List<Item>();
                // With LootChance starting at 0, 300 draws should include hits and misses. A miss
                // adds one to the chance and a hit puts it back to 0.
                for (int i = 0; i < 300; i++)
                {
                    int before = Player.Instance.LootChance;
                    Item item = ItemTypes.GenerateLoot();
                    if (item == null)
                    {
                        Assert.Equal(before + 1, Player.Instance.LootChance);
                        continue;
                    }
                    Assert.Equal(0, Player.Instance.LootChance);
                    // Generated loot must be the same instance the item registry returns for its
                    // name.
                    Assert.Same(item, ItemTypes.GetItem(item.Name));
                    Assert.NotEqual("empty", item.Name.ToLower());
                    found.Add(item);
                }
                Assert.NotEmpty(found);
                Assert.True(found.OfType<Consumable>().Select(i => i.Name).Distinct().Count() > 1, "always the same consumable");

                // the shuffle loot and stores draw from: a hundred seeds give (nearly) a hundred orders of ten
                int orders = Enumerable.Range(0, 100)
                    .Select(i => string.Join(",", UtilityCollection.ShuffleList(i / 100.0, Enumerable.Range(0, 10)))).Distinct().Count();
                // The seeds run from 0.00 to 0.99, and more than 90 of them must give distinct
                // orders of 0 through 9.
                Assert.True(orders > 90, orders + " orders");
            }
            finally
            {
                Player.Instance.LootChance = saved;
            }
        }
    }
}
