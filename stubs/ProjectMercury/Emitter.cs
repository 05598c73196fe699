// Stand-in for ProjectMercury's Emitter (the particle engine is not served by any registry).
// Written from the game's callers: the public fields and properties are the settings read from the effect
// asset; the particles themselves are private state that a trigger fills and an update moves and ages.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectMercury
{
    /// <summary>
    /// Releases particles with its settings and keeps them until their lifetime ends.
    /// </summary>
    public class Emitter
    {
        /// <summary>
        /// A live particle.
        /// </summary>
        private struct Particle
        {
            public Vector2 Position;
            public Vector2 Velocity;
            public float Age;
        }

        private static readonly Random random = new Random();

        private Particle[] particles;
        private int activeCount;

        /// <summary>
        /// The particle texture, under Content/Effects/Particles/.
        /// </summary>
        public string ParticleTextureAssetPath;

        /// <summary>
        /// The most particles alive at once; a trigger beyond it releases fewer.
        /// </summary>
        public int Budget = 200;

        /// <summary>
        /// Particles released by one trigger.
        /// </summary>
        public int ReleaseQuantity = 4;

        /// <summary>
        /// Top speed of a released particle, in pixels a second (each one gets between half and all of it).
        /// </summary>
        public float ReleaseSpeed = 60f;

        /// <summary>
        /// Lifetime of a particle, in seconds.
        /// </summary>
        public float Term = 0.5f;

        /// <summary>
        /// Colour of a released particle (red, green, blue, each 0 to 1).
        /// </summary>
        public Vector3 ReleaseColour = Vector3.One;

        /// <summary>
        /// Opacity of a released particle; it fades to nothing over its lifetime.
        /// </summary>
        public float ReleaseOpacity = 1f;

        /// <summary>
        /// Size of a particle on screen, in pixels.
        /// </summary>
        public float ReleaseScale = 16f;

        /// <summary>
        /// Steady push on every particle, in pixels a second squared (e.g. upwards for fire, downwards for rain).
        /// </summary>
        public Vector2 Force = Vector2.Zero;

        /// <summary>
        /// The particle texture, set by the game after loading; not part of the asset.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D ParticleTexture { get; set; }

        /// <summary>
        /// Number of live particles.
        /// </summary>
        internal int ActiveParticlesCount { get { return activeCount; } }

        /// <summary>
        /// Makes room for the budgeted particles.
        /// </summary>
        public void Initialise()
        {
            particles = new Particle[Budget];
            activeCount = 0;
        }

        /// <summary>
        /// Releases particles at the given position, each flying off in a random direction.
        /// </summary>
        /// <param name="position">Where the particles are released.</param>
        public void Trigger(ref Vector3 position)
        {
            for (int i = 0; i < ReleaseQuantity && activeCount < particles.Length; i++)
            {
                float angle = (float)(random.NextDouble() * MathHelper.TwoPi);
                float speed = ReleaseSpeed * (0.5f + 0.5f * (float)random.NextDouble());

                particles[activeCount].Position = new Vector2(position.X, position.Y);
                particles[activeCount].Velocity = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * speed;
                particles[activeCount].Age = 0f;
                activeCount++;
            }
        }

        /// <summary>
        /// Moves and ages the live particles and drops those whose lifetime has ended.
        /// </summary>
        /// <param name="totalSeconds">Seconds elapsed since the last update.</param>
        public void Update(float totalSeconds)
        {
            int i = 0;
            while (i < activeCount)
            {
                particles[i].Age += totalSeconds;
                if (particles[i].Age >= Term)
                {
                    // the last live particle takes the dead one's place
                    activeCount--;
                    particles[i] = particles[activeCount];
                    continue;
                }
                particles[i].Velocity += Force * totalSeconds;
                particles[i].Position += particles[i].Velocity * totalSeconds;
                i++;
            }
        }

        /// <summary>
        /// Removes all live particles.
        /// </summary>
        public void Terminate()
        {
            activeCount = 0;
        }

        /// <summary>
        /// Draws the live particles with the particle texture, fading them over their lifetime.
        /// </summary>
        /// <param name="spriteBatch">A sprite batch between Begin and End.</param>
        internal void Draw(SpriteBatch spriteBatch)
        {
            Vector2 origin = new Vector2(ParticleTexture.Width / 2f, ParticleTexture.Height / 2f);
            float scale = ReleaseScale / ParticleTexture.Width;
            for (int i = 0; i < activeCount; i++)
            {
                Color colour = new Color(ReleaseColour) * (ReleaseOpacity * (1f - particles[i].Age / Term));
                spriteBatch.Draw(ParticleTexture, particles[i].Position, null, colour, 0f, origin, scale,
                    SpriteEffects.None, 0f);
            }
        }
    }
}
