/*
 * Tracks an actor's battle status effects as flags, drives their visuals and timed effects each
 * frame, and saves them in binary form. InflictStatus and RemoveStatus turn the settable flags on
 * and off, and silence and reflect also take a countdown in milliseconds. Update emits particles,
 * ticks those countdowns and deals poison damage, pausing most battle timing while the battle or
 * actor is waiting or a battle menu is open. Draw renders trailing afterimages for the image
 * status, using the timer Update cycles. Sleep also strips the actor's queued actions from both
 * battle action lists.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LootGrinder.Graphics.Effects;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Battles.Actions;
using LootGrinder.Logic.Battles.Actions.HeroActions;
using LootGrinder.Logic.Battles.Actions.MonsterActions;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Tasklets.Tasks;
using LootGrinder.Logic.Input;
using LootGrinder.Graphics.UI.Screens;
using LootGrinder.Utility;
using LootGrinder.Graphics.UI;

namespace LootGrinder.Logic.ClassComponents
{
    public class StatusComponent : ClassComponent
    {
        /// <summary>
        /// Intervals in milliseconds. Each particle timer resets to its base plus RandomInt(50,
        /// 500), SILENCE_UPDATE (1000) also converts silence and reflect durations, and
        /// POISON_INFLICT_UPDATE (8000) spaces out poison damage.
        /// </summary>
        const int IMAGE_UPDATE = 800;
        const int SILENCE_UPDATE = POISON_UPDATE * 2;
        const int POISON_UPDATE = 500;
        const int POISON_INFLICT_UPDATE = POISON_UPDATE * 16;
        const int SLEEP_UPDATE = POISON_UPDATE + 200;

        /// <summary>
        /// Milliseconds until each status's next particle or image cycle. They are 0 in a new
        /// component, so the first particle comes on the first update after a status is set.
        /// </summary>
        int imageTimer;
        int silenceTimer;
        int poisonTimer;
        /// <summary>
        /// Counts down to the next poison damage tick, and only advances while battle timing runs.
        /// </summary>
        int poisonInflictTimer;
        int sleepTimer;

        public override ComponentType ComponentType
        {
            get { return ComponentType.STATUS; }
        }

        /// <summary>
        /// Getters fixed to false can't be set by any code here, and Write, Read and the clear
        /// methods skip them. Only the settable flags ever change.
        /// </summary>
        public bool HasAging { get { return false; } }
        public bool HasArmor { get; set; }
        public bool HasBerserk { get { return false; } }
        public bool HasBlind {get{ return false;}}
        public bool HasCharm { get { return false; } }
        public bool HasFloat { get { return false; } }
        public bool HasHaste { get; set; }
        public bool HasImage { get; set; }
        public bool HasMini { get { return false; } }
        public bool HasSilence { get; set; }
        public bool HasParalyze { get { return false; } }
        public bool HasPoison { get; set; }
        public bool HasRegen { get { return false; } }
        public bool HasAegis { get; set; }
        public bool HasSleep { get; set; }
        public bool HasSlow { get; set; }
        public bool HasStone { get { return false; } }
        public bool HasStop { get { return false; } }
        public bool HasToad { get { return false; } }
        public bool HasReflect { get; set; }
        public bool HasZombie { get { return false; } }

        /// <summary>
        /// Number of afterimages Draw renders; InflictStatus sets it to 2 for ILLUSION.
        /// </summary>
        public byte ImageCount { get; set; }
        /// <summary>
        /// Remaining milliseconds. At 0 no countdown runs, so the status lasts until something
        /// removes it.
        /// </summary>
        public int DurationSilence { get; set; }
        public int DurationReflect { get; set; }

        public StatusComponent(Actor owner):base(owner)
        {

        }

        public override void Update(GameTime gameTime)
        {
            // Dead actors, and heroes that ran away, get no effects and no timer updates.
            if ((owner is HeroActor && ((HeroActor)owner).GetAttributeHero().IsDead)
                || (owner is MonsterActor && ((MonsterActor)owner).GetAttributeMonster().IsDead)
                || (owner is HeroActor && ((HeroActor)owner).RanAway)) return;
            var position = new Vector3(owner.GetPosition().Position,0);
            // True when the battle screen has a sub-screen open; silence and poison timing pause
            // while it is.
            bool inMenu = (UIManager.Instance.CurrentScreen is BattleScreen
                && ((BattleScreen)UIManager.Instance.CurrentScreen).CurrentSubScreen != BattleScreen.SubScreen.NONE);

            // Armor, slow, haste, aegis and reflect each emit a glow every frame at a fixed height
            // above the actor, and slow and haste share the 45-pixel offset.
            if (HasArmor)
            {
                var temp = new Vector3(owner.GetPosition().Position.X, owner.GetPosition().Position.Y - 15, 0);
                ParticleManager.Instance.Trigger(ParticleType.GLOW_YELLOW, ref temp);
            }

            if (HasSlow)
            {
                var temp = new Vector3(owner.GetPosition().Position.X, owner.GetPosition().Position.Y - 45, 0);
                ParticleManager.Instance.Trigger(ParticleType.GLOW_WHITE, ref temp);
            }

            if (HasHaste)
            {
                var temp = new Vector3(owner.GetPosition().Position.X, owner.GetPosition().Position.Y - 45, 0);
                ParticleManager.Instance.Trigger(ParticleType.GLOW_RED, ref temp);
            }

            // The image timer only cycles here; Draw reads it to fade the afterimages.
            if (HasImage)
            {
                imageTimer -= gameTime.ElapsedGameTime.Milliseconds;
                if (imageTimer <= 0)
                {
                    // The reset can exceed IMAGE_UPDATE, e.g. 800 + 400 = 1200, so Draw's fade
                    // ratio can start above 1 and is capped there.
                    imageTimer = IMAGE_UPDATE + UtilityMath.RandomInt(50, POISON_UPDATE);
                }
            }

            if (HasSilence)
            {
                silenceTimer -= gameTime.ElapsedGameTime.Milliseconds;
                if (silenceTimer <= 0)
                {
                    silenceTimer = SILENCE_UPDATE + UtilityMath.RandomInt(50, POISON_UPDATE);
                    ParticleManager.Instance.Trigger(ParticleType.MUTE, ref position);
                }
                // The duration counts down only while the battle is enabled and not waiting, the
                // owner's ATB is not waiting and no menu is open, so silence lasts in active
                // battle time.
                if (BattleManager.Instance.Enabled
                    && !BattleManager.Instance.Waiting
                    && !owner.GetATB().Waiting
                    && !inMenu
                    && DurationSilence > 0)
                {
                    DurationSilence -= gameTime.ElapsedGameTime.Milliseconds;
                    if (DurationSilence <= 0)
                    {
                        RemoveStatus(StatusType.SILENCE);
                    }
                }
            }

            if (HasPoison)
            {
                poisonTimer -= gameTime.ElapsedGameTime.Milliseconds;
                if (poisonTimer <= 0)
                {
                    poisonTimer = POISON_UPDATE + UtilityMath.RandomInt(50, POISON_UPDATE);
                    var temp = new Vector3(owner.GetPosition().Position.X, owner.GetPosition().Position.Y - 60, 0);
                    ParticleManager.Instance.Trigger(ParticleType.POSIONED, ref temp);
                }
                if (BattleManager.Instance.Enabled
                    && !BattleManager.Instance.Waiting
                    && !owner.GetATB().Waiting
                    && !inMenu)
                {
                    // Damage ticks follow the same pause rules as silence. When this timer is
                    // already at or below 0, as in a new component, the first damage comes on the
                    // first unpaused frame.
                    poisonInflictTimer -= gameTime.ElapsedGameTime.Milliseconds;
                    if (poisonInflictTimer <= 0)
                    {
                        poisonInflictTimer = POISON_INFLICT_UPDATE;
                        short maxHP = 0;
                        // Any owner that isn't a HeroActor is cast to MonsterActor.
                        if (owner is HeroActor)
                        {
                            maxHP = ((HeroActor)owner).GetAttributeHero().EffectiveMaxHitPoints;
                        }
                        else
                        {
                            maxHP = ((MonsterActor)owner).GetAttributeMonster().MaxHitPoints;
                        }
                        // A sixteenth of max HP by integer division, negated, with a minimum loss
                        // of 1. 100 HP gives 100/16 = 6, so -6; 10 HP gives 0, which Math.Min
                        // turns into -1.
                        short points = (short)Math.Min(-1, (maxHP / 16) * -1);
                        // The damage is handed to a TaskletPointsBounce through the tasklet
                        // manager, not applied to HP here.
                        TaskletManager.Instance.AddTasklet(new TaskletPointsBounce(points, true, owner, Color.White, false));
                    }
                }
            }

            if (HasAegis)
            {
                var temp = new Vector3(owner.GetPosition().Position.X, owner.GetPosition().Position.Y - 85, 0);
                ParticleManager.Instance.Trigger(ParticleType.GLOW_GREEN, ref temp);
            }

            if (HasSleep)
            {
                sleepTimer -= gameTime.ElapsedGameTime.Milliseconds;
                if (sleepTimer <= 0)
                {
                    sleepTimer = SLEEP_UPDATE + UtilityMath.RandomInt(50, POISON_UPDATE);
                    var temp = new Vector3(owner.GetPosition().Position.X, owner.GetPosition().Position.Y - 60, 0);
                    ParticleManager.Instance.Trigger(ParticleType.SLEEPED, ref temp);
                }
            }
            if (HasReflect)
            {
                var temp = new Vector3(owner.GetPosition().Position.X, owner.GetPosition().Position.Y - 65, 0);
                ParticleManager.Instance.Trigger(ParticleType.GLOW_PINK, ref temp);
                // Unlike silence, reflect's countdown only needs the battle to be enabled; waiting
                // states and open menus don't pause it.
                if (BattleManager.Instance.Enabled && DurationReflect > 0)
                {
                    DurationReflect -= gameTime.ElapsedGameTime.Milliseconds;
                    if (DurationReflect <= 0)
                    {
                        RemoveStatus(StatusType.REFLECT);
                    }
                }
            }

        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (HasImage)
            {
                RenderSnapShot snap = new RenderSnapShot(owner.GetSprite().Snapshot);
                Color color = snap.color;
                // Every afterimage reuses the same snapshot, so the horizontal shifts add up: copy
                // i sits i thirds of a frame width away, to the right for heroes and to the left
                // for other actors.
                for (int i = 1; i <= ImageCount; i++)
                {
                    // Fade is recomputed from the timer for each copy. With ImageCount 2 and
                    // imageTimer 400 the base is 0.5. For copy 1, 0.5 - 0.2 = 0.3 isn't negative,
                    // so it takes the else branch, subtracts (1 - 1) * 0.2 = 0 and stays 0.5. Copy
                    // 2 drops by 0.2 to 0.3.
                    float fade = 1f * (imageTimer / (float)IMAGE_UPDATE);
                    // A small base fade makes the copy wrap to a high value instead. With
                    // imageTimer 80 the base is 0.1, and for copy 1, 0.1 - 0.2 < 0, so fade
                    // becomes 1 + (0.1 - 0.44) = 0.66.
                    if ((fade - ((ImageCount - i) * 0.2f)) < 0)
                    {
                        fade = 1f + (fade - ((ImageCount - i) * 0.44f));
                    }
                    else
                    {
                        fade -= ((i - 1) * 0.2f);
                    }
                    fade = Math.Min(1, fade);
                    
                    // Each channel of the snapshot color is scaled by fade and divided by 255,
                    // giving the 0 to 1 floats this Color constructor takes.
                    snap.color = new Color(color.R * fade / 255f,
                        color.G * fade / 255f,
                        color.B * fade / 255f,
                        color.A * fade / 255f);
                    if (owner is HeroActor)
                    {
                        snap.position.X += snap.frame.Width / 3;
                    }
                    else
                    {
                        snap.position.X -= snap.frame.Width / 3;
                    }
                    owner.GetSprite().RenderSprite(spriteBatch, snap);
                }
            }
        }


        /// <summary>
        /// Fields go out in a fixed order: five Int32 timers, nine flags, the ImageCount byte and
        /// two Int32 durations. Read must consume exactly this order.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(imageTimer);
            writer.Write(silenceTimer);
            writer.Write(poisonTimer);
            writer.Write(poisonInflictTimer);
            writer.Write(sleepTimer);

            writer.Write(HasArmor);
            writer.Write(HasHaste);
            writer.Write(HasImage);
            writer.Write(HasSilence);
            writer.Write(HasPoison);
            writer.Write(HasAegis);
            writer.Write(HasSleep);
            writer.Write(HasSlow);
            writer.Write(HasReflect);

            writer.Write(ImageCount);
            writer.Write(DurationSilence);
            writer.Write(DurationReflect);
        }

        /// <summary>
        /// Mirrors Write field by field. A change to one must be made to the other, or every later
        /// field is read from the wrong bytes.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            imageTimer = reader.ReadInt32();
            silenceTimer = reader.ReadInt32();
            poisonTimer = reader.ReadInt32();
            poisonInflictTimer = reader.ReadInt32();
            sleepTimer = reader.ReadInt32();

            HasArmor = reader.ReadBoolean();
            HasHaste = reader.ReadBoolean();
            HasImage = reader.ReadBoolean();
            HasSilence = reader.ReadBoolean();
            HasPoison = reader.ReadBoolean();
            HasAegis = reader.ReadBoolean();
            HasSleep = reader.ReadBoolean();
            HasSlow = reader.ReadBoolean();
            HasReflect = reader.ReadBoolean();

            ImageCount = reader.ReadByte();
            DurationSilence = reader.ReadInt32();
            DurationReflect = reader.ReadInt32();
        }


        public void InflictStatus(StatusType statusType, int duration)
        {
            // Statuses in a monster's immunity list are ignored without error; heroes get no such
            // check here.
            if (owner is MonsterActor && ((MonsterActor)owner).Monster.StatusImmunity.Contains(statusType))
            {
                return;
            }
            switch (statusType)
            {
                case StatusType.AEGIS:
                    HasAegis = true;
                    break;
                case StatusType.ARMOR:
                    HasArmor = true;
                    break;
                case StatusType.HASTE:
                    HasHaste = true;
                    break;
                case StatusType.ILLUSION:
                    HasImage = true;
                    ImageCount = 2;
                    break;
                case StatusType.POISON:
                    HasPoison = true;
                    break;
                case StatusType.REFLECT:
                    HasReflect = true;
                    // The duration comes in units of 1000 ms, so 3 becomes 3000. A value of 0 or
                    // less leaves the current countdown as it is.
                    if (duration > 0) DurationReflect = duration * SILENCE_UPDATE;
                    break;
                case StatusType.SILENCE:
                    HasSilence = true;
                    if (duration > 0) DurationSilence = duration * SILENCE_UPDATE;
                    break;
                case StatusType.SLEEP:
                    HasSleep = true;
                    // HasSleep must already be set, because ClearActions does nothing unless it is
                    // true.
                    ClearActions();

                    break;
                case StatusType.SLOW:
                    HasSlow = true;
                    break;
                default:
                    // Only the nine types handled above are accepted; any other throws.
                    throw new NotImplementedException("Unable to Inflict status of type: " + statusType);
            }

        }

        /// <summary>
        /// Clears the same nine statuses InflictStatus sets, also zeroing ImageCount or the
        /// duration where one applies; other types throw. Monster immunity is not checked here.
        /// </summary>
        public void RemoveStatus(StatusType statusType)
        {
            switch (statusType)
            {
                case StatusType.AEGIS:
                    HasAegis = false;
                    break;
                case StatusType.ARMOR:
                    HasArmor = false;
                    break;
                case StatusType.HASTE:
                    HasHaste = false;
                    break;
                case StatusType.ILLUSION:
                    HasImage = false;
                    ImageCount = 0;
                    break;
                case StatusType.POISON:
                    HasPoison = false;
                    break;
                case StatusType.REFLECT:
                    HasReflect = false;
                    DurationReflect = 0;
                    break;
                case StatusType.SLEEP:
                    HasSleep = false;
                    break;
                case StatusType.SILENCE:
                    HasSilence = false;
                    DurationSilence = 0;
                    break;
                case StatusType.SLOW:
                    HasSlow = false;
                    break;
                default:
                    throw new NotImplementedException("Unable to remove status of type: " + statusType);
            }
        }

        public void AddStatusStartOfBattle()
        {
            // Heroes get starting statuses from their equipment and monsters from their
            // StatusStart list. Each monster status gets duration 0, so silence or reflect set
            // this way has no countdown unless one is left from before. Other actor types get
            // none.
            if (owner.ActorType == ActorType.HERO)
            {
                owner.GetEquipment().InflictStartingStatuses();
            }
            else if (owner.ActorType == ActorType.MONSTER)
            {
                Monster monster = ((MonsterActor)owner).Monster;
                if (monster.StatusStart != null)
                {
                    foreach (StatusType status in monster.StatusStart)
                    {
                        InflictStatus(status, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Turns off all nine settable flags and zeroes ImageCount. Timers and the silence and
        /// reflect durations are left as they are.
        /// </summary>
        public void ClearAllStatus()
        {
            HasAegis =
            HasArmor =
            HasHaste =
            HasImage =
            HasReflect =
            HasPoison =
            HasSleep =
            HasSilence =
            HasSlow = false;
            ImageCount = 0;
        }

        /// <summary>
        /// Same as ClearAllStatus, except that poison stays on after the battle.
        /// </summary>
        public void ClearStatusEndOfBattle()
        {
            HasArmor =
            HasAegis =
            HasHaste =
            HasImage =
            HasReflect =
            HasSilence =
            HasSleep =
            HasSlow = false;
            ImageCount = 0;
        }

        void ClearActions()
        {
            //If sleeping only, make sure their actions are removed onced inflicted with
            if (HasSleep)
            {
                // Matches are collected first and removed after both scans, so neither list is
                // changed while it is being enumerated.
                List<IAction> toRemoveMajorActions = new List<IAction>();
                List<IAction> toRemoveMinorActions = new List<IAction>();
                //Removing all of a certain actor's actions is harder for the active lists since they can contain *SubTypes*
                if (owner is HeroActor)
                {
                    HeroActor hero = (HeroActor)owner;
                    //One exception -- reset current action if hero
                    hero.CurrentAction = HeroBattleTypes.NONE;
                    hero.CurrentCastOrUse = "";
                    // For heroes, HeroAction and MenuAction entries whose Hero is this owner are
                    // removed from both lists; for other owners, AIAction entries whose Monster is
                    // the owner.
                    foreach (IAction action in BattleManager.Instance.ActiveTimeBattleMajor)
                    {
                        if (action is HeroAction && ((HeroAction)action).Hero == owner)
                        {
                            toRemoveMajorActions.Add(action);
                        }
                        else if (action is MenuAction && ((MenuAction)action).Hero == owner)
                        {
                            toRemoveMajorActions.Add(action);
                        }
                    }
                    foreach (IAction action in BattleManager.Instance.ActiveTimeBattleMinor)
                    {
                        if (action is HeroAction && ((HeroAction)action).Hero == owner)
                        {
                            toRemoveMinorActions.Add(action);
                        }
                        else if (action is MenuAction && ((MenuAction)action).Hero == owner)
                        {
                            toRemoveMinorActions.Add(action);
                        }
                    }
                }
                else
                {
                    foreach (IAction action in BattleManager.Instance.ActiveTimeBattleMajor)
                    {
                        if (action is AIAction && ((AIAction)action).Monster == owner)
                        {
                            toRemoveMajorActions.Add(action);
                        }
                    }
                    foreach (IAction action in BattleManager.Instance.ActiveTimeBattleMinor)
                    {
                        if (action is AIAction && ((AIAction)action).Monster == owner)
                        {
                            toRemoveMinorActions.Add(action);
                        }
                    }
                }
                foreach (IAction action in toRemoveMajorActions)
                {
                    BattleManager.Instance.ActiveTimeBattleMajor.Remove(action);
                }
                toRemoveMajorActions.Clear();
                foreach (IAction action in toRemoveMinorActions)
                {
                    BattleManager.Instance.ActiveTimeBattleMinor.Remove(action);
                }
                toRemoveMinorActions.Clear();
            }
        }



    }
}
