/*
 * Resolves plain monster attacks, monster specialties and the Goblin Punch ability into a damage
 * figure and a queue of battle presentation. Each formula swaps a dead target for a fresh one from
 * AITactition, or queues a UICancelActionTriggerEvent and stops when none is left. It then rolls
 * hit against evasion where needed and builds attack, multiplier and defense. Row, command, status
 * and elemental adjustments follow in a fixed order. The result is clamped to a non-positive
 * points value and handed, behind a TaskletDelay, to a TaskletPointsBounce after a particle effect
 * (and, for specialties, a sound) has been queued.
 */
using LootGrinder.Logic.Actors;
using LootGrinder.Graphics.Animations;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Tasklets.Tasks;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LootGrinder.Utility;
using LootGrinder.Logic.ClassComponents;
using LootGrinder.Logic.Events;
using LootGrinder.Logic.Items;
using LootGrinder.Graphics.Effects;

namespace LootGrinder.Logic.Battles.Formulas
{
    public static class FormulaMonster
    {
        /// <summary>
        /// The attacker is cast with as and then used without a null check, so it is expected to be
        /// a MonsterActor.
        /// </summary>
        public static void FormulaMonsterFight(Actor attacker, Actor target, object supplement)
        {
            MonsterActor monsterAttacker = attacker as MonsterActor;
            bool targetIsMonster = target is MonsterActor;

            // Change target if it is dead
            if ((targetIsMonster && target.GetAttributeMonster().IsDead) || (!targetIsMonster && target.GetAttributeHero().IsDead))
            {
                // AITactition picks a replacement enemy; a null result leads to the cancel below.
                target = AITactition.ChooseEnemyTarget(attacker);
            }

            // Target dead, cancel action
            if (target == null)
            {
                // No living target remains, so the UI is told to cancel this actor's action and no
                // damage is dealt.
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }

            // Test if misses/evades
            byte toHit = 100;
            byte toEvade = 0;
            if (targetIsMonster)
            {
                toEvade = target.GetAttributeMonster().ToEvade;
            }
            else
            {
                toEvade = target.GetEquipment().GetToEvade();
            }
            bool hit = AttackCalculator.PerformPhysical(attacker, target, null, toHit, toEvade);
            if (!hit)
            {
                // On a miss a sound and a white MISS text are queued at the target's position and
                // nothing else happens.
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS", target.GetPosition().Position, Color.White));
                return;
            }

            // Calculate damage
            short attack = (short)(monsterAttacker.GetAttributeMonster().Attack
                + UtilityMath.RandomInt(0, monsterAttacker.GetAttributeMonster().Attack / 8));
            // Base attack is Attack plus RandomInt(0, Attack / 8), then a level bonus from
            // RandomInt(1, Level); e.g. Attack 40 at level 5 draws from RandomInt(0, 5) and
            // RandomInt(1, 5).
            attack += (short)UtilityMath.RandomInt(1, monsterAttacker.Level);

            // The multiplier is how many times the attack-minus-defense gap counts. It is later
            // divided by the row modifier, floored at 1 so a zero modifier cannot divide by zero;
            // with integer division, multiplier 3 and modifier 2 give 1.
            short multiplier = monsterAttacker.GetAttributeMonster().AttackMultiplier;

            short defense = 0;
            if (targetIsMonster)
            {
                defense = (target as MonsterActor).GetAttributeMonster().Defense;
            }
            else
            {
                defense = (target as HeroActor).GetEquipment().GetDefense();
            }

            // Row
            multiplier /= (short)Math.Max(1, AttackCalculator.CalculateRowModifier(attacker, target));

            // Effects
            AttackCalculator.CalculateCommandModifiers(attacker, target, ref attack, ref multiplier, ref defense);

            // After the command modifiers have adjusted all three values by reference, armor
            // halves the multiplier with integer division, so a multiplier of 1 drops to 0 and the
            // hit deals nothing.
            if (target.GetStatus().HasArmor)
            {
                multiplier /= 2;
            }

            if (target.GetStatus().HasToad)
            {
                defense = 0;
            }

            if (attacker.GetStatus().HasToad || attacker.GetStatus().HasMini)
            {
                // Toad or mini attackers get a flat 3 attack, replacing every earlier bonus;
                // berserk below still applies, giving 3 * 3 / 2 = 4.
                attack = 3;
            }

            if (attacker.GetStatus().HasBerserk)
            {
                // Berserk multiplies by 1.5 rounding down, e.g. 21 becomes 31.
                attack = (short)(attack * 3 / 2);
            }

            // Elemental modifiers come last and may change attack and defense by reference;
            // ElementType.NONE is passed for a plain strike.
            AttackCalculator.CalculateElementalModifiers(attacker, target, ElementType.NONE, ref attack, ref defense);

            // Is now miss?
            if (attack == -1)
            {
                // An attack of exactly -1 after the elemental step is read as a miss and shown
                // like an evaded hit.
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS", target.GetPosition().Position, Color.White));
                return;
            }

            // Gain point and inflict damage
            short points = (short)(Math.Min((attack - defense) * multiplier, 9999) * -1);
            // Points are the negated damage, capped at 9999 before negation; e.g. attack 20,
            // defense 5, multiplier 2 gives 30 and points -30. When defense exceeds attack the
            // negated value is positive and is clamped to 0, so an attack never yields a gain.
            if (points > 0) points = 0;

            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(ParticleType.ATTACK_SCRATCH, target));
            // The points display is wrapped in a 500 TaskletDelay so it comes after the particle
            // effect queued just before.
            TaskletManager.Instance.AddTasklet(new TaskletDelay(500,
                new TaskletPointsBounce(points, true, target, Color.White)));
        }

