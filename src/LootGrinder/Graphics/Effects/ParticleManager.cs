using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using ProjectMercury;
using ProjectMercury.Renderers;
using Microsoft.Xna.Framework.Graphics;
using LootGrinder.Graphics.Cameras;
using LootGrinder.Utility;

namespace LootGrinder.Graphics.Effects
{
    /// <summary>
    /// Particle manager that loads the required effect sets, 
    /// initialises/terminates particle renderers and takes care of 
    /// drawing and updating particle effects when required.
    /// </summary>
    public sealed class ParticleManager
    {

        /// <summary>
        /// Singleton implementation of the Particle manager.
        /// </summary>
        private static readonly ParticleManager instance = new ParticleManager();
        /// <summary>
        /// The instance is created when the type is initialised, and the private constructor keeps
        /// it the only one. Initialize and LoadContent still have to be called on it before use.
        /// </summary>
        public static ParticleManager Instance { get { return instance; } }

        /// <summary>
        /// The default SpriteBatch renderer for particle effects.
        /// </summary>
        private SpriteBatchRenderer renderer;

        /// <summary>
        /// Contains all the assets used to load our Particle effects.
        /// </summary>
        private string[] particleAssets = {
            "",
            "aegis",
            "air",
            "air2",
            "antidote",
            "armor",
            "armored",
            "attackbite",
            "attackbreath",
            "attackchirp",
            "attackcurse",
            "attackgore",
            "attackpunch",
            "attackscratch",
            "attackslash",
            "attackslime",
            "attacksmash",
            "attackwhip",
            "castdiamond",
            "castpearl",
            "cure",
            "cure2",
            "cure3",
            "critical",
            "earth",
            "earth2",
            "elixir",
            "fire",
            "fire2",
            "glowgreen",
            "glowpink",
            "glowred",
            "glowyellow",
            "glowwhite",
            "haste",
            "holy",
            "illusion",
            "largepotion",
            "largetonic",
            "life",
            "life2",
            "mute",
            "poison",
            "poison2",
            "poisoned",
            "prism",
            "silence",
            "sleep",
            "sleeped",
            "slow",
            "smallpotion",
            "smalltonic",
            "reflect",
            "reflected",
            "water",
            "water2"
        };

        /// <summary>
        /// This array represents the particle effects that need to be drawn in the first step.
        /// This step is an extra step, since the glow effect needs to be blurred.
        /// </summary>
        private ParticleType[] baseLayerEffects =
        {
            ParticleType.GLOW_GREEN,
            ParticleType.GLOW_PINK,
            ParticleType.GLOW_RED,
            ParticleType.GLOW_YELLOW,
            ParticleType.GLOW_WHITE
        };

        /// <summary>
        /// This array represents all the particle effects that need to be drawn in the second step.
        /// </summary>
        private ParticleType[] topLayerEffects =
        {
            ParticleType.AEGIS,
            ParticleType.AIR1,
            ParticleType.AIR2,
            ParticleType.ANTIDOTE,
            ParticleType.ARMOR,
            ParticleType.ARMORED,
            ParticleType.ATTACK_BITE,
            ParticleType.ATTACK_CHIRP,
            ParticleType.ATTACK_CURSE,
            ParticleType.ATTACK_BREATH,
            ParticleType.ATTACK_GORE,
            ParticleType.ATTACK_PUNCH,
            ParticleType.ATTACK_SCRATCH,
            ParticleType.ATTACK_SLASH,
            ParticleType.ATTACK_SLIME,
            ParticleType.ATTACK_SMASH,
            ParticleType.ATTACK_WHIP,
            ParticleType.CAST_DIAMOND,
            ParticleType.CAST_PEARL,
            ParticleType.CURE1,
            ParticleType.CURE2,
            ParticleType.CURE3,
            ParticleType.CRITICAL,
            ParticleType.EARTH1,
            ParticleType.EARTH2,
            ParticleType.ELIXIR,
            ParticleType.FIRE1,
            ParticleType.FIRE2,
            ParticleType.HASTE,
            ParticleType.HOLY,
            ParticleType.ILLUSION,
            ParticleType.LARGE_POTION,
            ParticleType.LARGE_TONIC,
            ParticleType.LIFE1,
            ParticleType.LIFE2,
            ParticleType.MUTE,
            ParticleType.POISON1,
            ParticleType.POISON2,
            ParticleType.POSIONED,
            ParticleType.PRISM,
            ParticleType.SILENCE,
            ParticleType.SLEEP,
            ParticleType.SLEEPED,
            ParticleType.SLOW,
            ParticleType.SMALL_POTION,
            ParticleType.SMALL_TONIC,
            ParticleType.REFLECT,
            ParticleType.REFLECTED,
            ParticleType.WATER1,
            ParticleType.WATER2
        };

        /// <summary>
        /// All particle effects that need to be drawn.
        /// </summary>
        private Dictionary<ParticleType, ParticleEffect> particleEffects = new Dictionary<ParticleType, ParticleEffect>();

        /// <summary>
        /// All particle effects trails to use in battle.
        /// </summary>
        private Dictionary<ParticleType, EffectTrail> effectTrails = new Dictionary<ParticleType, EffectTrail>();

        /// <summary>
        /// Accessor to above containing effect trails.
        /// </summary>
        public EffectTrail EffectTrail(ParticleType particleType)
        {
            // This throws KeyNotFoundException for UNKNOWN, END, or any type before LoadContent
            // has run.
            return effectTrails[particleType];
        }

        /// <summary>
        /// Initializes the contructor privately.
        /// </summary>
        private ParticleManager()
        { }


