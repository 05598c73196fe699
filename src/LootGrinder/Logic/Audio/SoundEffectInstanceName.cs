using Microsoft.Xna.Framework.Audio;

namespace LootGrinder.Logic.Audio
{
    /// <summary>
    /// Name of a sound effect instance
    /// </summary>
    public class SoundEffectInstanceName
    {
        #region Fields
        /// <summary>
        /// Pairs one instance with the name it is known by. Every member except Name, IsDisposed
        /// and Stop() reads the instance directly, so those members need an instance that has not
        /// gone through Dispose.
        /// </summary>
        private SoundEffectInstance instance;
        private string name;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the name of this sound.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Gets whether the instance has been disposed.
        /// </summary>
        public bool IsDisposed
        {
            // A null instance counts as disposed. This covers Dispose on this wrapper, an instance
            // disposed elsewhere, and a null instance passed to the constructor.
            get { return instance == null || instance.IsDisposed; }
        }
        
        /// <summary>
        /// Gets or sets whether the sound effect instance should loop.
        /// </summary>
        public virtual bool IsLooped
        {
            get { return instance.IsLooped; }
            set { instance.IsLooped = value; }
        }

        /// <summary>
        /// Gets or sets the pan value.
        /// </summary>
        public float Pan
        {
            get { return instance.Pan; }
            set { instance.Pan = value; }
        }

        /// <summary>
        /// Gets or sets the pitch value. The pitch value is scaled by 1 octave (100) per unit.
        /// </summary>
        public float Pitch
        {
            get { return instance.Pitch; }
            set { instance.Pitch = value; }
        }
        
        /// <summary>
        /// Returns the sound state.
        /// </summary>
        public SoundState State
        {
            get { return instance.State; }
        }

        /// <summary>
        /// Gets or sets the volume scale of this sound effect instace
        /// </summary>
        /// <remarks>This scale will affect the SoundEffect.MasterVolume scale.</remarks>
        public float Volume
        {
            get { return instance.Volume; }
            set { instance.Volume = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructs a new sound effect name
        /// </summary>
        /// <param name="name">Name of the sound effect instance</param>
        /// <param name="instance">Sound effect instance to play with the given name</param>
        public SoundEffectInstanceName(string name, SoundEffectInstance instance)
        {
            this.name = name;
            // The instance is stored as given, so a null here makes IsDisposed true from the
            // start.
            this.instance = instance;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Applies various pieces of 3D processing to shift the sound from left to
        /// right and from front to back. Before calling Apply3D the sound must
        /// have been created as a mono sound and the listener property must be set.
        /// </summary>
        /// <param name="listener">The AudioListener for the 3D audio calculations.</param>
        /// <param name="emitter">The AudioEmitter for the 3D audio calculations.</param>
        public void Apply3D(AudioListener listener, AudioEmitter emitter)
        {
            // The listener and emitter are passed straight through; the mono-source requirement in
            // the summary applies to the underlying instance.
            instance.Apply3D(listener, emitter);

        }


        /// <summary>
        /// Applies various pieces of 3D processing to shift the sound from left to
        /// right and from front to back. Before calling Apply3D the sound must
        /// have been created as a mono sound and the listener property must be set.
        /// </summary>
        /// <param name="listeners">An array of AudioListener objects that will be used to
        /// calculate gaint coefficients per listener.</param>
        /// <param name="emitter">The AudioEmitter for the 3D audio calculations.</param>
        public void Apply3D(AudioListener[] listeners, AudioEmitter emitter)
        {
            instance.Apply3D(listeners, emitter);
        }


        /// <summary>
        /// Disposes the SoundEffectInstance. Use IsDisposed to determine the state
        /// of the SoundEffectInstance.
        /// </summary>
        public void Dispose()
        {
            // Needs a live instance, so a second Dispose on the same wrapper reaches a null
            // instance.
            instance.Dispose();
            // Clearing the reference is what lets IsDisposed report true and Stop() skip the call
            // afterwards.
            instance = null;
        }


        /// <summary>
        /// Pauses playback of the SoundEffectInstance.
        /// </summary>
        public void Pause()
        {
            instance.Pause();
        }


        /// <summary>
        /// Begins playback of a SoundEffectInstance.
        /// </summary>
        public virtual void Play()
        {
            instance.Play();
        }


        /// <summary>
        /// Resumes playback of a SoundEffectInstance.
        /// </summary>
        public void Resume()
        {
            instance.Resume();
        }


        /// <summary>
        /// Immediately stops playing a SoundEffectInstance.
        /// </summary>
        public void Stop()
        {
            // This guard makes Stop() a no-op after Dispose. Stop(bool) has no such check and
            // needs a live instance.
            if(!IsDisposed)
                instance.Stop();
        }


        /// <summary>
        /// Stops playing a SoundEffectInstance and can choose to stop immediately or at the end
        /// of a sound (including any release, if it has one).
        /// </summary>
        /// <param name="immediate">If true, stops the SoundEffectInstance immediately; otherwise, smoothly
        /// releases the instance through its Release phase. If false, stops the
        /// SoundEffectInstance by playing the release phase.</param>
        public void Stop(bool immediate)
        {
            instance.Stop(immediate);
        }
        #endregion
    }
}
