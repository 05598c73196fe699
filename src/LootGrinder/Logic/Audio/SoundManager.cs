using System;
using System.Collections.Generic;
using System.Linq;

using LootGrinder.Logic.Events;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace LootGrinder.Logic.Audio
{
    /// <summary>
    /// An audio manager and player, capable of loading and managing audio assets such as music and sounds.
    /// This is a singleton class
    /// </summary>
    public sealed class SoundManager
    {
        #region Constants
        /// <summary>
        /// At most this many sounds play at once. Past that, PlaySound drops new sounds without a
        /// message.
        /// </summary>
        private const int MAX_SOUNDS = 32;
        #endregion

        #region Fields
        private static readonly SoundManager instance = new SoundManager();

        private ContentManager permanentContent = null; // Content manager for things we want to never unload

        private Song currentSong = null; // the song that is currently playing
        private string queuedSong = null; // the song to be played for when the current song is done
        private bool queuedLoop = false; // Is the queued up song meant to loop?
        private bool isMusicPaused = false; // keep track of whether the audio is running or paused
        private bool enabled = true; // overall flag for whether audio should be played or not

        /// <summary>
        /// This stays true until the fade completes, is cancelled, or finds the song not playing.
        /// </summary>
        private bool isFading = false; // flag to prevent music modifications during a effect
        private MusicFadeEffect fadeEffect = null; // fading-out music volume
        #endregion

        #region Properties
        /// <summary>
        /// Singleton instance of this class
        /// </summary>
        public static SoundManager Instance { get { return instance; } }

        /// <summary>
        /// Enable or disable all audio
        /// </summary>
        public bool Enabled
        {
              get { return enabled; }
              set
              {
                  enabled = value;
                  if (enabled)
                  {
                        // The setter only sets volumes, and any earlier level is lost. Pausing and
                        // resuming happen in OnEnabledChanged.
                        MusicVolume = 1.0f;
                        SoundVolume = 1.0f;
                  }
                  else
                  {
                        MusicVolume = 0.0f;
                        SoundVolume = 0.0f;
                  }                        
              }
        }

        /// <summary>
        /// Name of current song playing
        /// </summary>
        public string CurrentSong { get; private set; }

        /// <summary>
        /// Audio volume when playing songs
        /// </summary>
        public float MusicVolume { get { return MediaPlayer.Volume; } set { MediaPlayer.Volume = value; } }

        /// <summary>
        /// Audio volume when playing sounds
        /// </summary>
        public float SoundVolume { get { return SoundEffect.MasterVolume; } set { SoundEffect.MasterVolume = value; } }

        /// <summary>
        /// Is song playing or in the process of playing?
        /// </summary>
        public bool IsSongActive { get { return (currentSong != null && MediaPlayer.State != MediaState.Stopped); } }

        /// <summary>
        /// Is current song paused?
        /// </summary>
        public bool IsSongPaused { get { return (currentSong != null && isMusicPaused); } }

        /// <summary>
        /// Is a sound playing or in the process of playing?
        /// </summary>
        public bool IsSoundActive { get { return playingSounds.Any(sound => sound != null); } }
        #endregion

        #region Data
        private Dictionary<string, Song> songs = new Dictionary<string, Song>(); // songs loaded into memory
        private Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>(); // sounds loaded into memory
        private Dictionary<string, SoundEffect> permanentSounds = new Dictionary<string, SoundEffect>(); // never unloaded sounds
        /// <summary>
        /// Each slot holds one playing instance, and a null slot is free.
        /// </summary>
        private SoundEffectInstanceName[] playingSounds = new SoundEffectInstanceName[MAX_SOUNDS]; // sounds that are currently playing
        /// <summary>
        /// Update clears the song state only when the stopped song's name equals this value.
        /// </summary>
        private string stopSongName = ""; // a hack to abuse the XNA event system so we can only do something once
        /// <summary>
        /// This grants both music and sound. While it is false, every play call returns without
        /// playing.
        /// </summary>
        private bool permission = false; // does the player allow us to take over the audio
        private bool permissionChecked = false; //have we checked if the player gave us permission?
        #endregion

        #region Constructors
        public SoundManager() 
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets up permanent content
        /// </summary>
        public void Initialize()
        {
            // Asset paths loaded through permanentContent are relative to this root.
            permanentContent = new ContentManager(DeviceManager.Instance.Content.ServiceProvider, "Content\\Audio\\");


            //Adding these to a list of sounds not to unload
            Instance.LoadSound("select", @"Sounds/Interface/select", permanentContent);
            // The sound must be loaded before it is copied here. Calling Initialize twice throws,
            // because the keys already exist in permanentSounds.
            permanentSounds.Add("select", sounds["select"]);

            Instance.LoadSound("newclass", @"Sounds/Interface/newclass", permanentContent);
            permanentSounds.Add("newclass", sounds["newclass"]);
        }

        /// <summary>
        /// Clear all loaded songs and sounds
        /// </summary>
        public void ClearSoundSongData()
        {
            sounds.Clear();
            songs.Clear();

            // Permanent sounds are put back after every clear, since their content manager is
            // never unloaded.
            foreach (string soundName in permanentSounds.Keys)
            {
                sounds.Add(soundName, permanentSounds[soundName]);
            }
        }

        /// <summary>
        /// Clears all loaded sound data
        /// </summary>
        public void ClearSoundData()
        {
            sounds.Clear();

            foreach (string soundName in permanentSounds.Keys)
            {
                sounds.Add(soundName, permanentSounds[soundName]);
            }
        }

        /// <summary>
        /// Clears all loaded song data
        /// </summary>
        public void ClearSongData()
        {
            songs.Clear();
        }

        /// <summary>
        /// Loads a song into memory, at the path of the song name
        /// </summary>
        /// <param name="songName"></param>
        /// <param name="content"></param>
        public void LoadSong(string songName, ContentManager content)
        {
            LoadSong(songName, songName, content);
        }

        /// <summary>
        /// Loads a song into memory, at the path that was given
        /// </summary>
        /// <param name="songName"></param>
        /// <param name="songPath"></param>
        /// <param name="content"></param>
        public void LoadSong(string songName, string songPath, ContentManager content)
        {
            // The first load under a name wins, and a later call with a different path is ignored.
            if (songs.ContainsKey(songName))
                return;

            songs.Add(songName, content.Load<Song>(songPath));
        }
        
        /// <summary>
        /// Loads a sound into memory, at the path of the sound name
        /// </summary>
        /// <param name="soundName"></param>
        /// <param name="content"></param>
        public void LoadSound(string soundName, ContentManager content)
        {
            LoadSound(soundName, soundName, content);
        }

        /// <summary>
        /// Loads a sound into memory, at the given path
        /// </summary>
        /// <param name="soundName"></param>
        /// <param name="soundPath"></param>
        /// <param name="content"></param>
        public void LoadSound(string soundName, string soundPath, ContentManager content)
        {
            // The first load under a name wins, and a later call with a different path is ignored.
            if (sounds.ContainsKey(soundName))
                return;

            sounds.Add(soundName, content.Load<SoundEffect>(soundPath));
        }

        /// <summary>
        /// Tries to play a song (if music is enabled)
        /// </summary>
        /// <param name="songName"></param>
        public void PlaySong(string songName)
        {
            PlaySong(songName, false, false);    
        }

        /// <summary>
        /// Tries to play a song (if music is enabled, and will loop)
        /// </summary>
        /// <param name="songName"></param>
        /// <param name="loop"></param>
        public void PlaySong(string songName, bool loop)
        {
            PlaySong(songName, loop, false);    
        }

        /// <summary>
        /// Tries to play a song (if music is enabled, if it will loop, and if song is played immediately)
        /// </summary>
        /// <param name="songName"></param>
        /// <param name="loop"></param>
        /// <param name="forced"></param>
        public void PlaySong(string songName, bool loop, bool forced)
        {
            if (!permissionChecked)
            {
                // This refreshes the framework's media state before GameHasControl is read.
                FrameworkDispatcher.Update();
                if (MediaPlayer.GameHasControl)
                {
                    permission = true;
                }
                else
                {
                    //Here we ask whether we may stop the player's current audio
                    Guide.BeginShowMessageBox(
                        PlayerIndex.One,
                        "Enable Audio",
                        "May Loot Grinder stop your current audio to play its own sounds and music?",
                        new List<string> { "Yes", "No" },
                        0,
                        MessageBoxIcon.None,
                        result => 
                        { 
                            // EndShowMessageBox gives null when the box is dismissed. Index 0 is
                            // "Yes", so only that answer grants permission.
                            int? returned = Guide.EndShowMessageBox(result); 
                            if (returned == 0) //if yes, stop the current audio if playing and play theme
                            {
                                permission = true;

                                if (MediaPlayer.State == MediaState.Playing)
                                    MediaPlayer.Stop();

                                // The callback runs after the user answers. The PlaySong call that
                                // raised the box has already returned, so the song it asked for is
                                // not played and "theme" starts instead.
                                Instance.PlaySong("theme");
                            }
                        }, null);

                    // This is set as soon as the box is shown, before the answer arrives. Until
                    // the answer, every play call returns silently, and the question is never
                    // asked again, even after a "No".
                    permissionChecked = true;
                }
            }

            //If we have permission we play the song
            if(!permission)
                return;

            // A request for the current song name is ignored, even when loop or forced differ.
            if (CurrentSong != songName)
            {
                // A song that is not forced waits behind an active song. A later request
                // overwrites an earlier queued one, and only the most recent waits.
                if (!forced && IsSongActive )
                {
                    queuedSong = songName;
                    queuedLoop = loop;
                }
                else
                {
                    Song song;
                    // An unknown name is only logged. The current song and the queue stay as they
                    // were.
                    if (!songs.TryGetValue(songName, out song))
                    {
                        Console.WriteLine(string.Format("Song '{0}' not found", songName));
                        return;
                    }

                    queuedSong = null;
                    queuedLoop = false;

                    // make sure we stop any existing music
                    if (currentSong != null)
                    {
                        MediaPlayer.Stop();
                        // This records the replaced song's name. CurrentSong is switched just
                        // below, so Update's stopped check will not match this name for the new
                        // song.
                        stopSongName = CurrentSong; // flag this song to stop
                    }

                    currentSong = song;
                    CurrentSong = songName;
                    isMusicPaused = false;

                    try
                    {
                        // Repeat mode has to be set before Play. If playback fails, the state
                        // above still names the new song.
                        MediaPlayer.IsRepeating = loop;
                        MediaPlayer.Play(currentSong);
                    }
                    catch (Exception ex) //whether or not the song was playing, just continue on resetting the music
                    {
                        Console.WriteLine(ex);
                    }
                }

                // If we're audio-disabled, pause the music so none of the events above accidentally
                // turn the music back on in the Update() loop
                if (!Enabled)
                    MediaPlayer.Pause();
            }
        }

        /// <summary>
        /// Pause currently playing music
        /// </summary>
        public void PauseSong()
        {
            if (currentSong != null && !isMusicPaused)
            {
                // While disabled, MediaPlayer is already paused, so only the flag changes.
                // ResumeSong and OnEnabledChanged read that flag later.
                if (Enabled)
                    MediaPlayer.Pause();

                isMusicPaused = true;
            }
        }

        /// <summary>
        /// Resume paused music
        /// </summary>
        public void ResumeSong()
        {
            if (currentSong != null && isMusicPaused)
            {
                // While disabled, only the flag is cleared, and OnEnabledChanged does the actual
                // resume.
                if (Enabled)
                    MediaPlayer.Resume();

                isMusicPaused = false;
            }
        }

        /// <summary>
        /// Completely stop playing the current song
        /// </summary>
        public void StopSong()
        {
            if (currentSong != null && MediaPlayer.State != MediaState.Stopped)
            {
                // Flag currentSong to be stopped so none of the events above accidentally
                // turn the music back on in the Update() loop
                stopSongName = CurrentSong;

                MediaPlayer.Stop();
                isMusicPaused = false;
            }
        }

        /// <summary>
        /// Stops a song that is no longer among the loaded songs, before its content is unloaded,
        /// and plays the queued song. (MonoGame breaks a song that is disposed while it plays.)
        /// </summary>
        public void StopUnloadedSong()
        {
            // ContainsValue compares Song references, so this is true once ClearSongData or a
            // reload has dropped the playing song.
            if (currentSong != null && !songs.ContainsValue(currentSong))
            {
                // Restoring the fade's source volume keeps the queued song from starting at a
                // partly faded level.
                CancelFade(FadeCancelOptions.Source);
                StopAndPlayQueuedSong();
            }
        }

        /// <summary>
        /// Ends a fade out: stops the current song and plays the queued song
        /// </summary>
        private void StopAndPlayQueuedSong()
        {
            // The stop has to come first. While the old song still counts as active, PlaySong
            // would only queue the song again instead of playing it.
            StopSong();

            // if this is a fade out, now play song
            if (!String.IsNullOrEmpty(queuedSong))
            {
                // PlaySong clears the queue itself on success. The lines below also clear it when
                // the queued name was not found.
                PlaySong(queuedSong, queuedLoop);
                queuedSong = null;
                queuedLoop = false;
            }
        }

        /// <summary>
        /// Fade the music to a targeted volume over the given duration
        /// </summary>
        /// <param name="targetVolume"></param>
        /// <param name="duration"></param>
        public void FadeSong(float targetVolume, TimeSpan duration)
        {
            // A zero or negative duration is rejected.
            if (duration <= TimeSpan.Zero)
                throw new ArgumentException("Duration must be a positive value");

            // The fade starts from the current volume. A fade already running is replaced without
            // its volume being restored.
            fadeEffect = new MusicFadeEffect(MediaPlayer.Volume, targetVolume, duration);
            isFading = true;
        }

        /// <summary>
        /// Cancels any currently running fade, setting the volume to the fade's source or target volume
        /// </summary>
        /// <param name="option"></param>
        public void CancelFade(FadeCancelOptions option)
        {
            // When no fade is running this does nothing. An option other than Source or Target
            // still ends the fade but leaves the volume unchanged.
            if (isFading)
            {
                switch (option)
                {
                    case FadeCancelOptions.Source:
                        MediaPlayer.Volume = fadeEffect.SourceVolume;
                        break;
                    case FadeCancelOptions.Target:
                        MediaPlayer.Volume = fadeEffect.TargetVolume;
                        break;
                }

                isFading = false;
            }
        }

        /// <summary>
        /// Plays a sound (if sound is enabled)
        /// </summary>
        /// <param name="soundName"></param>
        public void PlaySound(string soundName)
        {
            PlaySound(soundName, 1.0f, 0.0f, 0.0f, false);
        }

        /// <summary>
        /// Plays a sound (if sound is enabled), with a defined volume
        /// </summary>
        /// <param name="soundName"></param>
        /// <param name="volume"></param>
        public void PlaySound(string soundName, float volume)
        {
            PlaySound(soundName, volume, 0.0f, 0.0f, false);
        }

        /// <summary>
        /// Plays a sound (if sound is enabled), with a defined volume, pitch, pan, and if it is looped
        /// </summary>
        /// <param name="soundName"></param>
        /// <param name="volume"></param>
        /// <param name="pitch"></param>
        /// <param name="pan"></param>
        /// <param name="looped"></param>
        public void PlaySound(string soundName, float volume, float pitch, float pan, bool looped)
        {
            if (!permissionChecked)
            {
                FrameworkDispatcher.Update();
                if (MediaPlayer.GameHasControl)
                {
                    permission = true;
                }
                else
                {
                    //Here we ask whether we may stop the player's current audio
                    Guide.BeginShowMessageBox(
                        PlayerIndex.One,
                        "Enable Audio",
                        "May Loot Grinder stop your current audio to play its own sounds and music?",
                        new List<string> { "Yes", "No" },
                        0,
                        MessageBoxIcon.None,
                        result => 
                        { 
                            int? returned = Guide.EndShowMessageBox(result); 
                            if (returned == 0) //if yes, we are allowed to play audio
                                permission = true;
                        }, null);

                    permissionChecked = true;
                }
            }
            //If we have permission we play the sound
            if(!permission)
                return;

            SoundEffect sound;

            if (!sounds.TryGetValue(soundName, out sound))
            {
                Console.WriteLine(string.Format("Sound '{0}' not found", soundName));
                return;
            }

            // find an available sound instance
            int index = GetAvailableSoundIndex();
            if (index != -1)
            {
                // Each play gets its own instance, so the same sound can fill several slots at
                // once.
                playingSounds[index] = new SoundEffectInstanceName(soundName, sound.CreateInstance());

                playingSounds[index].Volume = volume;
                playingSounds[index].Pitch = pitch;
                playingSounds[index].Pan = pan;
                playingSounds[index].IsLooped = looped;

                // While disabled, the instance is paused instead of played. Update frees only
                // stopped instances, so this one is kept and OnEnabledChanged resumes it later.
                if (Enabled)
                {
                    playingSounds[index].Play();
                }
                else
                {
                    // If we are audio disabled, pause the sounds so the Update() loop doesn't
                    // remove them when they inadvertently stop playing
                    playingSounds[index].Pause();
                }
            }
        }

        /// <summary>
        /// End all playing music and sound
        /// </summary>
        public void StopAllAudio()
        {
            stopSongName = CurrentSong; // flag the song to be stopped by the game event system
            StopSong();         // let our song do the same thing so Enabled does not return it to a play state

            // then handle the sounds
            StopSounds();
        }

        /// <summary>
        /// Ends the playing instance of a given sound
        /// </summary>
        /// <param name="soundName"></param>
        public void StopSound(string soundName)
        {
            SoundEffect sound;

            // An unknown name is only logged, and the slots are still searched by that name.
            if (!sounds.TryGetValue(soundName, out sound))
            {
                Console.WriteLine(string.Format("Sound '{0}' not found", soundName));
            }

            for (int i = 0; i < playingSounds.Length; i++)
            {
                if (playingSounds[i] != null && playingSounds[i].Name == soundName)
                {
                    playingSounds[i].Stop();
                    playingSounds[i].Dispose();
                    playingSounds[i] = null;
                    // Only the first matching slot is stopped, and other instances of the same
                    // sound keep playing.
                    return;
                }
            }
        }

        /// <summary>
        /// Ends all playing sounds
        /// </summary>
        public void StopSounds()
        {
            for (int i = 0; i < playingSounds.Length; i++)
            {
                if (playingSounds[i] != null)
                {
                    playingSounds[i].Stop();
                    playingSounds[i].Dispose();
                    playingSounds[i] = null;
                }
            }
        }

        /// <summary>
        /// Updates the audio system, including sound completion, music completion, and music fading
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // go through the playing sounds and remove ones that have stopped playing
            for (int i = 0; i < playingSounds.Length; i++)
            {
                // Stopped instances are disposed every frame, and paused ones are kept.
                if (playingSounds[i] != null && playingSounds[i].State == SoundState.Stopped)
                {
                    playingSounds[i].Dispose();
                    playingSounds[i] = null;
                }
            }

            // if a song is active and the audio system says the song is stopped,
            // clear our song object.
            if (currentSong != null && MediaPlayer.State == MediaState.Stopped)
            {
                // The song state is cleared only when the stop was flagged for this name. A song
                // that simply ends keeps CurrentSong set, so asking for the same name again does
                // nothing.
                if (CurrentSong == stopSongName) // if this song was flagged as stopped, verify that event happened and change states
                {
                    currentSong = null;
                    CurrentSong = null;
                    isMusicPaused = false;
                }
            }
            else if (currentSong != null && MediaPlayer.State == MediaState.Paused  && !isMusicPaused && !string.IsNullOrEmpty(queuedSong)) //forced to queue up
            {
                // This covers a song that MediaPlayer paused without PauseSong, such as PlaySong
                // pausing music while disabled. In that case the queued song replaces it now,
                // because a paused song never reaches the stopped state that would release the
                // queue.
                StopSong();
                PlaySong(queuedSong, queuedLoop, false);                
            }

            // Are we doing a fade effect
            if (isFading && !isMusicPaused)
            {
                // The fade advances only while the song is actually playing. Otherwise it is
                // dropped at the volume it had reached, without jumping to the target.
                if (currentSong != null && MediaPlayer.State == MediaState.Playing)
                {
                    if (fadeEffect.Update(gameTime.ElapsedGameTime))
                    {
                        isFading = false;

                        // set sound to target volume
                        if (fadeEffect.TargetVolume == 0.0f)
                        {
                            // A target of zero marks a fade-out, so the song is stopped and any
                            // queued song starts.
                            StopAndPlayQueuedSong();
                        }

                        // After a fade-out the volume goes back to full so the queued song is
                        // heard. A disabled manager always ends at zero. For example, a target of
                        // 0 gives 1.0, a target of 0.4 gives 0.4, and while disabled either one
                        // gives 0.
                        MusicVolume = !Enabled ? 0.0f : fadeEffect.TargetVolume == 0.0f ? 1.0f : fadeEffect.TargetVolume;
                    }
                    else
                    {
                        // update music volume effect
                        MediaPlayer.Volume = fadeEffect.GetVolume();
                    }
                }
                else
                {
                    isFading = false;
                }
            }
        }

        /// <summary>
        /// Called when the Enabled property of this class changes.
        /// </summary>
        public void OnEnabledChanged(object sender, EventArgs args)
        {
            if (Enabled)
            {
                // resume playing sounds
                for (int i = 0; i < playingSounds.Length; i++)
                {
                    // Every paused instance is resumed, including those paused only because audio
                    // was disabled.
                    if (playingSounds[i] != null && playingSounds[i].State == SoundState.Paused)
                    {
                        playingSounds[i].Resume();
                    }
                }

                // resume music though, if it was not paused
                if (!isMusicPaused)
                    MediaPlayer.Resume();
            }
            else
            {
                // stop all sounds currently playing
                for (int i = 0; i < playingSounds.Length; i++)
                {
                    if (playingSounds[i] != null && playingSounds[i].State == SoundState.Playing)
                    {
                        playingSounds[i].Pause();
                    }
                }

                // pause the music, but don't bother looking at isMusicPaused; resuming there will happen above. handles some edge cases
                MediaPlayer.Pause();
            }
        }

        /// <summary>
        /// Locates an available sound spot in the playing song structure
        /// </summary>
        /// <returns></returns>
        private int GetAvailableSoundIndex()
        {
            for (int i = 0; i < playingSounds.Length; i++)
            {
                if (playingSounds[i] == null)
                    return i;
            }

            // -1 means all MAX_SOUNDS slots are taken.
            return -1;
        }
        #endregion
    }
}
