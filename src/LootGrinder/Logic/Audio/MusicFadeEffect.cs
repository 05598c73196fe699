/*
 * Fades music volume linearly from a source level to a target level over a fixed duration. Update
 * adds the elapsed time, clamps it at the duration and returns true once the duration is reached.
 * GetVolume interpolates by the elapsed fraction.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

namespace LootGrinder.Logic.Audio {
    public class MusicFadeEffect {
        public float SourceVolume;
        public float TargetVolume;
        TimeSpan time;
        TimeSpan duration;

        public MusicFadeEffect(float sourceVolume, float targetVolume, TimeSpan duration) {
            SourceVolume = sourceVolume;
            TargetVolume = targetVolume;
            time = TimeSpan.Zero;
            this.duration = duration;
        }

        public bool Update(TimeSpan time) {
            this.time += time;
            if(this.time >= duration) {
                this.time = duration;
                return true;
            }

            return false;
        }

        public float GetVolume() {
            // With a 2-second fade from 0 to 1, after 0.5 seconds the fraction is 0.25 and so is
            // the volume.
            return MathHelper.Lerp(SourceVolume, TargetVolume, (float)time.Ticks / (float)duration.Ticks);
        }
    }
}
