/*
 * Shows a progress bar while another screen is created, initialized and loaded on a worker thread.
 * Load starts the worker, and each Update polls the new screen's load percentage and sizes the bar
 * from it. When the percentage reaches 100, Update makes that screen current through UIManager.
 * Uninitialize joins the worker, so leaving this screen waits for the load to end.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using LootGrinder.Logic.Events;

namespace LootGrinder.Graphics.UI.Screens
{
    public class LoadingScreen : Screen
    {
        private Texture2D background;

        private ScreenType screenToLoad;
        private Object loadParam;

        private System.Threading.Thread loadThread;
        /// <summary>
        /// Assigned by the worker thread; it stays null until CreateScreen returns, and Update
        /// skips polling until then.
        /// </summary>
        private Screen loadScreen;

        // Loading bar stuff
        private Rectangle progress;

        public String NextScreen { get; set; }


        public LoadingScreen(ScreenType screenType, Object param) : base()
        {
            this.screenToLoad = screenType;
            this.loadParam = param;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Uninitialize()
        {
            // Relies on Load having run, since loadThread is only created there.
            this.loadThread.Join();
            base.Uninitialize();
        }

        public override void Load()
        {
            this.background = this.content.Load<Texture2D>("Loading\\background");
            // This screen's own content is already loaded, so it reports itself complete before
            // starting the worker.
            this.ChangeLoadPercent(100);
            // Start loading the screen data
            this.loadThread = new System.Threading.Thread(this.LoadScreen);
            // Thread.Start takes one object, so the type and the parameter travel as a two-item
            // list that LoadScreen unpacks by position.
            List<object> p = new List<object>(2);
            p.Add(this.screenToLoad); p.Add(this.loadParam);
            this.loadThread.Start(p);
        }

        public override void Update(GameTime gameTime)
        {
            if (this.loadScreen != null)
            {
                int per = this.loadScreen.GetLoadPercentage();
                if (per > 0)
                {
                    // The full bar is 746 pixels wide, so 40 percent gives 298 (746 × 0.4 = 298.4,
                    // truncated). A percentage of zero or less keeps the old bar.
                    if (per > 100)
                        per = 100;

                    // Update the loading bar
                    this.progress = new Rectangle(31, 218, (int)(746 * ((float)per / 100.0f)), 44);

                    // Check if the screen is still loading
                    if (per >= 100)
                    {
                        // Hands over the already-loaded instance rather than a ScreenType.
                        UIManager.Instance.ChangeScreen(this.loadScreen);
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, float masterAlpha)
        {
            spriteBatch.Begin();
            Color mask = new Color(masterAlpha, masterAlpha, masterAlpha, masterAlpha);
            
            // Draw the loading bar
            spriteBatch.Draw(UIManager.Instance.BlankTexture, this.progress, null, mask);

            // Draw the background
            spriteBatch.Draw(this.background, new Vector2(0, 208), mask);
            spriteBatch.End();
        }


        //////////////////////////////////////
        /// GAMEPAD
        ////////////////////////////////////////

        /**
        * Handles gamepad events.
        */
        public override void OnGamePadEvent(Microsoft.Xna.Framework.Input.GamePadState gamepadstate)
        {
        }


        protected override void LoadAudio() { }

        protected void LoadScreen(Object pList)
        {
            List<object> p = pList as List<object>;
            this.loadScreen = UIManager.Instance.CreateScreen((ScreenType)p[0], p[1]);
            this.loadScreen.Initialize();
            this.loadScreen.Load();
        }

    }
}
