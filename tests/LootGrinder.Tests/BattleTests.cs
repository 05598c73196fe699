using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LootGrinder.Graphics.Effects;
using LootGrinder.Graphics.UI;
using LootGrinder.Graphics.UI.Screens;
using LootGrinder.Logic;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Audio;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Battles.Actions;
using LootGrinder.Logic.Battles.Actions.MonsterActions;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Jobs;
using LootGrinder.Logic.Jobs.Abilities;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Tasklets.Tasks;
using LootGrinder.Logic.World;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LootGrinder.Tests
{
    /// <summary>
    /// Battles (action menu, targeting, spells and items, pause, monsters' AI, particles) and
    /// audio (songs per screen, sound effects), driven through the gamepad's stand-in.
    /// </summary>
    [Collection("Game")]
    public class BattleTests
    {
        /// <summary>
        /// xUnit gives every class in the "Game" collection this same fixture and runs those
        /// classes one after another. State a test leaves behind (inventory, formation, HP, volume)
        /// is what the next one sees.
        /// </summary>
        private readonly GameFixture game;

        public BattleTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void AttackFromActionMenuDamagesMonsterWithItsEffect()
        {
            BattleScreen battle = game.StartFieldBattle(null, false, true); // monsters asleep: only the heroes' blows land

            // the gauges fill from their reset position and the first ready hero's menu opens
            Assert.True(game.RunUntil(() => battle.CurrentReadyHero != null, 300));

            bool damaged = false;
            bool effectSeen = false;
            // A miss may leave HP unchanged, so up to four turns are tried. The loop stops at the
            // first turn that lowers a monster's HP.
            for (int turn = 0; turn < 4 && !damaged; turn++)
            {
                Assert.True(game.RunUntil(() => battle.CurrentReadyHero != null, 300));
                HeroActor hero = battle.CurrentReadyHero;
                Weapon weapon = GameFixture.HandWeapon(hero);
                // This sums over all monsters, because the target is whichever one the cursor
                // starts on.
                int before = MonstersHitPoints();

                game.Press(Buttons.A); // Attack
                Assert.Equal(BattleScreen.SubScreen.TARGET_SELECTION, battle.CurrentSubScreen);
                game.Press(Buttons.A); // the live monster under the cursor
                Assert.Equal(BattleScreen.SubScreen.NONE, battle.CurrentSubScreen);
                Assert.Equal(HeroBattleTypes.ATTACK, hero.CurrentAction);
                Assert.NotSame(hero, battle.CurrentReadyHero);

                // a hit triggers the weapon's particle effect on the target and lowers its HP; a miss may not
                damaged = game.RunUntil(() =>
                {
                    // This is sampled on every frame of the wait and kept with |=. The particles
                    // die after their emitter's Term, so a single check at the end could miss
                    // them.
                    effectSeen |= LiveParticles(weapon.ParticleType) > 0;
                    return MonstersHitPoints() < before;
                }, 150);
            }
            Assert.True(damaged, "no attack lowered a monster's HP in four turns");
            Assert.True(effectSeen, "the weapon's particle effect never showed");
        }

        [Fact]
        public void PotionFromItemsMenuHealsTheTargetHero()
        {
            BattleScreen battle = game.StartFieldBattle(null, true, true);
            HeroActor target = Player.Instance.Heroes[0];
            target.GetAttributeHero().CurrentHitPoints = 5;
            Consumable potion = ItemTypes.GetConsumable("small potion");
            // The game starts this battle with five small potions; the one used below must bring
            // the count to 4.
            Assert.Equal(5, Player.Instance.Inventory.Items[potion]);

            Assert.True(game.RunUntil(() => battle.CurrentReadyHero != null, 100));
            game.Press(Buttons.DPadDown); // Attack -> Items
            game.Press(Buttons.A);
            Assert.Equal(BattleScreen.SubScreen.ITEM_MENU, battle.CurrentSubScreen);
            game.Press(Buttons.A); // the first consumable: the potion
            Assert.Equal(BattleScreen.SubScreen.TARGET_SELECTION, battle.CurrentSubScreen);
            game.Press(Buttons.A); // the cursor starts on the first hero

            // Healing stops at the maximum. From 5 HP, a potion with Attack 20 gives 25, unless
            // EffectiveMaxHitPoints is lower.
            int expected = Math.Min(target.GetAttributeHero().EffectiveMaxHitPoints, 5 + potion.Attack);
            Assert.True(game.RunUntil(() => target.GetAttributeHero().CurrentHitPoints == expected, 200),
                "HP " + target.GetAttributeHero().CurrentHitPoints + ", expected " + expected);
            Assert.Equal(4, Player.Instance.Inventory.Items[potion]);
        }

        [Fact]
        public void SpellsFromBothAbilitySlotsHealAllHeroesAndBurnAMonster()
        {
            Spell cure = SpellBook.GetSpell("Cure");
            Spell fire = SpellBook.GetSpell("Fire");
            BattleScreen battle = game.StartFieldBattle(() =>
            {
                foreach (HeroActor h in Player.Instance.Heroes)
                {
                    h.ChangeJob(JobType.PEARL_WIZARD, false);         // slot 1: Pearl Magic (white)
                    h.EquipAbility(new JobAbilityDiamondMagic(-1));   // slot 2: Diamond Magic (black)
                }
                Player.Instance.Inventory.AddSpell(cure);
                Player.Instance.Inventory.AddSpell(fire);
            }, true, true);
            // This is set after the battle starts, so "> 10" below shows that Cure reached each
            // hero.
            foreach (HeroActor h in Player.Instance.Heroes)
                h.GetAttributeHero().CurrentHitPoints = 10;

            // slot 1 -> its spell list (white only) -> Cure -> all heroes (right shoulder)
            Assert.True(game.RunUntil(() => battle.CurrentReadyHero != null, 100));
            HeroActor caster = battle.CurrentReadyHero;
            // MP is read before the cast so the cost can be checked. Targeting all heroes must
            // still charge MPCost only once.
            short mp = caster.GetAttributeHero().CurrentMagicPoints;
            game.Press(Buttons.DPadRight);
            game.Press(Buttons.A);
            Assert.Equal(BattleScreen.SubScreen.SPELL_MENU, battle.CurrentSubScreen);
            game.Press(Buttons.A);
            Assert.Equal(BattleScreen.SubScreen.TARGET_SELECTION, battle.CurrentSubScreen);
            game.Press(Buttons.RightShoulder);

            // a monster falls meanwhile: the targets are listed anew on one hero, and the shoulder takes all heroes again
            MonsterActor fallen = Beastiary.GetMonsterActor("slime", new Vector2(300, 250), FormationPositions.FRONT);
            fallen.GetAttributeMonster().ChangeHitPoints(-999);
            // The battle runs with the dead monster for two frames before it is disposed.
            game.Frames(2);
            ActorFactory.Instance.DisposeActor(fallen);
            game.Press(Buttons.RightShoulder);
            game.Press(Buttons.A);
            Assert.Equal(HeroBattleTypes.ABILITY1, caster.CurrentAction);

            bool effectSeen = false;
            // Particles are sampled every frame, for the same reason as in the attack test.
            Assert.True(game.RunUntil(() =>
            {
                effectSeen |= LiveParticles(cure.ParticleType) > 0;
                return Player.Instance.Heroes.All(h => h.GetAttributeHero().CurrentHitPoints > 10);
            }, 300), "Cure on all did not heal every hero");
            Assert.True(effectSeen, "Cure's particle effect never showed");
            Assert.Equal(mp - cure.MPCost, caster.GetAttributeHero().CurrentMagicPoints);

            // slot 2 -> its spell list (black only) -> Fire -> the monster under the cursor
            Assert.True(game.RunUntil(() => battle.CurrentReadyHero != null, 100));
            HeroActor caster2 = battle.CurrentReadyHero;
            int before = MonstersHitPoints();
            game.Press(Buttons.DPadRight);
            game.Press(Buttons.DPadRight);
            game.Press(Buttons.A);
            Assert.Equal(BattleScreen.SubScreen.SPELL_MENU, battle.CurrentSubScreen);
            game.Press(Buttons.A);
            Assert.Equal(BattleScreen.SubScreen.TARGET_SELECTION, battle.CurrentSubScreen);
            game.Press(Buttons.A);
            // The sub-screen may take frames to close after the target is chosen.
            Assert.True(game.RunUntil(() => battle.CurrentSubScreen == BattleScreen.SubScreen.NONE, 60));
            Assert.Equal(HeroBattleTypes.ABILITY2, caster2.CurrentAction);
            Assert.True(game.RunUntil(() => MonstersHitPoints() < before, 300), "Fire did not hurt a monster");
        }

        /// <summary>Action triggers and their tasklets, written (as a save writes an actor's actions) and read back, work as before.</summary>
        [Fact]
        public void TriggersAndTaskletsReadBackAsWritten()
        {
            game.StartFieldBattle(null, false, true);
            HeroActor hero = Player.Instance.Heroes[0];
            MonsterActor monster = BattleManager.Instance.Monsters[0];
            short hitPoints = monster.GetAttributeMonster().CurrentHitPoints;

            // an attack blocks the triggers after it
            Assert.True(ReadBack(new AttackTrigger(49, hero, new List<Actor> { monster }, null), new AttackTrigger()).Blocking);

            // a points bounce still bounces, then takes its points
            TaskletTrigger bounce = (TaskletTrigger)ReadBack(
                new TaskletTrigger(new TaskletPointsBounce(-3, true, monster, Color.White)), new TaskletTrigger());
            // The read-back tasklet is actually run, so this checks that it still works, not only
            // that it parses.
            TaskletManager.Instance.AddTasklet(bounce.Task);
            Assert.True(game.Settle());
            Assert.IsType<BattleScreen>(UIManager.Instance.CurrentScreen);
            Assert.Equal(hitPoints - 3, monster.GetAttributeMonster().CurrentHitPoints);

            // a particle effect may aim at a place instead of an actor
            ReadBack(new TaskletTrigger(new TaskletParticleEffect(ParticleType.ELIXIR, new Vector3(300, 200, 0))), new TaskletTrigger());
        }

        private static IActionTrigger ReadBack(IActionTrigger written, IActionTrigger read)
        {
            MemoryStream stream = new MemoryStream();
            written.Write(new BinaryWriter(stream));
            // Writing leaves the stream at its end. Without the rewind, the reader would start
            // past the data.
            stream.Position = 0;
            read.Read(new BinaryReader(stream));
            return read;
        }

        [Fact]
        public void PauseFreezesTheBattleAndStartResumesIt()
        {
            BattleScreen battle = game.StartFieldBattle(null, false, false);
            game.Frames(5);

            game.Press(Buttons.Start);
            Assert.Equal(BattleScreen.SubScreen.PAUSE, battle.CurrentSubScreen);
            Assert.False(BattleManager.Instance.Enabled);
            // Snapshot of the gauges; twenty paused frames must leave every one unchanged.
            int[] gauges = Player.Instance.Heroes.Select(h => h.GetATB().Position).ToArray();
            game.Frames(20);
            Assert.Equal(gauges, Player.Instance.Heroes.Select(h => h.GetATB().Position).ToArray());

            game.Press(Buttons.Start);
            Assert.Equal(BattleScreen.SubScreen.NONE, battle.CurrentSubScreen);
            Assert.True(BattleManager.Instance.Enabled);
            game.Frames(5);
            // Comparing sums needs only one gauge to have moved after resuming.
            Assert.True(Player.Instance.Heroes.Sum(h => h.GetATB().Position) > gauges.Sum());
        }

        [Fact]
        public void DefendIsTakenAndRunIsRefusedOrStartsTheEscape()
        {
            BattleScreen battle = game.StartFieldBattle(null, true, false);
            Formation formation = BattleManager.Instance.Formation;
            // The formation lives in the shared game, so its escape value is restored in finally,
            // even if an assertion fails.
            byte toEscape = formation.ToEscape;
            try
            {
                // Defend (Attack, Items, Defend, Run without abilities)
                Assert.True(game.RunUntil(() => battle.CurrentReadyHero != null, 100));
                HeroActor defender = battle.CurrentReadyHero;
                game.Press(Buttons.DPadRight);
                game.Press(Buttons.DPadRight);
                game.Press(Buttons.A);
                Assert.Equal(HeroBattleTypes.DEFEND, defender.CurrentAction);
                Assert.NotSame(defender, battle.CurrentReadyHero);

                // Run from a battle that cannot be fled: refused, the menu stays
                Assert.True(game.RunUntil(() => battle.CurrentReadyHero != null, 100));
                HeroActor runner = battle.CurrentReadyHero;
                // 0 makes the escape impossible, so Run must be refused.
                formation.ToEscape = 0;
                game.Press(Buttons.DPadLeft); // Attack -> Run (wraps)
                game.Press(Buttons.A);
                Assert.Same(runner, battle.CurrentReadyHero);
                Assert.NotEqual(HeroBattleTypes.RUN, runner.CurrentAction);
                // The refusal is shown as a dialog tasklet.
                Assert.Contains(TaskletManager.Instance.Tasklets, t => t is TaskletDialog);

                // Run when it can be fled: accepted, the hero runs away at the next escape check
                formation.ToEscape = 100;
                // The menu stayed open on Run, so A alone picks it again.
                game.Press(Buttons.A);
                Assert.Equal(HeroBattleTypes.RUN, runner.CurrentAction);
                Assert.NotSame(runner, battle.CurrentReadyHero);
                Assert.True(game.RunUntil(() => runner.RanAway, 400), "the hero never ran away");
            }
            finally
            {
                formation.ToEscape = toEscape;
            }
        }

        [Fact]
        public void EveryMonsterAIActionInTheDataHitsTheParty()
        {
            // in the battle, a monster's gauge fills and its AI strikes a hero (x4: back-row heroes halve the hit)
            game.StartFieldBattle(null, true, false);
            foreach (MonsterActor m in BattleManager.Instance.Monsters)
                m.GetAttributeMonster().AttackMultiplier = 4;
            Assert.True(game.RunUntil(() => Player.Instance.Heroes.Any(h =>
                h.GetAttributeHero().CurrentHitPoints < h.GetAttributeHero().EffectiveMaxHitPoints), 400), "no monster struck");

            // each kind of AI action the monster files use, from a monster that has it, on the party
            foreach (MonsterActor m in BattleManager.Instance.Monsters)
                m.GetStatus().InflictStatus(StatusType.SLEEP, 0);
            game.Settle();
            game.Frames(60); // a blow under way lands
            Type[] kinds = { typeof(FightAction), typeof(SpecialtyAction), typeof(SpellAction), typeof(GoblinPunchAction) };
            foreach (Type kind in kinds)
            {
                // Each kind is taken from the first bestiary monster whose AI has it; DataTests
                // limits the kinds to these four.
                Monster monster = Beastiary.Monsters.Values.First(m => m.AIActions.Cast<MonsterAction>().Any(a => a.GetType() == kind));
                MonsterAction action = monster.AIActions.Cast<MonsterAction>().First(a => a.GetType() == kind);
                MonsterActor actor = Beastiary.GetMonsterActor(monster.Name, new Vector2(300, 250), FormationPositions.FRONT);
                actor.GetAttributeMonster().AttackMultiplier = 4; // back-row heroes halve it: keep the hit above 0
                try
                {
                    bool hurt = false;
                    // One try may leave HP unchanged, so up to ten tries are made.
                    for (int attempt = 0; attempt < 10 && !hurt; attempt++)
                    {
                        // HP is reset to full on every try, so "hurt" counts only this try.
                        foreach (HeroActor h in Player.Instance.Heroes)
                            h.GetAttributeHero().CurrentHitPoints = h.GetAttributeHero().EffectiveMaxHitPoints;
                        var triggers = action.Perform(actor);
                        Assert.NotNull(triggers);
                        // Single requires each action to produce exactly one attack trigger.
                        AttackTrigger attack = triggers.OfType<AttackTrigger>().Single();
                        attack.Perform();
                        game.Settle();
                        hurt = Player.Instance.Heroes.Any(h => h.GetAttributeHero().CurrentHitPoints < h.GetAttributeHero().EffectiveMaxHitPoints);
                    }
                    Assert.True(hurt, kind.Name + " of " + monster.Name + " never hurt a hero");
                }
                finally
                {
                    // Disposed in finally so the extra actor does not stay in the shared game.
                    ActorFactory.Instance.DisposeActor(actor);
                }
            }
        }

        [Fact]
        public void SongsPlayPerScreenAndSoundEffectsPlay()
        {
            // Console output is captured to catch "not found" messages from missing sounds.
            // Console.Out is process-wide, so it is restored in finally.
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                // each screen change fades the playing song out; the next screen's song, queued meanwhile, plays once the
                // old song is stopped before its content is unloaded
                BattleScreen battle = game.StartFieldBattle(() =>
                    Assert.True(game.RunUntil(() => SoundManager.Instance.CurrentSong == "main" && SoundManager.Instance.IsSongActive, 150)),
                    true, false);
                Assert.True(game.RunUntil(() => SoundManager.Instance.CurrentSong == "battle" && SoundManager.Instance.IsSongActive, 150));

                // a fade to half the volume stays there (only a fade out returns to full, for the next song)
                SoundManager.Instance.FadeSong(0.5f, TimeSpan.FromMilliseconds(100));
                game.Frames(10);
                // The volume is compared to two decimal places; the fade takes 100 ms and runs for
                // ten frames.
                Assert.Equal(0.5f, SoundManager.Instance.MusicVolume, 2);
                // Full volume is restored for the songs checked later in this test and in later
                // tests.
                SoundManager.Instance.MusicVolume = 1.0f;

                // a disposed sound instance says so and ignores Stop
                using (SoundEffect effect = new SoundEffect(new byte[4410], 22050, AudioChannels.Mono))
                {
                    SoundEffectInstanceName instance = new SoundEffectInstanceName("select", effect.CreateInstance());
                    instance.Dispose();
                    Assert.True(instance.IsDisposed);
                    instance.Stop();
                }

                // an effect plays at once on a cursor move
                Assert.True(game.RunUntil(() => battle.CurrentReadyHero != null, 100));
                game.Frames(25);
                // Sounds are stopped first, so IsSoundActive reflects only the cursor move.
                SoundManager.Instance.StopSounds();
                // The event goes straight to the UI, and no frame runs before the check: the
                // effect must start within the call.
                UIManager.Instance.OnGamePadEvent(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.DPadRight));
                Assert.True(SoundManager.Instance.IsSoundActive);

                // the monsters' and heroes' effects (weapons, hits, misses, specialties) play through tasklets
                game.Frames(200);
                string battleLog = log.ToString(); // leaving mid-fight, the battle runs 500 ms on with its sounds unloaded
                Assert.DoesNotContain("not found", battleLog);

                UIManager.Instance.ChangeScreen(ScreenType.GAMEOVER);
                Assert.True(game.RunUntil(() => SoundManager.Instance.CurrentSong == "gameover", 150));
                game.Frames(20);
                game.Press(Buttons.A);
                // A on the game over screen goes back to the title.
                Assert.IsType<TitleScreen>(UIManager.Instance.CurrentScreen);
                Assert.True(game.RunUntil(() => SoundManager.Instance.CurrentSong == "theme", 150));
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        private static int MonstersHitPoints()
        {
            // There is no Sum overload for short, hence the cast to int. Each monster's short HP
            // then adds up without overflow.
            return BattleManager.Instance.Monsters.Sum(m => (int)m.GetAttributeMonster().CurrentHitPoints);
        }

        /// <summary>Live particles of one effect (ParticleManager keeps its effects private).</summary>
        private static int LiveParticles(ParticleType type)
        {
            // This reads the private field by name. If it is renamed, GetField returns null and
            // this throws.
            var effects = (IDictionary)typeof(ParticleManager)
                .GetField("particleEffects", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(ParticleManager.Instance);
            var effect = (ProjectMercury.ParticleEffect)effects[type];
            // ActiveParticlesCount is internal, so it is read by reflection as well.
            PropertyInfo count = typeof(ProjectMercury.Emitter)
                .GetProperty("ActiveParticlesCount", BindingFlags.NonPublic | BindingFlags.Instance);
            // An effect's live particles are the total over all its emitters.
            return effect.Emitters.Sum(e => (int)count.GetValue(e));
        }
    }
}
