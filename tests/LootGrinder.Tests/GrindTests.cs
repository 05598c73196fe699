using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LootGrinder.Graphics.UI;
using LootGrinder.Graphics.UI.Screens;
using LootGrinder.Logic;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Jobs;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Tasklets.Tasks;
using LootGrinder.Logic.World;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Xunit.Abstractions;

namespace LootGrinder.Tests
{
    /// <summary>
    /// Jobs 6 (GRIND), 8 (victory, escape, defeat) and 15 (trial limits), driven from the MAIN menu
    /// or from a battle started through the game's own screens.
    /// </summary>
    [Collection("Game")]
    public class GrindTests
    {
        private const int BATTLE_CAP = 3000;      // 100 s; the battles here end within ~600 frames

        private readonly GameFixture game;
        private readonly ITestOutputHelper output;

        public GrindTests(GameFixture game, ITestOutputHelper output)
        {
            this.game = game;
            this.output = output;
        }

        // Each of the four worlds is chosen from MAIN -> GRIND and loads its own battle;
        // its win counts towards that world's boss.
        [Theory]
        [InlineData(0, WorldTypes.FIELD, "field")]
        [InlineData(1, WorldTypes.MOUNTAIN, "mountain")]
        [InlineData(2, WorldTypes.FOREST, "forest")]
        [InlineData(3, WorldTypes.DESERT, "desert")]
        public void GrindWorldStartsItsBattleAndCountsTheWin(int cursor, WorldTypes world, string name)
        {
            StartNewGame();

            ChooseGrindArea(cursor);

            Assert.True(game.RunUntil(() => BattleManager.Instance.Loaded, 100));
            Assert.IsType<BattleScreen>(UIManager.Instance.CurrentScreen);
            Assert.Equal(world, BattleManager.Instance.WorldType);
            // The background is read through a private field, so renaming that field breaks the
            // test.
            Assert.Equal("UI/Battle/Backgrounds/" + name, LoadedBackground().Name);
            Formation formation = BattleManager.Instance.Formation;
            Assert.NotNull(formation);
            Assert.Equal(formation.Monsters.Count, BattleManager.Instance.Monsters.Count);
            // Every monster in a world's battle uses that world's first texture.
            Assert.All(BattleManager.Instance.Monsters, m => Assert.Equal(name + "1", m.Monster.TextureFile));

            KillMonsters();
            DriveBattle();

            Assert.IsType<MainScreen>(UIManager.Instance.CurrentScreen);
            // Only the chosen world's counter rises. The others stay at 0.
            Assert.Equal(1, WorldCounter(cursor));
            for (int other = 0; other < 4; other++)
                if (other != cursor)
                    Assert.Equal(0, WorldCounter(other));
        }

        // A boss area stays shut below 10 + 5 * level wins of its world, opens at it, and its win
        // grants the new class, its DropAlways loot and resets the counter (the next boss needs 15).
        [Theory]
        [InlineData(0, WorldTypes.DUNGEON, JobType.PEARL_WIZARD, "broadsword")]
        [InlineData(1, WorldTypes.CAVE, JobType.WARRIOR, "iron helm")]
        [InlineData(2, WorldTypes.TOWER, JobType.DIAMOND_WIZARD, "oak staff")]
        [InlineData(3, WorldTypes.TOMB, JobType.THIEF, "elixir")]
        public void BossAreaOpensAfterEnoughWinsAndGrantsClass(int world, WorldTypes boss, JobType job, string loot)
        {
            StartNewGame();
            Assert.DoesNotContain(job, Player.Instance.Inventory.Jobs);

            // 9 wins is one short of 10 at level 0, so the boss area refuses and MAIN stays.
            SetWorldCounter(world, 9);
            // Boss areas sit in the second row, at cursors 4 to 7.
            ChooseGrindArea(4 + world);
            Assert.IsType<MainScreen>(UIManager.Instance.CurrentScreen);

            SetWorldCounter(world, 10);
            // GRIND is a sub-screen of MAIN and its cursor is still on the boss area, so one A
            // enters the battle once the counter reaches 10.
            Tap(Buttons.A);
            Assert.True(game.RunUntil(() => BattleManager.Instance.Loaded, 100));
            Assert.IsType<BattleScreen>(UIManager.Instance.CurrentScreen);
            Assert.Equal(boss, BattleManager.Instance.WorldType);

            KillMonsters();
            List<string> messages = DriveBattle();

            Assert.IsType<MainScreen>(UIManager.Instance.CurrentScreen);
            Assert.Contains(job, Player.Instance.Inventory.Jobs);
            Assert.Contains(messages, m => m.StartsWith("New Usable Class: "));
            Assert.Contains(Player.Instance.Inventory.Items.Keys, i => i.Name.ToLower() == loot);
            Assert.Equal(1, WorldLevel(world));
            // The boss win resets the world counter and raises the world level to 1.
            Assert.Equal(0, WorldCounter(world));

            // Level 1 now: 14 wins are not enough (10 + 5 * 1).
            SetWorldCounter(world, 14);
            WaitForMainInput();
            Tap(Buttons.A);                 // MAIN: GRIND (cursor 0)
            game.Frames(26);
            Assert.Equal(4 + world, CursorIndex());     // GRIND keeps the boss area last chosen
            Tap(Buttons.A);
            Assert.IsType<MainScreen>(UIManager.Instance.CurrentScreen);
        }

