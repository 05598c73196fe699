/*
 * Shows a fading panel with a centered two-line error message and sends the player back to the
 * title screen when a gamepad button is pressed. Initialize arms a 1200 ms input delay and Update
 * counts it down. OnGamePadEvent ignores buttons until the delay has run out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using LootGrinder.Graphics.UI.Widgets;

namespace LootGrinder.Graphics.UI.Screens {
    public class ErrorScreen : Screen {
        private Texture2D shop;
        private int inputTimer;
        private TouchSpot acceptButton = new TouchSpot(new Rectangle(334, 295, 125, 50));

        public ErrorScreen() : base() {
        }

        public override void Initialize() {
            // The input delay is in milliseconds and is reset on each Initialize, so a press that
            // arrives as the screen opens does not dismiss it at once.
            inputTimer = 1200;
            base.Initialize();
        }

        public override void Load() {
            shop = content.Load<Texture2D>("Main\\shop");
            ChangeLoadPercent(100);
        }

        public override void Update(GameTime gameTime) {
            if(inputTimer > 0) inputTimer -= gameTime.ElapsedGameTime.Milliseconds;
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, float masterAlpha) {
            spriteBatch.Begin();
            // All four channels scale with masterAlpha, so the panel and the text fade together;
            // at 0.5 everything draws at half color and half alpha.
            Color fadecolor = new Color(masterAlpha, masterAlpha, masterAlpha, masterAlpha);

            // X,Y (top left),  W x H
            spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(100, 40),
                             new Rectangle(0, 478 - 411, 600, 350), 
                             fadecolor
                             );

            // The panel is drawn at X 100 with width 600, so its center is 400 (100 + 600 / 2).
            // Each line starts half its measured width left of that center, so a 300-pixel line
            // starts at 250.
            int centerX = 400;
            SpriteFont message_font = UIManager.Instance.GetFont(FontType.DEFAULT);
            string errorMessage = "An error occurred and we";
            Vector2 errorMeasure = message_font.MeasureString(errorMessage);
            UIManager.Instance.DrawTextWithShadow(spriteBatch, errorMessage, 
                                                  new Vector2(centerX - (errorMeasure.X / 2), 200), 
                                                  FontType.DEFAULT, fadecolor);
            errorMessage = "had to exit the game.";
            errorMeasure = message_font.MeasureString(errorMessage);
            UIManager.Instance.DrawTextWithShadow(spriteBatch, errorMessage, 
                                                  new Vector2(centerX - (errorMeasure.X / 2), 235),
                                                  FontType.DEFAULT, fadecolor);
            spriteBatch.End();
        }

        public override void OnGamePadEvent(GamePadState gamepadstate) {
            // Any of the four face buttons, Start or Back leaves the screen, but only once the
            // timer is zero or below.
            if(inputTimer <= 0 && (gamepadstate.Buttons.A == ButtonState.Pressed || 
                gamepadstate.Buttons.B == ButtonState.Pressed ||
                gamepadstate.Buttons.X == ButtonState.Pressed ||
                gamepadstate.Buttons.Y == ButtonState.Pressed ||
                gamepadstate.Buttons.Start == ButtonState.Pressed || 
                gamepadstate.Buttons.Back == ButtonState.Pressed
                )) {
                UIManager.Instance.ChangeScreen(ScreenType.TITLE);
            }
        }

        protected override void LoadAudio() {
        }
    }
}
