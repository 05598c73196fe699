/*
 * Resolves battle maths in independent static helpers. They decide whether physical and magical
 * attacks land, compute the formation row modifier, adjust attack, multiplier and defense for
 * commands, multi-target spells and elements, and compute status durations. The modifier helpers
 * change their ref arguments in place, so callers thread the running values through them.
 * Randomness comes from UtilityMath.RandomInt, and formation and party data are read from
 * BattleManager and Player.
 */
using System;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.ClassComponents;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Spells;
using LootGrinder.Utility;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Battles.Actions.HeroActions;

namespace LootGrinder.Logic.Battles {

    /// <summary>
    /// A class that calculates results of attacks in battles
    /// </summary>
    public static class AttackCalculator {

        /// <summary>
        /// Returns true only when the attack connects and no image absorbs it. Weapon and shield
        /// blocks trigger the hero's block action and return false at once.
        /// </summary>
        public static bool PerformPhysical(Actor attacker, Actor target, Weapon weapon, byte toHit, byte toEvade) {
            bool hit = false;

            bool targetIsMonster = target is MonsterActor;
            StatusComponent attackerStatus = attacker.GetStatus();
            StatusComponent targetStatus = target.GetStatus();
            
            // Unarmed attacks count as the PHYSICAL category for the monster CantEvade check.
            Weapon.AttackCategory cat = Weapon.AttackCategory.PHYSICAL;
            if (weapon != null) {
                cat = weapon.AttackCat;
            }

            // Start: Scenarios with auto fail for a miss
            if (targetStatus.HasSleep || targetStatus.HasParalyze || targetStatus.HasCharm || attacker == target) {
                hit = true;
            } else {
                // Monsters listed as unable to evade this attack category are hit without any
                // roll.
                if (targetIsMonster && (target as MonsterActor).Monster.CantEvade.Contains(cat)) {
                    hit = true;
                } else {
                    if (target is HeroActor) {
                        // Because && binds tighter than ||, each hand gets its own roll, which
                        // must be below 10, and must hold a weapon flagged for blocking. The left
                        // hand's roll is drawn only when the right-hand clause fails.
                        if (UtilityMath.RandomInt(0, 99) < 10 && target.GetEquipment().RightHand is Weapon && (target.GetEquipment().RightHand as Weapon).WeaponBlock || UtilityMath.RandomInt(0, 99) < 10 && target.GetEquipment().LeftHand is Weapon && (target.GetEquipment().LeftHand as Weapon).WeaponBlock) {
                            target.GetAction().PerformHeroAction(HeroActionType.BLOCK_WEAPON, null);
                            return false;
                        }
                    }

                    if (target is HeroActor) {
                        // Follows the same pattern for shields, with a threshold of 15 and any
                        // Armor held in either hand.
                        if (UtilityMath.RandomInt(0, 99) < 15 && target.GetEquipment().RightHand is Armor || UtilityMath.RandomInt(0, 99) < 15 && target.GetEquipment().LeftHand is Armor) {
                            target.GetAction().PerformHeroAction(HeroActionType.BLOCK_SHIELD, null);
                            return false;
                        }
                    }

                    // Paralyze typically handled above
                    if (targetStatus.HasToad) {
                        toEvade = 0; // Auto hit for attackers
                    }

                    if (targetStatus.HasMini) {
                        // For example, an evasion of 40 becomes 80, while 60 becomes 120 and is
                        // then capped to 99 just below.
                        toEvade *= 2;
                    }

                    // Cap evasion
                    if (toEvade > 99) {
                        toEvade = 99;
                    }
                    
                    // Check missing attackers
                    if (attackerStatus.HasBlind) {
                        // Uses integer division, so a toHit of 80 falls to 20 and anything below 4
                        // becomes 0.
                        toHit /= 4;
                    }

                    // First pass to check if we hit the target
                    int chance = UtilityMath.RandomInt(0, 99);
                    // Example: with toHit 80 and toEvade 30, a first roll of 50 passes. A second
                    // roll of 30 or more then lands the hit, while 29 or less is evaded.
                    if (chance < toHit) {
                        // Second pass to determine if we should hit the target if Toad or Stop is affecting
                        if (targetStatus.HasStop) {
                            // The evasion roll below can only set hit to true, so once Stop sets
                            // it here the evade check can no longer cause a miss.
                            hit = true; // Auto hit for attackers
                        }

                        chance = UtilityMath.RandomInt(0, 99);
                        if (chance >= toEvade) {
                            hit = true;
                        }
                    }
                }
            }
            // End: Scenarios with auto fail for a miss

            if (hit) {
                // An image soaks up any landed hit, including automatic ones. Each hit costs one
                // image, and the status clears once the count reaches zero.
                if (targetStatus.HasImage) { // Check if we have an image to afford protection
                    targetStatus.ImageCount -= 1;
                    if (targetStatus.ImageCount <= 0) {
                        targetStatus.HasImage = false;
                    }
                    return false;
                } else {
                    return true;
                }
            } else {
                return false;
            }
        }

