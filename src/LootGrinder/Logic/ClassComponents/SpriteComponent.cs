/*
 * Draws an actor's sprite sheet frame by frame and runs a queue of animations for it. Update
 * advances the current animation, and when that animation finishes, AdvanceAnimation raises an
 * AnimationDoneEvent and pulls the next animation from the queue. PlayAnimation, EnqueueAnimation
 * and ForceAnimation decide what plays next. Draw fills the shared RenderSnapShot from the current
 * animation's helper and then renders it, so RenderSprite without a snapshot argument shows
 * whatever the latest Draw stored. Write and Read save and restore the texture path, frame
 * geometry, snapshot and animation queue in one fixed order.
 */
using System;
using LootGrinder.Logic.Actors;
using LootGrinder.Graphics.Animations;
using LootGrinder.Logic.Events;
using System.Collections.Generic;
using System.IO;
using LootGrinder.Logic.Jobs;
using LootGrinder.Logic.Monsters;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using LootGrinder.Graphics.Effects;
using LootGrinder.Graphics.Animations.Effects;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Audio;

namespace LootGrinder.Logic.ClassComponents
{
    public class SpriteComponent : ClassComponent
    {
        private Texture2D texture;

        /// <summary>
        /// Kept so Write can save the asset name and Read can reload the same texture.
        /// </summary>
        private string texturePath;
        /// <summary>
        /// Pivot handed to SpriteBatch.Draw; the constructor sets it to the bottom centre of a
        /// frame.
        /// </summary>
        private Vector2 origin;
        private Point frameSize;
        /// <summary>
        /// Holds the last draw parameters written by Draw; RenderSprite(SpriteBatch) reuses them as
        /// they are.
        /// </summary>
        private RenderSnapShot snapshot;
        /// <summary>
        /// Index into the sheet; Draw copies it from the current animation each call and resets it
        /// to 0 when no animation is playing.
        /// </summary>
        private int currentFrame;

        private Animation currentAnimation;
        /// <summary>
        /// Animations waiting behind currentAnimation, taken from index 0 onward.
        /// </summary>
        private List<Animation> animations = new List<Animation>();

        public override ComponentType ComponentType
        {
            get { return ComponentType.SPRITE; }
        }

        public Animation CurrentAnimation
        {
            get { return currentAnimation; }
        }

        public Vector2 Origin
        {
            get { return origin; }
        }
        public RenderSnapShot Snapshot
        {
            get
            {
                return snapshot;
            }
        }
        public Texture2D Texture
        {
            get
            {
                return texture;
            }
        }

        /// <summary>
        /// Heroes load their texture through Player's content manager and every other actor through
        /// BattleManager's. The origin uses integer division, so a 32x48 frame gives origin (16,
        /// 47), the bottom-centre pixel.
        /// </summary>
        public SpriteComponent(Actor owner, string asset, Point frameSize)
            : base(owner)
        {
            this.texturePath = asset;
            if (this.owner is HeroActor)
                this.texture = Player.Instance.Content.Load<Texture2D>(this.texturePath);
            else
                this.texture = BattleManager.Instance.Content.Load<Texture2D>(this.texturePath);
            this.currentAnimation = null;
            this.currentFrame = 0;
            this.frameSize = frameSize;
            snapshot = new RenderSnapShot();
            origin = new Vector2(frameSize.X / 2, frameSize.Y - 1);
        }

        /// <summary>
        /// Only drops the queued animations; the texture and the current animation stay referenced.
        /// </summary>
        public override void Dispose()
        {
            animations.Clear();
        }

        /// <summary>
        /// The transition is updated before the animation itself. When Animation.Update returns
        /// true, the animation counts as finished and the queue advances.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Update animation frame
            if (currentAnimation != null)
            {
                if (currentAnimation.Helper.Transition != null)
                    currentAnimation.Helper.Transition.Update(owner, gameTime);

                if (currentAnimation.Update(gameTime))
                    AdvanceAnimation();
            }
        }

