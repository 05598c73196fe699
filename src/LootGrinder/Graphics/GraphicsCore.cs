/*
 * Owns the sprite batch and an offscreen render target sized to the phone resolution, and drives
 * the graphics side of each frame. Initialize creates the render target and sets up the UI,
 * particle and camera singletons, and LoadContent creates the sprite batch. Both must run before
 * Draw, which uses both fields. Update advances the camera only while the logic core is not
 * paused, but always advances UI and particles. Draw renders battle, UI and tasklets either
 * straight to the device or, when a render rectangle is set, into the offscreen target, which is
 * then stretched into that rectangle.
 */
using System;
using LootGrinder.Graphics.Animations.Transitions;
using LootGrinder.Graphics.Cameras;
using LootGrinder.Graphics.Effects;
using LootGrinder.Graphics.UI;
using LootGrinder.Logic;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Events;
using LootGrinder.Logic.Tasklets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LootGrinder.Graphics
{
    /// <summary>
    /// This is a singleton object that keeps track of the general make up of the scene including the UI.
    /// <para>
    /// Access in the project should be done via the Instance property:
    /// GraphicsCore.Instance.XXXX (Method call)
    /// </para>
    /// </summary>
    public sealed class GraphicsCore
    {
        // We use a SpriteBatch to draw sprites to the game.
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Created in Initialize at the fixed phone width and height; used only when DeviceManager
        /// reports a non-empty RenderRect.
        /// </summary>
        private RenderTarget2D renderTarget;

        /// <summary>
        /// Returns the instance created by the static field initializer in the Instance region, so
        /// it is never null once the class is touched.
        /// </summary>
        public static GraphicsCore Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Registers for KILLSWITCH, the only event type HandleEvents accepts; the static
        /// initializer runs this when the class is first used.
        /// </summary>
        public GraphicsCore()
        {
            EventManager.Instance.AddListener(this.HandleEvents, EventType.KILLSWITCH);
        }

        public void Initialize()
        {
            // The target keeps a constant phone-sized resolution whatever the window size, and
            // Draw scales it afterwards.
            renderTarget = new RenderTarget2D(DeviceManager.Instance.GraphicsDevice,
                DeviceManager.PHONE_WIDTH, DeviceManager.PHONE_HEIGHT);

            UIManager.Instance.Initialize();
            ParticleManager.Instance.Initialize();
            Camera.Instance.Initialize();
        }

        public void LoadContent()
        {
            spriteBatch = new SpriteBatch(DeviceManager.Instance.GraphicsDevice);
            UIManager.Instance.LoadContent();
            ParticleManager.Instance.LoadContent();
        }

        public void Update(GameTime gameTime)
        {
            // While the logic core is paused the camera stays still, but UI and particles still
            // update.
            if (!LogicCore.Instance.Paused)
            {
                Camera.Instance.Update(gameTime);
            }

            UIManager.Instance.Update(gameTime);
            ParticleManager.Instance.Update(gameTime);
        }

        public void Draw(GameTime gameTime)
        {
            // Game rendering.
            if (DeviceManager.Instance.RenderRect != Rectangle.Empty)
            {
                // Redirects every following draw call into the offscreen target; with an empty
                // RenderRect the scene goes to the device's current target unscaled.
                DeviceManager.Instance.GraphicsDevice.SetRenderTarget(renderTarget);
            }
            DeviceManager.Instance.GraphicsDevice.Clear(Color.Black);

            // The three managers draw in this fixed order each frame; the battle and tasklet
            // managers share this class's sprite batch.
            BattleManager.Instance.Draw(gameTime, spriteBatch);
            UIManager.Instance.Draw(gameTime);
            TaskletManager.Instance.Draw(gameTime, spriteBatch);

            if (DeviceManager.Instance.RenderRect != Rectangle.Empty)
            {
                // Setting the target back to null returns drawing to the back buffer, which is
                // cleared and then filled with the phone-sized image stretched into RenderRect.
                DeviceManager.Instance.GraphicsDevice.SetRenderTarget(null);

                DeviceManager.Instance.GraphicsDevice.Clear(Color.Black);
                spriteBatch.Begin();
                spriteBatch.Draw(renderTarget, DeviceManager.Instance.RenderRect, Color.White);
                spriteBatch.End();
            }
        }

        /// <summary>
        /// The four serialization hooks store nothing, and both deserialize methods always report
        /// success.
        /// </summary>
        public void SerializeTransient()
        {
        }

        public bool DeserializeTransient()
        {
            return true;
        }

        public void SerializePersistent()
        {
        }

        public bool DeserializePersistent()
        {
            return true;
        }

        /// <summary>
        /// KILLSWITCH is accepted and ignored; any other event type reaching this handler throws.
        /// </summary>
        private void HandleEvents(Event evt)
        {
            switch (evt.EventType)
            {
                case EventType.KILLSWITCH:
                    break;

                default:
                    throw new NotImplementedException("GraphicsCore cannot handle this event: " + evt.EventType);
            }
        }

        #region Instance
        private static GraphicsCore instance = new GraphicsCore();
        #endregion
    }
}