        // A Field battle from MAIN won by attacking; the victory messages advance with A and
        // the rewards arrive: gold, experience, class points, loot, levels with higher HP/MP.
        [Fact]
        public void FieldVictoryGivesRewardsAndLevels()
        {
            StartNewGame();
            HeroActor warrior = Player.Instance.Heroes[0];
            // The job is added to the inventory before the hero changes into it.
            Player.Instance.Inventory.AddJob(JobType.WARRIOR);
            warrior.ChangeJob(JobType.WARRIOR, false);

            int goldBefore = Player.Instance.Gold;
            int itemsBefore = Player.Instance.Inventory.Items.Values.Sum(c => c);
            short[] maxHp = Player.Instance.Heroes.Select(h => h.GetAttributeHero().MaxHitPoints).ToArray();
            short[] maxMp = Player.Instance.Heroes.Select(h => h.GetAttributeHero().MaxMagicPoints).ToArray();

            ChooseGrindArea(0);
            Assert.True(game.RunUntil(() => BattleManager.Instance.Loaded, 100));
            Assert.IsType<BattleScreen>(UIManager.Instance.CurrentScreen);
            int goldSum = BattleManager.Instance.Monsters.Sum(m => m.Monster.GoldPieces);
            int expSum = BattleManager.Instance.Monsters.Sum(m => m.Monster.Experience);
            int jobPoints = BattleManager.Instance.Formation.JobPoints;
            // Weakened so that each attack that hits fells its monster (keeps the battle short).
            foreach (MonsterActor monster in BattleManager.Instance.Monsters)
                monster.GetAttributeMonster().CurrentHitPoints = 1;

            List<int> shown = new List<int>();
            int mostAtOnce;
            List<string> messages = DriveBattle(shown, out mostAtOnce);
            output.WriteLine(string.Join(" | ", messages));

            Assert.IsType<MainScreen>(UIManager.Instance.CurrentScreen);
            int victory = messages.IndexOf("Victory!");
            Assert.True(victory >= 0, "no Victory! message");
            List<string> after = messages.Skip(victory).ToList();

            // One message at a time, and A advanced each well before its own timer (>= 1500 ms = 45 frames) ran out.
            Assert.Equal(1, mostAtOnce);
            for (int i = victory; i < messages.Count; i++)
                Assert.True(shown[i] < 40, messages[i] + " shown " + shown[i] + " frames");

            int gained = Player.Instance.Gold - goldBefore;
            int itemsGained = Player.Instance.Inventory.Items.Values.Sum(c => c) - itemsBefore;
            Assert.Contains("Gold Pieces: " + gained, after);
            Assert.Contains("Experience Points: " + expSum + "!", after);
            Assert.Contains("Class Points: " + jobPoints + "!", after);
            Assert.Equal(after.Count(m => m.StartsWith("Loot Found: ")), itemsGained);
            // The loot generator's find trades gold for the item: x1.5 with it, x2.75 without.
            Assert.True(gained == (int)(goldSum * 1.5f) || gained == (int)(goldSum * 2.75f), "gold " + gained + " of " + goldSum);
            // The x1.5 branch means an item was found.
            if (gained == (int)(goldSum * 1.5f))
                Assert.True(itemsGained >= 1);

            // All class points go to the warrior's current job.
            Assert.Equal(jobPoints, warrior.CurrentJob.CurrentExperience);
            for (int i = 0; i < 4; i++)
            {
                HeroActor hero = Player.Instance.Heroes[i];
                // Dead heroes are skipped for the XP and level checks.
                if (hero.GetAttributeHero().IsDead)
                    continue;
                Assert.Equal(expSum, hero.CurrentXP);
                Assert.Equal(2, hero.Level);
                Assert.Contains(hero.Name + " gained a level!", after);
                Assert.True(hero.GetAttributeHero().MaxHitPoints > maxHp[i]);
                Assert.True(hero.GetAttributeHero().MaxMagicPoints > maxMp[i]);
            }
            Assert.Equal(1, Player.Instance.FieldCounter);
        }