        /// <summary>
        /// Same as the other overload, with layerDepth and color taken in swapped order.
        /// </summary>
        public void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, Vector2 position, Color color, float layerDepth)
        {
            Draw(gameTime, ref spriteBatch, position, layerDepth, color);
        }

        /// <summary>
        /// Draws one frame using offsets and effects from the current animation's helper. If the
        /// animation carries an item, the item is drawn exactly once: before the sprite at
        /// layerDepth + 0.01 when RenderItemBehind is true, otherwise after the sprite and status
        /// at layerDepth - 0.01.
        /// </summary>
        public void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, Vector2 position, float layerDepth, Color color)
        {
            float otherRot = 0;
            Vector2 otherTrans = Vector2.Zero;
            SpriteEffects effect = SpriteEffects.None;
            bool renderedItem = false;
            if (currentAnimation != null)
            {
                currentFrame = currentAnimation.CurrentFrame;

                otherRot = currentAnimation.Helper.Rotation;
                otherTrans = currentAnimation.Helper.Translation;
                
                // Set the effect if there is one
                if (currentAnimation.Helper.Effect != null)
                {
                    // A sprite effect only sets the flip. A flash effect tints the incoming color,
                    // while a monster death effect replaces the color outright.
                    if (currentAnimation.Helper.Effect is SpriteAnimationEffect)
                        effect = (currentAnimation.Helper.Effect as SpriteAnimationEffect).SpriteEffect;
                    else if (currentAnimation.Helper.Effect is FlashAnimationEffect)
                        color = (currentAnimation.Helper.Effect as FlashAnimationEffect).Update(gameTime, color);
                    else if (currentAnimation.Helper.Effect is MonsterDeathEffect)
                        color = (currentAnimation.Helper.Effect as MonsterDeathEffect).Update(gameTime);
                }

                // Check if weapon should be rendered behind
                if (currentAnimation.Helper.Item != null)
                {
                    // renderedItem records this choice so the item is not drawn a second time in
                    // front.
                    renderedItem = currentAnimation.RenderItemBehind();
                    if (renderedItem)
                        currentAnimation.DrawItem(spriteBatch, position, layerDepth + 0.01f);
                }
            }
            else
                currentFrame = 0;


            // Create the snapshot
            snapshot.position = position + otherTrans;
            snapshot.color = color;
            snapshot.rotation = otherRot;
            snapshot.origin = origin;
            snapshot.scale = 1.0f;
            snapshot.effect = effect;
            snapshot.layerDepth = layerDepth;

            // Monsters take their frame rectangle from Monster.TextureFrame, so currentFrame and
            // frameSize have no effect on them.
            if (owner is MonsterActor)
                snapshot.frame = ((MonsterActor)owner).Monster.TextureFrame;
            else
                snapshot.frame = GetFrame();

            // Status is drawn after the sprite, and the front item after both.
            RenderSprite(spriteBatch);
            
            // Render status
            owner.GetStatus().Draw(gameTime, spriteBatch);

            // Check if weapon should be rendered in front
            if (currentAnimation != null && currentAnimation.Helper.Item != null)
            {
                if (!renderedItem)
                    currentAnimation.DrawItem(spriteBatch, position, layerDepth - 0.01f);
            }
        }

        public void RenderSprite(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, snapshot.position, snapshot.frame, snapshot.color, snapshot.rotation, snapshot.origin, snapshot.scale, snapshot.effect, snapshot.layerDepth);
        }

        /// <summary>
        /// Draws a snapshot supplied by the caller with this component's texture, for example a
        /// copy made with the RenderSnapShot copy constructor.
        /// </summary>
        public void RenderSprite(SpriteBatch spriteBatch, RenderSnapShot sshot)
        {
            spriteBatch.Draw(texture, sshot.position, sshot.frame, sshot.color, sshot.rotation, sshot.origin, sshot.scale, sshot.effect, sshot.layerDepth);
        }

        /// <summary>
        /// Frames run left to right, then top to bottom. With a 128-pixel-wide texture and 32x32
        /// frames there are 4 per row, so frame 6 sits at (64, 32). A hero whose job has
        /// TexturePosition 2 is shifted down two frame rows, to (64, 96). Heroes with JobType.NONE
        /// get no shift.
        /// </summary>
        public Rectangle GetFrame()
        {
            // Compute the frame location
            int frames_per_row = this.texture.Width / this.frameSize.X;
            int fx = (this.currentFrame % frames_per_row) * this.frameSize.X;
            int fy = (this.currentFrame / frames_per_row) * this.frameSize.Y;

            if (owner is HeroActor)
            {
                if (((HeroActor)owner).CurrentJobType != JobType.NONE)
                    fy += frameSize.Y * ((HeroActor)owner).CurrentJob.TexturePosition;
            }

            return new Rectangle(fx, fy, this.frameSize.X, this.frameSize.Y);
        }

        /// <summary>
        /// Uses the same layout as GetFrame(), but for a job chosen by the caller instead of the
        /// hero's current one. No shift applies when the owner is not a hero or when JobTypeToJob
        /// returns null.
        /// </summary>
        public Rectangle GetFrame(JobType jobType)
        {
            // Compute the frame location
            int frames_per_row = this.texture.Width / this.frameSize.X;
            int fx = (this.currentFrame % frames_per_row) * this.frameSize.X;
            int fy = (this.currentFrame / frames_per_row) * this.frameSize.Y;

            Job job = Job.JobTypeToJob(jobType);
            if (owner is HeroActor && job != null)
                fy += frameSize.Y * job.TexturePosition;

            return new Rectangle(fx, fy, this.frameSize.X, this.frameSize.Y);
        }

        /// <summary>
        /// Replaces the current animation, drops the whole queue, then plays the new animation's
        /// sound if it has one.
        /// </summary>
        public void PlayAnimation(Animation anim)
        {
            this.currentAnimation = anim;
            this.animations.Clear();

            PlayAnimationSound();
        }
        
        /// <summary>
        /// Plays at once only when nothing is running; otherwise the animation waits at the end of
        /// the queue. No sound is played on this path.
        /// </summary>
        public void EnqueueAnimation(Animation anim)
        {
            if (this.currentAnimation == null)
                this.currentAnimation = anim;
            else
                this.animations.Add(anim);
        }
        
        /// <summary>
        /// The interrupted animation is reset, so it restarts from the beginning when
        /// AdvanceAnimation brings it back after the forced one.
        /// </summary>
        public void ForceAnimation(Animation anim)
        {
            // Put current animation at the front of the queue, and play
            // the animation specified
            if (this.currentAnimation == null)
                this.currentAnimation = anim;
            else
            {
                currentAnimation.Reset();
                animations.Insert(0, currentAnimation);
                this.currentAnimation = anim;
            }

            PlayAnimationSound();
        }

        /// <summary>
        /// Stops everything without queuing an AnimationDoneEvent, unlike AdvanceAnimation.
        /// </summary>
        public void ClearAnimation()
        {
            this.currentAnimation = null;
            this.animations.Clear();
        }
        
        /// <summary>
        /// Checks only the queue, not the current animation.
        /// </summary>
        public bool IsQueued(AnimationType animationType)
        {
            for (int i = 0; i < this.animations.Count; i++)
            {
                if (this.animations[i].AnimType == animationType)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Marks the running animation as non-blocking through its helper; does nothing when no
        /// animation is playing.
        /// </summary>
        public void UnblockAnimation()
        {
            if (currentAnimation != null)
                currentAnimation.Helper.NotBlocking = true;
        }

        /// <summary>
        /// Queues an AnimationDoneEvent for the animation that just ended, then promotes the head
        /// of the queue. currentAnimation is left null if the queue is empty. A promoted animation
        /// gets no PlayAnimationSound call.
        /// </summary>
        public void AdvanceAnimation()
        {
            if (this.currentAnimation != null)
            {
                EventManager.Instance.QueueEvent(new AnimationDoneEvent(this.owner, this.currentAnimation.AnimType));
                this.currentAnimation = null;
                if (this.animations.Count > 0)
                {
                    this.currentAnimation = this.animations[0];
                    this.animations.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Read must consume the same order: texture path, origin, frame size, frame index, a
        /// "yes"/"none" snapshot marker followed by the snapshot data, the current animation's type
        /// name (AnimationType.END when there is none) with its helper data, then the queue count
        /// and each queued type with its helper.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(texturePath);
            writer.Write(origin.X);
            writer.Write(origin.Y);
            writer.Write(frameSize.X);
            writer.Write(frameSize.Y);
            writer.Write(currentFrame);
            if (snapshot != null)
            {
                writer.Write("yes");
                snapshot.Write(writer);
            }
            else
                writer.Write("none");
            if (currentAnimation != null)
            {
                writer.Write(currentAnimation.AnimType.ToString());
                currentAnimation.Helper.Write(writer);
            }
            else
                writer.Write(AnimationType.END.ToString());
            writer.Write(animations.Count);
            for (int i = 0; i < animations.Count; i++)
            {
                writer.Write(animations[i].AnimType.ToString());
                animations[i].Helper.Write(writer);
            }
        }

        public void Read(BinaryReader reader)
        {
            texturePath = reader.ReadString();
            // The content manager is chosen by whether the path contains "hero" in any letter
            // case, unlike the constructor, which tests the owner's type.
            if (texturePath.ToLower().Contains("hero"))
                texture = Player.Instance.Content.Load<Texture2D>(texturePath);
            else
                texture = BattleManager.Instance.Content.Load<Texture2D>(texturePath);
            origin = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            frameSize = new Point(reader.ReadInt32(), reader.ReadInt32());
            currentFrame = reader.ReadInt32();
            // Any marker other than "none" counts as a saved snapshot; with "none" the existing
            // snapshot is kept.
            string yes_or_none = reader.ReadString();
            if (yes_or_none != "none")
            {
                snapshot = new RenderSnapShot();
                snapshot.Read(reader);
            }
            string anim_type = reader.ReadString();
            // Parsing ignores case. END means no current animation was saved, and currentAnimation
            // is then left as it was.
            AnimationType animType = (AnimationType)Enum.Parse(typeof(AnimationType), anim_type, true);
            if (animType != AnimationType.END)
            {
                Animation.AnimationHelper helper = new Animation.AnimationHelper();
                helper.Read(reader);
                currentAnimation = new Animation(animType, helper);
            }
            int count = reader.ReadInt32();
            // The queue is rebuilt from each saved type and helper as new Animation objects,
            // replacing the previous list.
            animations = new List<Animation>();
            for (int i = 0; i < count; i++)
            {
                anim_type = reader.ReadString();
                animType = (AnimationType)Enum.Parse(typeof(AnimationType), anim_type, true);
                Animation.AnimationHelper helper = new Animation.AnimationHelper();
                helper.Read(reader);
                Animation a = new Animation(animType, helper);
                animations.Add(a);
            }
        }

        /// <summary>
        /// Only MONSTER_DEATH has a sound ("death"); every other type is silent.
        /// </summary>
        private void PlayAnimationSound()
        {
            if (currentAnimation != null)
            {
                switch (currentAnimation.AnimType)
                {
                    case AnimationType.MONSTER_DEATH:
                        SoundManager.Instance.PlaySound("death");
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Mutable bundle of every argument SpriteBatch.Draw receives apart from the texture, so a
    /// frame can be redrawn or saved.
    /// </summary>
    public class RenderSnapShot
    {
        public Vector2 position;
        public Rectangle frame;
        public Color color;
        public float rotation;
        public Vector2 origin;
        public float scale;
        public SpriteEffects effect;
        public float layerDepth;

        public RenderSnapShot()
        {
        }

        /// <summary>
        /// Copies every field; all are value types, so the copy does not change when rs changes.
        /// </summary>
        public RenderSnapShot(RenderSnapShot rs)
        {
            position = rs.position;
            frame = rs.frame;
            color = rs.color;
            rotation = rs.rotation;
            origin = rs.origin;
            scale = rs.scale;
            effect = rs.effect;
            layerDepth = rs.layerDepth;
        }

        /// <summary>
        /// Color is written as four bytes in R, G, B, A order and the effect as its enum name; Read
        /// depends on this exact order.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(position.X);
            writer.Write(position.Y);
            writer.Write(frame.X);
            writer.Write(frame.Y);
            writer.Write(frame.Width);
            writer.Write(frame.Height);
            writer.Write(color.R);
            writer.Write(color.G);
            writer.Write(color.B);
            writer.Write(color.A);
            writer.Write(rotation);
            writer.Write(origin.X);
            writer.Write(origin.Y);
            writer.Write(scale);
            writer.Write(effect.ToString());
            writer.Write(layerDepth);
        }

        /// <summary>
        /// Mirrors Write field for field; the effect name is parsed ignoring case.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            position = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            frame = new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
            color = new Color(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
            rotation = reader.ReadSingle();
            origin = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            scale = reader.ReadSingle();
            string effect_string = reader.ReadString();
            effect = (SpriteEffects)Enum.Parse(typeof(SpriteEffects), effect_string, true);
            layerDepth = reader.ReadSingle();
        }
    }
}
