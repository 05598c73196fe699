/*
 * Runs an eight-slot code entry panel driven by the pad. Each slot holds an index into CHARACTERS,
 * and Draw shows the character at that index, highlighting the slot under cursorIndex. Update only
 * counts inputTimer down. OnGamePadEvent ignores the pad until the timer reaches zero, then
 * handles at most one input and rearms the timer, so a held button or stick repeats at a fixed
 * pace.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using LootGrinder.Logic.Audio;

namespace LootGrinder.Graphics.UI.Screens
{
    /// <summary>
    /// Lets the player enter a code with the pad: up/down change a character, left/right move,
    /// A enters the code, B or Back return to MAIN. Every code is answered as not valid.
    /// </summary>
    public class CodeScreen : Screen
    {
        /// <summary>
        /// Milliseconds between repeats of a held direction, a little under five steps a second.
        /// </summary>
        private const int INPUT_TIMER_INTERVAL = 210;
        private const int CODE_LENGTH = 8;
        private const int SLOT_WIDTH = 40;
        private const string CHARACTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        private int inputTimer;
        /// <summary>
        /// Character indices, one per slot, all 0 at first, so the code starts out showing as eight
        /// A's.
        /// </summary>
        private int[] code = new int[CODE_LENGTH];
        private string message = "";

        public CodeScreen() : base() { }

        public override void Initialize()
        {
            // The pad is ignored for the first half second after Initialize.
            inputTimer = 500;

            cursorIndex = 0;
            for (int i = 0; i < CODE_LENGTH; i++)
            {
                // Slot x is 400 - 8*40/2 + i*40, so the slots run from 240 to 520, 40 pixels
                // apart, centred on x 400.
                cursorLocations.Add(new Vector2(400 - (CODE_LENGTH * SLOT_WIDTH) / 2 + i * SLOT_WIDTH, 200));
            }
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

            // All four channels carry masterAlpha, so a fade darkens the colour as well as
            // lowering its alpha.
            Color color = new Color(masterAlpha, masterAlpha, masterAlpha, masterAlpha);
            Color selectedColor = Color.Yellow * masterAlpha;

            spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(100, 65), new Rectangle(0, 67, 600, 350), color);

            DrawCentered(spriteBatch, "Enter Code", 110, FontType.FONT_20, color);

            for (int i = 0; i < CODE_LENGTH; i++)
            {
                UIManager.Instance.DrawTextWithShadow(spriteBatch, CHARACTERS[code[i]].ToString(), cursorLocations[i],
                    FontType.FONT_20, i == cursorIndex ? selectedColor : color);
            }

            DrawCentered(spriteBatch, "Up / Down: change     Left / Right: move", 280, FontType.DEFAULT, color);
            DrawCentered(spriteBatch, "A: enter     B: back", 310, FontType.DEFAULT, color);
            DrawCentered(spriteBatch, message, 350, FontType.DEFAULT, color);

            spriteBatch.End();
        }

        public override void OnGamePadEvent(GamePadState gamepadstate)
        {
            if (inputTimer > 0)
                return;

            // Back is checked first and returns at once, so it wins over a direction pressed with
            // it. The 1500 ms timer then blocks input for 1.5 seconds.
            if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
            {
                inputTimer = 1500;
                SoundManager.Instance.PlaySound("select");
                UIManager.Instance.ChangeScreen(ScreenType.MAIN);
                return;
            }

            // Stick tilts past 0.20 count like the D-pad, and smaller tilts are ignored.
            if (gamepadstate.DPad.Left == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X < -0.20f)
            {
                inputTimer = INPUT_TIMER_INTERVAL;
                CursorUpIndex();
                return;
            }

            if (gamepadstate.DPad.Right == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X > 0.20f)
            {
                inputTimer = INPUT_TIMER_INTERVAL;
                CursorDownIndex();
                return;
            }

            if (gamepadstate.DPad.Up == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y > 0.20f)
            {
                inputTimer = INPUT_TIMER_INTERVAL;
                // Wraps the last character to the first: index 35 plus 1 is 36, and 36 % 36 is 0.
                code[cursorIndex] = (code[cursorIndex] + 1) % CHARACTERS.Length;
                SoundManager.Instance.PlaySound("select");
                return;
            }

            if (gamepadstate.DPad.Down == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y < -0.20f)
            {
                inputTimer = INPUT_TIMER_INTERVAL;
                // Adding the length first keeps the result non-negative, because C#'s % keeps the
                // sign of the left side. From 0, (0 + 36 - 1) % 36 is 35.
                code[cursorIndex] = (code[cursorIndex] + CHARACTERS.Length - 1) % CHARACTERS.Length;
                SoundManager.Instance.PlaySound("select");
                return;
            }

            if (gamepadstate.Buttons.A == ButtonState.Pressed)
            {
                inputTimer = INPUT_TIMER_INTERVAL;
                SoundManager.Instance.PlaySound("error");
                // The message stays set and is drawn under the hints on every later frame.
                message = "That code is not valid.";
            }
        }

        protected override void LoadAudio()
        {
            SoundManager.Instance.LoadSound("error", "Sounds/Interface/error", audioContent);
        }
    }
}
