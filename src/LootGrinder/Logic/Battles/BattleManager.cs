/*
 * Runs one battle as a singleton: Initialize creates the content manager, Load places the
 * background, monsters and heroes and arms the timers, Update drives the fight, and Dispose resets
 * it. After a load delay, Update advances every actor each frame and takes at most one action from
 * the front of a minor queue and a major queue. Each queue stays paused while its blocking flag,
 * set from the last action's Perform result, is true. EndBattle works in two phases: it first
 * drops queued AI actions, then, once the major queue drains, queues reward dialogs or schedules
 * the next screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using LootGrinder.Utility;
using LootGrinder.Logic;
using LootGrinder.Logic.World;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Events;
using LootGrinder.Logic.Battles.Actions;
using LootGrinder.Logic.Battles.Actions.HeroActions;
using LootGrinder.Logic.Battles.Actions.MonsterActions;
using LootGrinder.Logic.Audio;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Tasklets.Tasks;
using LootGrinder.Graphics;
using LootGrinder.Graphics.Cameras;
using LootGrinder.Graphics.Effects;
using LootGrinder.Graphics.UI;
using LootGrinder.Graphics.Animations;

namespace LootGrinder.Logic.Battles
{
    public sealed class BattleManager
    {
        /// <summary>
        /// Milliseconds Update waits after Load before enabling the battle; it is also the delay
        /// before returning to the main screen when the party leaves without a win and not every
        /// hero is dead.
        /// </summary>
        public const int LOAD_TIMER = 1000;
        /// <summary>
        /// Default pause in milliseconds, set at Load and added by Wait(); neither queue advances
        /// while it runs.
        /// </summary>
        public const int WAIT_TIME = 600;
        /// <summary>
        /// Milliseconds between escape rolls for heroes whose action is RUN or who use the escape
        /// ability.
        /// </summary>
        public const int RUN_CHECK_TIME = 3000;

        #region Member Variables

        private static readonly BattleManager instance = new BattleManager();
        private ContentManager content;
        private Texture2D background;
        private Formation formation;
        /// <summary>
        /// Both lists act as queues: Update removes and performs index 0, the Enqueue methods
        /// append, and Insert at index 0 moves an action to the front.
        /// </summary>
        private List<IAction> activeTimeBattleMajor = new List<IAction>();
        private List<IAction> activeTimeBattleMinor = new List<IAction>();
        private List<MonsterActor> monsters = new List<MonsterActor>();
        private WorldTypes worldType;

        private int loadTimer;
        private int waitTimer;
        private int runTimer;

        #endregion Member Variables

        #region Properties

        public static BattleManager Instance
        {
            get { return instance; }
        }

        public ContentManager Content
        {
            get { return content; }
        }

        public bool Loaded { get; set; }
        public bool Enabled { get; set; }
        public bool Ending { get; set; }
        public bool Ended { get; set; }
        public List<IAction> ActiveTimeBattleMajor
        {
            get { return activeTimeBattleMajor; }
        }
        public List<IAction> ActiveTimeBattleMinor
        {
            get { return activeTimeBattleMinor; }
        }
        public Formation Formation
        {
            get { return formation; }
        }
        /// <summary>
        /// While a flag is true its queue is not advanced; Update sets each flag from the value its
        /// action's Perform returns, and Dispose resets both.
        /// </summary>
        public bool BlockingMajor { get; set; }
        public bool BlockingMinor { get; set; }
        /// <summary>
        /// True while a pause runs; during it Update skips both queues and the escape timer.
        /// </summary>
        public bool Waiting
        {
            get { return waitTimer > 0; }
        }
        public List<MonsterActor> Monsters
        {
            get { return monsters; }
        }
        public WorldTypes WorldType
        {
            get { return worldType; }
        }

        #endregion Properties

        #region Construction

        private BattleManager()
            : base()
        {
            Loaded = false;
            Enabled = false;
            Ending = false;
            Ended = false;

            // HandleEvents accepts only these two event types and throws for any other, so these
            // registrations must match its switch.
            var handler = new EventListener(HandleEvents);
            EventManager.Instance.AddListener(handler, EventType.HERO_DEAD);
            EventManager.Instance.AddListener(handler, EventType.MONSTER_DEAD);
        }

        #endregion Construction

        #region Methods

        public void Initialize()
        {
            // Must run before Load, which loads the background through this manager; Dispose
            // unloads everything it holds.
            content = new ContentManager(DeviceManager.Instance.Content.ServiceProvider);
            content.RootDirectory = "Content";
        }

        public void Load(WorldTypes worldType)
        {
            this.worldType = worldType;

            // These timers count down only once the load delay has enabled the battle, so queued
            // actions start at least 600 ms after that.
            waitTimer = WAIT_TIME;
            runTimer = RUN_CHECK_TIME;

            background = content.Load<Texture2D>(WorldMap.Instance.GetBackground(this.worldType));
            formation = WorldMap.Instance.GetFormation(this.worldType);

            monsters.Clear();

            // Each formation entry becomes a monster actor that is added to the world and kept in
            // the list used for updating, drawing and targeting.
            for (int i = 0; i < formation.Monsters.Count; i++)
            {
                MonsterPositioning monster = formation.Monsters[i];

                MonsterActor actor = Beastiary.GetMonsterActor(monster.Name, monster.Position, monster.FormationPostion);
                actor.AddToWorld();
                monsters.Add(actor);
            }

            // Heroes stack downward from this base: Y is 158 + 64 × index, minus 10 for odd
            // indices, which gives 158, 212, 286 and 340 for four heroes.
            Vector2 heroPosition = new Vector2(665f, 158f);
            for (int i = 0; i < Player.Instance.Heroes.Count; i++)
            {
                HeroActor hero = Player.Instance.Heroes[i];

                float subX = 0;
                // Alternate heroes step back 65 px: odd indices in the FRONT formation and even
                // indices in BACK, so in FRONT heroes 1 and 3 sit at x = 730 and heroes 0 and 2 at
                // x = 665.
                if ((Player.Instance.Formation == FormationPositions.FRONT && i % 2 != 0) ||
                     (Player.Instance.Formation == FormationPositions.BACK && i % 2 == 0))
                {
                    subX = 65f;
                }

                hero.GetPosition().Position = new Vector2(heroPosition.X + subX, 
                    heroPosition.Y + (64 * i) - 
                        (10 * (i % 2)));
                hero.AddToWorld();
                hero.SetIdleAnimation();
            }

            Ending = false;
            Ended = false;

            // Restarting the load timer makes Update wait LOAD_TIMER ms before setting Enabled,
            // while Loaded lets Draw start rendering at once.
            this.loadTimer = LOAD_TIMER;
            Loaded = true;
        }

        public void Dispose()
        {
            // Clearing Loaded and Enabled stops Draw from rendering. It also keeps Update in its
            // load-delay branch, where loadTimer is already spent, until the next Load.
            Loaded = false;
            Enabled = false;
            Ending = false;
            Ended = false;
            BlockingMajor = false;
            BlockingMinor = false;

            // Heroes belong to the player and outlive the battle, so they are only removed from
            // the world, while monsters are handed back to the actor factory and forgotten.
            foreach (HeroActor hero in Player.Instance.Heroes)
            {
                hero.RemoveFromWorld();
            }

            foreach (MonsterActor monster in monsters)
            {
                ActorFactory.Instance.DisposeActor(monster);
            }
            monsters.Clear();

            // Unloading the content releases the background texture, so the reference is dropped
            // too.
            content.Unload();
            background = null;
            formation = null;

            activeTimeBattleMajor.Clear();
            activeTimeBattleMinor.Clear();
        }

        public void Update(GameTime gameTime)
        {
            if (!Enabled)
            {
                // Before enabling, only the load delay counts down and nothing is updated or
                // performed; with 16 ms frames, 1000 ms lasts about 63 frames.
                if (loadTimer > 0)
                {
                    loadTimer -= gameTime.ElapsedGameTime.Milliseconds;
                    if (loadTimer <= 0)
                    {
                        Enabled = true;
                    }
                }
                return;
            }

            // A hero still counts as fighting unless it ran away or is dead, while a monster only
            // needs to be dead.
            bool heroAllDead = true;
            foreach (HeroActor hero in Player.Instance.Heroes)
            {
                hero.Update(gameTime);

                if (!hero.RanAway && !hero.GetAttributeHero().IsDead)
                {
                    heroAllDead = false;
                }
            }

            bool monsterAllDead = true;
            foreach (MonsterActor monster in monsters)
            {
                monster.Update(gameTime);

                if (!monster.GetAttributeMonster().IsDead)
                {
                    monsterAllDead = false;
                }
            }

            // EndBattle is called on every frame this holds: the first call starts the ending
            // phase, and later calls wait for the major queue to drain.
            if (monsterAllDead || heroAllDead)
            {
                EndBattle();
            }

            // While the pause runs, the escape timer and both queues stand still; the pause is
            // clamped to 0 when it expires.
            if (waitTimer > 0)
            {
                waitTimer -= gameTime.ElapsedGameTime.Milliseconds;
                if (waitTimer <= 0)
                {
                    waitTimer = 0;
                }
            }
            else
            {
                runTimer -= gameTime.ElapsedGameTime.Milliseconds;
                if (runTimer <= 0)
                {
                    runTimer = 0;
                }

                // At most one minor action starts per frame, and it is removed before Perform, so
                // anything Perform inserts at the front runs next.
                if (!BlockingMinor && activeTimeBattleMinor.Count > 0)
                {
                    IAction action = activeTimeBattleMinor[0];
                    activeTimeBattleMinor.RemoveAt(0);

                    BlockingMinor = action.Perform(gameTime);
                }

                if (!BlockingMajor && activeTimeBattleMajor.Count > 0)
                {
                    // Escape rolls happen only when the run timer has expired and a major action
                    // is about to be taken; afterwards the timer restarts at RUN_CHECK_TIME.
                    if (runTimer <= 0)
                    {
                        foreach (HeroActor hero in Player.Instance.Heroes)
                        {
                            if (hero.CurrentAction == HeroBattleTypes.RUN)
                            {
                                // A hero set to RUN escapes when a roll from 1 to 100 does not
                                // exceed the formation's ToEscape; with ToEscape 40, rolls 1 to 40
                                // succeed.
                                int toRun = UtilityMath.RandomInt(1, 100);
                                if (toRun <= formation.ToEscape)
                                {
                                    // Clearing the action stops further rolls for this hero.
                                    // Inserting at index 0 puts the run-away at the front, so it
                                    // is the action taken just below in this same frame.
                                    hero.CurrentAction = HeroBattleTypes.NONE;
                                    this.InsertMajorAction(0, new HeroAction(hero, HeroActionType.RUN_AWAY, null));
                                }
                            }
                            else if (hero.UsingAbility(LootGrinder.Logic.Jobs.Abilities.JobAbilityTypes.ESCAPE))
                            {
                                // With the escape ability the total is 70 plus a roll from 1 to
                                // 30, so it runs from 71 to 100 and a ToEscape below 71 never
                                // succeeds here; with ToEscape 85, rolls of 1 to 15 succeed.
                                int toRun = UtilityMath.RandomInt(1, 30) + 70;
                                if (toRun <= formation.ToEscape)
                                {
                                    hero.CurrentAction = HeroBattleTypes.NONE;
                                    this.InsertMajorAction(0, new HeroAction(hero, HeroActionType.RUN_AWAY, null));
                                }
                            }
                        }

                        runTimer = RUN_CHECK_TIME;
                    }

                    IAction action = activeTimeBattleMajor[0];
                    activeTimeBattleMajor.RemoveAt(0);

                    BlockingMajor = action.Perform(gameTime);
                }
            }

            // Heroes are checked again after this frame's actions, so a party that died or ran
            // away during them enters the ending phase at once.
            heroAllDead = true;
            foreach (HeroActor hero in Player.Instance.Heroes)
            {
                if (!hero.RanAway && !hero.GetAttributeHero().IsDead)
                {
                    heroAllDead = false;
                }
            }

            if (heroAllDead)
            {
                EndBattle();
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (!this.Loaded)
            {
                return;
            }

            // The background is drawn first in its own immediate batch under the camera transform,
            // followed by the base particle layer, so both sit beneath the actors.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp,
                    DepthStencilState.None, RasterizerState.CullCounterClockwise, null, Camera.Instance.Transform);
            spriteBatch.Draw(background, Vector2.Zero, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
            spriteBatch.End();
            ParticleManager.Instance.DrawBaseLayer(gameTime);

            try
            {
                spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, SamplerState.LinearClamp,
                    DepthStencilState.None, RasterizerState.CullCounterClockwise, null, Camera.Instance.Transform);

                // With BackToFront sorting, a lower depth draws on top. Each actor gets 0.015 less
                // than the one before, monsters first: with three monsters they get 1, 0.985 and
                // 0.97, and the first hero gets 0.955 and draws over them.
                float depth = 1f;
                foreach (MonsterActor monster in monsters)
                {
                    monster.Draw(gameTime, spriteBatch, depth);
                    depth -= 0.015f;
                }

                foreach (HeroActor hero in Player.Instance.Heroes)
                {
                    hero.Draw(gameTime, spriteBatch, depth);
                    depth -= 0.015f;
                }
            }
            finally
            {
                // The batch is ended even when an actor's Draw throws, so the SpriteBatch is not
                // left inside a batch for the next Begin.
                spriteBatch.End();
            }

            // The top particle layer is drawn after the actors, so it appears above them.
            ParticleManager.Instance.DrawTopLayer(gameTime);
        }

        public void EndBattle()
        {
            // Once Ended is set, further calls from Update do nothing.
            if (Ended)
            {
                return;
            }

            if (!Ending)
            {
                // The first call only marks the ending and strips queued AIAction entries; other
                // queued actions still play out before the battle is resolved.
                Ending = true;

                // Matches are collected first because removing from a List while a foreach
                // enumerates it throws.
                List<IAction> toRemove = new List<IAction>();
                foreach (IAction action in activeTimeBattleMajor)
                {
                    if (action is AIAction)
                    {
                        toRemove.Add(action);
                    }
                }
                foreach (IAction action in toRemove)
                {
                    activeTimeBattleMajor.Remove(action);
                }

                return;
            }

            // Later calls resolve the battle only when the major queue is empty and no major
            // action is blocking.
            if (activeTimeBattleMajor.Count == 0 && !BlockingMajor)
            {
                Ended = true;

                // heroLost means no hero is still fighting, each being dead or gone; heroLostFinal
                // means every hero is dead, with runaways counting as alive.
                bool heroLost = true;
                bool heroLostFinal = true;
                int avgHeroLevel = 0;
                foreach (HeroActor hero in Player.Instance.Heroes)
                {
                    if (!hero.RanAway && !hero.GetAttributeHero().IsDead)
                    {
                        heroLost = false;
                    }

                    if (!hero.GetAttributeHero().IsDead)
                    {
                        heroLostFinal = false;
                    }

                    avgHeroLevel += hero.Level;
                }
                // The level sum is always divided by 4 with integer division: levels 8, 8, 7 and 6
                // sum to 29 and give 7, which still passes the trial-mode check below.
                avgHeroLevel /= 4;

                // Victory needs at least one hero who neither died nor ran away.
                if (!heroLost && !heroLostFinal)
                {
                    SoundManager.Instance.PlaySong("victory", true, true);

                    int goldMerge = 0;
                    short expMerge = 0;
                    byte jobExp = formation.JobPoints;
                    List<Items.Item> loot = new List<Items.Item>();

                    // Only dead monsters pay out gold and experience.
                    for (int i = 0; i < this.Monsters.Count; i++)
                    {
                        MonsterActor monster = this.Monsters[i];
                        if (monster.GetAttributeMonster().IsDead)
                        {
                            goldMerge += monster.Monster.GoldPieces;
                            expMerge += monster.Monster.Experience;
                        
                            if (!string.IsNullOrEmpty(monster.Monster.DropRare))
                            {
                                // A rare drop needs a roll of 15 or less from 0 to 255. When it
                                // hits, continue skips that monster's guaranteed drop, so each
                                // dead monster adds at most one item.
                                int test = UtilityMath.RandomInt(0, 255);
                                if (test <= 15)
                                {
                                    loot.Add(Items.ItemTypes.GetItem(monster.Monster.DropRare));
                                    continue;
                                }
                            }

                            if (!string.IsNullOrEmpty(monster.Monster.DropAlways))
                            {
                                loot.Add(Items.ItemTypes.GetItem(monster.Monster.DropAlways));
                            }
                        }
                    }

                    bool heroHasJob = false;
                    foreach (HeroActor hero in Player.Instance.Heroes)
                    {
                        if (hero.CurrentJob != null)
                        {
                            heroHasJob = true;
                        }
                    }

                    // Gold gets a larger boost when no bonus item is generated and is truncated to
                    // an int: 10 gold becomes 15 with an item, or 27 without (27.5 truncated).
                    Items.Item lootItem = Items.ItemTypes.GenerateLoot();
                    if (lootItem != null)
                    {
                        loot.Add(lootItem);
                        goldMerge = (int)(goldMerge * 1.5f);
                    }
                    else
                    {
                        goldMerge = (int)(goldMerge * 2.75f);
                    }

                    // Results are queued as trigger actions on the major queue, which Update keeps
                    // working through after Ended is set, so the dialogs appear one after another
                    // in this order.
                    EnqueueMajorAction(new TriggerAction(new TaskletTrigger(new TaskletDialog("Victory!"))));

                    if (goldMerge > 0)
                    {
                        EnqueueMajorAction(new TriggerAction(new TaskletTrigger(
                            new TaskletDialog("Gold Pieces: " + goldMerge))));
                    }

                    // Experience and class points are shown and granted only outside trial mode or
                    // while the average level is 7 or less; otherwise a single cap message
                    // replaces them. Gold and loot are granted either way.
                    if (!DeviceManager.Instance.TrialMode || avgHeroLevel <= 7)
                    {
                        if (expMerge > 0)
                        {
                            EnqueueMajorAction(new TriggerAction(new TaskletTrigger(
                                new TaskletDialog("Experience Points: " + expMerge + "!"))));
                        }

                        if (jobExp > 0)
                        {
                            // Class points are announced only if at least one hero has a job.
                            if (heroHasJob)
                            {
                                EnqueueMajorAction(new TriggerAction(new TaskletTrigger(
                                    new TaskletDialog("Class Points: " + jobExp + "!"))));
                            }
                        }
                    }
                    else
                    {
                        if (expMerge > 0 || (jobExp > 0 && heroHasJob == true))
                        {
                            EnqueueMajorAction(new TriggerAction(new TaskletTrigger(
                                new TaskletDialog("Max Level reached for Trial Mode!"))));
                        }
                    }

                    foreach (Items.Item lootToCheck in loot)
                    {
                        EnqueueMajorAction(new TriggerAction(new TaskletTrigger(
                            new TaskletDialog("Loot Found: " + lootToCheck.Name))));
                        // Loot enters the inventory right away, while its dialog shows later from
                        // the queue.
                        Player.Instance.Inventory.AddItem(lootToCheck);
                    }

                    Player.Instance.ChangeGold(goldMerge);

                    // Regular worlds count one more win. Each of the other four world types resets
                    // a paired world's counter, raises that world's level and unlocks one job the
                    // first time, queuing a sound and then a dialog: DUNGEON pairs with field,
                    // CAVE with mountain, TOWER with forest and TOMB with desert.
                    switch (this.worldType)
                    {
                        case WorldTypes.FIELD:
                            Player.Instance.FieldCounter++;
                            break;
                        case WorldTypes.MOUNTAIN:
                            Player.Instance.MountainCounter++;
                            break;
                        case WorldTypes.FOREST:
                            Player.Instance.ForestCounter++;
                            break;
                        case WorldTypes.DESERT:
                            Player.Instance.DesertCounter++;
                            break;

                        case WorldTypes.DUNGEON:
                            Player.Instance.FieldCounter = 0;
                            Player.Instance.FieldLevel++;

                            if (Player.Instance.Inventory.Jobs.Contains(LootGrinder.Logic.Jobs.JobType.PEARL_WIZARD) == false)
                            {
                                EnqueueMajorAction(new TriggerAction(new TaskletTrigger(new TaskletSound("newclass"))));
                                EnqueueMajorAction(new TriggerAction(new TaskletTrigger(new TaskletDialog("New Usable Class: Pearl Wizard"))));
                                Player.Instance.Inventory.AddJob(LootGrinder.Logic.Jobs.JobType.PEARL_WIZARD);
                            }
                            break;
                        case WorldTypes.CAVE:
                            Player.Instance.MountainCounter = 0;
                            Player.Instance.MountainLevel++;

                            if (Player.Instance.Inventory.Jobs.Contains(LootGrinder.Logic.Jobs.JobType.WARRIOR) == false)
                            {
                                EnqueueMajorAction(new TriggerAction(new TaskletTrigger(new TaskletSound("newclass"))));
                                EnqueueMajorAction(new TriggerAction(new TaskletTrigger(new TaskletDialog("New Usable Class: Warrior"))));
                                Player.Instance.Inventory.AddJob(LootGrinder.Logic.Jobs.JobType.WARRIOR);
                            }
                            break;
                        case WorldTypes.TOWER:
                            Player.Instance.ForestCounter = 0;
                            Player.Instance.ForestLevel++;

                            if (Player.Instance.Inventory.Jobs.Contains(LootGrinder.Logic.Jobs.JobType.DIAMOND_WIZARD) == false)
                            {
                                EnqueueMajorAction(new TriggerAction(new TaskletTrigger(new TaskletSound("newclass"))));
                                EnqueueMajorAction(new TriggerAction(new TaskletTrigger(new TaskletDialog("New Usable Class: Diamond Wizard"))));
                                Player.Instance.Inventory.AddJob(LootGrinder.Logic.Jobs.JobType.DIAMOND_WIZARD);
                            }
                            break;
                        case WorldTypes.TOMB:
                            Player.Instance.DesertCounter = 0;
                            Player.Instance.DesertLevel++;

                            if (Player.Instance.Inventory.Jobs.Contains(LootGrinder.Logic.Jobs.JobType.THIEF) == false)
                            {
                                EnqueueMajorAction(new TriggerAction(new TaskletTrigger(new TaskletSound("newclass"))));
                                EnqueueMajorAction(new TriggerAction(new TaskletTrigger(new TaskletDialog("New Usable Class: Thief"))));
                                Player.Instance.Inventory.AddJob(LootGrinder.Logic.Jobs.JobType.THIEF);
                            }
                            break;
                    }

                    if (!DeviceManager.Instance.TrialMode || avgHeroLevel <= 7)
                    {
                        // Under the same trial-mode condition, only heroes still in the fight play
                        // the repeating victory animation and receive experience and class points.
                        // A level gain reported by ChangeExp, or a new ability from ChangeJobExp,
                        // is queued as a dialog.
                        foreach (HeroActor hero in Player.Instance.Heroes)
                        {
                            if (!hero.GetAttributeHero().IsDead && !hero.RanAway)
                            {
                                var animHelper = new Animation.AnimationHelper();
                                animHelper.Repeater = true;
                                hero.GetSprite().ForceAnimation(new Animation(AnimationType.VICTORY, animHelper));

                                if (hero.ChangeExp(expMerge))
                                {
                                    EnqueueMajorAction(new TriggerAction(new TaskletTrigger(
                                        new TaskletDialog(hero.Name + " gained a level!"))));
                                }
                                string newAbility;
                                if (hero.ChangeJobExp(jobExp, out newAbility))
                                {
                                    EnqueueMajorAction(new TriggerAction(new TaskletTrigger(
                                        new TaskletDialog(hero.Name + " learned " + newAbility))));
                                }
                            }
                        }
                    }

                    // The screen change is queued last, so it runs after every result dialog.
                    EnqueueMajorAction(new TriggerAction(new TaskletTrigger(
                            new TaskletChangeScreen(ScreenType.MAIN))));

                    return;
                }

                // When every hero is dead, the game-over screen follows after 2000 ms; otherwise,
                // with no hero standing but some having run away, the main screen follows after
                // LOAD_TIMER ms. Neither path grants rewards.
                if (heroLostFinal)
                {
                    TaskletManager.Instance.AddTasklet(new TaskletDelay(2000, 
                        new TaskletChangeScreen(ScreenType.GAMEOVER)));
                }
                else
                {                    
                    TaskletManager.Instance.AddTasklet(new TaskletDelay(LOAD_TIMER,
                        new TaskletChangeScreen(ScreenType.MAIN)));
                }
            }
        }

        public void Wait()
        {
            // Adds to any pause already running rather than replacing it, so two calls in a row
            // give 1200 ms.
            waitTimer += WAIT_TIME;
        }

        public void Wait(int time)
        {
            // time is in milliseconds and stacks onto the current pause.
            waitTimer += time;
        }

        public void ClearWait()
        {
            // Ends the pause at once, so the queues resume on the next Update.
            waitTimer = 0;
        }

        public void EnqueueMajorAction(IAction action)
        {
            activeTimeBattleMajor.Add(action);
        }

        public void InsertMajorAction(int index, IAction action)
        {
            // Index 0 makes the action the next one Update takes once the queue is unblocked.
            activeTimeBattleMajor.Insert(index, action);
        }

        public void EnqueueMinorAction(IAction action)
        {
            activeTimeBattleMinor.Add(action);
        }

        public void InsertMinorAction(int index, IAction action)
        {
            activeTimeBattleMinor.Insert(index, action);
        }

        public Actor TargetAtPosition(Vector2 position, bool considerDeath)
        {
            // Positions with X of 600 or more are first matched against heroes by exact integer Y
            // per slot. Each slot's Y is 48 below the Y that Load gives the same slot, and a slot
            // beyond index 3 keeps Y 0. A hero matches only if its bounding check, given the
            // hero's own position and considerDeath, also passes.
            if (position.X >= 600f)
            {
                for (int i = 0; i < Player.Instance.Heroes.Count; i++)
                {
                    HeroActor hero = Player.Instance.Heroes[i];

                    int yPos = 0;
                    switch(i)
                    {
                        case(0):
                            yPos = 110;
                            break;
                        case(1):
                            yPos = 164;
                            break;
                        case(2):
                            yPos = 238;
                            break;
                        case(3):
                            yPos = 292;
                            break;
                    }

                    if ((int)position.Y == yPos &&
                        hero.GetBounding().DoesTarget(hero.GetPosition().Position, considerDeath))
                    {
                        return hero;
                    }
                }
            }

            // When no hero matches, or X is below 600, the first monster whose bounding check
            // accepts the position is returned, or null if none does.
            foreach (MonsterActor monster in monsters)
            {
                if (monster.GetBounding().DoesTarget(position, considerDeath))
                {
                    return monster;
                }
            }
            return null;
        }

        private void HandleEvents(Event evt)
        {
            // Only the two event types registered in the constructor are expected here; any other
            // type throws.
            switch(evt.EventType)
            {
                case(EventType.HERO_DEAD):
                    HandleHeroDead(((HeroDeadEvent)evt).Actor);
                    break;
                case(EventType.MONSTER_DEAD):
                    HandleMonsterDead(((MonsterDeadEvent)evt).Actor);
                    break;
                default:
                    throw new NotImplementedException("BattleManager cannot handle this event: " + evt.EventType);
            }
        }

        private void HandleHeroDead(HeroActor hero)
        {
            // A dead hero has all of its status effects cleared.
            hero.GetStatus().ClearAllStatus();
        }

        private void HandleMonsterDead(MonsterActor monster)
        {            
        }

        #endregion Methods
    }
}