        /// <summary>
        /// Checks automatic hits first, then a to-hit roll and an evasion roll. Spells with a ToHit
        /// of 100 or more, and cast types a monster cannot evade, bypass Aegis and evasion
        /// entirely.
        /// </summary>
        public static bool PerformMagical(Actor attacker, Actor target, Spell spell, int targetCount) {
            if (spell.ToHit >= 100) {
                return true;
            }

            if (target is MonsterActor && (target as MonsterActor).Monster.CantEvade.Contains(spell.CastType)) {
                return true;
            }

            // The level difference shifts the rate. ToHit 60 from a level 10 caster on a level 20
            // target gives 50, which is halved to 25 against several targets and to 12 if the
            // target also has Aegis.
            int toHitRateChance = spell.ToHit + attacker.Level - target.Level;
            int targetToMagicEvade = 0;

            if (target is MonsterActor) {
                // Monsters evade from their attributes, heroes from the evasion total of their
                // equipment.
                targetToMagicEvade = target.GetAttributeMonster().ToEvadeMagic;
            } else {
                targetToMagicEvade = target.GetEquipment().GetToMagicEvade();
            }

            if (targetCount > 1) {
                toHitRateChance /= 2;
            }

            if (target.GetStatus().HasAegis) {
                toHitRateChance /= 2;
            }

            if (target.GetStatus().HasToad) {
                targetToMagicEvade = 0;
            }

            int chance = UtilityMath.RandomInt(0, 99);
            // A rate of zero or below can never pass this roll.
            if (chance >= toHitRateChance) {
                return false;
            }
            
            chance = UtilityMath.RandomInt(0, 99);
            if (chance < targetToMagicEvade) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns 0, 2 or 4. A back-row monster adds 2, as attacker or target, only while some
        /// front-row monster is alive. A rear-slot hero adds 2 as attacker unconditionally, but as
        /// target only while a hero of the other slot parity is alive and present.
        /// </summary>
        public static int CalculateRowModifier(Actor attacker, Actor target) {
            int modifier = 0;

            if (attacker is MonsterActor) {
                if (((MonsterActor)attacker).FormationPosition == FormationPositions.BACK) {
                    bool hasFrontEnemy = false;
                    foreach (MonsterActor mActor in BattleManager.Instance.Monsters) {
                        if (!mActor.GetAttributeMonster().IsDead && mActor.FormationPosition == FormationPositions.FRONT) {
                            hasFrontEnemy = true;
                            break;
                        }
                    }

                    if (hasFrontEnemy) {
                        modifier = 2;
                    }
                }
            } else {
                // Finds the hero's slot. If the attacker is not in the party, i ends at the party
                // count and that number's parity is used as is.
                int i = 0;
                for (; i < Player.Instance.Heroes.Count; i++) {
                    if (Player.Instance.Heroes[i] == attacker) {
                        break;
                    }
                }

                // Slot parity decides the row: under FRONT formation the odd slots are rear, and
                // under BACK the even slots are.
                if ((Player.Instance.Formation == FormationPositions.FRONT && i % 2 != 0) || (Player.Instance.Formation == FormationPositions.BACK && i % 2 == 0)) {
                    modifier = 2;
                }
            }

            if (target is MonsterActor) {
                if (((MonsterActor)target).FormationPosition == FormationPositions.BACK) {
                    bool hasFrontEnemy = false;
                    foreach (MonsterActor mActor in BattleManager.Instance.Monsters) {
                        if (!mActor.GetAttributeMonster().IsDead && mActor.FormationPosition == FormationPositions.FRONT) {
                            hasFrontEnemy = true;
                            break;
                        }
                    }

                    if (hasFrontEnemy) {
                        modifier += 2;
                    }
                }
            } else {
                int i = 0;
                for (; i < Player.Instance.Heroes.Count; i++) {
                    if (Player.Instance.Heroes[i] == target) {
                        break;
                    }
                }

                if ((Player.Instance.Formation == FormationPositions.FRONT && i % 2 != 0) || (Player.Instance.Formation == FormationPositions.BACK && i % 2 == 0)) {
                    if (i % 2 != 0) {
                        // Odd slots are covered by slots 0 and 2, even slots by 1 and 3, so this
                        // needs at least four heroes in the list. Example: FRONT formation, target
                        // in slot 1, hero 0 alive gives +2.
                        if ((!Player.Instance.Heroes[0].GetAttributeHero().IsDead && !Player.Instance.Heroes[0].RanAway) || (!Player.Instance.Heroes[2].GetAttributeHero().IsDead && !Player.Instance.Heroes[2].RanAway)) {
                            modifier += 2;
                        }
                    } else {
                        if ((!Player.Instance.Heroes[1].GetAttributeHero().IsDead && !Player.Instance.Heroes[1].RanAway) || (!Player.Instance.Heroes[3].GetAttributeHero().IsDead && !Player.Instance.Heroes[3].RanAway)) {
                            modifier += 2;
                        }
                    }
                }
            }
            
            return modifier;
        }

        /// <summary>
        /// Only hero targets adjust the multiplier. Defending halves it with integer division, for
        /// example 5 to 2, and the FORTIFY ability then zeroes it regardless.
        /// </summary>
        public static void CalculateCommandModifiers(Actor attacker, Actor target, ref short attack, ref short multiplier, ref short defense) {
            if (target is HeroActor) {
                HeroActor heroTarget = (HeroActor)target;
                if (heroTarget.CurrentAction == HeroBattleTypes.DEFEND) {
                    multiplier = (short)(multiplier / 2);
                }

                if (heroTarget.UsingAbility(LootGrinder.Logic.Jobs.Abilities.JobAbilityTypes.FORTIFY)) {
                   multiplier = 0;
                }
            }
        }

        /// <summary>
        /// Multi-only spells keep full strength; other spells hit half as hard when spread, for
        /// example 101 becomes 50.
        /// </summary>
        public static void CalculateSpellModifiers(Spell spell, int targetCount, ref short attack) {
            if (targetCount > 1) {
                if (spell.TargetType != Spell.SpellTargetType.HERO_MULTI_ONLY && spell.TargetType != Spell.SpellTargetType.MONSTER_MULTI_ONLY) {
                    attack = (short)(attack / 2);
                }
            }
        }

        public static void CalculateElementalModifiers(Actor attacker, Actor target, ElementType element, ref short attack, ref short defense) {
            if (target is MonsterActor) {
                if ((target as MonsterActor).Monster.ElementalImmunity.Contains(element)) {
                    // -1 is the immunity signal, and returning here skips every other elemental
                    // adjustment.
                    attack = -1; // Immunity
                    return;
                } else {
                    if ((target as MonsterActor).Monster.ElementalAbsorb.Contains(element)) {
                        // Absorb zeroes defense; weakness then doubles attack and returns.
                        defense = 0;
                    }

                    if ((target as MonsterActor).Monster.ElementalWeakness.Contains(element)) {
                        attack *= 2;
                        defense = 0;
                        return;
                    }
                }
            } else {
                if (target.GetEquipment().HasElementalImmunity(element)) {
                    attack = -1; // Immunity
                    return;
                } else {
                    if (target.GetEquipment().HasElementalAbsorbs(element)) {
                        defense = 0; // Absorb
                    }

                    // Half and weakness can both apply to a hero: attack 50 is halved to 25 and
                    // then doubled back to 50, with defense zeroed.
                    if (target.GetEquipment().HasElementalHalf(element)) {
                        attack /= 2;
                    }

                    if (target.GetEquipment().HasElementalWeakness(element)) {
                        attack *= 2;
                        defense = 0;
                    }
                }
            }
        }

        public static int CalculateDuration(Actor attacker, Actor target, Spell spell) {
            // A quarter of the caster's level is added and the result capped at 255, before the
            // Reflect scaling. For example, Duration 20 from a level 30 caster gives 27, and
            // Reflect raises it to 32.
            int duration = Math.Min(255, spell.Duration + attacker.Level / 4);

            if (spell.Name == "Reflect") {
                duration = (short)(duration * 1.2f);
            }

            // HEAVY monsters always get 30, whatever the computed value. Other targets lose a
            // quarter of their level with 1 as the floor, so a level 12 target turns 27 into 24.
            if (target is MonsterActor && (target as MonsterActor).Monster.CreatureCat == Monster.CreatureType.HEAVY) {
                return 30;
            } else {
                duration = Math.Max(1, duration - target.Level / 4);
            }

            return duration;
        }
    }
}
