using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using LootGrinder.Graphics;
using LootGrinder.Graphics.UI;
using LootGrinder.Logic;

namespace LootGrinder
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Base : Game
    {
        public static String VERSION = "1.04.2";

        public Base()
        {
            // 333333 ticks of 100 ns is 33.3 ms, so Update is targeted at about 30 calls per
            // second.
            this.TargetElapsedTime = TimeSpan.FromTicks(333333);

            // Set up the device
            DeviceManager dm = new DeviceManager(this);
            // Trial status is read here and read again on every activation.
            DeviceManager.Instance.TrialMode = Guide.IsTrialMode;

            this.Components.Add(new GamerServicesComponent(this));
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Device setup runs first, then logic, then graphics. base.Initialize comes last
            // because it initializes the components and then calls LoadContent, so
            // GraphicsCore.LoadContent runs only after every core is initialized.
            DeviceManager.Instance.Initialize();
            LogicCore.Instance.Initialize();
            GraphicsCore.Instance.Initialize();

            base.Initialize();
        }

        protected override void LoadContent()
        {
            GraphicsCore.Instance.LoadContent();
            base.LoadContent();
        }


        protected override void UnloadContent()
        {
            DeviceManager.Instance.Content.Unload();
            base.UnloadContent();
        }
        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Components, including the gamer services component, are updated before the game's
            // own logic.
            base.Update(gameTime);

            // Exit if kill switch is open
            if (LogicCore.Instance.KillSwitch)
                this.Exit();

            try
            {
                LogicCore.Instance.Update(gameTime);
                GraphicsCore.Instance.Update(gameTime);
            }
            catch (Exception)
            {
                // Any exception from either core is swallowed and the error screen is shown. The
                // type check keeps a failure that repeats every frame from switching to the error
                // screen again each time.
                if (!(UIManager.Instance.CurrentScreen is Graphics.UI.Screens.ErrorScreen))
                    UIManager.Instance.ChangeScreen(ScreenType.ERROR);
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            try
            {
                GraphicsCore.Instance.Draw(gameTime);
            }
            catch (Exception)
            {
                if (!(UIManager.Instance.CurrentScreen is Graphics.UI.Screens.ErrorScreen))
                    UIManager.Instance.ChangeScreen(ScreenType.ERROR);
            }
            // Outside the try, so components are still drawn when GraphicsCore.Draw throws.
            base.Draw(gameTime);
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            base.OnExiting(sender, args);
        }

        protected override void OnActivated(object sender, EventArgs args)
        {
            // Transient state is restored before the base handler runs; the success result is not
            // used.
            this.DeserializeTransient();
            base.OnActivated(sender, args);
            DeviceManager.Instance.TrialMode = Guide.IsTrialMode;
        }

        protected override void OnDeactivated(object sender, EventArgs args)
        {
            // Transient state is saved before the base handler runs.
            this.SerializeTransient();
            base.OnDeactivated(sender, args);
        }

        private void SerializeTransient()
        {
            LogicCore.Instance.SerializeTransient();
            GraphicsCore.Instance.SerializeTransient();
        }

        private bool DeserializeTransient()
        {
            // Stops at the first failure, so graphics state is not restored when logic state fails
            // to load.
            if (!LogicCore.Instance.DeserializeTransient())
                return false;

            if (!GraphicsCore.Instance.DeserializeTransient())
                return false;

            return true;
        }
    }
}