        // Run from every hero ends the battle without rewards and returns to MAIN.
        [Fact]
        public void RunEscapesToMain()
        {
            StartNewGame();
            int gold = Player.Instance.Gold;
            StartBattle(WorldTypes.FIELD);

            BattleScreen battle = (BattleScreen)UIManager.Instance.CurrentScreen;
            int frames = 0;
            while (!(UIManager.Instance.CurrentScreen is MainScreen) && frames < BATTLE_CAP)
            {
                HeroActor ready = battle.CurrentReadyHero;
                // Input is sent only to a ready hero and not while the battle is ending.
                if (ready != null && !BattleManager.Instance.Ending)
                {
                    game.Frames(12);                    // the action menu opens (240 ms)
                    PressNow(Buttons.DPadLeft);         // Attack -> wraps to Run
                    game.Frames(8);
                    PressNow(Buttons.A);
                    // Adds the 12 + 8 frames just run to the cap count.
                    frames += 20;
                }
                game.Frames(1);
                frames++;
            }
            output.WriteLine("escape frames: " + frames);

            Assert.IsType<MainScreen>(UIManager.Instance.CurrentScreen);
            // Every hero ran, and nobody gained gold, wins or XP.
            Assert.All(Player.Instance.Heroes, h => Assert.True(h.RanAway));
            Assert.Equal(gold, Player.Instance.Gold);
            Assert.Equal(0, Player.Instance.FieldCounter);
            Assert.All(Player.Instance.Heroes, h => Assert.Equal(0, h.CurrentXP));
        }

        // When every hero falls, GAMEOVER shows; any button goes to the title.
        [Fact]
        public void DefeatShowsGameOverThenTitle()
        {
            StartNewGame();
            StartBattle(WorldTypes.FIELD);
            // Three heroes fall through the game's own damage call; the monsters fell the last one (1 HP).
            for (int i = 1; i < 4; i++)
            {
                var attributes = Player.Instance.Heroes[i].GetAttributeHero();
                // The game's own damage call is used so the three heroes are properly marked dead.
                attributes.ChangeHitPoints((short)-attributes.CurrentHitPoints);
            }
            Player.Instance.Heroes[0].GetAttributeHero().CurrentHitPoints = 1;

            Assert.True(game.RunUntil(() => UIManager.Instance.CurrentScreen is GameOverScreen, BATTLE_CAP));
            Assert.All(Player.Instance.Heroes, h => Assert.True(h.GetAttributeHero().IsDead));

            // 40 frames is about 1320 ms, past GAMEOVER's 1200 ms input timer.
            game.Frames(40);                            // its input timer (1200 ms)
            PressNow(Buttons.B);
            Assert.IsType<TitleScreen>(UIManager.Instance.CurrentScreen);
        }