        /// <summary>
        /// Specialty attack: the same pipeline as FormulaMonsterFight with a wider random bonus, a
        /// hit roll that two specialty effects skip, extra specialty adjustments, and a sound and
        /// particle chosen from the specialty name.
        /// </summary>
        public static void FormulaMonsterSpecialty(Actor attacker, Actor target, object supplement)
        {
            MonsterActor monsterAttacker = attacker as MonsterActor;
            bool targetIsMonster = target is MonsterActor;

            // Change target if it is dead
            if ((targetIsMonster && target.GetAttributeMonster().IsDead) || (!targetIsMonster && target.GetAttributeHero().IsDead))
            {
                target = AITactition.ChooseEnemyTarget(attacker);
            }

            // Target dead, cancel action
            if (target == null)
            {
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }

            // Test if misses/evades
            if ((monsterAttacker.Monster.SpecialtyEffect != SpecialtyEffects.TOHIT_100)
                && (monsterAttacker.Monster.SpecialtyEffect != SpecialtyEffects.TOHIT_100_DEF_PIERCE))
            {
                // Reached only when the specialty is neither TOHIT_100 nor TOHIT_100_DEF_PIERCE;
                // those always go on to damage.
                byte toHit = 100;
                byte toEvade = 0;
                if (targetIsMonster)
                {
                    toEvade = target.GetAttributeMonster().ToEvade;
                }
                else
                {
                    toEvade = target.GetEquipment().GetToEvade();
                }
                bool hit = AttackCalculator.PerformPhysical(attacker, target, null, toHit, toEvade);
                if (!hit)
                {
                    TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                    TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS", target.GetPosition().Position, Color.White));
                    return;
                }
            }

            // Damage
            short attack = (short)(monsterAttacker.GetAttributeMonster().Attack
                + UtilityMath.RandomInt(0, monsterAttacker.GetAttributeMonster().Attack / 4));

            // Attack here is Attack plus RandomInt(0, Attack / 4), e.g. Attack 40 draws from
            // RandomInt(0, 10); unlike the plain fight, no level bonus is added.
            short multiplier = monsterAttacker.GetAttributeMonster().AttackMultiplier;

            short defense = 0;
            if (targetIsMonster)
            {
                defense = (target as MonsterActor).GetAttributeMonster().Defense;
            }
            else
            {
                defense = (target as HeroActor).GetEquipment().GetDefense();
            }

            // Row
            multiplier /= (short)Math.Max(1, AttackCalculator.CalculateRowModifier(attacker, target));

            // Effects
            AttackCalculator.CalculateCommandModifiers(attacker, target, ref attack, ref multiplier, ref defense);

            // Row, command, armor, toad, mini and berserk rules run in the same order as in
            // FormulaMonsterFight, so the specialty effects below act on already adjusted values.
            if (target.GetStatus().HasArmor)
            {
                multiplier /= 2;
            }

            if (target.GetStatus().HasToad)
            {
                defense = 0;
            }

            if (attacker.GetStatus().HasToad || attacker.GetStatus().HasMini)
            {
                attack = 3;
            }

            if (attacker.GetStatus().HasBerserk)
            {
                attack = (short)(attack * 3 / 2);
            }

            // Specialty effects
            if (monsterAttacker.Monster.SpecialtyEffect == SpecialtyEffects.TOHIT_100_DEF_PIERCE)
            {
                // Defense piercing zeroes defense after the status rules but before the elemental
                // step, which may still change it.
                defense = 0;
            }
            else if (monsterAttacker.Monster.SpecialtyEffect == SpecialtyEffects.DAMAGE_1_5)
            {
                // DAMAGE_1_5 adds half the attack with integer division, e.g. 30 becomes 45 and 31
                // becomes 46.
                attack += (short)(attack / 2);
            }

            AttackCalculator.CalculateElementalModifiers(attacker, target, ElementType.NONE, ref attack, ref defense);

            // Is now miss?
            if (attack == -1)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS", target.GetPosition().Position, Color.White));
                return;
            }

