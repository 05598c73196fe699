/*
 * Replays a particle type's trail as a tasklet: each update emits particles at a point
 * interpolated along the current trail segment, offset by a target actor's position or a fixed
 * position. Elapsed milliseconds move the point segment by segment, and Update returns true once
 * the last segment ends. A trail with fewer than two points, a battle manager that is not enabled
 * at construction, or an actor that cannot be found on load all mark the tasklet done. Write and
 * Read store progress, particle type, actor ID, position and the forced-done flag in one fixed
 * order.
 */
using System;
using System.IO;
using LootGrinder.Graphics.Effects;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Battles;
using Microsoft.Xna.Framework;

namespace LootGrinder.Logic.Tasklets.Tasks
{
    /// <summary>
    /// Defines a particle effect that has been triggered.
    /// 
    /// Handles the particle trail.
    /// Tasklet is done when all elements have been triggered.
    /// </summary>
    public class TaskletParticleEffect : Tasklet
    {
        /// <summary>
        /// progressIndex is the trail point where the current segment starts; progressTimer is
        /// milliseconds spent in that segment.
        /// </summary>
        private int progressIndex = 0;
        private int progressTimer = 0;

        private ParticleType particleType;
        /// <summary>
        /// When set, the actor's current position is used each update instead of targetPosition, so
        /// the trail follows a moving actor.
        /// </summary>
        private Actor targetActor;
        private Vector3 targetPosition;
        private bool forceDone;

        public override TaskletType TaskType
        {
            get { return TaskletType.PARTICLE_EFFECT; }
        }

        public TaskletParticleEffect()
        {
        }

        public TaskletParticleEffect(ParticleType particleType, Actor actor)
        {
            this.particleType = particleType;
            this.targetActor = actor;

            // Outside an enabled battle the tasklet is marked done at once, and Update returns
            // true on its first call.
            if (!BattleManager.Instance.Enabled)
            {
                forceDone = true;
            }
        }

        public TaskletParticleEffect(ParticleType particleType, Vector3 position)
        {
            this.particleType = particleType;
            this.targetPosition = position;

            if (!BattleManager.Instance.Enabled)
            {
                forceDone = true;
            }
        }

        public override bool Update(GameTime gameTime)
        {
            // The trail is looked up on every update rather than stored, and it is not written to
            // the save.
            EffectTrail trail = ParticleManager.Instance.EffectTrail(particleType);

            // A trail needs at least two points to form a segment, so fewer than two ends the
            // tasklet at once.
            if (trail.Count > 1 && !forceDone)
            {
                EffectPoint start = trail[progressIndex];
                EffectPoint end = trail[progressIndex + 1];

                Vector3 finalPosition;

                Vector3 startPosition = new Vector3(start.Position.X, start.Position.Y, 0);
                Vector3 endPosition = new Vector3(end.Position.X, end.Position.Y, 0);

                Vector3 actorPosition = targetPosition;
                if (targetActor != null)
                {
                    actorPosition = new Vector3(targetActor.GetPosition().Position.X, targetActor.GetPosition().Position.Y, 0);
                }

                // Interpolates by elapsed time over the start point's duration; for example, a
                // timer of 50 with Time 200 gives 0.25 of the way to the end point, added to the
                // actor's position.
                finalPosition = actorPosition +
                    Vector3.Lerp(startPosition, endPosition, (float)progressTimer / (float)start.Time);

                ParticleManager.Instance.Trigger(particleType, ref finalPosition);

                // Overshoot carries into the next segment: 190 + 30 = 220 against 200 leaves 20.
                // At most one segment advances per update.
                progressTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (progressTimer >= start.Time)
                {
                    progressTimer -= start.Time;
                    progressIndex++;
                    // The last point only ends a segment, so the tasklet finishes when the index
                    // reaches Count minus 1.
                    if (progressIndex >= trail.Count - 1)
                    {
                        return true;
                    }
                }
            }
            else
            {
                return true;
            }

            return false;
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write(progressIndex);
            writer.Write(progressTimer);

            writer.Write(particleType.ToString());
            // ushort.MaxValue marks "no actor", and position-only effects are saved with this
            // value.
            writer.Write(targetActor != null ? targetActor.ActorID : ushort.MaxValue);
            writer.Write(targetPosition.X);
            writer.Write(targetPosition.Y);
            writer.Write(targetPosition.Z);

            writer.Write(forceDone);
        }

        public override void Read(BinaryReader reader)
        {
            progressIndex = reader.ReadInt32();
            progressTimer = reader.ReadInt32();

            particleType = (ParticleType)Enum.Parse(typeof(ParticleType), reader.ReadString(), true);

            ushort actorID = reader.ReadUInt16();
            // Looks up the saved actor ID; if no actor comes back, the check below marks the
            // tasklet done.
            targetActor = ActorFactory.Instance.GetActor(actorID);

            targetPosition = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());

            forceDone = reader.ReadBoolean();

            // Any missing actor forces completion, including position-only effects saved without
            // one, so these finish on their first update after loading.
            if (targetActor == null)
            {
                forceDone = true;
            }
        }
    }
}
