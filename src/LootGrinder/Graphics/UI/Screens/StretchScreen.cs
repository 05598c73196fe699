/*
 * Lets the player shrink the picture in steps until the white 4-pixel border at the frame's edges
 * is in view. steps is the margin count, read back from RenderRect when the screen opens. Up and
 * Down move it by one and B sets it to zero. ChangeSteps clamps it and writes the new RenderRect
 * at once. A leaves to MAIN or NEWGAME, depending on ReturnToMain.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using LootGrinder.Logic.Audio;

namespace LootGrinder.Graphics.UI.Screens
{
    /// <summary>
    /// Screen calibration: shrinks or grows DeviceManager.RenderRect, the area GraphicsCore
    /// stretches the 800x480 frame into, until the frame's edges are in view.
    /// </summary>
    public class StretchScreen : Screen
    {
        /// <summary>
        /// With 100 ms between repeats, holding a direction goes from 0 to the 16-step limit in
        /// about 1.6 seconds.
        /// </summary>
        private const int INPUT_TIMER_INTERVAL = 100;
        private const int STEP_X = 5;
        private const int STEP_Y = 3;
        /// <summary>
        /// At 16 steps the margin is 80 pixels on the left and right and 48 on the top and bottom.
        /// </summary>
        private const int MAX_STEPS = 16;
        private const int BORDER = 4;

        private int inputTimer;
        private int steps;

        /// <summary>Leave to MAIN instead of NEWGAME; set by the caller after ChangeScreen.</summary>
        public bool ReturnToMain { get; set; }

        public StretchScreen() : base() { }

        public override void Initialize()
        {
            inputTimer = 500;
            // Only X is read. A RenderRect built by ChangeSteps has X = steps * 5, so X 40 gives 8
            // steps, and Rectangle.Empty gives 0. Other values round down, so 42 gives 8.
            steps = DeviceManager.Instance.RenderRect.X / STEP_X;
            base.Initialize();
        }

        public override void Load()
        {
            LoadAudio();
            ChangeLoadPercent(100);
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
            Texture2D blank = UIManager.Instance.BlankTexture;

            // The frame's edges
            spriteBatch.Draw(blank, new Rectangle(0, 0, 800, BORDER), color);
            spriteBatch.Draw(blank, new Rectangle(0, 480 - BORDER, 800, BORDER), color);
            spriteBatch.Draw(blank, new Rectangle(0, 0, BORDER, 480), color);
            spriteBatch.Draw(blank, new Rectangle(800 - BORDER, 0, BORDER, 480), color);

            spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(100, 65), new Rectangle(0, 67, 600, 350), color);

            DrawCentered(spriteBatch, "Screen Adjustment", 120, FontType.FONT_20, color);
            DrawCentered(spriteBatch, "Fit the white border inside your screen.", 200, FontType.DEFAULT, color);
            DrawCentered(spriteBatch, "Up: grow     Down: shrink", 250, FontType.DEFAULT, color);
            DrawCentered(spriteBatch, "A: accept     B: full frame", 300, FontType.DEFAULT, color);

            spriteBatch.End();
        }

        public override void OnGamePadEvent(GamePadState gamepadstate)
        {
            if (inputTimer > 0)
                return;

            if (gamepadstate.DPad.Up == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y > 0.20f)
            {
                inputTimer = INPUT_TIMER_INTERVAL;
                // Fewer steps means a smaller margin, so Up grows the picture and Down shrinks it.
                ChangeSteps(steps - 1);
                return;
            }

            if (gamepadstate.DPad.Down == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y < -0.20f)
            {
                inputTimer = INPUT_TIMER_INTERVAL;
                ChangeSteps(steps + 1);
                return;
            }

            if (gamepadstate.Buttons.B == ButtonState.Pressed)
            {
                inputTimer = INPUT_TIMER_INTERVAL;
                // Zero steps restores the full frame.
                ChangeSteps(0);
                return;
            }

            if (gamepadstate.Buttons.A == ButtonState.Pressed)
            {
                inputTimer = 1500;
                SoundManager.Instance.PlaySound("select");
                UIManager.Instance.ChangeScreen(ReturnToMain ? ScreenType.MAIN : ScreenType.NEWGAME);
            }
        }

        protected override void LoadAudio()
        {
        }

        /// <summary>Sets the margin in steps (0 is the full frame) and applies it to RenderRect.</summary>
        private void ChangeSteps(int newSteps)
        {
            // The clamp keeps steps between 0 and 16. The select sound plays even when a press at
            // a limit leaves the value unchanged.
            steps = MathHelper.Clamp(newSteps, 0, MAX_STEPS);
            SoundManager.Instance.PlaySound("select");

            if (steps == 0)
            {
                // Zero is stored as Rectangle.Empty, not as a full-size rectangle.
                DeviceManager.Instance.RenderRect = Rectangle.Empty;
            }
            else
            {
                // The margin is cut from both sides of each axis. With 4 steps and a 1280x720
                // render screen, the rectangle is (20, 12, 1240, 696).
                DeviceManager.Instance.RenderRect = new Rectangle(steps * STEP_X, steps * STEP_Y,
                    DeviceManager.Instance.RenderScreenWidth - 2 * steps * STEP_X,
                    DeviceManager.Instance.RenderScreenHeight - 2 * steps * STEP_Y);
            }
        }
    }
}