            // Gain point and inflict damage
            short points = (short)(Math.Min((attack - defense) * multiplier, 9999) * -1);
            // Same clamp as the plain fight: capped at 9999 and never positive.
            if (points > 0) points = 0;

            // Sound
            TaskletManager.Instance.AddTasklet(new TaskletSound(GetSound(monsterAttacker.Monster.SpecialtyName)));

            // The specialty name drives both the sound and the particle, so the two lookups must
            // list the same names.
            ParticleType pType = GetParticleType(monsterAttacker.Monster.SpecialtyName);
            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(pType, target));
            TaskletManager.Instance.AddTasklet(new TaskletDelay(500,
                new TaskletPointsBounce(points, true, target, Color.White)));
        }

        /// <summary>
        /// Goblin Punch accepts hero or monster attackers and targets. It has no hit roll, no row
        /// or command modifiers and no elemental step.
        /// </summary>
        public static void FormulaGoblinPunch(Actor attacker, Actor target, object supplement)
        {
            HeroActor heroActor = null;
            MonsterActor monsterActor = null;
            bool attackerIsHero = attacker is HeroActor;
            if (attackerIsHero) heroActor = attacker as HeroActor;
            else monsterActor = attacker as MonsterActor;

            HeroActor targetHeroActor = null;
            MonsterActor targetMonsterActor = null;
            bool targetIsHero = target is HeroActor;
            if (targetIsHero)
            {
                targetHeroActor = target as HeroActor;

                // The dead check uses the original target's type; after a possible retarget the
                // type flag and casts are refreshed below.
                if (targetHeroActor.GetAttributeHero().IsDead)
                {
                    target = AITactition.ChooseEnemyTarget(attacker);
                }
            }
            else
            {
                targetMonsterActor = target as MonsterActor;

                if (targetMonsterActor.GetAttributeMonster().IsDead)
                {
                    target = AITactition.ChooseEnemyTarget(attacker);
                }
            }

            // Target dead, cancel action
            if (target == null)
            {
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            // Recomputed because AITactition may return an actor of the other kind.
            targetIsHero = target is HeroActor;
            targetHeroActor = target as HeroActor;
            targetMonsterActor = target as MonsterActor;
            
            // Damage
            short damage = 0;
            // A hero's damage is the sum of ThrowAttack over weapons in either hand, so a hero
            // holding no weapon deals 0; monsters use their Attack attribute.
            if (attackerIsHero)
            {
                EquipmentComponent equip = heroActor.GetEquipment();
                if (equip.RightHand is Weapon) damage += ((Weapon)equip.RightHand).ThrowAttack;
                if (equip.LeftHand is Weapon) damage += ((Weapon)equip.LeftHand).ThrowAttack;
            }
            else
            {
                damage = monsterActor.GetAttributeMonster().Attack;
            }
            
            short multiplier = 0;
            if (attackerIsHero)
            {
                // Hero multiplier is Level * EffectiveStrength / 128 + 2 with integer division,
                // e.g. level 10 and strength 64 give 640 / 128 + 2 = 7.
                multiplier = (short)((heroActor.Level * heroActor.GetAttributeHero().EffectiveStrength / 128) + 2);
            }
            else
            {
                multiplier = monsterActor.GetAttributeMonster().AttackMultiplier;
            }

            short defense = 0;
            if (targetIsHero)
            {
                defense = targetHeroActor.GetEquipment().GetDefense();
            }
            else
            {
                defense = targetMonsterActor.GetAttributeMonster().Defense;
            }

            // Effects
            short attackerLevel = 0;
            short targetLevel = 0;
            if (attackerIsHero)
            {
                attackerLevel = heroActor.Level;
            }
            else
            {
                attackerLevel = monsterActor.Level;
            }

            if (targetIsHero)
            {
                targetLevel = targetHeroActor.Level;
            }
            else
            {
                targetLevel = targetMonsterActor.Level;
            }

            // Matching levels is this ability's special case: damage times 8 and defense ignored,
            // e.g. 12 damage becomes 96.
            if (attackerLevel == targetLevel)
            {
                damage *= 8;
                defense = 0;
            }

            // Armor and toad come after the level rule, so armor still halves the multiplier on a
            // matched-level hit.
            if (target.GetStatus().HasArmor)
            {
                multiplier /= 2;
            }

            if (target.GetStatus().HasToad)
            {
                defense = 0;
            }

            // Gain point and inflict damage
            short points = (short)(Math.Min((damage - defense) * multiplier, 9999) * -1);
            // Clamped as in the other formulas: capped at 9999 and never positive.
            if (points > 0) points = 0;

            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(ParticleType.ATTACK_SCRATCH, target));
            TaskletManager.Instance.AddTasklet(new TaskletDelay(500,
                new TaskletPointsBounce(points, true, target, Color.White)));
        }

        /// <summary>
        /// Maps a specialty name, lowercased first, to a sound name; the name must be non-null
        /// because ToLower is called on it.
        /// </summary>
        public static string GetSound(string specialtyName)
        {
            string sound = "";
            switch (specialtyName.ToLower())
            {
                case "critical":
                    sound = "critical";
                    break;

                case "tackle":
                case "plug":
                    sound = "gore";
                    break;

                case "rod":
                case "smash":
                case "club":
                    // Rod, smash and club append a number from RandomInt(1, 2) to pick between
                    // numbered rod sounds.
                    sound = "rod" + UtilityMath.RandomInt(1, 2); // 1-2
                    break;

                case "bite":
                    sound = "bite";
                    break;

                case "spit":
                case "slime":
                    sound = "spit";
                    break;

                case "tail":
                case "sting":
                    sound = "sting";
                    break;

                case "spore":
                case "breath":
                    sound = "breath";
                    break;

                case "whip":
                    sound = "whip";
                    break;

                case "chirp":
                    sound = "chirp";
                    break;

                case "curse":
                    sound = "curse";
                    break;

                case "poison":
                    // Poison appends a random number the same way.
                    sound = "poison" + UtilityMath.RandomInt(1, 2); // 1-2
                    break;

                // default shares claw's case, so any unlisted name gets scratch.
                default:
                case "claw":
                    sound = "scratch";
                    break;
            }
            return sound;
        }

        /// <summary>
        /// Mirrors GetSound's name groups; keep both switches in step when adding a specialty.
        /// Unlisted names give ATTACK_SCRATCH, so UNKNOWN is only the starting value.
        /// </summary>
        private static ParticleType GetParticleType(string specialtyName)
        {
            ParticleType pType = ParticleType.UNKNOWN;
            switch (specialtyName.ToLower())
            {
                case "critical":
                    pType = ParticleType.ATTACK_PUNCH;
                    break;

                case "tackle":
                case "plug":
                    pType = ParticleType.ATTACK_GORE;
                    break;

                case "rod":
                case "smash":
                case "club":
                    pType = ParticleType.ATTACK_SMASH;
                    break;

                case "bite":
                    pType = ParticleType.ATTACK_BITE;
                    break;

                case "spit":
                case "slime":
                    pType = ParticleType.ATTACK_SLIME;
                    break;

                case "tail":
                case "sting":
                    pType = ParticleType.ATTACK_SLASH;
                    break;

                case "spore":
                case "breath":
                    pType = ParticleType.ATTACK_BREATH;
                    break;

                case "whip":
                    pType = ParticleType.ATTACK_WHIP;
                    break;

                case "chirp":
                    pType = ParticleType.ATTACK_CHIRP;
                    break;

                case "curse":
                    pType = ParticleType.ATTACK_CURSE;
                    break;

                case "poison":
                    // Poison always uses POISON1, even though its sound is picked at random.
                    pType = ParticleType.POISON1;
                    break;

                default:
                case "claw":
                    pType = ParticleType.ATTACK_SCRATCH;
                    break;
            }
            return pType;
        }
    }
}
