 /*
  * Owns the game's one active screen and the one fading out, along with shared drawing resources:
  * a sprite batch, a 1x1 white texture, a general sprite sheet and four fonts. LoadContent must
  * run before any screen change, because it creates the two song content managers that each change
  * swaps, and it ends by opening the title screen. A change keeps the old screen as lastScreen for
  * 500 ms. Update counts that timer down and then uninitializes and unloads the old screen, while
  * Draw renders both screens with opposite fade values. Gamepad events hooked in Initialize go to
  * whichever screen is current.
  */
 using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LootGrinder.Logic.Audio;
using LootGrinder.Graphics.Effects;
using LootGrinder.Logic.Input;
using LootGrinder.Logic.World;
using LootGrinder.Graphics.UI.Screens;
using LootGrinder.Utility;

namespace LootGrinder.Graphics.UI
{
    /// <summary>Represents the UI Manger singleton.
    /// N.B. Contains logic updating the contained Screen -- therefore
    /// GameScreen must call Upate within it's Update
    /// </summary>
    public sealed class UIManager
    {
        /// <summary>
        /// Length of a screen transition in milliseconds. ChangeScreen and LoadScreen load it into
        /// timer, and Draw turns the remaining time into fade values.
        /// </summary>
        const int SHIFT_TRANSITION = 500;
        /// <summary>
        /// Seconds over which an active song is faded to zero volume when the screen changes.
        /// </summary>
        const double SONG_FADE_TIME = 1.25d;

        SpriteBatch spriteBatch;

        /// <summary>
        /// The screen that receives updates and input. lastScreen is only drawn while the
        /// transition timer runs, and is then disposed.
        /// </summary>
        Screen currentScreen;
        Screen lastScreen;
        /// <summary>
        /// Two content managers rooted at the audio folder. They swap on each change, so the
        /// outgoing screen's song can keep playing while it fades and the incoming screen loads
        /// into an emptied manager.
        /// </summary>
        ContentManager currentScreenSongContent;
        ContentManager lastScreenSongContent;

        /// <summary>
        /// Milliseconds left in the current transition; zero means no outgoing screen is waiting to
        /// be disposed.
        /// </summary>
        int timer;

        Texture2D blankTexture;
        Texture2D generalTexture;
        /// <summary>
        /// Filled in LoadContent in the order 16, 18, 20, 48 and indexed by casting FontType to
        /// int, so the enum order must match this load order.
        /// </summary>
        List<SpriteFont> fonts = new List<SpriteFont>();

        /// <summary>
        /// Built by the static initializer through the private constructor, giving one instance;
        /// graphics resources stay null until LoadContent is called.
        /// </summary>
        static readonly UIManager instance = new UIManager();
        Color textShadow;

        /// <summary>Singleton Instance</summary>
        public static UIManager Instance
        {
            get { return instance; }
        }
        
        UIManager()
        {
            lastScreen = null;
            timer = 0;
            // Black at alpha 220. DrawTextWithShadow keeps only its RGB and takes the alpha from
            // the text color instead.
            textShadow = new Color(0, 0, 0, 220);
        }

        /// <summary>Initializes non-graphical assets and handlers.
        /// Use this for EXACTLY that purpose (OnEnabled, etc.)
        /// </summary>
        public void Initialize()
        {
            //Forwards gamepad input events to the current screen
            InputManager.Instance.OnGamePadEvent += new GamePadEvent(OnGamePadEvent);
        }

        /// <summary>
        /// Called when graphics resources need to be loaded.  Override
        /// this method to load any game-specific graphics resources.
        /// </summary>
        public void LoadContent()
        {

            //* Spritebatch *//
            spriteBatch = new SpriteBatch(DeviceManager.Instance.GraphicsDevice);

            //* 1x1 White Texture for blank rects *//
            blankTexture = new Texture2D(DeviceManager.Instance.GraphicsDevice, 1, 1);
            // A single white texel, which can be stretched and tinted to fill any rectangle with
            // one color.
            blankTexture.SetData<Color>(new Color[] { Color.White });

            generalTexture = DeviceManager.Instance.Content.Load<Texture2D>("UI/general");
            fonts.Add(DeviceManager.Instance.Content.Load<SpriteFont>("UI/Fonts/font16"));
            fonts.Add(DeviceManager.Instance.Content.Load<SpriteFont>("UI/Fonts/font18"));
            fonts.Add(DeviceManager.Instance.Content.Load<SpriteFont>("UI/Fonts/font20"));
            fonts.Add(DeviceManager.Instance.Content.Load<SpriteFont>("UI/Fonts/font48"));

            currentScreenSongContent = new ContentManager(
                DeviceManager.Instance.Content.ServiceProvider, 
                "Content\\Audio\\");
            lastScreenSongContent = new ContentManager(
                DeviceManager.Instance.Content.ServiceProvider,
                "Content\\Audio\\");


            // Must come last, since ChangeScreen unloads and swaps the song content managers
            // created just above.
            ChangeScreen(ScreenType.TITLE);
        }

