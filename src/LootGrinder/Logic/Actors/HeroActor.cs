/*
 * Models one battle hero: base stats, level and XP, a job with per-job experience, and two ability
 * slots. Slot 1 follows the current job's primary ability through ChangeJob, and slot 2 holds a
 * separately equipped job ability through EquipAbility. ChangeExp and ChangeJobExp apply
 * experience and raise levels, and ChangeJobExp recurses to spend leftover job experience. Write
 * and Read persist the hero as one ordered binary record that ends with each component's own data,
 * so the two must keep the same field order. SetIdleAnimation picks a lying or wounded idle
 * animation from death, status and HP state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LootGrinder.Graphics.Animations;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Events;
using LootGrinder.Logic.Jobs;
using LootGrinder.Logic.Jobs.Abilities;
using Microsoft.Xna.Framework.Graphics;

namespace LootGrinder.Logic.Actors
{
    /// <summary>
    /// The Actor class to represent all heroes in battle.
    /// </summary>
    public class HeroActor : Actor
    {
        /// <summary>
        /// Width and height give the sprite frame size and the bounding box; the halves use integer
        /// division, giving 33 and 48.
        /// </summary>
        public const int WIDTH = 66;
        public const int HEIGHT = 96;
        public const int HALF_WIDTH = WIDTH / 2;
        public const int HALF_HEIGHT = HEIGHT / 2;

        /// <summary>
        /// The action picked for this turn; UsingAbility compares it against ABILITY1 and ABILITY2.
        /// </summary>
        private HeroBattleTypes currentAction;
        private string currentCastOrUse;
        /// <summary>
        /// NONE means no job: CurrentJob then returns null and the job stat bonuses are zero.
        /// </summary>
        private JobType currentJobType;
        /// <summary>
        /// Slot 1 is reset by ChangeJob to the current job's primary ability; slot 2 changes only
        /// through EquipAbility.
        /// </summary>
        private JobAbility abilitySlot1;
        private JobAbility abilitySlot2;

        public int CurrentXP
        {
            get;
            set;
        }

        public JobAbility Ability1
        {
            get
            {
                return abilitySlot1;
            }
        }

        public JobAbility Ability2
        {
            get
            {
                return abilitySlot2;
            }
        }

        public HeroBattleTypes CurrentAction
        {
            get { return currentAction; }
            set { currentAction = value; }
        }

        public string CurrentCastOrUse
        {
            get { return currentCastOrUse; }
            set { currentCastOrUse = value; }
        }

        public bool RanAway
        {
            get;
            set;
        }

        public JobType CurrentJobType
        {
            get { return currentJobType; }
        }

        /// <summary>
        /// The dictionary has no NONE key, so NONE is handled here before the lookup, which would
        /// otherwise throw.
        /// </summary>
        public Job CurrentJob
        {
            get
            {
                if (currentJobType == JobType.NONE)
                {
                    return null;
                }

                return jobExperience[currentJobType];
            }
        }

        /// <summary>
        /// Holds one Job object per job type, created in the constructor and kept for the hero's
        /// whole life, so switching jobs keeps each job's level and experience.
        /// </summary>
        private Dictionary<JobType, Job> jobExperience = new Dictionary<JobType, Job>();

        /// <summary>
        /// Creates the HeroActor with the give ID attributes will be set during
        /// Initialize of this Actor.
        /// </summary>
        public HeroActor(ushort id)
            : base(id, ActorType.HERO)
        {
            // Level starts at 1 and XP at 0; a later Read overwrites both.
            this.Level = 1;
            this.CurrentXP = 0;

            // Setup the job experience table.
            // Start at 1 in order to skip JobType.NONE.
            for (int i = 1; i < (int)JobType.END; ++i)
            {
                // The loop runs from 1 to END minus 1, so JobTypeToJob must map every value in
                // that range and NONE is never a key.
                Job job = Job.JobTypeToJob((JobType)i);
                jobExperience.Add((JobType)i, job);
            }
        }

        /// <summary>
        /// Prepares this hero for battle.
        /// </summary>
        public void Initialize(Microsoft.Xna.Framework.Vector2 p, int index, string name)
        {
            // Initialize base actor stuff.
            this.Name = name;
            this.SetPosition(p);
            
            // The index selects one of four fixed sets of four base attribute values; an index
            // outside 0 to 3 matches no case and no attribute set is applied here.
            switch (index)
            {
                case 0: // Cecil
                    this.SetAttributeHero(28, 25, 27, 25);
                    break;

                case 1: // Rosa
                    this.SetAttributeHero(25, 27, 25, 28);
                    break;

                case 2: // Cyan
                    this.SetAttributeHero(27, 24, 28, 24);
                    break;

                case 3: // Fusoya
                    this.SetAttributeHero(27, 27, 26, 26);
                    break;
            }

            this.SetEquipment();
            this.SetStatus();
            this.SetATB();
            this.SetBounding(new Microsoft.Xna.Framework.Point(HeroActor.WIDTH, HeroActor.HEIGHT));
            // The same index also picks the sprite asset, for example index 2 loads
            // "Heroes/hero2".
            this.SetSprite("Heroes/hero" + index, new Microsoft.Xna.Framework.Point(HeroActor.WIDTH, HeroActor.HEIGHT));
            this.SetAction();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Called as the hero enters a battle: it drops any leftover animation and applies the
        /// statuses that start with the battle.
        /// </summary>
        public override void AddToWorld()
        {
            GetSprite().ClearAnimation();
            GetStatus().AddStatusStartOfBattle();
        }

        /// <summary>
        /// Status cleanup comes first, then the animation is cleared, so no battle-only status or
        /// animation carries over.
        /// </summary>
        public override void RemoveFromWorld()
        {
            // Clear out status and animation.
            GetStatus().ClearStatusEndOfBattle();
            GetSprite().ClearAnimation();
        }

        /// <summary>
        /// Draws at the hero's own position with no tint; the overloads below take an explicit
        /// position and an explicit tint.
        /// </summary>
        public override void Draw(Microsoft.Xna.Framework.GameTime gameTime, SpriteBatch spriteBatch, float layerDepth)
        {
            GetSprite().Draw(gameTime, ref spriteBatch, GetPosition().Position, Microsoft.Xna.Framework.Color.White, layerDepth);
        }

        public override void Draw(Microsoft.Xna.Framework.GameTime gameTime, SpriteBatch spriteBatch, Microsoft.Xna.Framework.Vector2 position, float layerDepth)
        {
            GetSprite().Draw(gameTime, ref spriteBatch, position, Microsoft.Xna.Framework.Color.White, layerDepth);
        }

        public void Draw(Microsoft.Xna.Framework.GameTime gameTime, SpriteBatch spriteBatch, Microsoft.Xna.Framework.Vector2 position, Microsoft.Xna.Framework.Color color, float layerDepth)
        {
            GetSprite().Draw(gameTime, ref spriteBatch, position, color, layerDepth);
        }

        /// <summary>
        /// The order of the writes below is the save format, and Read consumes the same sequence.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(this.Name);
            writer.Write(Level);
            writer.Write(currentAction.ToString());

            // A null cast or use name is stored as "none", because BinaryWriter.Write(string) does
            // not accept null.
            if (currentCastOrUse != null)
            {
                writer.Write(currentCastOrUse);
            }
            else
            {
                writer.Write("none");
            }

            writer.Write(currentJobType.ToString());
            writer.Write(CurrentXP);
            writer.Write(RanAway);
            // The job count is written first so that Read knows how many type, experience and
            // level groups follow.
            writer.Write(jobExperience.Count);

            foreach (JobType type in jobExperience.Keys)
            {
                Job job = jobExperience[type];
                writer.Write(type.ToString());
                writer.Write(job.CurrentExperience);
                writer.Write(job.CurrentLevel);
            }

            // Write the job ability for the equipped ability.
            if (abilitySlot2 != null)
            {
                writer.Write(abilitySlot2.JobAbilityType.ToString());
                abilitySlot2.Write(writer);
            }
            else
            {
                writer.Write(JobAbilityTypes.UNKNOWN.ToString());
            }

            // Component data follows in a fixed order, which Read repeats.
            GetPosition().Write(writer);
            GetAttributeHero().Write(writer);
            GetBounding().Write(writer);
            GetEquipment().Write(writer);
            GetStatus().Write(writer);
            GetATB().Write(writer);
            GetSprite().Write(writer);
            GetAction().Write(writer);
        }

        public void Read(BinaryReader reader)
        {
            this.Name = reader.ReadString();
            // Level is read back as a single byte.
            Level = reader.ReadByte();

            string temp = reader.ReadString();
            currentAction = (HeroBattleTypes)Enum.Parse(typeof(HeroBattleTypes), temp, true);

            // The "none" marker is turned back into null, so a stored name that is literally
            // "none" also loads as null.
            currentCastOrUse = reader.ReadString();
            if (currentCastOrUse == "none")
            {
                currentCastOrUse = null;
            }

            temp = reader.ReadString();
            currentJobType = (JobType)Enum.Parse(typeof(JobType), temp, true);
            // Restores slot 1 and the job stat bonuses without auto-equipping, since the equipment
            // is read from the stream later.
            this.ChangeJob(currentJobType, false);

            CurrentXP = reader.ReadInt32();
            RanAway = reader.ReadBoolean();

            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                temp = reader.ReadString();
                JobType type = (JobType)Enum.Parse(typeof(JobType), temp, true);

                // Saves of version 1 stored each job's experience as one byte; later versions use
                // a 16-bit value.
                if (LogicCore.Instance.ExistingSaveVersion == 1)
                {
                    jobExperience[type].CurrentExperience = reader.ReadByte();
                }
                else
                {
                    jobExperience[type].CurrentExperience = reader.ReadInt16();
                }
                
                // The job type is parsed case-insensitively, and it must be a key the constructor
                // created or the indexer throws.
                jobExperience[type].CurrentLevel = reader.ReadByte();
            }

            temp = reader.ReadString();
            JobAbilityTypes abilityType = (JobAbilityTypes)Enum.Parse(typeof(JobAbilityTypes), temp, true);

            // UNKNOWN clears slot 2 and reads no ability data.
            if (abilityType == JobAbilityTypes.UNKNOWN)
            {
                abilitySlot2 = null;
            }
            else
            {
                JobAbility ability = null;
                // Maps each listed type to a fresh instance, which then reads its own data. A type
                // not listed leaves ability null, so no ability data is read and slot 2 ends up
                // empty.
                switch (abilityType)
                {
                    case JobAbilityTypes.ALERT:
                        ability = new JobAbilityAlert();
                        break;

                    case JobAbilityTypes.ATTRIBUTE:
                        ability = new JobAbilityAttribute();
                        break;

                    case JobAbilityTypes.DIAMOND_MAGIC:
                        ability = new JobAbilityDiamondMagic();
                        break;

                    case JobAbilityTypes.EQUIPPABLE:
                        ability = new JobAbilityEquippable();
                        break;

                    case JobAbilityTypes.ESCAPE:
                        ability = new JobAbilityEscape();
                        break;

                    case JobAbilityTypes.EVADE_BONUS:
                        ability = new JobAbilityEvadeBonus();
                        break;

                    case JobAbilityTypes.FORTIFY:
                        ability = new JobAbilityFortify();
                        break;

                    case JobAbilityTypes.MP_BONUS:
                        ability = new JobAbilityMagicBonus();
                        break;

                    case JobAbilityTypes.MUG:
                        ability = new JobAbilityMug();
                        break;

                    case JobAbilityTypes.PEARL_MAGIC:
                        ability = new JobAbilityPearlMagic();
                        break;

                    case JobAbilityTypes.STEAL:
                        ability = new JobAbilitySteal();
                        break;

                    case JobAbilityTypes.TAUNT:
                        ability = new JobAbilityTaunt();
                        break;

                    case JobAbilityTypes.TWO_HANDED:
                        ability = new JobAbilityTwoHanded();
                        break;
                }

                if (ability != null)
                {
                    ability.Read(reader);
                }

                // Goes through EquipAbility so that the restored ability's OnEquip runs as it does
                // during play.
                this.EquipAbility(ability);
            }

            // Same component order as Write.
            GetPosition().Read(reader);
            GetAttributeHero().Read(reader);
            GetBounding().Read(reader);
            GetEquipment().Read(reader);
            GetStatus().Read(reader);
            GetATB().Read(reader);
            GetSprite().Read(reader);
            GetAction().Read(reader);
        }

        /// <summary>
        /// Update the current experience and check if new level was gained.
        /// </summary>
        /// <param name="delta">Amount of experience being added.</param>
        /// <returns>Returns weather or not a level up has occurred.</returns>
        public bool ChangeExp(short delta)
        {
            // DidLevel is checked once per call, so one call raises the level by at most one,
            // whatever the size of delta.
            CurrentXP += delta;

            if (ExperienceCalculator.DidLevel(Level, CurrentXP))
            {
                // The cap is applied after the increment, so the BaseHP and BaseMP lookups below
                // use an index of at most 99.
                Level++;
                if (Level > 99)
                {
                    Level = 99;
                }

                // The old effective maximum is taken before the base maximum changes, so that the
                // difference can be computed.
                short previousMaxHP = GetAttributeHero().EffectiveMaxHitPoints;
                // New max HP is the level's base HP scaled by (vitality + 32) / 32 in integer
                // math; for example, base 200 with vitality 32 gives 200 * 64 / 32 = 400.
                GetAttributeHero().MaxHitPoints = (short)(ExperienceCalculator.BaseHP[Level] * (GetAttributeHero().EffectiveVitality + 32) / 32);
                short changeInHP = (short)(GetAttributeHero().EffectiveMaxHitPoints - previousMaxHP);
                // Current HP rises by the same amount as the effective maximum, keeping damage
                // taken: max 300 to 340 with 250 HP gives 290.
                GetAttributeHero().ChangeHitPoints(changeInHP);

                short previousMaxMP = GetAttributeHero().EffectiveMaxMagicPoints;
                // MP follows the same formula, using BaseMP and effective magic.
                GetAttributeHero().MaxMagicPoints = (short)(ExperienceCalculator.BaseMP[Level] * (GetAttributeHero().EffectiveMagic + 32) / 32);
                short changeInMP = (short)(GetAttributeHero().EffectiveMaxMagicPoints - previousMaxMP);
                GetAttributeHero().ChangeMagicPoints(changeInMP);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Update the current job experience and check if a new JP level was gained.
        /// </summary>
        /// <param name="delta">Amount of experience being added.</param>
        /// <param name="newJob">Out param containing names of any abilities learned during level up.</param>
        /// <returns>Returns weather or not a JP level up has occurred.</returns>
        public bool ChangeJobExp(short delta, out string newJob)
        {
            // Returns false with an empty string when there is no job; the experience is then
            // dropped.
            newJob = "";
            if (currentJobType != JobType.NONE) // Hack fix for tutorial battle
            {
                jobExperience[currentJobType].CurrentExperience += delta;

                if (ExperienceCalculator.DidJobLevel(CurrentJob, jobExperience[currentJobType].CurrentLevel, jobExperience[currentJobType].CurrentExperience))
                {
                    // The threshold is read before the level increment, so it is the cost of the
                    // level just completed.
                    short goal = ExperienceCalculator.ThresholdXPForJobLevel(CurrentJob, jobExperience[currentJobType].CurrentLevel);
                    jobExperience[currentJobType].CurrentLevel++;
                    // Experience beyond the threshold carries over. For example, with a goal of
                    // 50, 45 + 20 gives 65, the level rises and 15 is passed to the recursive
                    // call.
                    short leftOver = (short)(jobExperience[currentJobType].CurrentExperience - goal);
                    jobExperience[currentJobType].CurrentExperience = 0;

                    // Determine if an new abilities were unlocked.
                    List<JobAbility> unlocked = CurrentJob.GetUnlockedAbilities();
                    // With no unlocked abilities, the result is whatever the carried-over
                    // experience produces; a level gained without an unlock therefore returns
                    // false unless a later level unlocks something.
                    if (unlocked.Count == 0)
                    {
                        return this.ChangeJobExp(leftOver, out newJob);
                    }

                    // The recursive call fills newJob first, so names from later levels come
                    // before this level's name, separated by ", ".
                    this.ChangeJobExp(leftOver, out newJob);

                    if (!string.IsNullOrEmpty(newJob))
                    {
                        newJob += ", ";
                    }

                    // Only the first entry of the unlocked list is reported for this level.
                    newJob += unlocked[0].ToString();

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Change job type, job abilities, and attribute changes
        /// </summary>
        /// <param name="newJobType">New job.</param>
        public void ChangeJob(JobType newJobType, bool autoEquip)
        {
            // Slot 1 is cleared first, so under NONE it stays null; slot 2 is left untouched.
            this.currentJobType = newJobType;
            this.abilitySlot1 = null;

            if (currentJobType != JobType.NONE) // Hack fix for battle
            {
                this.abilitySlot1 = this.CurrentJob.PrimaryAbility;
                // The job's four stat modifiers are copied into the hero's job bonuses, and NONE
                // zeroes all four.
                GetAttributeHero().AgilityJobBonus = CurrentJob.AgilityModifier;
                GetAttributeHero().MagicJobBonus = CurrentJob.MagicModifier;
                GetAttributeHero().StrengthJobBonus = CurrentJob.StrengthModifier;
                GetAttributeHero().VitalityJobBonus = CurrentJob.VitalityModifier;
            }
            else // For battle
            {
                GetAttributeHero().AgilityJobBonus = 0;
                GetAttributeHero().MagicJobBonus = 0;
                GetAttributeHero().StrengthJobBonus = 0;
                GetAttributeHero().VitalityJobBonus = 0;
            }

            if (autoEquip)
            {
                // Auto-equip runs after the bonuses are set.
                this.GetEquipment().AutoEquip();
            }
        }

        /// <summary>
        /// Sets the equipped secondary job skill.
        /// </summary>
        /// <param name="ability">The secondary job skill being equipped.</param>
        public void EquipAbility(JobAbility ability)
        {
            // Callback the current equipped ability.
            if (abilitySlot2 != null)
            {
                abilitySlot2.OnUnEquip(this);
                abilitySlot2 = null;
            }

            // Set and equip new job ability.
            if (ability == null)
            {
                return;
            }

            // OnEquip runs only for a non-null ability, after it has been stored in the slot.
            abilitySlot2 = ability;
            abilitySlot2.OnEquip(this);
        }

        public bool UsingAbility(JobAbilityTypes abilityType)
        {
            // The slot is read without a null check, so this relies on the matching slot being
            // filled whenever ABILITY1 or ABILITY2 is the current action.
            if (currentAction == HeroBattleTypes.ABILITY1 && abilitySlot1.JobAbilityType == abilityType)
            {
                return true;
            }
            else if (currentAction == HeroBattleTypes.ABILITY2 && abilitySlot2.JobAbilityType == abilityType)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike UsingAbility, this checks both slots with null checks, whatever the current
        /// action.
        /// </summary>
        public bool HasAbility(JobAbilityTypes abilityType)
        {
            if (abilitySlot1 != null && abilitySlot1.JobAbilityType == abilityType)
            {
                return true;
            }
            else if (abilitySlot2 != null && abilitySlot2.JobAbilityType == abilityType)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Collects unlocked abilities across every job in the table, not only the current one.
        /// </summary>
        public List<JobAbility> GetUnlockedAbilities()
        {
            List<JobAbility> unlocked = new List<JobAbility>();
            foreach (Job job in jobExperience.Values)
            {
                unlocked.AddRange(job.GetUnlockedAbilities());
            }

            return unlocked;
        }

        /// <summary>
        /// Sets the idle animation. 
        /// <para>
        /// Only top precedence CONTINUOUS or INTERUPTABLE non-instance animations
        /// play the idle animation. This is used when:
        /// - The hero is incapacitated and not already playing the lying animation
        /// - The hero is wounded or has a bad status and not already playing the wounded animation.
        /// </para>
        /// </summary>
        public void SetIdleAnimation()
        {
            // The checks below run in order, and the first one that changes the animation returns.
            Animation.AnimationHelper helper;

            // A dead hero with no pending action and no queued DEAD animation gets the lying
            // animation, unless it is already playing.
            if (GetAction().CurrentTrigger == null &&
                GetAttributeHero().IsDead &&
                !GetSprite().IsQueued(Graphics.Animations.AnimationType.DEAD))
            {
                if (GetSprite().CurrentAnimation == null ||
                    GetSprite().CurrentAnimation.AnimType != Graphics.Animations.AnimationType.DEAD)
                {
                    helper = new Animation.AnimationHelper();
                    helper.Rotation = Microsoft.Xna.Framework.MathHelper.PiOver2;
                    // The DEAD animation is rotated a quarter turn and shifted by this fixed
                    // offset.
                    helper.Translation = new Microsoft.Xna.Framework.Vector2(-48, -33);

                    // Why check for IsAnimationWaiting? Well, we don't want to trigger this event when the Actor runs back

                    if (GetSprite().CurrentAnimation == null || GetSprite().CurrentAnimation.IsAnimationWaiting() || GetSprite().CurrentAnimation.Helper.Repeater)
                    {
                        // DEAD plays at once if nothing is playing, the current animation is
                        // waiting, or it repeats; otherwise it is queued behind the current one.
                        GetSprite().PlayAnimation(new Animation(Graphics.Animations.AnimationType.DEAD, helper));
                    }
                    else
                    {
                        GetSprite().EnqueueAnimation(new Animation(Graphics.Animations.AnimationType.DEAD, helper));
                    }
                    return;
                }
            }

            // A hero that dies while running out for an animation-triggered action has its action
            // cancelled, DEAD forced over the run, and a UI cancel event queued.
            if (GetAttributeHero().IsDead &&
                GetAction().CurrentTrigger != null &&
                GetAction().CurrentTrigger.TriggerType == LootGrinder.Logic.Battles.Actions.ActionTriggerType.ANIMATION &&
                GetSprite().CurrentAnimation != null &&
                GetSprite().CurrentAnimation.AnimType == Graphics.Animations.AnimationType.RUN)
            {
                helper = new Animation.AnimationHelper();
                helper.Rotation = Microsoft.Xna.Framework.MathHelper.PiOver2;
                helper.Translation = new Microsoft.Xna.Framework.Vector2(-48, -33);

                currentAction = HeroBattleTypes.NONE;
                GetSprite().ForceAnimation(new Animation(Graphics.Animations.AnimationType.DEAD, helper));

                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(this));
                return;
            }

            // Poison or sleep queues the wounded animation, and the return skips the low-HP check
            // below.
            if (GetAction().CurrentTrigger == null &&
                !GetSprite().IsQueued(Graphics.Animations.AnimationType.WOUNDED))
            {
                if (GetStatus().HasPoison || GetStatus().HasSleep)
                {
                    if (GetSprite().CurrentAnimation == null ||
                        GetSprite().CurrentAnimation.AnimType != Graphics.Animations.AnimationType.WOUNDED)
                    {
                        GetSprite().EnqueueAnimation(new Animation(Graphics.Animations.AnimationType.WOUNDED, new Animation.AnimationHelper()));
                        return;
                    }
                }
            }

            // Low HP alone also queues the wounded animation when no action is pending and none is
            // already queued or playing.
            if (GetAction().CurrentTrigger == null &&
                GetAttributeHero().IsWounded &&
                !GetSprite().IsQueued(Graphics.Animations.AnimationType.WOUNDED))
            {
                if (GetSprite().CurrentAnimation == null ||
                    GetSprite().CurrentAnimation.AnimType != Graphics.Animations.AnimationType.WOUNDED)
                {
                    GetSprite().EnqueueAnimation(new Animation(Graphics.Animations.AnimationType.WOUNDED, new Animation.AnimationHelper()));
                }
            }
        }
    }
}