        // In trial no experience once the party's average level passes 7; the full version gives it.
        [Theory]
        [InlineData(true, 7, true)]
        [InlineData(true, 8, false)]
        [InlineData(false, 8, true)]
        public void TrialStopsExperiencePastAverageLevel7(bool trial, byte level, bool expGiven)
        {
            StartNewGame();
            try
            {
                if (!trial)
                {
                    Guide.IsTrialMode = false;
                    DeviceManager.Instance.TrialMode = false;
                }
                Assert.Equal(trial, DeviceManager.Instance.TrialMode);
                foreach (HeroActor hero in Player.Instance.Heroes)
                    hero.Level = level;
                // The average rounds down. At level 8, (9 + 8 + 8 + 8) / 4 = 33 / 4 = 8.
                Player.Instance.Heroes[0].Level = (byte)(level + 1);    // average still rounds down to level

                StartBattle(WorldTypes.FIELD);
                int expSum = BattleManager.Instance.Monsters.Sum(m => m.Monster.Experience);
                KillMonsters();
                List<string> messages = DriveBattle();

                Assert.IsType<MainScreen>(UIManager.Instance.CurrentScreen);
                Assert.All(Player.Instance.Heroes, h => Assert.Equal(expGiven ? expSum : 0, h.CurrentXP));
                Assert.Equal(!expGiven, messages.Contains("Max Level reached for Trial Mode!"));
                Assert.Equal(expGiven, messages.Contains("Experience Points: " + expSum + "!"));
            }
            finally
            {
                // Trial mode is restored for later tests even if an assertion fails.
                Guide.IsTrialMode = true;
                DeviceManager.Instance.TrialMode = true;
            }
        }

        #region Helpers

        /// <summary>A fresh party through the game's NEWGAME screen, then MAIN ready for input.</summary>
        private void StartNewGame()
        {
            Guide.IsTrialMode = true;
            DeviceManager.Instance.TrialMode = true;
            // Left through MAIN, with 20 frames to let the screen change run.
            if (UIManager.Instance.CurrentScreen is BattleScreen)
            {
                // Leave a battle left over by another test the game's way, so its BattleManager is disposed.
                UIManager.Instance.ChangeScreen(ScreenType.MAIN);
                game.Frames(20);
            }
            game.NewGame();
            Assert.Equal(0, Player.Instance.Heroes.Sum(h => h.CurrentXP));
            WaitForMainInput();
        }

        private void WaitForMainInput()
        {
            Assert.True(game.RunUntil(() => UIManager.Instance.CurrentScreen is MainScreen, 200));
            // 40 frames is about 1320 ms, past the 1200 ms block.
            game.Frames(40);                            // MainScreen ignores input for 1200 ms
        }

        /// <summary>MAIN (cursor 0) -> A -> GRIND, the cursor moved onto the area (two rows of four), A.</summary>
        private void ChooseGrindArea(int area)
        {
            Assert.Equal(0, CursorIndex());
            Tap(Buttons.A);
            game.Frames(26);                            // the GRIND sub-screen's transition (800 ms)
            // The row is the cursor / 4, so one Down moves from the worlds to the boss areas.
            if (CursorIndex() / 4 != area / 4)
                Tap(Buttons.DPadDown);
            while (CursorIndex() < area)
                Tap(Buttons.DPadRight);
            while (CursorIndex() > area)
                Tap(Buttons.DPadLeft);
            Assert.Equal(area, CursorIndex());
            Tap(Buttons.A);
        }

        /// <summary>Lets a screen's 210 ms input timer run out, then presses once.</summary>
        private void Tap(Buttons button)
        {
            // 8 frames is about 264 ms, past the 210 ms input timer.
            game.Frames(8);
            PressNow(button);
            game.Frames(1);
        }

        private void StartBattle(WorldTypes world)
        {
            UIManager.Instance.ChangeScreen(ScreenType.BATTLE, world);
            // The battle is expected to be loaded straight after ChangeScreen, with no frames run.
            Assert.True(BattleManager.Instance.Loaded);
            Assert.IsType<BattleScreen>(UIManager.Instance.CurrentScreen);
        }

