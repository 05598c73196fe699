/*
 * Turns an AnimationType into three parallel arrays and plays them back one game tick at a time.
 * The arrays hold the sprite frame numbers, per-frame blocking flags and per-frame durations in
 * milliseconds. The constructor stores the type and helper, Initialize fills the arrays for that
 * type, and Reset loads the first entry. Each Update then counts down the current entry's time and
 * reports true once a non-repeating sequence runs past its end. The nested AnimationHelper carries
 * per-animation options that Initialize, Update and Reset write into, and it saves and restores
 * those options as a binary record in a fixed field order. RenderItemBehind and DrawItem use the
 * parity of the current index to place an attached weapon or shield around the hero.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LootGrinder.Logic.Items;
using LootGrinder.Graphics.Animations.Effects;
using LootGrinder.Graphics.Animations.Transitions;
using System.IO;

namespace LootGrinder.Graphics.Animations
{
    /// <summary>
    /// Plays one sequence of sprite frames: animationIndex walks the three arrays Initialize fills,
    /// and currentFrame exposes the sprite frame stored at that position. The helper is held by
    /// reference, so changes made here to its NotBlocking, Repeater, Effect and Transition are
    /// visible to whatever code created it.
    /// </summary>
    public class Animation
    {
        #region Enumeration

        /// <summary>
        /// Item Animation type determines over which item which animation has a chance to play.
        /// </summary>
        public enum ItemAnimationType
        {
            /// <summary>
            /// UNKNOWN and END have no case in RenderItemBehind or DrawItem, so a weapon carrying
            /// either value makes those methods throw NotImplementedException.
            /// </summary>
            UNKNOWN,
            ATTACK_SMASH,
            ATTACK_SWING,
            ATTACK_PUNCH,
            END
        };
        #endregion

        #region Helper class

        /// <summary>
        /// Helper class to store animation specific information.
        /// </summary>
        public class AnimationHelper
        {
            
            /// <summary>
            /// NotBlocking determines whether or not the animation is allowed to block other animations.
            /// </summary>
            public bool NotBlocking { get; set; }
            
            /// <summary>
            /// When Repeater is true the animation is played over and over again with the timings
            /// as they are in the animation frames.
            /// </summary>
            public bool Repeater { get; set; }
            
            /// <summary>
            /// Effect gives the animation extra functionality when animating/updating.
            /// </summary>
            public AnimationEffect Effect { get; set; }
            
            /// <summary>
            /// Transition gives the animation even more functionality.
            /// </summary>
            public Transition Transition { get; set; }
            
            /// <summary>
            /// Rotation of item, only used when an item is animated.
            /// </summary>
            public float Rotation { get; set; }
            
            /// <summary>
            /// Translation of item, only used when an item is animated.
            /// </summary>
            public Vector2 Translation { get; set; }
            
            /// <summary>
            /// Item field determines if this animation uses an item.
            /// </summary>
            public Item Item { get; set; }
            
            /// <summary>
            /// ItemBehind field determines where to draw the object, is only valid when
            /// an item is used, so Item has to be set to something other than null.
            /// </summary>
            public bool ItemBehind { get; set; }

            /// <summary>
            /// Write animation information to binary stream.
            /// </summary>
            /// <param name="writer">BinaryWriter object.</param>
            public void Write(BinaryWriter writer)
            {
                // The order written here is the order Read consumes: two flags, effect name and
                // payload, transition name and payload, rotation, two translation floats, then the
                // item name and, only with an item, ItemBehind. Changing one side without the
                // other misaligns every later field.
                writer.Write(this.NotBlocking);
                writer.Write(this.Repeater);
                //Effect.
                if (this.Effect != null)
                {
                    // The effect is stored as its enum name followed by its own payload; Read
                    // parses the name to choose the concrete effect class before that object reads
                    // the payload.
                    writer.Write(this.Effect.AnimType.ToString());
                    this.Effect.Write(writer);
                }
                else
                {
                    // With no effect only the name UNKNOWN is written, with no payload after it,
                    // which Read parses and then skips.
                    writer.Write(AnimationEffectType.UNKNOWN.ToString());
                }
                //Transition.
                if (this.Transition != null)
                {
                    // Same name-then-payload scheme as the effect; TRANSLATE is the only name Read
                    // turns back into a transition object.
                    writer.Write(this.Transition.TransType.ToString());
                    this.Transition.Write(writer);
                }
                else
                {
                    writer.Write(TransitionType.UNKNOWN.ToString());
                }
                //Rotation, always write it anyway.
                writer.Write(this.Rotation);
                //Translation.
                if (this.Translation != Vector2.Zero)
                {
                    // Both branches write exactly two floats, so Read can always take X and Y
                    // without a presence flag.
                    writer.Write(this.Translation.X);
                    writer.Write(this.Translation.Y);
                }
                else
                {
                    writer.Write(0f);
                    writer.Write(0f);
                }
                //Item.
                if (this.Item != null)
                {
                    // The item is saved by name only; Read resolves it through ItemTypes.GetItem,
                    // so the name has to be one known there.
                    writer.Write(this.Item.Name);
                    writer.Write(this.ItemBehind);
                }
                else
                {
                    // The literal "none" marks a missing item and is written without an ItemBehind
                    // flag, so Read must not read a flag in this case.
                    writer.Write("none");
                }
            }

            /// <summary>
            /// Read animation information from binary stream.
            /// </summary>
            /// <param name="reader">BinaryReader object.</param>
            public void Read(BinaryReader reader)
            {
                // Reads in exactly the order Write emits; each parsed type name decides whether a
                // payload follows in the stream.
                this.NotBlocking = reader.ReadBoolean();
                this.Repeater = reader.ReadBoolean();
                string effectType = reader.ReadString();
                // Parsing ignores case, and Enum.Parse throws for a name with no matching member,
                // so an unreadable stream stops here.
                AnimationEffectType aet = 
                    (AnimationEffectType)Enum.Parse(typeof(AnimationEffectType), effectType, true);
                // Only FLASH, MONSTER_DEATH and SPRITE_ANIMATION build an effect; for UNKNOWN
                // nothing more is read and Effect keeps whatever value it had before Read.
                switch (aet)
                {
                    case AnimationEffectType.FLASH:
                        this.Effect = new FlashAnimationEffect();
                        this.Effect.Read(reader);
                        break;
                    case AnimationEffectType.MONSTER_DEATH:
                        this.Effect = new MonsterDeathEffect();
                        this.Effect.Read(reader);
                        break;
                    case AnimationEffectType.SPRITE_ANIMATION:
                        this.Effect = new SpriteAnimationEffect();
                        this.Effect.Read(reader);
                        break;
                }
                // The string variable is reused to hold the transition name.
                effectType = reader.ReadString();
                TransitionType tt = (TransitionType)Enum.Parse(typeof(TransitionType), effectType, true);
                // TRANSLATE is the only transition rebuilt; UNKNOWN leaves Transition unchanged
                // and reads no payload.
                switch (tt)
                {
                    case TransitionType.TRANSLATE:
                        this.Transition = new TranslateTransition();
                        this.Transition.Read(reader);
                        break;
                }
                this.Rotation = reader.ReadSingle();
                this.Translation = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                string item = reader.ReadString();
                // ItemBehind is read only when a real item name was written, mirroring the two
                // branches of Write.
                if (item != "none")
                {
                    this.Item = ItemTypes.GetItem(item);
                    this.ItemBehind = reader.ReadBoolean();
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// AnimType property returns animation type.
        /// </summary>
        public AnimationType AnimType { get { return this.type; } }
        
        /// <summary>
        /// CurrentFrame property returns current frame number.
        /// </summary>
        public int CurrentFrame { get { return this.currentFrame; } }

        /// <summary>
        /// Helper property returns a helper object.
        /// </summary>
        public AnimationHelper Helper { get { return this.helper; } }
        #endregion

        #region Fields

        /// <summary>
        /// Type of animation.
        /// </summary>
        AnimationType type;

        /// <summary>
        /// Helper object.
        /// </summary>
        AnimationHelper helper;

        /// <summary>
        /// Current animation index.
        /// </summary>
        int animationIndex;

        /// <summary>
        /// Array with animation frames.
        /// </summary>
        int[] animationFrames;
        
        /// <summary>
        /// Array with so called blocking frames.
        /// </summary>
        bool[] blockingFrames;

        /// <summary>
        /// Array with timing frames.
        /// </summary>
        int[] timingFrames;

        /// <summary>
        /// Current frame.
        /// </summary>
        int currentFrame;

        /// <summary>
        /// Timer for timing animation.
        /// </summary>
        int animationTimer;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor creates Animation object based on type and helper object.
        /// </summary>
        /// <param name="type">Animation type.</param>
        /// <param name="helper">AnimationHelper helper.</param>
        public Animation(AnimationType type, AnimationHelper helper)
        {
            // Initialize reads this.type and may write into this.helper, so both have to be
            // assigned before it runs.
            this.type = type;
            this.helper = helper;
            Initialize();
        }
        #endregion

        #region Animation methods

        /// <summary>
        /// Update method updates this object.
        /// </summary>
        /// <param name="gameTime">GameTime object.</param>
        /// <returns>True, if this animation is finished.</returns>
        public bool Update(GameTime gameTime)
        {
            // NotBlocking acts as a run flag here: while it is false the timer is not decremented
            // and the current frame is held, reporting not finished. Each frame change sets it to
            // the inverse of that entry's blocking flag, so reaching a blocking entry freezes
            // playback until something sets NotBlocking to true.
            if (!this.helper.NotBlocking)
            {
                return false;
            }
            // ElapsedGameTime.Milliseconds is the millisecond component of the elapsed TimeSpan.
            // Example: with a 300 ms entry and 16 ms ticks the timer reaches -4 on the 19th update
            // and the index advances; the 4 ms overshoot is dropped because the timer is then set
            // to the next entry's full time.
            this.animationTimer -= gameTime.ElapsedGameTime.Milliseconds;
            if (this.animationTimer <= 0)
            {
                this.animationIndex++;
                // Past the last entry a repeating animation wraps to index 0; otherwise Update
                // reports completion and returns before touching the arrays, leaving
                // animationIndex equal to the entry count.
                if (this.animationIndex >= this.animationFrames.Length)
                {
                    if (this.helper.Repeater)
                    {
                        this.animationIndex = 0;
                    }
                    else
                    {
                        return true;
                    }
                }
                // All three arrays are read at the same position, so Initialize has to give them
                // equal lengths.
                this.currentFrame = this.animationFrames[this.animationIndex];
                this.helper.NotBlocking = !this.blockingFrames[this.animationIndex];
                this.animationTimer = this.timingFrames[this.animationIndex];
            }
            return false;
        }

        /// <summary>
        /// Reset method resets the animation, starting from the first frame again.
        /// </summary>
        public void Reset()
        {
            // Loads the first entry with the same three assignments Update makes on each frame
            // change; Initialize calls it, so every sequence needs at least one entry.
            this.animationIndex = 0;
            this.currentFrame = this.animationFrames[this.animationIndex];
            this.helper.NotBlocking = !this.blockingFrames[this.animationIndex];
            this.animationTimer = this.timingFrames[this.animationIndex];
        }

        /// <summary>
        /// Determines whether or not to render the item before or after rendering the characters.
        /// </summary>
        /// <returns>True if the item needs to be rendered before the character is rendered.</returns>
        public bool RenderItemBehind()
        {
            // Only weapons can report true; a shield, any other item or no item gives false.
            bool result = false;
            if (this.helper.Item is Weapon)
            {
                Weapon w = this.helper.Item as Weapon;
                switch (w.ItemAnimation)
                {
                    case ItemAnimationType.ATTACK_SMASH:
                    case ItemAnimationType.ATTACK_SWING:
                        // Smash and swing move the item to the other side on each entry: on even
                        // indices the result is the inverse of ItemBehind, on odd indices it
                        // equals ItemBehind. Example with ATTACK_SWING_RIGHT and ItemBehind false:
                        // index 1 gives false and index 2 gives true.
                        if (this.animationIndex % 2 == 0)
                        {
                            if (this.helper.ItemBehind)
                            {
                                result = false;
                            }
                            else
                            {
                                result = true;
                            }
                        }
                        else
                        {
                            if (this.helper.ItemBehind)
                            {
                                result = true;
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        break;
                    case ItemAnimationType.ATTACK_PUNCH:
                        // Punch weapons always report false here; DrawItem handles their layering
                        // instead, through ItemBehind and a layer depth shift.
                        result = false;
                        break;
                    default:
                        throw new NotImplementedException("Animation::RenderItemBehind: " + w.ItemAnimation);
                }
            }
            return result;
        }

        /// <summary>
        /// Draws an item if this animation contains an item.
        /// </summary>
        /// <param name="spriteBatch">SpriteBatch to render item with.</param>
        /// <param name="heroPosition">Hero position to render item at.</param>
        /// <param name="layerDepth">Layer depth of the hero sprite.</param>
        public void DrawItem(SpriteBatch spriteBatch, Vector2 heroPosition, float layerDepth)
        {
            // Nothing is drawn without an item, or on the first and last entries, which in every
            // sequence Initialize builds for attacks, blocks and casts are frame 0. For a
            // four-entry swing only indices 1 and 2 draw the item.
            if (this.helper.Item == null || this.animationIndex == 0 || this.animationIndex == this.animationFrames.Length - 1)
            {
                return;
            }
            // determine draw specific data for certain Weapons and Hero animations
            bool draw = false;
            Vector2 position = heroPosition;
            Item item = this.helper.Item;
            // The origin is the horizontal centre of the item's top edge, so rotation and
            // placement pivot around that point.
            Vector2 origin = new Vector2(item.TextureFrame.Width / 2, 0);
            float rotation = 0f;
            SpriteEffects effects = SpriteEffects.None;
            // special case when Armor is Shield type
            if (item is Armor && (item as Armor).ArmorCat == Armor.ArmorType.SHIELD)
            {
                // Shields need no per-frame case: on every drawn entry they sit at a fixed offset
                // up and to the left of the hero, never rotated.
                draw = true;
                position = new Vector2(heroPosition.X - item.TextureFrame.Width + 12, 
                    heroPosition.Y - 48 - 15);
            }
            // regular case when Weapon type is item
            else if (item is Weapon)
            {
                Weapon w = item as Weapon;
                // Weapons are drawn by default; only the punch case below can switch drawing off
                // for an entry.
                draw = true;
                switch (w.ItemAnimation)
                {
                    case ItemAnimationType.ATTACK_SMASH:
                    case ItemAnimationType.ATTACK_SWING:
                        // Odd indices turn the weapon a quarter turn (PI/2 radians) and place it
                        // right of the hero; even indices keep it upright on the left. Example:
                        // hero at (200, 300), a 32-pixel-wide frame, an odd index and ItemBehind
                        // false give (200 + 32 + 5, 300 - 96 + 32) = (237, 236).
                        if (this.animationIndex % 2 == 1)
                        {
                            rotation = (float)Math.PI / 2;
                            if (this.helper.ItemBehind)
                            {
                                position = new Vector2(heroPosition.X + w.TextureFrame.Width + 10,
                                    heroPosition.Y - 96 + 15);
                            }
                            else
                            {
                                position = new Vector2(heroPosition.X + w.TextureFrame.Width + 5,
                                    heroPosition.Y - 96 + 32);
                            }
                        }
                        else
                        {
                            if (this.helper.ItemBehind)
                            {
                                position = new Vector2(heroPosition.X - w.TextureFrame.Width + 12,
                                    heroPosition.Y - 96 + 5);
                            }
                            else
                            {
                                position = new Vector2(heroPosition.X - w.TextureFrame.Width + 10,
                                    heroPosition.Y - 96 + 8);
                            }
                        }
                        break;
                    case ItemAnimationType.ATTACK_PUNCH:
                        // A punch weapon shows on odd indices only when ItemBehind is true and on
                        // even indices only when it is false, so the two settings draw it on
                        // alternating entries.
                        if (this.animationIndex % 2 == 1)
                        {
                            if (this.helper.ItemBehind)
                            {
                                position = new Vector2(heroPosition.X - w.TextureFrame.Width - 2,
                                    heroPosition.Y - 96 + 42);
                            }
                            else
                            {
                                draw = false;
                            }
                        }
                        else
                        {
                            if (this.helper.ItemBehind)
                            {
                                draw = false;
                            }
                            else
                            {
                                position = new Vector2(heroPosition.X - w.TextureFrame.Width + 2,
                                    heroPosition.Y - 96 + 44);
                                // Subtracting 0.02 moves the item off the hero's layer depth;
                                // which way that orders it against the hero depends on the
                                // SpriteBatch sort mode in use.
                                layerDepth = layerDepth - 0.02f;
                            }
                        }
                        break;
                    default:
                        throw new NotImplementedException(
                            "Don't know how to animate this type of weapon in animation: " + w.ItemAnimation);
                }
            }
            // Every item, shield included, is drawn from ItemTypes.WeaponTexture with its
            // TextureFrame as the source rectangle, at unit scale and with no sprite flip.
            if (draw)
            {
                // draw the item with SpriteBatch on the data determined above
                spriteBatch.Draw(ItemTypes.WeaponTexture, position, item.TextureFrame,
                    Color.White, rotation, origin, 1.0f, effects, layerDepth);
            }
        }

        /// <summary>
        /// Determines if a timing frame was set on zero, resulting in a pause animation.
        /// </summary>
        /// <returns>True if timing frame is zero.</returns>
        public bool IsAnimationWaiting()
        {
            // The check uses the current entry's configured time, not the running timer; READY,
            // DEFEND, WOUNDED, DEAD and the default case have a single zero entry and report true
            // throughout.
            return (this.timingFrames[this.animationIndex] == 0);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Initialize method, initializes all data for an Animation.
        /// </summary>
        private void Initialize()
        {
            // Each case fills three arrays of equal length: the sprite frame shown, whether that
            // entry blocks, and its duration in milliseconds. Some cases also write Repeater,
            // Effect or Transition on the shared helper; the others leave those as the caller set
            // them.
            switch (this.type)
            {
                case AnimationType.ATTACK_PUNCH_RIGHT:
                    // Example: this sequence lasts 300 + 4 x 200 + 300 = 1400 ms, and because it
                    // neither repeats nor blocks, Update returns true on the first tick after the
                    // final 300 ms entry runs out.
                    this.animationFrames = new int[] { 0, 3, 5, 3, 5, 0 };
                    this.blockingFrames = new bool[] { false, false, false, false, false, false };
                    this.timingFrames = new int[] { 300, 200, 200, 200, 200, 300 };
                    break;
                case AnimationType.ATTACK_PUNCH_LEFT:
                    this.animationFrames = new int[] { 0, 1, 5, 1, 5, 0 };
                    this.blockingFrames = new bool[] { false, false, false, false, false, false };
                    this.timingFrames = new int[] { 300, 200, 200, 200, 200, 300 };
                    break;
                case AnimationType.ATTACK_SWING_RIGHT:
                    this.animationFrames = new int[] { 0, 3, 1, 0 };
                    this.blockingFrames = new bool[] { false, false, false, false };
                    this.timingFrames = new int[] { 300, 200, 200, 300 };
                    break;
                case AnimationType.ATTACK_SWING_LEFT:
                    this.animationFrames = new int[] { 0, 3, 5, 0 };
                    this.blockingFrames = new bool[] { false, false, false, false };
                    this.timingFrames = new int[] { 300, 200, 200, 300 };
                    break;
                case AnimationType.ATTACK_THRUST:
                    this.animationFrames = new int[] { 0, 5, 0 };
                    this.blockingFrames = new bool[] { false, false, false };
                    // The middle frame is held for 1000 ms, giving 1600 ms in total.
                    this.timingFrames = new int[] { 300, 1000, 300 };
                    break;
                case AnimationType.ATTACK_JAB:
                    this.animationFrames = new int[] { 0, 1, 5, 1, 5, 0 };
                    this.blockingFrames = new bool[] { false, false, false, false, false, false };
                    this.timingFrames = new int[] { 300, 400, 400, 400, 400, 300 };
                    break;
                case AnimationType.BLOCK_SHIELD:
                case AnimationType.BLOCK_WEAPON:
                    this.animationFrames = new int[] { 0, 5, 0 };
                    this.blockingFrames = new bool[] { false, false, false };
                    this.timingFrames = new int[] { 300, 1400, 300 };
                    break;
                case AnimationType.CAST_USE:
                    this.animationFrames = new int[] { 0, 8, 0 };
                    this.blockingFrames = new bool[] { false, false, false };
                    this.timingFrames = new int[] { 300, 1600, 300 };
                    break;
                case AnimationType.DEAD:
                    // A single blocking entry with zero time: Reset sets NotBlocking false, so
                    // Update never advances and frame 11 is held until NotBlocking is set from
                    // outside.
                    this.animationFrames = new int[] { 11 };
                    this.blockingFrames = new bool[] { true };
                    this.timingFrames = new int[] { 0 };
                    break;
                case AnimationType.HURT:
                    this.animationFrames = new int[] { 9, 0 };
                    this.blockingFrames = new bool[] { false, false };
                    this.timingFrames = new int[] { 400, 100 };
                    break;
                case AnimationType.DEFEND:
                    this.animationFrames = new int[] { 2 };
                    this.blockingFrames = new bool[] { true };
                    this.timingFrames = new int[] { 0 };
                    break;
                case AnimationType.RUN:
                    this.animationFrames = new int[] { 0, 1 };
                    this.blockingFrames = new bool[] { false, false };
                    this.timingFrames = new int[] { 100, 100, };
                    // RUN loops over two 100 ms entries, so Update never returns true for it; it
                    // also installs a horizontally flipping sprite effect.
                    this.helper.Repeater = true;
                    this.helper.Effect = new SpriteAnimationEffect(SpriteEffects.FlipHorizontally);
                    break;
                case AnimationType.RUN_AWAY:
                    this.animationFrames = new int[] { 0, 1, 0, 1, 0 };
                    this.blockingFrames = new bool[] { false, false, false, false, false };
                    this.timingFrames = new int[] { 100, 100, 100, 100, 100 };
                    // Unlike RUN this plays its five entries once, 500 ms in total, together with
                    // a translate transition.
                    this.helper.Transition = new TranslateTransition(300, 0, 700);
                    this.helper.Effect = new SpriteAnimationEffect(SpriteEffects.FlipHorizontally);
                    break;
                case AnimationType.STEAL:
                    this.animationFrames = new int[] { 10, 8 };
                    this.blockingFrames = new bool[] { false, false };
                    this.timingFrames = new int[] { 200, 400 };
                    break;
                case AnimationType.MAGIC_READY:
                    this.animationFrames = new int[] { 6, 7 };
                    this.blockingFrames = new bool[] { false, false };
                    this.timingFrames = new int[] { 200, 200 };
                    this.helper.Repeater = true;
                    break;
                case AnimationType.MOVE_BACKWARD:
                    this.animationFrames = new int[] { 0, 1, 0, 1, 0 };
                    this.blockingFrames = new bool[] { false, false, false, false, false };
                    this.timingFrames = new int[] { 100, 100, 100, 100, 100 };
                    this.helper.Transition = new TranslateTransition(100, 0, 500);
                    this.helper.Effect = new SpriteAnimationEffect(SpriteEffects.FlipHorizontally);
                    break;
                case AnimationType.MOVE_FORWARD:
                    this.animationFrames = new int[] { 0, 1, 0, 1, 0 };
                    this.blockingFrames = new bool[] { false, false, false, false, false };
                    this.timingFrames = new int[] { 100, 100, 100, 100, 100 };
                    // Same timing as MOVE_BACKWARD, but with a negated first transition argument
                    // and no flip effect.
                    this.helper.Transition = new TranslateTransition(-100, 0, 500);
                    break;
                case AnimationType.READY:
                    this.animationFrames = new int[] { 2 };
                    this.blockingFrames = new bool[] { true };
                    this.timingFrames = new int[] { 0 };
                    break;
                case AnimationType.VICTORY:
                    this.animationFrames = new int[] { 0, 8 };
                    this.blockingFrames = new bool[] { false, false };
                    this.timingFrames = new int[] { 600, 600 };
                    this.helper.Repeater = true;
                    break;
                case AnimationType.WOUNDED:
                    this.animationFrames = new int[] { 10 };
                    this.blockingFrames = new bool[] { true };
                    this.timingFrames = new int[] { 0 };
                    break;
                case AnimationType.MONSTER_FLASH:
                    this.animationFrames = new int[] { 0 };
                    this.blockingFrames = new bool[] { false };
                    this.timingFrames = new int[] { 800 };
                    // Neither blocking nor repeating, so Update returns true once the single 800
                    // ms entry has run out.
                    this.helper.Effect = new FlashAnimationEffect(Color.Black, 600);
                    break;
                case AnimationType.MONSTER_DEATH:
                    this.animationFrames = new int[] { 0 };
                    // The blocking flag makes Reset clear NotBlocking, so Update does not count
                    // down the 1800 ms until NotBlocking is set to true by other code.
                    this.blockingFrames = new bool[] { true };
                    this.timingFrames = new int[] { 1800 };
                    this.helper.Effect = new MonsterDeathEffect(MonsterDeathEffect.TIME);
                    break;
                case AnimationType.NORMAL:
                // NORMAL, and any type without its own case, holds frame 0 as a single repeating,
                // blocking entry.
                default:
                    this.animationFrames = new int[] { 0 };
                    this.blockingFrames = new bool[] { true };
                    this.timingFrames = new int[] { 0 };
                    this.helper.Repeater = true;
                    break;
            }
            // Reset loads the first entry into currentFrame, NotBlocking and the timer, so a new
            // Animation can be drawn before its first Update.
            Reset();
        }
        #endregion
    }
}
