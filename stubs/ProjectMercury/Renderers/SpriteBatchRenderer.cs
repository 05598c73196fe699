// Stand-in for ProjectMercury's SpriteBatchRenderer (the particle engine is not served by any registry).
// Written from the game's callers: it draws the live particles of an effect through a SpriteBatch of its
// own, moved by Transformation; the world, view and projection matrices and the camera position a 3D
// renderer would use are taken and left unused.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectMercury.Renderers
{
    /// <summary>
    /// Draws particle effects with a SpriteBatch, additively blended.
    /// </summary>
    public class SpriteBatchRenderer
    {
        private SpriteBatch spriteBatch;

        /// <summary>
        /// The service that gives the graphics device to draw on.
        /// </summary>
        public IGraphicsDeviceService GraphicsDeviceService { get; set; }

        /// <summary>
        /// The transform applied to every particle (e.g. the camera's).
        /// </summary>
        public Matrix Transformation { get; set; }

        /// <summary>
        /// Creates a renderer; set GraphicsDeviceService, then call LoadContent.
        /// </summary>
        public SpriteBatchRenderer()
        {
            Transformation = Matrix.Identity;
        }

        /// <summary>
        /// Creates the SpriteBatch on the graphics device.
        /// </summary>
        /// <param name="content">Unused: the renderer loads nothing.</param>
        public void LoadContent(ContentManager content)
        {
            spriteBatch = new SpriteBatch(GraphicsDeviceService.GraphicsDevice);
        }

        /// <summary>
        /// Draws the live particles of every emitter of the effect.
        /// </summary>
        public void RenderEffect(ParticleEffect effect, ref Matrix worldMatrix, ref Matrix viewMatrix,
            ref Matrix projectionMatrix, ref Vector3 cameraPosition)
        {
            bool begun = false;
            for (int i = 0; i < effect.Emitters.Count; i++)
            {
                Emitter emitter = effect.Emitters[i];
                if (emitter.ActiveParticlesCount == 0 || emitter.ParticleTexture == null)
                {
                    continue;
                }
                if (!begun)
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null,
                        Transformation);
                    begun = true;
                }
                emitter.Draw(spriteBatch);
            }
            if (begun)
            {
                spriteBatch.End();
            }
        }
    }
}
