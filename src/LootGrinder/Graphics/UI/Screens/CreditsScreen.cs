/*
 * Shows a credits panel and plays the theme song while it is open. Load loads the song first, then
 * reports loading as done and starts it. Update counts inputTimer down, and OnGamePadEvent ignores
 * the pad until the timer reaches zero, then leaves for TITLE on A, B or Back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using LootGrinder.Logic.Audio;

namespace LootGrinder.Graphics.UI.Screens
{
    /// <summary>
    /// Shows the game's name and version; A, B or Back return to TITLE.
    /// </summary>
    public class CreditsScreen : Screen
    {
        private int inputTimer;

        public CreditsScreen() : base() { }

        public override void Initialize()
        {
            // The pad is ignored for the first 500 ms after Initialize.
            inputTimer = 500;
            base.Initialize();
        }

        public override void Load()
        {
            LoadAudio();
            ChangeLoadPercent(100);

            SoundManager.Instance.CancelFade(FadeCancelOptions.Source);
            // This works only because LoadAudio has already loaded the song under the name
            // "theme".
            SoundManager.Instance.PlaySong("theme");
        }

        public override void Update(GameTime gameTime)
        {
            if (inputTimer > 0)
            {
                inputTimer -= gameTime.ElapsedGameTime.Milliseconds;
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, float masterAlpha)
        {
            spriteBatch.Begin();

            Color color = new Color(masterAlpha, masterAlpha, masterAlpha, masterAlpha);

            // The panel is a 600x350 region of GeneralTexture at (0, 67), placed at (100, 65) so
            // it spans x 100 to 700 and y 65 to 415.
            spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(100, 65), new Rectangle(0, 67, 600, 350), color);

            DrawCentered(spriteBatch, "Loot Grinder", 150, FontType.FONT_48, color);
            DrawCentered(spriteBatch, "Version " + Base.VERSION, 260, FontType.FONT_20, color);

            spriteBatch.End();
        }

        public override void OnGamePadEvent(GamePadState gamepadstate)
        {
            if (inputTimer > 0)
                return;

            if (gamepadstate.Buttons.A == ButtonState.Pressed ||
                gamepadstate.Buttons.B == ButtonState.Pressed ||
                gamepadstate.Buttons.Back == ButtonState.Pressed)
            {
                // A held button cannot act again for 1.5 seconds.
                inputTimer = 1500;
                SoundManager.Instance.PlaySound("select");
                UIManager.Instance.ChangeScreen(ScreenType.TITLE);
            }
        }

        protected override void LoadAudio()
        {
            // The song goes into the current screen's song content, not into audioContent.
            SoundManager.Instance.LoadSong("theme", "Music/theme", UIManager.Instance.CurrentScreenSongContent);
        }
    }
}