        #region Public methods

        /// <summary>
        /// Initialises the renderer with the deviceManager.
        /// </summary>
        public void Initialize()
        {
            // This must be called before LoadContent, Update or either draw method, because until
            // then renderer is null.
            renderer = new SpriteBatchRenderer();
            renderer.GraphicsDeviceService = DeviceManager.Instance;
        }

        /// <summary>
        /// Loads the content for the particle renderer and all particle effects.
        /// </summary>
        public void LoadContent()
        {
            // note 0 is the empty particle type, so skip
            renderer.LoadContent(DeviceManager.Instance.Content);
            // The loop index is used both as the ParticleType value and as the index into
            // particleAssets, so particleAssets must list names in the same order as the enum and
            // hold at least END entries. An entry of "fire" loads "Effects/Trails/fireTrail.xml"
            // and "Effects/fire". UNKNOWN at 0 and END itself are never loaded.
            for (int i = 1; i < (int)ParticleType.END; i++)
            {
                // deserialize the xml effect trails
                effectTrails[(ParticleType)i] =
                    UtilityPhone.DeserializeFromXML<EffectTrail>("Effects/Trails/" + particleAssets[i] + "Trail.xml");

                // load the effect object
                particleEffects[(ParticleType)i] =
                    DeviceManager.Instance.Content.Load<ParticleEffect>("Effects/" + particleAssets[i]);

                // initialise all emitters and load corresponding textures
                for (int j = 0; j < particleEffects[(ParticleType)i].Emitters.Count; j++)
                {
                    // Each emitter is initialised and then given its texture, loaded from
                    // "Effects/Particles/" plus that emitter's own asset path. An effect with no
                    // emitters loads no textures.
                    particleEffects[(ParticleType)i].Emitters[j].Initialise();
                    particleEffects[(ParticleType)i].Emitters[j].ParticleTexture =
                        DeviceManager.Instance.Content.Load<Texture2D>(
                            "Effects/Particles/" + particleEffects[(ParticleType)i].Emitters[j].ParticleTextureAssetPath);
                }
            }
        }

        /// <summary>
        /// Update method to update all particle effects.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // This is set every frame, so the draw calls use the current camera only if Update
            // runs before them.
            renderer.Transformation = Camera.Instance.Transform;
            foreach (ParticleEffect effect in particleEffects.Values)
            {
                // Elapsed time is passed in seconds as a float, so a 16.7 ms frame gives 0.0167f.
                effect.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
        }

        /// <summary>
        /// Terminates all particle effects.
        /// </summary>
        public void TerminateAll()
        {
            foreach (ParticleEffect effect in particleEffects.Values)
            {
                // Every loaded effect is terminated, whichever layer it is drawn in.
                effect.Terminate();
            }
        }

        /// <summary>
        /// Draws the base layer of particles. The base layer of particles is drawn
        /// on a separate rendertarget is blurred in the main game class, which then
        /// draws it with ADDITIVE blending to the back buffer of the device.
        /// </summary>
        /// <param name="gameTime"></param>
        public void DrawBaseLayer(GameTime gameTime)
        {
            // View and projection stay identity. The camera transform reaches the renderer only
            // through renderer.Transformation, set in Update.
            Matrix identity = Matrix.Identity;
            Matrix view = Matrix.Identity;
            Matrix projection = Matrix.Identity;
            // z is fixed at 0, so only the camera's X and Y reach the renderer.
            Vector3 pos = new Vector3(
                Camera.Instance.Position.X,
                Camera.Instance.Position.Y,
                0f);

            ParticleEffect effect;
            // Only the glow types go through this pass. A loaded type listed in neither layer
            // array is still updated every frame but never drawn.
            foreach (ParticleType i in baseLayerEffects)
            {
                // This throws KeyNotFoundException if LoadContent has not filled the dictionary
                // yet.
                effect = particleEffects[i];
                renderer.RenderEffect(effect, ref identity, ref view, ref projection, ref pos);
            }
        }

        /// <summary>
        /// Draws the top layer of particle over the base layer particles. After the
        /// base layer is drawn on a separate rendertarget in the main game class this 
        /// top layer is drawn with ALPHABLEND on the back buffer.
        /// </summary>
        /// <param name="gameTime"></param>
        public void DrawTopLayer(GameTime gameTime)
        {
            Matrix identity = Matrix.Identity;
            Matrix view = Matrix.Identity;
            Matrix projection = Matrix.Identity;
            Vector3 pos = new Vector3(
                Camera.Instance.Position.X,
                Camera.Instance.Position.Y,
                0f);

            ParticleEffect effect;
            // Same lookup rule as the base layer. The glow types are not in this list, so they are
            // drawn only in the base pass.
            foreach (ParticleType i in topLayerEffects)
            {
                effect = particleEffects[i];
                renderer.RenderEffect(effect, ref identity, ref view, ref projection, ref pos);
            }
        }

        /// <summary>
        /// Trigger method that triggers a specific particle effect on a certain
        /// location.
        /// </summary>
        /// <param name="particleType">Particle effect to trigger.</param>
        /// <param name="position">Location to trigger effect at.</param>
        public void Trigger(ParticleType particleType, ref Vector3 position)
        {
            // Only UNKNOWN and END get this message. Any other type with no loaded effect,
            // including every type before LoadContent has run, fails in the dictionary lookup
            // below with KeyNotFoundException.
            if (particleType == ParticleType.UNKNOWN || particleType == ParticleType.END)
            {
                throw new Exception("Unable to trigger unknown particle effect");
            }
            particleEffects[particleType].Trigger(ref position);
        }
        #endregion
    }
}
