// Stand-in for ProjectMercury's ParticleEffect (the particle engine is not served by any registry).
// Written from the game's callers: an effect is a list of emitters, loaded from an .xnb built by mgcb's
// XmlImporter and read back by MonoGame's reflective reader; a trigger, an update and a terminate go to
// every emitter.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ProjectMercury
{
    /// <summary>
    /// A particle effect: the emitters that release, move and age its particles.
    /// </summary>
    public class ParticleEffect
    {
        /// <summary>
        /// The emitters of this effect.
        /// </summary>
        public List<Emitter> Emitters { get; set; }

        /// <summary>
        /// Creates an effect without emitters.
        /// </summary>
        public ParticleEffect()
        {
            Emitters = new List<Emitter>();
        }

        /// <summary>
        /// Releases particles from every emitter at the given position.
        /// </summary>
        /// <param name="position">Where the particles are released.</param>
        public void Trigger(ref Vector3 position)
        {
            for (int i = 0; i < Emitters.Count; i++)
            {
                Emitters[i].Trigger(ref position);
            }
        }

        /// <summary>
        /// Moves and ages the particles of every emitter.
        /// </summary>
        /// <param name="totalSeconds">Seconds elapsed since the last update.</param>
        public void Update(float totalSeconds)
        {
            for (int i = 0; i < Emitters.Count; i++)
            {
                Emitters[i].Update(totalSeconds);
            }
        }

        /// <summary>
        /// Removes all live particles of every emitter.
        /// </summary>
        public void Terminate()
        {
            for (int i = 0; i < Emitters.Count; i++)
            {
                Emitters[i].Terminate();
            }
        }
    }
}
