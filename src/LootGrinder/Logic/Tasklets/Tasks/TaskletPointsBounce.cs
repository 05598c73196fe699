using System;
using System.IO;
using Microsoft.Xna.Framework;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Battles.Actions.HeroActions;
using LootGrinder.Logic.Battles;

namespace LootGrinder.Logic.Tasklets.Tasks
{
    /// <summary>
    /// This Tasklet is a points bounce that awards HP or MP points
    /// when it has completed processing. This can be used to delay
    /// point updates until the user was able to visually see that 
    /// is affected.
    /// </summary>
    public class TaskletPointsBounce : TaskletTextBounce
    {
        /// <summary>
        /// Actual points the target will receive.
        /// </summary>
        short points;

        /// <summary>
        /// Is it for HP (true) or MP (false)
        /// </summary>
        bool isHitPoints;

        /// <summary>
        /// Target to affect.
        /// </summary>
        Actor target;

        /// <summary>
        /// Adds in animations if this bounce finishes. Applies to the target
        /// that is being effected by delta change.
        /// </summary>
        bool animate;

        /// <summary>
        /// Force the execution to complete.
        /// </summary>
        bool forceDone;

        ///<inheritdoc />
        public override TaskletType TaskType
        {
            get { return TaskletType.POINTS_BOUNCE; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TaskletPointsBounce()
            : base()
        {
        }

        /// <summary>
        /// Construction
        /// </summary>
        /// <param name="pointDelta"></param>
        /// <param name="isHitPoints"></param>
        /// <param name="target"></param>
        /// <param name="color"></param>
        public TaskletPointsBounce(short pointDelta, bool isHitPoints,
            Actor target, Color color)
            : base(Math.Abs(pointDelta).ToString(),
                        target.GetPosition().Position, color)
        {
            // The bounce shows Math.Abs of the delta, so the sign shows only through the color,
            // while points keeps the sign. For example, -25 shows "25" and lowers the value by 25.
            // A delta of short.MinValue makes Math.Abs throw OverflowException.
            this.points = pointDelta;
            this.isHitPoints = isHitPoints;
            this.target = target;
            this.animate = true;

            // If we must animate, we want to force the target
            // to be hit
            if (!BattleManager.Instance.Enabled)
            {
                // Outside battle the bounce is marked done at once and no HIT reaction plays. The
                // points are then applied on the first Update.
                forceDone = true;
                return;
            }

            // The HIT reaction plays only for a hero losing HP, and only once, when the bounce is
            // created.
            if (animate && this.isHitPoints && this.points < 0
                && this.target is HeroActor)
            {
                this.target.GetAction().PerformHeroAction(HeroActionType.HIT, null);
            }
        }

        /// <summary>
        /// Construction
        /// </summary>
        /// <param name="pointDelta"></param>
        /// <param name="isHitPoints"></param>
        /// <param name="target"></param>
        /// <param name="color"></param>
        /// <param name="animate"></param>
        public TaskletPointsBounce(short pointDelta, bool isHitPoints,
            Actor target, Color color, bool animate)
            : base(Math.Abs(pointDelta).ToString(),
                        target.GetPosition().Position, color)
        {
            // Same as the constructor above, except the caller chooses whether to animate.
            this.points = pointDelta;
            this.isHitPoints = isHitPoints;
            this.target = target;
            this.animate = animate;

            // If we must animate, we want to force the target
            // to be hit
            if (!BattleManager.Instance.Enabled)
            {
                forceDone = true;
                return;
            }

            if (this.animate && this.isHitPoints && this.points < 0
                && this.target is HeroActor)
            {
                this.target.GetAction().PerformHeroAction(HeroActionType.HIT, null);
            }
        }

        ///<inheritdoc />
        public override bool Update(GameTime gameTime)
        {
            bool done = base.Update(gameTime);

            // When done, the signed points go to the hero or monster attribute set, chosen by the
            // actor's kind.
            if (done || forceDone)
            {
                done = true;
                // The target is null only when Read could not find the actor. forceDone then ends
                // the bounce without applying points.
                if (target != null)
                {
                    if (isHitPoints)
                    {
                        if (target is HeroActor)
                            target.GetAttributeHero().ChangeHitPoints(points);
                        else
                            target.GetAttributeMonster().ChangeHitPoints(points);
                    }
                    else
                    {
                        if (target is HeroActor)
                            target.GetAttributeHero().ChangeMagicPoints(points);
                        else
                            target.GetAttributeMonster().ChangeMagicPoints(points);
                    }
                }
            }

            return done;
        }

        ///<inheritdoc />
        public override void Write(BinaryWriter writer)
        {
            // Base fields come first, then these fields in the order Read expects. The target must
            // be non-null here because it is saved by ActorID.
            base.Write(writer);
            writer.Write(points);
            writer.Write(isHitPoints);
            writer.Write(target.ActorID);
            writer.Write(animate);
            writer.Write(forceDone);
        }

        ///<inheritdoc />
        public override void Read(BinaryReader reader)
        {
            base.Read(reader);
            points = reader.ReadInt16();
            isHitPoints = reader.ReadBoolean();
            // The ID is read back as UInt16, so ActorID must be written as a 2-byte unsigned
            // value.
            target = ActorFactory.Instance.GetActor(reader.ReadUInt16());
            animate = reader.ReadBoolean();
            forceDone = reader.ReadBoolean();

            // Failed to find
            if (target == null)
            {
                forceDone = true;
            }
        }
    }
}
