/*
 * Runs the title sequence: a brief blank frame, then a logo for 3.2 seconds, then the title menu
 * over cycling battle backgrounds. Update moves between these stages on a millisecond timer, and
 * Draw renders whichever stage is current, cross-fading out the previous background.
 * OnGamePadEvent is gated by inputTimer, so a held button acts once per interval. On the menu it
 * moves a three-entry cursor or acts on Play, Credits or Exit. Play prompts for a storage device,
 * waiting for its DeviceSelected event if none is set yet. It then opens the load-game screen when
 * saved heroes exist, or the stretch screen otherwise.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;
using MS = Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using EasyStorage;

using LootGrinder.Utility;
using LootGrinder.Logic;
using LootGrinder.Logic.Audio;
using LootGrinder.Logic.Events;
using LootGrinder.Graphics.Effects;

using LootGrinder.Logic.Actors;

namespace LootGrinder.Graphics.UI.Screens
{
    public class TitleScreen : Screen
    {
        /// <summary>
        /// Values match cursorIndex and the order of the three cursorLocations added in Initialize.
        /// </summary>
        private enum CursorID
        {
            UNKNOWN = -1,
            PLAY = 0,
            CREDITS = 1,
            EXIT = 2
        }

        // Animation flow constants
        private const int INPUT_TIMER_INTERVAL = 300;
        /// <summary>
        /// Only 5 ms, so the blank stage lasts about one frame before the logo appears.
        /// </summary>
        private const int SHIFT_BLANK_TO_LOGO = 5;
        /// <summary>
        /// Logo time in ms before the menu shows; a Start, A or B press cuts it short.
        /// </summary>
        private const int SHIFT_LOGO_TO_TITLE = 3200;
        /// <summary>
        /// How long, in ms, each menu background stays before a new one is picked.
        /// </summary>
        private const int SHIFT_BACKGROUND = 2400;
        /// <summary>
        /// Fade-out length in ms for the previous background. It is shorter than SHIFT_BACKGROUND,
        /// so each fade ends before the next switch.
        /// </summary>
        private const int SHIFT_BACKGROUNDOUT = 1200;

        // Title screen enums
        private enum SubScreen
        {
            BLANK,
            LOGO,
            TITLE
        };

        // Textures
        private Texture2D[] backgrounds = new Texture2D[4];
        private Texture2D logo;
        private Texture2D title;

        // Variables
        private int timer;
        /// <summary>
        /// oldBackgroundIndex is -1 until the first switch, which tells Draw there is nothing to
        /// fade out.
        /// </summary>
        private int backgroundIndex, oldBackgroundIndex;
        private int oldTimer;
        /// <summary>
        /// Milliseconds left before gamepad input is accepted again. Update counts it down, and it
        /// can pass below zero.
        /// </summary>
        private int inputTimer;
        SubScreen subScreen;

        // LOAD GAME
        private List<HeroActor> loadedHeroes = new List<HeroActor>(4);
        /// <summary>
        /// Returns the field itself; LoadAnySaveAndGo hands this same list to the load-game screen.
        /// </summary>
        public List<HeroActor> LoadedHeroes { get { return this.loadedHeroes; } }

        // CONSTRUCTORS ////////////////////////////////////////////////////////////////////////////
        public TitleScreen() : base() { }


        // METHODS /////////////////////////////////////////////////////////////////////////////////
        public override void Initialize()
        {
            this.timer = 0;
            this.subScreen = SubScreen.BLANK;
            this.backgroundIndex = UtilityMath.RandomInt(0, 3);
            this.oldBackgroundIndex = -1;
            this.oldTimer = 0;
            // Input is ignored for the first 500 ms of this screen.
            this.inputTimer = 500;

            this.cursorIndex = 0;
            // Cursor positions for PLAY, CREDITS and EXIT, in CursorID order; cursorIndex selects
            // among them.
            this.cursorLocations.Add(new Vector2(460, 305));
            this.cursorLocations.Add(new Vector2(460, 355));
            this.cursorLocations.Add(new Vector2(460, 410));

            base.Initialize();
        }

        public override void Load()
        {
            // Load the backgrounds
            this.backgrounds[0] = this.content.Load<Texture2D>("Battle\\Backgrounds\\field");
            this.backgrounds[1] = this.content.Load<Texture2D>("Battle\\Backgrounds\\mountain");
            this.backgrounds[2] = this.content.Load<Texture2D>("Battle\\Backgrounds\\forest");
            this.backgrounds[3] = this.content.Load<Texture2D>("Battle\\Backgrounds\\desert");
            
            // Load the logo and title textures
            this.logo = this.content.Load<Texture2D>("Title\\logo");
            this.title = this.content.Load<Texture2D>("Title\\titleXbox");

            // Load the audio
            this.LoadAudio();

            // All content above is loaded synchronously, so the screen reports itself fully loaded
            // here.
            this.ChangeLoadPercent(100);

            SoundManager.Instance.CancelFade(FadeCancelOptions.Source);
            // Plays the song registered as "theme" by LoadAudio just above.
            SoundManager.Instance.PlaySong("theme");
        }
            

        /// <summary>
        /// Both timers add the milliseconds part of each frame's elapsed time. At the 33 ms step
        /// set in Base, the logo holds for about 97 frames (3200 / 33).
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Decrease the input timer
            if (this.inputTimer > 0)
                this.inputTimer -= gameTime.ElapsedGameTime.Milliseconds;

            // General timer
            this.timer += gameTime.ElapsedGameTime.Milliseconds;

            // Each stage change resets timer to zero, so every SHIFT constant measures time from
            // the start of the current stage.
            switch (this.subScreen)
            {
                case SubScreen.BLANK:
                    if (this.timer >= SHIFT_BLANK_TO_LOGO)
                    {
                        this.timer = 0;
                        this.subScreen = SubScreen.LOGO;
                    }
                    break;

                case SubScreen.LOGO:
                    if (this.timer >= SHIFT_LOGO_TO_TITLE)
                    {
                        this.timer = 0;
                        this.subScreen = SubScreen.TITLE;
                    }
                    break;

                case SubScreen.TITLE:
                default:
                    // Counted only in TITLE, and reset at each background switch, so it measures
                    // how far the current fade has run.
                    this.oldTimer += gameTime.ElapsedGameTime.Milliseconds;

                    // Update the background picture
                    if (this.timer >= SHIFT_BACKGROUND)
                    {
                        this.timer = 0;
                        this.oldTimer = 0;
                        this.oldBackgroundIndex = this.backgroundIndex;
                        // Nothing excludes the current index, so a switch can pick the same
                        // picture and fade it over itself.
                        this.backgroundIndex = UtilityMath.RandomInt(0, 3);
                    }
                    break;
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, float masterAlpha)
        {
            spriteBatch.Begin();

            // Every channel is set to masterAlpha, so the screen's sprites fade together.
            Color maskColor = new Color(masterAlpha, masterAlpha, masterAlpha, masterAlpha);
            switch (this.subScreen)
            {
                case SubScreen.BLANK:
                    // Draw blank screen
                    break;
                case SubScreen.LOGO:
                    // Draw logo screen
                    spriteBatch.Draw(this.logo, new Vector2(0, 112), maskColor);
                    break;
                case SubScreen.TITLE:
                default:
                    // Draw the background picture
                    spriteBatch.Draw(this.backgrounds[this.backgroundIndex], new Vector2(0, 0), null, maskColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);

                    // Draw the OLD background picture
                    if (this.oldTimer <= TitleScreen.SHIFT_BACKGROUNDOUT && this.oldBackgroundIndex > -1)
                    {
                        // Skipped before the first switch (index -1) and once the fade window has
                        // passed. All four channels are replaced, so this layer ignores
                        // masterAlpha; 300 ms after a switch, (1200 - 300) / 1200 = 0.75 gives 191
                        // on each channel.
                        Color oldMask = maskColor;
                        oldMask.R = oldMask.G = oldMask.B = oldMask.A = (byte)((255.0f) * ((TitleScreen.SHIFT_BACKGROUNDOUT - this.oldTimer) / (float)TitleScreen.SHIFT_BACKGROUNDOUT));
                        // Drawn after the new background in the same batch, so the old picture
                        // sits on top and fades away to reveal the new one.
                        spriteBatch.Draw(this.backgrounds[this.oldBackgroundIndex], new Vector2(0, 0), null, oldMask, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                    }

                    // Ends the background batch and opens another for the title, version text,
                    // cursor and particles.
                    spriteBatch.End();
                    spriteBatch.Begin();

                    // Fade in the title image
                    spriteBatch.Draw(this.title, new Vector2(0, 0), null, maskColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, Base.VERSION ?? "", new Vector2(660, 405), FontType.DEFAULT, maskColor);

                    // Fade in the cursor
                    DrawCursorArrow(spriteBatch, maskColor);

                    ParticleManager.Instance.DrawBaseLayer(gameTime);
                    break;
            }

            // Closes whichever batch is open: the first one, or the second one opened for the
            // title layer.
            spriteBatch.End();
        }


        //////////////////////////////////////
        /// GAMEPAD
        ////////////////////////////////////////

        /**
        * Handles gamepad events.
        */
        public override void OnGamePadEvent(GamePadState gamepadstate)
        {
            // Every branch that acts also resets inputTimer, so each press is handled once per
            // interval.
            if (this.inputTimer > 0)
                return;

            // In BLANK neither branch matches, so input is ignored until the logo shows.
            if (this.subScreen == SubScreen.LOGO)
            {
                // Skips the rest of the logo time and jumps straight to the menu.
                if (gamepadstate.Buttons.Start == ButtonState.Pressed ||
                    gamepadstate.Buttons.A == ButtonState.Pressed ||
                    gamepadstate.Buttons.B == ButtonState.Pressed)
                {
                    this.inputTimer = TitleScreen.INPUT_TIMER_INTERVAL;
                    this.timer = 0;
                    this.subScreen = SubScreen.TITLE;
                    return;
                }
            }
            else
            {
                if (this.subScreen == SubScreen.TITLE)
                {
                    // There is no return after this check, so the same button state can still move
                    // or select with the cursor below.
                    if (gamepadstate.Buttons.Back == ButtonState.Pressed)
                    {
                        this.inputTimer = TitleScreen.INPUT_TIMER_INTERVAL;
                        EventManager.Instance.QueueEvent(new KillSwitchEvent());
                    }

                    // move the cursor up
                    if ((gamepadstate.DPad.Up == ButtonState.Pressed) ||
                        (gamepadstate.ThumbSticks.Left.Y > 0.20f))
                    {
                        // Stick deflections within ±0.20 count as neither up nor down.
                        this.inputTimer = TitleScreen.INPUT_TIMER_INTERVAL;
                        this.CursorUpIndex();
                        return;
                    }

                    // move the cursor down
                    if ((gamepadstate.DPad.Down == ButtonState.Pressed) ||
                        (gamepadstate.ThumbSticks.Left.Y < -0.20f))
                    {
                        this.inputTimer = TitleScreen.INPUT_TIMER_INTERVAL;
                        this.CursorDownIndex();
                        return;
                    }

                    // select something
                    if (gamepadstate.Buttons.Start == ButtonState.Pressed ||
                        gamepadstate.Buttons.A == ButtonState.Pressed)
                    {
                        SoundManager.Instance.PlaySound("select");
                        // Blocks further input for 1.5 s after a choice.
                        this.inputTimer = 1500;
                        if (this.cursorIndex == (int)CursorID.PLAY)
                        {
                            // Called before the storage prompt, whatever the device outcome turns
                            // out to be.
                            LogicCore.Instance.LoadCharacters();
                            StorageDeviceManager.Instance.SharedSaveDevice.PromptForDevice();
                            // When no device is known yet, the Play choice resumes when
                            // DeviceSelected fires instead of now.
                            if (StorageDeviceManager.Instance.SaveDevice == null)
                            {
                                // Declared as null first so the lambda can refer to itself and
                                // unsubscribe, making it a one-shot handler.
                                System.EventHandler selected = null;
                                selected = (s, e) =>
                                    {
                                        StorageDeviceManager.Instance.SharedSaveDevice.DeviceSelected -= selected;
                                        // The event sender is stored as the chosen SaveDevice.
                                        StorageDeviceManager.Instance.SaveDevice = (SaveDevice)s;
                                        // If the player has left the title screen by now, the
                                        // device is still stored but nothing else happens.
                                        if (UIManager.Instance.CurrentScreen is TitleScreen)
                                            LoadAnySaveAndGo();
                                    };
                                StorageDeviceManager.Instance.SharedSaveDevice.DeviceSelected += selected;
                            }
                            else
                            {
                                LoadAnySaveAndGo();
                            }
                        }
                        else if (this.cursorIndex == (int)CursorID.CREDITS)
                        {
                            UIManager.Instance.ChangeScreen(ScreenType.CREDITS);
                        }
                        else if (this.cursorIndex == (int)CursorID.EXIT)
                        {
                            EventManager.Instance.QueueEvent(new KillSwitchEvent());
                        }
                        // Returns after any Start or A press, even when cursorIndex matches no
                        // entry.
                        return;
                    }
                }
            }
        }

        public void ChangeSubScreen(int screenId)
        {
            // Casts by position: 0 is BLANK, 1 is LOGO, 2 is TITLE. Any other value reaches the
            // default case in Update and Draw, which acts as TITLE, but OnGamePadEvent reacts only
            // to the exact LOGO and TITLE values.
            this.subScreen = (SubScreen)screenId;
        }

        protected override void LoadAudio()
        {
            // Loads into UIManager's current-screen song content under the name "theme" that Load
            // plays.
            SoundManager.Instance.LoadSong("theme", "Music/theme", UIManager.Instance.CurrentScreenSongContent);
        }

        protected void LoadAnySaveAndGo()
        {
            // Needs both a successful basic load and at least one entry in loadedHeroes; if either
            // fails, the player goes to the stretch screen.
            if (LogicCore.Instance.DeserializePersistentBasic() && this.loadedHeroes.Count > 0)
            {
                DeviceManager.Instance.HasSaveData = true;
                // The next line casts CurrentScreen to LoadGameScreen, so it relies on
                // ChangeScreen having made that screen current before returning.
                UIManager.Instance.ChangeScreen(ScreenType.LOADGAME);
                (UIManager.Instance.CurrentScreen as LoadGameScreen).Heroes = this.loadedHeroes;
            }
            else
            {
                UIManager.Instance.ChangeScreen(ScreenType.STRETCH);
            }
        }
    }
}
