using System.Linq;
using LootGrinder.Logic.Actors;
using Microsoft.Xna.Framework;
using System.IO;
using LootGrinder.Logic.Audio;

namespace LootGrinder.Logic.Tasklets.Tasks
{
    /// <summary>
    /// Tasklet action to play a sound
    /// </summary>
    public class TaskletSound : Tasklet
    {
        private string soundName;

        private float volume;
        private float pitch;
        private float pan;
        private bool looped;

        public override TaskletType TaskType
        {
            get { return TaskletType.SOUND; }
        }

        /// <summary>
        /// Needed to create a task when reading task from disk 
        /// </summary>
        public TaskletSound() { }

        /// <summary>
        /// Constructs a new TaskletSound to play a given sound
        /// </summary>
        /// <param name="soundName"></param>
        public TaskletSound(string soundName)
        {
            this.soundName = soundName;
            // Defaults are full volume (1.0), zero pitch and pan, and no looping.
            this.volume = 1.0f;
            this.pitch = 0.0f;
            this.pan = 0.0f;
            this.looped = false;
        }
        
        /// <summary>
        /// Plays the sound on every call and returns true, so the tasklet finishes after a single
        /// update.
        /// </summary>
        public override bool Update(GameTime gameTime)
        {
            SoundManager.Instance.PlaySound(soundName, volume, pitch, pan, looped);

            return true;
        }

        public override void Write(BinaryWriter writer)
        {
            // Fields are written in the same order Read takes them back.
            writer.Write(soundName);
            writer.Write(volume);
            writer.Write(pitch);
            writer.Write(pan);
            writer.Write(looped);
        }

        public override void Read(BinaryReader reader)
        {
            soundName = reader.ReadString();
            volume = reader.ReadSingle();
            pitch = reader.ReadSingle();
            pan = reader.ReadSingle();
            looped = reader.ReadBoolean();
        }
    }
}
