using System;
using System.IO;
using System.Linq;
using LootGrinder.Graphics.UI;
using LootGrinder.Graphics.UI.Screens;
using LootGrinder.Logic;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Tasklets.Tasks;
using LootGrinder.Logic.World;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LootGrinder.Tests
{
    /// <summary>
    /// One running game per test process (its singletons are static), stepped frame by frame.
    /// The gamepad's stand-in is the call InputManager makes for a pad: UIManager.OnGamePadEvent.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public Base Game { get; private set; }
        public string SaveFolder { get; private set; }

        public GameFixture()
        {
            // A fresh temporary folder per process, so the tests never read or overwrite a real
            // save.
            SaveFolder = Path.Combine(Path.GetTempPath(), "lootgrinder-tests-" + Guid.NewGuid().ToString("N"));
            // Set before Base is made, so the game's save path resolves into the temporary folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveFolder);
            Game = new Base();
            // One frame to let the game initialise before any test drives it.
            Game.RunOneFrame();
        }

        /// <summary>Runs n frames of the real game loop (33 ms of game time each).</summary>
        public void Frames(int n)
        {
            for (int i = 0; i < n; i++)
                Game.RunOneFrame();
        }

        /// <summary>Lets the screen's input timer run out, presses the buttons once, then runs a few frames.</summary>
        public void Press(params Buttons[] buttons)
        {
            // 25 frames is about 825 ms, longer than the input timers this file waits out.
            Frames(25);
            // All buttons are ORed into one pad state, so they arrive as a single event.
            Buttons all = 0;
            foreach (Buttons b in buttons)
                all |= b;
            UIManager.Instance.OnGamePadEvent(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, all));
            Frames(3);
        }

        /// <summary>Runs frames until the condition holds; false if it never does within max frames.</summary>
        public bool RunUntil(Func<bool> condition, int max)
        {
            for (int i = 0; i < max; i++)
            {
                if (condition())
                    return true;
                Game.RunOneFrame();
            }
            // The condition is checked once more after the last frame, so at most max frames run.
            return condition();
        }

        /// <summary>A fresh party through the game's NEWGAME screen (as LOADGAME -> New Game starts one), up to MAIN.</summary>
        public void NewGame(int maxFrames = 100)
        {
            // The characters are loaded before NEWGAME so it starts a fresh party.
            LogicCore.Instance.LoadCharacters();
            UIManager.Instance.ChangeScreen(ScreenType.NEWGAME);
            Assert.True(RunUntil(() => UIManager.Instance.CurrentScreen is MainScreen, maxFrames));
        }

        /// <summary>
        /// A fresh party (FirstTimer kit, 5 small potions) from NEWGAME, then a Field battle until it is enabled;
        /// optionally with full gauges (a hero is ready at once) and sleeping monsters (they do not act).
        /// </summary>
        public BattleScreen StartFieldBattle(Action setup, bool fullGauges, bool sleepingMonsters)
        {
            NewGame();
            setup?.Invoke();

            // MAIN -> Grind, then Field (the Grind cursor remembers the last area, so the battle is asked for directly).
            // MAIN ignores input for its first 1200 ms; its MAIN tiles place the heroes when drawn, so their
            // 800 ms fade ends before the battle places them.
            Frames(15);
            Press(Buttons.A);
            // 30 frames is about 990 ms, past the heroes' 800 ms fade.
            Frames(30);
            UIManager.Instance.ChangeScreen(ScreenType.BATTLE, WorldTypes.FIELD);
            BattleScreen battle = Assert.IsType<BattleScreen>(UIManager.Instance.CurrentScreen);
            Assert.Equal(WorldTypes.FIELD, BattleManager.Instance.WorldType);
            Assert.True(RunUntil(() => BattleManager.Instance.Enabled, 100));

            if (fullGauges)
            {
                foreach (HeroActor h in Player.Instance.Heroes)
                    h.GetATB().Position = 250;
            }
            if (sleepingMonsters)
            {
                foreach (MonsterActor m in BattleManager.Instance.Monsters)
                    m.GetStatus().InflictStatus(StatusType.SLEEP, 0);
            }
            return battle;
        }

        /// <summary>Runs frames until the damage tasklets (delayed points bounces) are done; false if they never are.</summary>
        public bool Settle()
        {
            // Caps the wait at 150 frames, about 5 s of game time.
            return RunUntil(() => !TaskletManager.Instance.Tasklets.Any(t => t is TaskletPointsBounce || t is TaskletDelay), 150);
        }

        /// <summary>The hero's weapon (the hand that is not bare).</summary>
        public static Weapon HandWeapon(HeroActor hero)
        {
            Weapon right = hero.GetEquipment().RightHand as Weapon;
            // Falls back to the left hand, which must then be a Weapon or the cast throws.
            return right != null && right.WeaponCat != Weapon.WeaponType.EMPTY ? right : (Weapon)hero.GetEquipment().LeftHand;
        }

        public void Dispose()
        {
            Game.Dispose();
            // Removes the temporary save folder and everything in it.
            if (Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
