using LootGrinder.Graphics.UI;
using LootGrinder.Graphics.UI.Screens;
using LootGrinder.Logic;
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

        [Fact]
        public void TitleExitQuits()
        {
            UIManager.Instance.ChangeScreen(ScreenType.TITLE);
            game.Press(Buttons.A);
            Assert.IsType<TitleScreen>(UIManager.Instance.CurrentScreen);

            game.Press(Buttons.DPadDown);
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);

            Assert.True(LogicCore.Instance.KillSwitch);
            LogicCore.Instance.KillSwitch = false;
        }
    }
}
