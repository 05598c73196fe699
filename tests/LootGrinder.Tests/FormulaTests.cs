using System;
using System.Collections.Generic;
using System.Linq;
using LootGrinder.Graphics.UI;
using LootGrinder.Graphics.UI.Screens;
using LootGrinder.Logic;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Battles.Formulas;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Jobs;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Tasklets.Tasks;
using LootGrinder.Logic.World;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LootGrinder.Tests
{
    /// <summary>
    /// The rules a battle rests on: damage formulas (weapon, monster, magic, command), AttackCalculator branches.
    /// Run inside a Field battle whose own monsters sleep, on monsters made from the data (not in the formation).
    /// Heroes of the fresh party stand in the BACK formation: heroes 0 and 2 in the back row, 1 and 3 in front.
    /// </summary>
    [Collection("Game")]
    public class FormulaTests
    {
        private readonly GameFixture game;

        /// <summary>
        /// xUnit hands every test in the "Game" collection this same fixture, so one running game
        /// is shared and each test starts its own fresh party.
        /// </summary>
        public FormulaTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void KitWeaponsHitAMonsterForASaneAmount()
        {
            // No setup and no full gauges. The battle's own monsters are put to sleep so they
            // cannot act and change HP during the measurements.
            game.StartFieldBattle(null, false, true);
            // The wolf is made outside the formation and disposed in the finally block, so it
            // cannot linger into the next test.
            MonsterActor wolf = Monster("wolf", FormationPositions.FRONT);
            try
            {
                foreach (HeroActor hero in Player.Instance.Heroes) // staff, gladius, shiv, rod: formulas 52, 49, 50, 59
                {
                    Weapon weapon = GameFixture.HandWeapon(hero);
                    int damage = 0;
                    // Up to ten tries, stopping at the first nonzero hit. If every try lands 0,
                    // the lower bound below fails.
                    for (int attempt = 0; attempt < 10 && damage == 0; attempt++) // a miss or a zero roll may happen
                    {
                        wolf.GetStatus().InflictStatus(StatusType.SLEEP, 0); // no evasion
                        int before = wolf.GetAttributeMonster().CurrentHitPoints;
                        // Each weapon is measured through its own formula number, with the weapon
                        // itself as the formula's data.
                        DamageFormulator.GenerateFormula(weapon.DamageFormula, weapon).Perform(hero, wolf);
                        // HP is read only after the damage tasklets have settled.
                        Assert.True(game.Settle());
                        damage = before - wolf.GetAttributeMonster().CurrentHitPoints;
                    }
                    // A loose sanity bound rather than an exact value. A weapon with Attack 10 may
                    // take at most 40.
                    Assert.InRange(damage, 1, 4 * weapon.Attack);
                }
            }
            finally
            {
                ActorFactory.Instance.DisposeActor(wolf);
            }
        }

        [Fact]
        public void MonsterHitIsHalvedByDefendOrArmorAndStoppedByImagesAndShields()
        {
            game.StartFieldBattle(null, false, true);
            // Hero 1 stands in the front row, so no row halving applies.
            HeroActor hero = Player.Instance.Heroes[1]; // front row, no shield
            MonsterActor slime = Monster("slime", FormationPositions.FRONT); // level 1, attack 5: hits for exactly 6 - defense
            // The multiplier scales the whole hit. With defense 2 the hit is (6 - 2) * 4 = 16.
            slime.GetAttributeMonster().AttackMultiplier = 4;
            try
            {
                int plain = MonsterHit(slime, hero);
                Assert.Equal((6 - hero.GetEquipment().GetDefense()) * 4, plain);

                hero.CurrentAction = HeroBattleTypes.DEFEND; // sleep would clear it: the hero stays awake
                // Awake, the first hit may miss, so MonsterHit retries up to five times. Integer
                // halving turns 16 into 8 and 15 into 7.
                Assert.Equal(plain / 2, MonsterHit(slime, hero, false));
                // Reset, or every later hit in this test would be halved too.
                hero.CurrentAction = HeroBattleTypes.NONE;

                hero.GetStatus().InflictStatus(StatusType.ARMOR, 0);
                Assert.Equal(plain / 2, MonsterHit(slime, hero));
                // Armor must be gone before the images, so the hit after they are spent can be
                // compared with the plain one.
                hero.GetStatus().RemoveStatus(StatusType.ARMOR);

                hero.GetStatus().InflictStatus(StatusType.ILLUSION, 0); // two images take two hits
                Assert.Equal(0, MonsterHit(slime, hero));
                Assert.Equal(0, MonsterHit(slime, hero));
                Assert.False(hero.GetStatus().HasImage);
                // Once both images are used up, the next hit lands in full.
                Assert.Equal(plain, MonsterHit(slime, hero));

                // Goblin Punch (80) at a fallen hero turns on a living one; its level, equal to the slime's, makes the
                // blow eight times as hard through no defense
                HeroActor fallen = Player.Instance.Heroes[0];
                fallen.Level = 2;
                // Zero HP makes the target fallen, so the punch must turn on a living hero.
                fallen.GetAttributeHero().CurrentHitPoints = 0;
                // The punch lands on whichever living hero it picks, so HP is summed over the
                // whole party.
                int before = Player.Instance.Heroes.Sum(h => (int)h.GetAttributeHero().CurrentHitPoints);
                DamageFormulator.GenerateFormula(80, null).Perform(slime, fallen);
                Assert.True(game.Settle());
                int punched = before - Player.Instance.Heroes.Sum(h => (int)h.GetAttributeHero().CurrentHitPoints);
                // 6 * 4 = 24 is the slime's plain hit at multiplier 4 through no defense. Anything
                // above it shows the extra power.
                Assert.True(punched > 6 * 4, "Goblin Punch took " + punched);
                fallen.Level = 1;
                // Level and HP are restored so later steps start from a full, level 1 party.
                foreach (HeroActor h in Player.Instance.Heroes)
                    h.GetAttributeHero().CurrentHitPoints = h.GetAttributeHero().EffectiveMaxHitPoints;

                // a shield blocks some sure hits (15 %); without one an evasion of 0 never misses
                int missesBare = Enumerable.Range(0, 100).Count(i => !AttackCalculator.PerformPhysical(slime, hero, null, 100, 0));
                hero.GetEquipment().EquipHand(ItemTypes.GetItem("buckler"), true);
                int missesShield = Enumerable.Range(0, 100).Count(i => !AttackCalculator.PerformPhysical(slime, hero, null, 100, 0));
                // Only the ordering of the two miss counts is asserted, since 15 % over 100 trials
                // varies from run to run.
                Assert.True(missesShield > missesBare, "shield " + missesShield + " vs bare " + missesBare);
            }
            finally
            {
                ActorFactory.Instance.DisposeActor(slime);
            }
        }

        [Fact]
        public void HealingFormulasHealAndCapAtMax()
        {
            game.StartFieldBattle(null, false, true);
            HeroActor healer = Player.Instance.Heroes[0];
            HeroActor hero = Player.Instance.Heroes[1];
            var attributes = hero.GetAttributeHero();
            short max = attributes.EffectiveMaxHitPoints;
            Consumable potion = ItemTypes.GetConsumable("small potion");
            Spell cure = SpellBook.GetSpell("Cure");
            // Max must stay above the highest value asserted below (45 after Cure from 1 HP), so
            // no result is capped by accident.
            Assert.True(max > 60);

            Apply(potion, healer, hero, 1, 1);
            // From 1 HP the potion adds exactly its Attack.
            Assert.Equal(1 + potion.Attack, attributes.CurrentHitPoints);
            // Ten short of max must overflow to the cap, which needs the potion's Attack to be at
            // least 10.
            Apply(potion, healer, hero, (short)(max - 10), 1);
            Assert.Equal(max, attributes.CurrentHitPoints);

            // Cure: (10 + 0..1) * (level * magic / 256 + 4); halved when cast on several
            Apply(cure, healer, hero, 1, 1);
            // Level 1 keeps level * magic / 256 at 0, so Cure gives 10 * 4 = 40 or 11 * 4 = 44.
            // From 1 HP that makes 41 or 45.
            Assert.InRange(attributes.CurrentHitPoints, 41, 45);
            Apply(cure, healer, hero, 1, 4);
            // With four targets the test expects exactly 21, which is 1 HP plus 20, half of 10 *
            // 4.
            Assert.Equal(21, attributes.CurrentHitPoints);
            // Five short of max plus at least 40 must clamp at max.
            Apply(cure, healer, hero, (short)(max - 5), 1);
            Assert.Equal(max, attributes.CurrentHitPoints);

            // a full heal on one target restores all HP, on several the spell's power (the data has no such spell)
            Spell fullHeal = new Spell { Name = "Full Heal", Attack = cure.Attack, DamageFormula = 17, Sound = cure.Sound, ParticleType = cure.ParticleType };
            Apply(fullHeal, healer, hero, 1, 1);
            Assert.Equal(max, attributes.CurrentHitPoints);

            // MP is emptied first so the elixir's MP restore is visible.
            attributes.CurrentMagicPoints = 0;
            Consumable elixir = ItemTypes.GetConsumable("elixir");
            Apply(elixir, healer, hero, 1, 1);
            Assert.Equal(max, attributes.CurrentHitPoints);
            Assert.Equal(attributes.EffectiveMaxMagicPoints, attributes.CurrentMagicPoints);

            // on the undead an elixir cuts HP to a few points and heals nothing
            MonsterActor skeleton = Monster("skeleton", FormationPositions.FRONT);
            try
            {
                // Use rather than Apply, because Apply only takes heroes.
                Use(elixir, healer, skeleton, 1);
                // The skeleton starts at 999 HP, so landing in 1..9 shows the HP was cut, not
                // healed.
                Assert.InRange(skeleton.GetAttributeMonster().CurrentHitPoints, 1, 9);
            }
            finally
            {
                ActorFactory.Instance.DisposeActor(skeleton);
            }

            // Pearl Dust raises the fallen with a quarter of their HP and does nothing to the living
            Consumable dust = ItemTypes.GetConsumable("pearl dust");
            // A living hero at 7 HP must stay at 7.
            Apply(dust, healer, hero, 7, 1);
            Assert.Equal(7, attributes.CurrentHitPoints);
            Apply(dust, healer, hero, 0, 1);
            // Attack / 16 of max HP, truncated by the short cast. For example, Attack 4 with max
            // 80 gives 20.
            Assert.Equal((short)(dust.Attack / 16f * max), attributes.CurrentHitPoints);
        }

        [Fact]
        public void SpellsSetStatusesAndHitElementalWeaknessHarder()
        {
            game.StartFieldBattle(null, false, true);
            HeroActor caster = Player.Instance.Heroes[0];
            HeroActor hero = Player.Instance.Heroes[1];
            MonsterActor wolf = Monster("wolf", FormationPositions.FRONT);
            MonsterActor slime = Monster("slime", FormationPositions.FRONT);   // weak to fire
            MonsterActor skeleton = Monster("skeleton", FormationPositions.FRONT); // immune to sleep
            // Saved so the magic defense can be restored both inside the loop and in the finally
            // block.
            short wolfMagicDefense = wolf.Monster.MagicDefense;
            try
            {
                Cast("Armor", caster, hero);
                Assert.True(hero.GetStatus().HasArmor);

                // At 70 % a try, 20 tries all missing has a chance of 0.3^20. Stops as soon as the
                // wolf sleeps.
                for (int i = 0; i < 20 && !wolf.GetStatus().HasSleep; i++) // 70 % to hit
                    Cast("Sleep", caster, wolf);
                Assert.True(wolf.GetStatus().HasSleep);
                // Every one of the 20 casts must fail on the skeleton.
                for (int i = 0; i < 20; i++)
                    Cast("Sleep", caster, skeleton);
                Assert.False(skeleton.GetStatus().HasSleep);

                hero.GetStatus().InflictStatus(StatusType.POISON, 0);
                // Passing the current HP leaves HP unchanged, so only the status cure is tested.
                Apply(ItemTypes.GetConsumable("antidote"), caster, hero, hero.GetAttributeHero().CurrentHitPoints, 1);
                Assert.False(hero.GetStatus().HasPoison);

                // Fire: (12 + 0..1 - magic defense) * 4, weakness doubles the power and ignores the defense
                int onWolf = Burn(caster, wolf);
                int onSlime = Burn(caster, slime);
                Assert.InRange(onWolf, 1, 60);
                // Doubled power with no defense must give at least twice the wolf's damage.
                Assert.True(onSlime >= 2 * onWolf, "fire on slime " + onSlime + ", on wolf " + onWolf);

                // pierce (8) and HP leak (12) take a thirty-second of the target's magic defense: above the power, no harm
                Spell fire = SpellBook.GetSpell("Fire");
                foreach (short formula in new short[] { 8, 12 })
                {
                    // The test spell carries Fire's element, sound and particles, a power of 12
                    // and a SLEEP status.
                    Spell spell = new Spell { Name = "Test", Attack = 12, DamageFormula = formula, Status = StatusType.SLEEP, Element = fire.Element, Sound = fire.Sound, ParticleType = fire.ParticleType };
                    Assert.True(Hurt(spell, caster, wolf) > 0);
                    // 32 * 13 = 416, and a thirty-second of that is 13, one above the power of 12.
                    wolf.Monster.MagicDefense = 32 * 13;
                    Assert.True(Hurt(spell, caster, wolf) == 0, "formula " + formula + " through magic defense");
                    // Restored before the next formula, which must first hurt through the normal
                    // defense.
                    wolf.Monster.MagicDefense = wolfMagicDefense;
                }
            }
            finally
            {
                wolf.Monster.MagicDefense = wolfMagicDefense;
                ActorFactory.Instance.DisposeActor(wolf);
                ActorFactory.Instance.DisposeActor(slime);
                ActorFactory.Instance.DisposeActor(skeleton);
            }
        }

        [Fact]
        public void StealTakesTheMonstersItemOnceAndFindsNothingOnOthers()
        {
            game.StartFieldBattle(null, false, true);
            HeroActor thief = Player.Instance.Heroes[2];
            MonsterActor slime = Monster("slime", FormationPositions.FRONT); // steals: Small Potion
            MonsterActor wolf = Monster("wolf", FormationPositions.FRONT);   // nothing to steal
            Consumable potion = ItemTypes.GetConsumable("small potion");
            try
            {
                // Counted before stealing, so only the stolen potion is measured.
                int potions = Player.Instance.Inventory.Items[potion];
                // Up to 40 tries at 40 % each, stopping once the slime is marked robbed.
                for (int i = 0; i < 40 && !slime.Robbed; i++) // 40 % a try
                    DamageFormulator.GenerateFormula(67, null).Perform(thief, slime);
                Assert.True(slime.Robbed);
                Assert.Equal(potions + 1, Player.Instance.Inventory.Items[potion]);

                // A second steal from a slime already robbed must add nothing.
                DamageFormulator.GenerateFormula(67, null).Perform(thief, slime);
                for (int i = 0; i < 10; i++)
                    DamageFormulator.GenerateFormula(67, null).Perform(thief, wolf);
                Assert.Equal(potions + 1, Player.Instance.Inventory.Items[potion]);
                Assert.False(wolf.Robbed);
            }
            finally
            {
                ActorFactory.Instance.DisposeActor(slime);
                ActorFactory.Instance.DisposeActor(wolf);
            }
        }

        [Fact]
        public void AttackCalculatorBranches()
        {
            game.StartFieldBattle(null, false, true);
            HeroActor back = Player.Instance.Heroes[0];
            HeroActor front = Player.Instance.Heroes[1];
            MonsterActor wolf = Monster("wolf", FormationPositions.FRONT);
            MonsterActor rearWolf = Monster("wolf", FormationPositions.BACK);
            MonsterActor slime = Monster("slime", FormationPositions.FRONT);
            try
            {
                // physical: no chance to hit misses an awake target, a sleeping one or oneself is always hit
                Assert.False(AttackCalculator.PerformPhysical(front, wolf, null, 0, 0));
                Assert.True(AttackCalculator.PerformPhysical(front, front, null, 0, 0));
                wolf.GetStatus().InflictStatus(StatusType.SLEEP, 0);
                Assert.True(AttackCalculator.PerformPhysical(front, wolf, null, 0, 0));

                // magical: 100 to hit never misses, 0 always does
                Assert.True(AttackCalculator.PerformMagical(back, wolf, SpellBook.GetSpell("Fire"), 1));
                Spell blank = new Spell { Name = "blank", ToHit = 0, CastType = Weapon.AttackCategory.BLACK };
                Assert.False(AttackCalculator.PerformMagical(back, wolf, blank, 1));

                // rows: the back row halves, a rear monster is shielded by a living front one (this battle has one)
                Assert.Equal(0, AttackCalculator.CalculateRowModifier(front, wolf));
                Assert.Equal(2, AttackCalculator.CalculateRowModifier(back, wolf));
                Assert.Equal(2, AttackCalculator.CalculateRowModifier(front, rearWolf));
                Assert.Equal(4, AttackCalculator.CalculateRowModifier(back, rearWolf));

                // command: Defend halves the multiplier, a Warrior's Fortify cancels it
                short attack = 10, multiplier = 4, defense = 1;
                front.CurrentAction = HeroBattleTypes.DEFEND;
                AttackCalculator.CalculateCommandModifiers(wolf, front, ref attack, ref multiplier, ref defense);
                Assert.Equal(2, multiplier);
                // The Warrior job is set directly here, and the hero's action is reset to NONE
                // afterwards.
                front.ChangeJob(JobType.WARRIOR, false);
                front.CurrentAction = HeroBattleTypes.ABILITY1;
                multiplier = 4;
                AttackCalculator.CalculateCommandModifiers(wolf, front, ref attack, ref multiplier, ref defense);
                Assert.Equal(0, multiplier);
                front.CurrentAction = HeroBattleTypes.NONE;

                // spells on several targets are halved unless they only come for all
                short power = 20;
                // Water on three targets halves 20 to 10.
                AttackCalculator.CalculateSpellModifiers(SpellBook.GetSpell("Water"), 3, ref power);
                Assert.Equal(10, power);
                power = 20;
                // A MONSTER_MULTI_ONLY spell keeps its full 20 on several targets.
                AttackCalculator.CalculateSpellModifiers(new Spell { TargetType = Spell.SpellTargetType.MONSTER_MULTI_ONLY }, 3, ref power);
                Assert.Equal(20, power);

                // elements: a weakness doubles the attack and drops the defense, no element changes nothing
                attack = 10; defense = 3;
                // The slime's fire weakness turns 10 / 3 into 20 / 0.
                AttackCalculator.CalculateElementalModifiers(back, slime, ElementType.FIRE, ref attack, ref defense);
                Assert.Equal((short)20, attack);
                Assert.Equal((short)0, defense);
                attack = 10; defense = 3;
                // The wolf has no fire weakness, so the values pass through unchanged.
                AttackCalculator.CalculateElementalModifiers(back, wolf, ElementType.FIRE, ref attack, ref defense);
                Assert.Equal((short)10, attack);
                Assert.Equal((short)3, defense);

                // durations grow with the caster's level and shrink with the target's
                Spell sleep = SpellBook.GetSpell("Sleep");
                // At level 1 the base duration is unchanged. At level 40 the same target gains 10.
                Assert.Equal(sleep.Duration, AttackCalculator.CalculateDuration(back, wolf, sleep));
                back.Level = 40;
                Assert.Equal(sleep.Duration + 10, AttackCalculator.CalculateDuration(back, wolf, sleep));
            }
            finally
            {
                // The caster's level is restored, since the party is shared with later tests.
                back.Level = 1;
                ActorFactory.Instance.DisposeActor(wolf);
                ActorFactory.Instance.DisposeActor(rearWolf);
                ActorFactory.Instance.DisposeActor(slime);
            }
        }

        /// <summary>A monster from the data, outside the formation, with plenty of HP to measure hits.</summary>
        private static MonsterActor Monster(string name, FormationPositions row)
        {
            MonsterActor actor = Beastiary.GetMonsterActor(name, new Vector2(300, 250), row);
            // 999 HP means no single hit in these tests can fell the monster.
            actor.GetAttributeMonster().MaxHitPoints = 999;
            actor.GetAttributeMonster().CurrentHitPoints = 999;
            return actor;
        }

        /// <summary>
        /// The HP a monster's fight takes from a hero at full HP: asleep, the hit is sure; awake, a miss is retried.
        /// </summary>
        private int MonsterHit(MonsterActor monster, HeroActor hero, bool asleep = true)
        {
            short max = hero.GetAttributeHero().EffectiveMaxHitPoints;
            int damage = 0;
            // Asleep, one attempt is enough because the hit is sure. Awake, up to five attempts
            // while the damage stays 0.
            for (int attempt = 0; attempt < (asleep ? 1 : 5) && damage == 0; attempt++)
            {
                // HP is refilled each attempt so the damage is always max minus current.
                hero.GetAttributeHero().CurrentHitPoints = max;
                if (asleep)
                    hero.GetStatus().InflictStatus(StatusType.SLEEP, 0);
                // Formula 1 is the monster's plain fight, with no data.
                DamageFormulator.GenerateFormula(1, null).Perform(monster, hero);
                Assert.True(game.Settle());
                // The hero is woken after every hit, because sleep would clear a DEFEND action set
                // for the next one.
                hero.GetStatus().RemoveStatus(StatusType.SLEEP);
                damage = max - hero.GetAttributeHero().CurrentHitPoints;
            }
            return damage;
        }

        /// <summary>Fire's damage on a monster.</summary>
        private int Burn(HeroActor caster, MonsterActor monster)
        {
            return Hurt(SpellBook.GetSpell("Fire"), caster, monster);
        }

        /// <summary>A spell's damage on a monster.</summary>
        private int Hurt(Spell spell, HeroActor caster, MonsterActor monster)
        {
            int before = monster.GetAttributeMonster().CurrentHitPoints;
            Use(spell, caster, monster, 1);
            return before - monster.GetAttributeMonster().CurrentHitPoints;
        }

        private void Cast(string spell, HeroActor caster, Actor target)
        {
            Use(SpellBook.GetSpell(spell), caster, target, 1);
        }

        /// <summary>A spell or consumable's formula on a hero whose HP is set first.</summary>
        private void Apply(object spellOrItem, HeroActor user, HeroActor target, short hitPoints, int targetCount)
        {
            target.GetAttributeHero().CurrentHitPoints = hitPoints;
            Use(spellOrItem, user, target, targetCount);
        }

        /// <summary>A spell or consumable's formula from the user on the target, until its tasklets are done.</summary>
        private void Use(object spellOrItem, HeroActor user, Actor target, int targetCount)
        {
            // Anything that is not a Spell is cast to Consumable, so any other type throws.
            short formula = spellOrItem is Spell ? ((Spell)spellOrItem).DamageFormula : ((Consumable)spellOrItem).DamageFormula;
            // The formula's data is the spell or item followed by the target count.
            DamageFormulator.GenerateFormula(formula, new List<object> { spellOrItem, targetCount }).Perform(user, target);
            Assert.True(game.Settle());
        }
    }
}
