using System.Reflection;
using LootGrinder.Graphics.UI;
using LootGrinder.Graphics.UI.Screens;
using LootGrinder.Logic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LootGrinder.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture game;

        public StartTests(GameFixture game)
        {
            this.game = game;
        }

        // The start shows the logo, then the title with its menu; Back there quits.
        [Fact]
        public void StartShowsLogoThenTitleAndBackQuits()
        {
            UIManager.Instance.ChangeScreen(ScreenType.TITLE);
            TitleScreen title = Assert.IsType<TitleScreen>(UIManager.Instance.CurrentScreen);

            // The logo appears within 5 frames, is still shown 30 frames later, and the title
            // follows within 120.
            Assert.True(game.RunUntil(() => SubScreen(title) == "LOGO", 5));
            game.Frames(30);
            Assert.Equal("LOGO", SubScreen(title));
            Assert.True(game.RunUntil(() => SubScreen(title) == "TITLE", 120));

            PressUntilKillSwitch(Buttons.Back);
        }

        // EXIT in the title menu quits.
        [Fact]
        public void TitleExitQuits()
        {
            UIManager.Instance.ChangeScreen(ScreenType.TITLE);
            game.Press(Buttons.A);
            TitleScreen title = Assert.IsType<TitleScreen>(UIManager.Instance.CurrentScreen);
            Assert.Equal("TITLE", SubScreen(title));

            // Two steps down from PLAY reach EXIT, one past CREDITS.
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.DPadDown);
            PressUntilKillSwitch(Buttons.A);
        }

        private static string SubScreen(TitleScreen title)
        {
            // If the private field is renamed, GetField returns null and this throws a
            // NullReferenceException.
            return typeof(TitleScreen).GetField("subScreen", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(title).ToString();
        }

        /// <summary>
        /// Presses once and runs frames only until the KillSwitch is set, then sets it back before Base.Update
        /// could act on it, so the shared game keeps running.
        /// </summary>
        private void PressUntilKillSwitch(Buttons button)
        {
            game.Frames(25);
            UIManager.Instance.OnGamePadEvent(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, button));
            bool quit = game.RunUntil(() => LogicCore.Instance.KillSwitch, 5);
            // It is cleared before asserting, so a failed assert still leaves the shared game
            // running.
            LogicCore.Instance.KillSwitch = false;
            Assert.True(quit);
        }
    }
}
