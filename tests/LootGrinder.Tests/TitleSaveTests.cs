using System;
using System.IO;
using System.Linq;
using System.Reflection;
using LootGrinder.Graphics.UI;
using LootGrinder.Graphics.UI.Screens;
using LootGrinder.Logic;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Input;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Tasklets.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LootGrinder.Tests
{
    /// <summary>
    /// Title → PLAY (first run, with a save, damaged save), CREDITS, MAIN → SAVE (full and trial), ErrorScreen.
    /// </summary>
    [Collection("Game")]
    public class TitleSaveTests : IDisposable
    {
        /// <summary>
        /// These are all six files a full save writes; the full-version save test checks each one.
        /// </summary>
        private static readonly string[] SaveFiles =
            { "version.dat", "actors.dat", "player.dat", "inventory.dat", "heroes.dat", "settings.dat" };

        private readonly GameFixture game;
        private readonly string saveDir;

        public TitleSaveTests(GameFixture game)
        {
            this.game = game;
            this.saveDir = Path.Combine(game.SaveFolder, "Loot Grinder Save");
        }

        /// <summary>Leaves the shared game as started: no save on disk, full frame, trial, no controlling pad.</summary>
        public void Dispose()
        {
            DeleteSave();
            DeviceManager.Instance.RenderRect = Rectangle.Empty;
            Guide.IsTrialMode = true;
            DeviceManager.Instance.TrialMode = true;
            // null removes the controlling pad that the trial test sets.
            ControllingPlayer.SetValue(InputManager.Instance, null);
        }

        // Title → PLAY with no save: calibration, a new game (fresh party, FirstTimer kit, monsters), MAIN.
        [Fact]
        public void FirstRunPlayCalibratesAndStartsNewGame()
        {
            DeleteSave();
            LogicCore.Instance.LoadCharacters();
            // Setting gold first means Gold == 0 below can only come from the new game.
            Player.Instance.ChangeGold(777);   // left over from an earlier game in this run

            TitleMenu();
            game.Press(Buttons.A);             // PLAY
            // With no save, PLAY goes to calibration (StretchScreen) before MAIN.
            Assert.True(game.RunUntil(() => UIManager.Instance.CurrentScreen is StretchScreen, 10));

            game.Press(Buttons.A);             // accept the view
            Assert.True(game.RunUntil(() => UIManager.Instance.CurrentScreen is MainScreen, 10));

            Player p = Player.Instance;
            Assert.Equal(0, p.Gold);
            Assert.Equal(FormationPositions.BACK, p.Formation);
            Assert.Equal("staff", p.Heroes[0].GetEquipment().RightHand.Name.ToLower());
            Assert.Equal("gladius", p.Heroes[1].GetEquipment().LeftHand.Name.ToLower());
            Assert.Equal("cloak", p.Heroes[3].GetEquipment().Body.Name.ToLower());
            // The starting kit's only inventory entry is 5 small potions.
            Assert.Equal(5, p.Inventory.Items[ItemTypes.GetItem("small potion")]);
            Assert.Single(p.Inventory.Items);
            Assert.All(p.Heroes, h => Assert.Equal(1, h.Level));
            Assert.NotEmpty(Beastiary.Monsters);
        }

        // Title → PLAY with a save → LOADGAME shows the saved heroes; Load resumes the saved game
        // (gold, inventory, formation, areas, levels, equipment, actor ids), even after playing on in this run.
        [Fact]
        public void LoadResumesTheSavedGame()
        {
            NewGame();
            Player p = Player.Instance;
            p.ChangeGold(1234);
            p.Inventory.AddItem(ItemTypes.GetItem("elixir"), 2);
            p.Formation = FormationPositions.FRONT;
            p.FieldCounter = 7;
            p.FieldLevel = 1;
            p.DesertCounter = 3;
            p.Heroes[2].Level = 6;
            p.Heroes[3].GetEquipment().EquipArmor(ItemTypes.GetItem("leather cap") as Armor);
            // Actor ids are kept so the load can be shown to restore these exact ids.
            ushort[] savedIds = p.Heroes.Select(h => h.ActorID).ToArray();
            StorageDeviceManager.Instance.SaveGame();

            // play on: a new game in this run, with other gold and items
            NewGame();
            p.ChangeGold(50);
            p.Inventory.AddItem(ItemTypes.GetItem("tonic"), 3);
            p.Heroes[0].GetEquipment().EquipArmor(ItemTypes.GetItem("leather cap") as Armor);
            Assert.NotEqual(savedIds, p.Heroes.Select(h => h.ActorID).ToArray());

            TitleMenu();
            game.Press(Buttons.A);             // PLAY
            Assert.True(game.RunUntil(() => UIManager.Instance.CurrentScreen is LoadGameScreen, 10));
            LoadGameScreen load = (LoadGameScreen)UIManager.Instance.CurrentScreen;
            Assert.Equal(4, load.Heroes.Count);
            Assert.Equal(6, load.Heroes[2].Level);
            // LOADGAME reads the saved heroes, level and name included, before anything is loaded.
            Assert.Equal("P4", load.Heroes[3].Name);

            game.Press(Buttons.A);             // Load
            Assert.True(game.RunUntil(() => UIManager.Instance.CurrentScreen is MainScreen, 10));
            // The frames let LOADGAME dispose its own heroes before factory lookups are checked.
            game.Frames(20);                   // LOADGAME's own heroes are disposed

            Assert.Equal(1234, p.Gold);
            Assert.Equal(5, p.Inventory.Items[ItemTypes.GetItem("small potion")]);
            Assert.Equal(2, p.Inventory.Items[ItemTypes.GetItem("elixir")]);
            Assert.False(p.Inventory.Items.ContainsKey(ItemTypes.GetItem("tonic")));
            Assert.Equal(FormationPositions.FRONT, p.Formation);
            Assert.Equal(7, p.FieldCounter);
            Assert.Equal(1, p.FieldLevel);
            Assert.Equal(3, p.DesertCounter);
            Assert.Equal(6, p.Heroes[2].Level);
            Assert.Equal("leather cap", p.Heroes[3].GetEquipment().HeadGear.Name.ToLower());
            // Hero 3's starting Rod survives next to the saved cap. Hero 0's cap from the second
            // game does not.
            Assert.Equal("rod", p.Heroes[3].GetEquipment().RightHand.Name.ToLower());
            Assert.Null(p.Heroes[0].GetEquipment().HeadGear);
            Assert.Equal(savedIds, p.Heroes.Select(h => h.ActorID).ToArray());
            // Each loaded hero is registered in ActorFactory under its saved id.
            Assert.All(p.Heroes, h => Assert.Same(h, ActorFactory.Instance.GetActor(h.ActorID)));
        }

        // On LOADGAME, Back returns to the title, and New Game starts over with a fresh party.
        [Fact]
        public void LoadGameBackReturnsAndNewGameStartsOver()
        {
            NewGame();
            Player.Instance.ChangeGold(900);
            Player.Instance.Heroes[0].Level = 4;
            StorageDeviceManager.Instance.SaveGame();

            TitleMenu();
            game.Press(Buttons.A);             // PLAY
            Assert.True(game.RunUntil(() => UIManager.Instance.CurrentScreen is LoadGameScreen, 10));
            game.Press(Buttons.Back);
            Assert.IsType<TitleScreen>(UIManager.Instance.CurrentScreen);

            // Back leaves the title at its logo again, so one A skips it.
            game.Press(Buttons.A);             // skip the logo
            game.Press(Buttons.A);             // PLAY
            Assert.True(game.RunUntil(() => UIManager.Instance.CurrentScreen is LoadGameScreen, 10));
            game.Press(Buttons.DPadRight);
            game.Press(Buttons.A);             // New Game
            Assert.True(game.RunUntil(() => UIManager.Instance.CurrentScreen is MainScreen, 10));

            Assert.Equal(0, Player.Instance.Gold);
            Assert.Equal(1, Player.Instance.Heroes[0].Level);
            Assert.Equal(5, Player.Instance.Inventory.Items[ItemTypes.GetItem("small potion")]);
            // New Game leaves the earlier save on disk.
            Assert.True(File.Exists(Path.Combine(saveDir, "heroes.dat")));   // the save is kept until overwritten
        }

        // A damaged save fails into a new game with its message (player.dat: at Load), or into the
        // first-run path (heroes.dat: already at Title → PLAY); the damaged save is removed, nothing crashes.
        [Theory]
        [InlineData("player.dat")]
        [InlineData("heroes.dat")]
        public void DamagedSaveStartsANewGame(string damaged)
        {
            NewGame();
            Player.Instance.ChangeGold(300);
            StorageDeviceManager.Instance.SaveGame();
            string path = Path.Combine(saveDir, damaged);
            byte[] bytes = File.ReadAllBytes(path);
            // The file is cut to half its length.
            File.WriteAllBytes(path, bytes.Take(bytes.Length / 2).ToArray());
            // Any pending info dialog is cleared, so only a dialog raised by this load is found
            // below.
            TaskletManager.Instance.ClearCurrentInfoDialog();

            TitleMenu();
            game.Press(Buttons.A);             // PLAY
            // Damage to heroes.dat is caught at PLAY and takes the first-run path. Damage to
            // player.dat shows only at Load.
            if (damaged == "heroes.dat")
            {
                Assert.True(game.RunUntil(() => UIManager.Instance.CurrentScreen is StretchScreen, 10));
                game.Press(Buttons.A);
            }
            else
            {
                Assert.True(game.RunUntil(() => UIManager.Instance.CurrentScreen is LoadGameScreen, 10));
                game.Press(Buttons.A);         // Load
            }
            Assert.True(game.RunUntil(() => UIManager.Instance.CurrentScreen is MainScreen, 10));
            // Only the player.dat case shows the loading error dialog.
            Assert.Equal(damaged == "player.dat", TaskletManager.Instance.Tasklets.OfType<TaskletDialog>()
                .Any(d => DialogText(d).Contains("error occurred while loading")));

            Assert.Equal(0, Player.Instance.Gold);
            Assert.Equal(5, Player.Instance.Inventory.Items[ItemTypes.GetItem("small potion")]);
            Assert.False(File.Exists(path));
            // heroes.dat is gone in both cases, so the next PLAY takes the first-run path.
            Assert.False(File.Exists(Path.Combine(saveDir, "heroes.dat")));
        }

        // Title → CREDITS, and B returns to the title.
        [Fact]
        public void CreditsAndBack()
        {
            TitleMenu();
            // One step down from PLAY is CREDITS.
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);
            Assert.IsType<CreditsScreen>(UIManager.Instance.CurrentScreen);
            game.Press(Buttons.B);
            Assert.IsType<TitleScreen>(UIManager.Instance.CurrentScreen);
        }

        // Full version: MAIN → SAVE → Save → Yes writes the six files; Code opens CodeScreen, an unknown
        // code is not valid, B returns to MAIN; Reset view calibrates and returns to MAIN with the new RenderRect.
        [Fact]
        public void SaveCodeAndResetViewInFullVersion()
        {
            // Both trial flags are cleared, and Dispose sets them back to trial.
            Guide.IsTrialMode = false;
            DeviceManager.Instance.TrialMode = false;
            NewGame();
            // The save is deleted after NewGame, so the files checked below come only from this
            // Save.
            DeleteSave();
            Player.Instance.ChangeGold(4321);
            MainScreen main = WaitForMain();

            game.Press(Buttons.DPadLeft);  // tile 5: SAVE
            game.Press(Buttons.A);
            Assert.Equal(MainScreen.SubScreen.SAVE, SubScreen(main));
            game.Press(Buttons.A);         // Save
            game.Press(Buttons.A);         // Yes
            Assert.Equal(MainScreen.SubScreen.MAIN, SubScreen(main));
            Assert.All(SaveFiles, f => Assert.True(File.Exists(Path.Combine(saveDir, f)), f));
            using (BinaryReader r = new BinaryReader(File.OpenRead(Path.Combine(saveDir, "player.dat"))))
                Assert.Equal(4321, r.ReadInt32());

            // The cursor stays on tile 5, so a single A reopens SAVE.
            game.Press(Buttons.A);         // SAVE again (the cursor stays on its tile)
            Assert.Equal(MainScreen.SubScreen.SAVE, SubScreen(main));
            Assert.Equal(4, main.LoadedHeroes.Count);   // the saved heroes are shown
            game.Press(Buttons.DPadRight); // Code
            game.Press(Buttons.A);
            CodeScreen code = Assert.IsType<CodeScreen>(UIManager.Instance.CurrentScreen);
            // With no other input, one A enters AAAAAAAA.
            game.Press(Buttons.A);         // enter AAAAAAAA
            Assert.Equal("That code is not valid.", Field<string>(code, "message"));
            game.Press(Buttons.B);
            main = Assert.IsType<MainScreen>(UIManager.Instance.CurrentScreen);

            // Starting from Empty makes the calibrated rectangle depend only on the render size.
            // Coming back from CodeScreen, MAIN must settle again.
            DeviceManager.Instance.RenderRect = Rectangle.Empty;
            WaitForMain();
            game.Press(Buttons.DPadLeft);  // tile 5: SAVE
            game.Press(Buttons.A);
            game.Press(Buttons.DPadLeft);  // Reset view
            game.Press(Buttons.A);
            StretchScreen stretch = Assert.IsType<StretchScreen>(UIManager.Instance.CurrentScreen);
            Assert.True(stretch.ReturnToMain);
            // One step shrinks the frame by 5 at each side and 3 at top and bottom: 1280 wide
            // becomes 5, w − 10.
            game.Press(Buttons.DPadDown);  // shrink the frame by one step
            game.Press(Buttons.A);
            Assert.IsType<MainScreen>(UIManager.Instance.CurrentScreen);
            int w = DeviceManager.Instance.RenderScreenWidth, h = DeviceManager.Instance.RenderScreenHeight;
            Assert.Equal(new Rectangle(5, 3, w - 10, h - 6), DeviceManager.Instance.RenderRect);
            game.Frames(10);               // frames are drawn into it without error
            Assert.IsType<MainScreen>(UIManager.Instance.CurrentScreen);
        }

        // Trial: MAIN → SAVE shows the TRIAL sub-screen; "purchase" buys nothing and leaves the game in
        // trial; No returns to MAIN; nothing is saved.
        [Fact]
        public void SaveInTrialShowsTrialScreen()
        {
            Guide.IsTrialMode = true;
            DeviceManager.Instance.TrialMode = true;
            NewGame();
            DeleteSave();
            MainScreen main = WaitForMain();
            // The pad's stand-in calls OnGamePadEvent directly; InputManager would first have made pad One the
            // controlling player (the purchase asks for it), so do what it does; Dispose undoes it.
            ControllingPlayer.SetValue(InputManager.Instance, (PlayerIndex?)PlayerIndex.One);
            game.Press(Buttons.DPadLeft);  // tile 5: SAVE
            game.Press(Buttons.A);
            Assert.Equal(MainScreen.SubScreen.TRIAL, SubScreen(main));

            game.Press(Buttons.A);         // Yes, purchase
            game.Frames(125);              // past the screen's next trial re-check (every 4 s)
            // TrialMode still being true after the re-check shows the purchase changed nothing.
            Assert.True(DeviceManager.Instance.TrialMode);
            Assert.Equal(MainScreen.SubScreen.TRIAL, SubScreen(main));

            game.Press(Buttons.DPadRight); // No
            game.Press(Buttons.A);
            Assert.Equal(MainScreen.SubScreen.MAIN, SubScreen(main));
            // Nothing saved means no folder, or an empty one.
            Assert.False(Directory.Exists(saveDir) && Directory.EnumerateFiles(saveDir).Any());
        }

        // An exception in a screen's Update or in a Draw shows the ErrorScreen; a button returns to the title.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ExceptionShowsErrorScreenThenTitle(bool inUpdate)
        {
            UIManager.Instance.ChangeScreen(ScreenType.TITLE);
            // The title gets two frames before the fault is injected.
            game.Frames(2);
            if (inUpdate)
                UIManager.Instance.ChangeScreen(new ThrowingScreen());
            else
                TaskletManager.Instance.AddTasklet(new ThrowingTasklet());
            // Either kind of exception must bring up the ErrorScreen within 3 frames.
            Assert.True(game.RunUntil(() => UIManager.Instance.CurrentScreen is ErrorScreen, 3));

            game.Frames(20);
            game.Press(Buttons.A);
            Assert.IsType<TitleScreen>(UIManager.Instance.CurrentScreen);
            // The title still shows 3 frames later, so the error is not raised again.
            game.Frames(3);
            Assert.IsType<TitleScreen>(UIManager.Instance.CurrentScreen);
        }

        private class ThrowingScreen : Screen
        {
            public override void Load() { }
            public override void Update(GameTime gameTime) { throw new InvalidOperationException("test"); }
            public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, float masterAlpha) { }
            public override void OnGamePadEvent(GamePadState gamepadstate) { }
            protected override void LoadAudio() { }
        }

        private class ThrowingTasklet : Tasklet
        {
            /// <summary>
            /// The flag makes Draw throw only on its first call.
            /// </summary>
            private bool thrown;
            public override bool Update(GameTime gameTime) { return thrown; }
            public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
            {
                if (thrown)
                    return;
                thrown = true;
                throw new InvalidOperationException("test");
            }
            public override void Write(BinaryWriter writer) { }
            public override void Read(BinaryReader reader) { }
        }

        // ---- helpers ----

        private static readonly FieldInfo ControllingPlayer =
            typeof(InputManager).GetField("controllingPlayer", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>The title screen's menu, past the logo.</summary>
        private void TitleMenu()
        {
            UIManager.Instance.ChangeScreen(ScreenType.TITLE);
            game.Press(Buttons.A);
            Assert.IsType<TitleScreen>(UIManager.Instance.CurrentScreen);
        }

        /// <summary>A new game through NewGameScreen (as LOADGAME → New Game does), on the chosen save device.</summary>
        private void NewGame()
        {
            // If no device was chosen, the shared device is used, so SaveGame has somewhere to
            // write.
            if (StorageDeviceManager.Instance.SaveDevice == null)
                StorageDeviceManager.Instance.SaveDevice = StorageDeviceManager.Instance.SharedSaveDevice;
            game.NewGame(5);
        }

        /// <summary>Runs until MAIN's opening transition is over and it takes input.</summary>
        private MainScreen WaitForMain()
        {
            MainScreen main = Assert.IsType<MainScreen>(UIManager.Instance.CurrentScreen);
            // Presses are only sent after both timers reach 0 and MAIN is the sub-screen.
            Assert.True(game.RunUntil(() => Field<int>(main, "timer") <= 0 && Field<int>(main, "inputTimer") <= 0
                && SubScreen(main) == MainScreen.SubScreen.MAIN, 120));
            return main;
        }

        private void DeleteSave()
        {
            if (Directory.Exists(saveDir))
                Directory.Delete(saveDir, true);
        }

        private static MainScreen.SubScreen SubScreen(MainScreen main)
        {
            return Field<MainScreen.SubScreen>(main, "currentSubScreen");
        }

        private static string DialogText(TaskletDialog dialog)
        {
            return Field<string>(dialog, "text1") + " " + Field<string>(dialog, "text2");
        }

        private static T Field<T>(object obj, string name)
        {
            // A renamed field makes GetField return null, and this throws NullReferenceException.
            return (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }
    }
}