        /// <summary>Get current screen</summary>
        public Screen CurrentScreen
        {
            get
            {
                return currentScreen;
            }
        }

        /// <summary>For song caching</summary>
        public ContentManager CurrentScreenSongContent
        {
            get { return currentScreenSongContent; }
        }

        /// <summary>For song caching</summary>
        public ContentManager LastScreenSongContent
        {
            get { return lastScreenSongContent; }
        }

        /// <summary>
        /// Manages center display screen(s), and triggers (timed)
        /// schedulers.  Intended to be call as many times per second,
        /// Once per update cycle (INTELLIGENCE + FRAME RATE).
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (currentScreen != null)
            {
                currentScreen.Update(gameTime);
            }

            // Counts down by frame time, and the tick that reaches zero clamps it and disposes the
            // outgoing screen. With 16 ms frames, 500 ms takes 32 updates: the 32nd brings it to
            // -12, which is set to 0.
            if (timer > 0)
            {
                timer -= gameTime.ElapsedGameTime.Milliseconds;
                if (timer <= 0)
                {
                    timer = 0;
                    if (lastScreen != null)
                    {
                        lastScreen.Uninitialize();
                        lastScreen.Unload();
                        lastScreen = null;
                    }
                }
            }
        }//Update

        /// <summary>
        /// Draws the Display Screen behind the scene
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            try
            {
                if (lastScreen != null)
                {
                    // The outgoing screen is drawn first, beneath the new one, with a value
                    // falling from 0.5 to 0 as timer runs from 500 to 0.
                    lastScreen.Draw(gameTime, spriteBatch, timer / 1000f);
                }
                if (currentScreen != null)
                {
                    // The incoming value rises from 0 to 2 over the transition, e.g. (500 - 300) /
                    // 250 = 0.8 when 300 ms remain. Outside a transition timer is 0, so it stays
                    // at 2.
                    currentScreen.Draw(gameTime, spriteBatch,
                        (SHIFT_TRANSITION - timer) / 250f);
                }
            }
            catch (Exception ex)
            {
                // Any drawing exception is written to the console and swallowed, so a failing
                // screen doesn't end the draw loop.
                Console.WriteLine(ex);
            }
        }//Draw

        /// <summary>
        /// Changes the current screen.
        /// </summary>
        public void ChangeScreen(ScreenType screenType)
        {
            ChangeScreen(screenType, null);
        }

        /// <summary>
        /// Changes the current screen and passes parameter.
        /// </summary>
        public void ChangeScreen(ScreenType screenType, object param)
        {
            // If a previous transition is still running, its outgoing screen is disposed now
            // rather than when the timer runs out, because lastScreen is about to be overwritten.
            if (lastScreen != null)
            {
                lastScreen.Uninitialize();
                lastScreen.Unload();
                lastScreen = null;
            }

            if (currentScreen != null)
            {
                SoundManager.Instance.ClearSoundData();
                currentScreen.UnloadAudio();
            }

            // A playing song is faded out and its content stays loaded in the manager that becomes
            // lastScreenSongContent. With no song, the current manager is emptied at once.
            if (SoundManager.Instance.IsSongActive)
            {
                SoundManager.Instance.FadeSong(0, TimeSpan.FromSeconds(SONG_FADE_TIME));
            }
            else
            {
                currentScreenSongContent.Unload();
            }
            
            SoundManager.Instance.ClearSongData();

            //Swap song content managers
            ContentManager temp = lastScreenSongContent;
            // The manager from two changes ago is unloaded and reused for the new screen, while
            // the one just used moves to the last slot, so a fading song's assets survive one more
            // change.
            lastScreenSongContent = currentScreenSongContent;

            lastScreen = currentScreen;
            timer = SHIFT_TRANSITION;
            temp.Unload();
            currentScreenSongContent = temp;
            // Initialize and Load run before the method returns, so the new screen is ready on the
            // next Update.
            currentScreen = CreateScreen(screenType, param);
            currentScreen.Initialize();
            currentScreen.Load();
        }//ChangeScreen
        /// <summary>
        /// Swaps in a screen built by the caller. It doesn't touch audio or the song managers and
        /// doesn't call Initialize or Load on the screen, so the caller must prepare it. The old
        /// current screen still fades out over 500 ms.
        /// </summary>
        public void ChangeScreen(Screen screen)
        {
            if (lastScreen != null)
            {
                lastScreen.Uninitialize();
                lastScreen.Unload();
                lastScreen = null;
            }

            lastScreen = currentScreen;
            timer = SHIFT_TRANSITION;
            currentScreen = screen;
        }

        /// <summary>
        /// Maps a ScreenType to a new, unloaded screen. Only BATTLE reads param, casting it to
        /// WorldTypes; other types ignore it, and an unlisted type throws NotImplementedException.
        /// </summary>
        public Screen CreateScreen(ScreenType screenType, object param)
        {
            switch (screenType)
            {
                case ScreenType.BATTLE:
                    return new BattleScreen((WorldTypes)param);
                case ScreenType.GAMEOVER:
                    return new GameOverScreen();
                case ScreenType.MAIN:
                    return new MainScreen();
                case ScreenType.TITLE:
                    return new TitleScreen();
                case ScreenType.NEWGAME:
                    return new NewGameScreen();
                case ScreenType.LOADGAME:
                    return new LoadGameScreen();
                case ScreenType.ERROR:
                    return new ErrorScreen();
                case ScreenType.CREDITS:
                    return new CreditsScreen();
                case ScreenType.CODE:
                    return new CodeScreen();
                case ScreenType.STRETCH:
                    return new StretchScreen();
                default:
                    throw new NotImplementedException("Unable to change to current screen " + screenType);
            }
        }

        /// <summary>Create a loading screen that loads the next screen.</summary>
        public void LoadScreen(ScreenType screenType, object param)
        {
            // Same sequence as ChangeScreen, except that the new current screen is a LoadingScreen
            // handed the target type and param.
            if (lastScreen != null)
            {
                lastScreen.Uninitialize();
                lastScreen.Unload();
                lastScreen = null;
            }

            if (currentScreen != null)
            {
                SoundManager.Instance.ClearSoundData();
                currentScreen.UnloadAudio();
            }

            if (SoundManager.Instance.IsSongActive)
            {
                SoundManager.Instance.FadeSong(0, TimeSpan.FromSeconds(SONG_FADE_TIME));
            }
            else
            {
                currentScreenSongContent.Unload();
            }

            SoundManager.Instance.ClearSongData();

            //Swap song content managers
            ContentManager temp = lastScreenSongContent;
            lastScreenSongContent = currentScreenSongContent;

            lastScreen = currentScreen;
            timer = SHIFT_TRANSITION;
            temp.Unload();
            currentScreenSongContent = temp;
            currentScreen = new LoadingScreen(screenType, param);
            currentScreen.Initialize();
            currentScreen.Load();
        }//LoadScreen

        public SpriteFont GetFont(FontType fnt)
        {
            // Throws if called before LoadContent, because the list is empty until then.
            return fonts[(int)fnt];
        }


        /// <summary>
        /// Helper for drawing text with drop shadow
        /// </summary>
        public void DrawTextWithShadow(SpriteBatch spriteBatch, string text, Vector2 position, FontType font, Color color)
        {
            // Shadow offset in pixels: 3, or 5 for FONT_48.
            int shadowDisplacement = 3;
            if (font == FontType.FONT_48)
            {
                shadowDisplacement = 5;
            }
            // The shadow takes the text color's alpha, so a faded text color fades its shadow too.
            Color shadowColor = new Color((int)textShadow.R, (int)textShadow.G,
                (int)textShadow.B, (int)color.A);
            SpriteFont renderFont = fonts[(int)font];
            // Four shadow copies, shifted left, right, down and up, form an outline. The real text
            // is drawn last so it sits on top.
            spriteBatch.DrawString(renderFont, text,
                new Vector2(position.X - shadowDisplacement, position.Y),
                shadowColor);

            spriteBatch.DrawString(renderFont, text,
                new Vector2(position.X + shadowDisplacement, position.Y),
                shadowColor);

            spriteBatch.DrawString(renderFont, text,
                new Vector2(position.X, position.Y + shadowDisplacement),
                shadowColor);

            spriteBatch.DrawString(renderFont, text,
                new Vector2(position.X, position.Y - shadowDisplacement),
                shadowColor);

            spriteBatch.DrawString(renderFont, text, position, color);
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public Texture2D BlankTexture
        {
            get { return blankTexture; }
        }

        public Texture2D GeneralTexture
        {
            get { return generalTexture; }
        }

        public void DrawArrow(SpriteBatch spriteBatch, Vector2 position, Color color)
        {
            // Cuts a 50x68 region from the general sheet. The origin (0, 28) makes position mark
            // the point 28 pixels down the region's left edge, drawn at scale 1 with no rotation.
            spriteBatch.Draw(generalTexture, position,
                new Rectangle(354, 434, 50, 68), color, 0.0f,
                    new Vector2(0, 28), 1.0f,
                    SpriteEffects.None, 0.0f);
        }

        public void OnGamePadEvent(GamePadState gamepadstate)
        {
            // Ignored while no screen exists, e.g. before LoadContent opens the title screen.
            if (this.currentScreen != null)
                this.currentScreen.OnGamePadEvent(gamepadstate);

        }
    }//UIManager
}//LootGrinder.Graphics.UI