        private static void KillMonsters()
        {
            foreach (MonsterActor monster in BattleManager.Instance.Monsters)
                monster.GetAttributeMonster().CurrentHitPoints = 0;
        }

        private List<string> DriveBattle()
        {
            int mostAtOnce;
            return DriveBattle(new List<int>(), out mostAtOnce);
        }

        /// <summary>
        /// Sends A every 10 frames (attack a monster, or advance a message) until the battle has left for
        /// MAIN or GAMEOVER. Returns the dialog texts in the order they showed, with the frames each showed
        /// and the most victory-sequence dialogs shown at once.
        /// </summary>
        private List<string> DriveBattle(List<int> framesShown, out int mostAtOnce)
        {
            List<string> messages = new List<string>();
            // Keyed by tasklet instance, so a dialog is recorded once however many frames it
            // shows.
            Dictionary<Tasklet, int> index = new Dictionary<Tasklet, int>();
            mostAtOnce = 0;
            int frame = 0;
            for (; frame < BATTLE_CAP; frame++)
            {
                Screen screen = UIManager.Instance.CurrentScreen;
                if (screen is MainScreen || screen is GameOverScreen || screen is ErrorScreen)
                    break;
                game.Frames(1);
                List<TaskletDialog> dialogs = TaskletManager.Instance.Tasklets.OfType<TaskletDialog>().ToList();
                foreach (TaskletDialog dialog in dialogs)
                {
                    if (!index.ContainsKey(dialog))
                    {
                        index[dialog] = messages.Count;
                        messages.Add(DialogText(dialog));
                        framesShown.Add(0);
                    }
                    framesShown[index[dialog]]++;
                }
                int victory = messages.IndexOf("Victory!");
                if (victory >= 0)
                    mostAtOnce = Math.Max(mostAtOnce, dialogs.Count(d => index[d] >= victory));
                // A is sent on every tenth frame.
                if (frame % 10 == 9)
                    PressNow(Buttons.A);
            }
            output.WriteLine("battle frames: " + frame);
            // Ending on the ErrorScreen, rather than MAIN or GAMEOVER, fails the test.
            Assert.IsNotType<ErrorScreen>(UIManager.Instance.CurrentScreen);
            return messages;
        }

        private static void PressNow(Buttons button)
        {
            UIManager.Instance.OnGamePadEvent(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, button));
        }

        /// <summary>The dialog's first line, read through its own Write.</summary>
        private static string DialogText(TaskletDialog dialog)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(stream);
                dialog.Write(writer);
                writer.Flush();
                stream.Position = 0;
                // Reads the dialog's first string as Write laid it down, as a length-prefixed
                // string.
                return new BinaryReader(stream).ReadString();
            }
        }

        private static int CursorIndex()
        {
            // The private field is looked up by name, so renaming "cursorIndex" breaks these
            // helpers.
            FieldInfo field = typeof(Screen).GetField("cursorIndex", BindingFlags.NonPublic | BindingFlags.Instance);
            return (int)field.GetValue(UIManager.Instance.CurrentScreen);
        }

        private static Texture2D LoadedBackground()
        {
            FieldInfo field = typeof(BattleManager).GetField("background", BindingFlags.NonPublic | BindingFlags.Instance);
            return (Texture2D)field.GetValue(BattleManager.Instance);
        }

        private static int WorldCounter(int world)
        {
            Player p = Player.Instance;
            // The array order (field, mountain, forest, desert) matches GRIND cursors 0 to 3.
            return new int[] { p.FieldCounter, p.MountainCounter, p.ForestCounter, p.DesertCounter }[world];
        }

        private static int WorldLevel(int world)
        {
            Player p = Player.Instance;
            return new int[] { p.FieldLevel, p.MountainLevel, p.ForestLevel, p.DesertLevel }[world];
        }

        private static void SetWorldCounter(int world, short value)
        {
            Player p = Player.Instance;
            switch (world)
            {
                case 0: p.FieldCounter = value; break;
                case 1: p.MountainCounter = value; break;
                case 2: p.ForestCounter = value; break;
                case 3: p.DesertCounter = value; break;
            }
        }

        #endregion Helpers
    }
}
