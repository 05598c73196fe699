/*
 * Sets up the game's graphics device for a fixed 800 by 480 full-screen back buffer and makes it
 * reachable through a static Instance that the constructor assigns, so Instance returns the most
 * recently constructed manager. The constructor also takes the game's content manager, pointing it
 * at the Content folder, and the game's component collection, which AddGameComponent later appends
 * to. Screen and render sizes both start at the phone constants, and the half-size properties use
 * integer division.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace LootGrinder
{
    public sealed class DeviceManager : GraphicsDeviceManager
    {
        // this is the width and height of the XNA screen (a phone)
        public const int PHONE_WIDTH = 800;
        public const int PHONE_HEIGHT = 480;
        /// <summary>
        /// Integer division; both phone dimensions are even, so the halves come out exactly as 400
        /// and 240.
        /// </summary>
        public const int HALF_PHONE_WIDTH = (PHONE_WIDTH / 2);
        public const int HALF_PHONE_HEIGHT = (PHONE_HEIGHT / 2);
        public const int MAX_TRIAL_LEVEL = 7;

        /// <summary>
        /// Assigned only in the constructor, so Instance is null until a DeviceManager has been
        /// built.
        /// </summary>
        private static DeviceManager instance;

        // members
        private ContentManager content;
        private int screenWidth;
        private int screenHeight;

        // game rendering and stuff
        private int renderScreenWidth;
        private int renderScreenHeight;
        /// <summary>
        /// Starts as the default rectangle and is set back to Rectangle.Empty by Initialize; other
        /// code replaces it through RenderRect.
        /// </summary>
        private Rectangle renderRect;
        private GameComponentCollection gameComponents;

        // are we in trial mode?
        private bool trialMode;

        // singleton
        public static DeviceManager Instance { get { return instance; } }

        // members
        public ContentManager Content { get { return content; } }
        public bool TrialMode { get { return trialMode; } set { trialMode = value; } }
        public bool HasSaveData { get; set; }

        public int ScreenWidth { get { return screenWidth; } }
        public int ScreenHeight { get { return screenHeight; } }
        public int HalfScreenWidth { get { return (screenWidth / 2); } }
        public int HalfScreenHeight { get { return (screenHeight / 2); } }

        public int RenderScreenWidth { get { return renderScreenWidth; } }
        public int RenderScreenHeight { get { return renderScreenHeight; } }
        public int HalfRenderScreenWidth { get { return (renderScreenWidth / 2); } }
        public int HalfRenderScreenHeight { get { return (renderScreenHeight / 2); } }

        public Rectangle RenderRect { get { return renderRect; } set { renderRect = value; } }

        // constructor
        public DeviceManager(Game game) : base(game)
        {
            instance = this;

            // set resolution/device stuff
            this.screenWidth = PHONE_WIDTH;
            this.screenHeight = PHONE_HEIGHT;
            this.renderScreenWidth = PHONE_WIDTH;
            this.renderScreenHeight = PHONE_HEIGHT;
            // The back buffer follows the render size rather than the screen size, though both are
            // 800 by 480 here.
            this.PreferredBackBufferWidth = this.renderScreenWidth;
            this.PreferredBackBufferHeight = this.renderScreenHeight;
            this.IsFullScreen = true;

            // set content directory
            this.content = game.Content;
            this.content.RootDirectory = "Content";

            // Kept so AddGameComponent can register components without holding a reference to the
            // Game.
            this.gameComponents = game.Components;
        }

        // methods
        public void Initialize()
        {
            this.renderRect = Rectangle.Empty;
        }

        public void AddGameComponent(IGameComponent component)
        {
            this.gameComponents.Add(component);
        }
    }
}
