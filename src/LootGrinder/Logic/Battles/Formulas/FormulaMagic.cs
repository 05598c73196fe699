/*
 * Resolves the effects of spells and consumable items in battle. Each public method takes an
 * attacker, a target and a supplement list whose first entry is the Spell or Consumable and whose
 * second entry is the target count. It turns these into status changes and queued sound, particle
 * and number-bounce tasklets. Most methods first run ParseParticipants, which splits both actors
 * into hero or monster handles and replaces a dead target. Most spell methods then run Reflected,
 * which may send a reflectable spell to a random enemy of the reflecting actor, and a null target
 * afterwards ends the action with a UICancelActionTriggerEvent. The damage and heal formulas
 * follow one shape: spell power plus a random bonus, minus defence, times a level factor from the
 * caster's level and magic, capped at 9999 and negated, with absorb and healing flipping the sign
 * back to a light-green positive amount.
 */
namespace LootGrinder.Logic.Battles.Formulas {
    using LootGrinder.Logic.Events;
    using LootGrinder.Logic.Items;
    using LootGrinder.Logic.Actors;
    using LootGrinder.Logic.Spells;
    using LootGrinder.Logic.Tasklets;
    using LootGrinder.Logic.Tasklets.Tasks;
    using LootGrinder.Utility;
    using Microsoft.Xna.Framework;
    using System;
    using System.Collections.Generic;
    using LootGrinder.Graphics.Effects;
    using LootGrinder.Logic.Monsters;

    /// <summary>
    /// Different formulas involving magic.
    /// </summary>
    public static class FormulaMagic {
        /// <summary>
        /// Deals spell damage in which the target's magic defence counts for only one thirty-second
        /// of its value. It skips CalculateSpellModifiers and every elemental check, so the result
        /// depends only on spell Attack, a small random bonus, the caster's level factor, Aegis and
        /// Toad. The signed amount is not written to the target here; it is handed to
        /// TaskletPointsBounce together with the sound and particle tasklets.
        /// </summary>
        public static void FormulaPierceMagicDefense(Actor attacker, Actor target, object supplement)
        {
            // Callers must pass a List<object> holding the Spell at index 0 and the int target
            // count at index 1; any other shape makes these casts throw.
            List<object> supplements = (List<object>)supplement;
            Spell spell = (Spell)supplements[0];
            // The target count feeds Reflected, which queues a cancel for a single-target cast
            // that ends up with no target.
            int targetCount = (int)supplements[1];

            bool isAttackerHero = attacker is HeroActor;
            bool isTargetHero = target is HeroActor;

            HeroActor attackerHero;
            MonsterActor attackerMonster;
            HeroActor targetHero;
            MonsterActor targetMonster;
            // Fills the hero/monster handles and, when the chosen target is already dead, swaps
            // target for another through AITactition. Target can come back null; Reflected and the
            // null check below deal with that.
            ParseParticipants(attacker,
                                ref target,
                                out attackerHero,
                                out attackerMonster,
                                out targetHero,
                                out targetMonster);

            // Runs after ParseParticipants so reflection is tested on a living target. When the
            // spell bounces, target now refers to a random enemy of the reflector, and everything
            // below is computed against that new target.
            bool reflected = Reflected(spell, targetCount, attacker, ref target);
            // A null target here means there is no living target and no reflection destination, so
            // the action is cancelled before any number is computed.
            if (target == null)
            {
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            // A reflected spell can land on either side, so the hero/monster split is redone. The
            // handle not reassigned keeps its earlier value, and only the one matching
            // isTargetHero is read afterwards.
            if (reflected)
            {
                isTargetHero = target is HeroActor;
                if (isTargetHero)
                {
                    targetHero = (HeroActor)target;
                }
                else
                {
                    targetMonster = (MonsterActor)target;
                }
            }

            // The upper bound of the random bonus comes from integer division of Attack by 32.
            // Attack 64 gives RandomInt(0, 2), and any Attack below 32 gives RandomInt(0, 0).
            short magicAttackPower = (short)(spell.Attack +
                                     (UtilityMath.RandomInt(0, spell.Attack / 32)));
            short attackerLv = 0;
            // This level factor is shared by every damage and heal formula in the class: Level *
            // magic / 256 + 4, with heroes using EffectiveMagic and monsters MagicPower. For
            // example, level 20 with 64 magic gives 1280 / 256 + 4 = 9, and a caster with 0 magic
            // still gets 4.
            if (isAttackerHero)
            {
                attackerLv = (short)((attackerHero.Level * attackerHero.GetAttributeHero().EffectiveMagic / 256) + 4);
            }
            else
            {
                attackerLv = (short)((attackerMonster.Level * attackerMonster.GetAttributeMonster().MagicPower / 256) + 4);
            }
            short magicDefense = 0;
            if (isTargetHero)
            {
                // Dividing by 32 is what pierces magic defence: 96 counts as 3, and anything below
                // 32 counts as 0.
                magicDefense = (short)(targetHero.GetEquipment().GetMagicDefense() / 32);
            }
            else
            {
                magicDefense = (short)(targetMonster.Monster.MagicDefense / 32);
            }

            // Aegis on the target halves the level factor by integer division, so 9 becomes 4
            // before it multiplies the damage.
            if (isTargetHero && targetHero.GetStatus().HasAegis || 
                !isTargetHero && targetMonster.GetStatus().HasAegis)
            {
                attackerLv /= 2;
            }

            // Toad removes even the reduced defence.
            if (isTargetHero && targetHero.GetStatus().HasToad ||
                !isTargetHero && targetMonster.GetStatus().HasToad)
            {
                magicDefense = 0;
            }

            // Damage is (power - defence) * level factor, capped at 9999 and then negated so that
            // HP loss is negative. Example: power 102, defence 3 and factor 9 give 99 * 9 = 891,
            // stored as -891. A product of 12000 becomes -9999.
            short damage = (short)(-Math.Min((magicAttackPower - magicDefense) * attackerLv,
                                                    9999));
            // When defence is greater than power the product is negative and the negation makes it
            // positive. Resetting it to 0 stops a weak spell from being shown as healing.
            if (damage > 0)
            {
                damage = 0;
            }

            // An unreflected spell queues its sound, its particle and the number on the target
            // with no delay.
            if (!reflected)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
                TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(spell.ParticleType, target));
                TaskletManager.Instance.AddTasklet(new TaskletPointsBounce(damage, true, target, Color.White));
            }
            else
            {
                // Reflected has already queued the REFLECTED particle on the original target. Here
                // a reflect sound comes before the spell sound, and TaskletDelay holds back the
                // particle by 800 and the number by 1000, so on the new target the particle comes
                // before the number.
                TaskletManager.Instance.AddTasklet(new TaskletSound("reflect"));
                TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
                TaskletManager.Instance.AddTasklet(new TaskletDelay(800, new TaskletParticleEffect(spell.ParticleType, target)));
                TaskletManager.Instance.AddTasklet(new TaskletDelay(1000, new TaskletPointsBounce(damage, true, target, Color.White)));
            }
        }

        /// <summary>
        /// Computes standard elemental spell damage. Compared with FormulaPierceMagicDefense it
        /// uses a larger random bonus (Attack / 8), full magic defence, CalculateSpellModifiers
        /// with the target count, and the elemental up, absorb, immunity, half and weakness checks,
        /// whose order decides the final power. An absorbing target gets the amount back as green
        /// healing; an immune one gets a MISS and no other tasklets.
        /// </summary>
        public static void FormulaMagicAttacks(Actor attacker, Actor target, object supplement)
        {
            List<object> supplements = (List<object>)supplement;
            Spell spell = (Spell)supplements[0];
            int targetCount = (int)supplements[1];

            bool isAttackerHero = attacker is HeroActor;
            bool isTargetHero = target is HeroActor;

            HeroActor attackerHero;
            MonsterActor attackerMonster;
            HeroActor targetHero;
            MonsterActor targetMonster;
            ParseParticipants(attacker,
                                ref target,
                                out attackerHero,
                                out attackerMonster,
                                out targetHero,
                                out targetMonster);

            // Same reflection step as in the pierce formula; a reflected spell's elemental checks
            // below use the new target's equipment or monster lists.
            bool reflected = Reflected(spell, targetCount, attacker, ref target);
            if (target == null)
            {
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            if (reflected)
            {
                isTargetHero = target is HeroActor;
                if (isTargetHero)
                {
                    targetHero = (HeroActor)target;
                }
                else
                {
                    targetMonster = (MonsterActor)target;
                }
            }

            // Attack / 8 bounds the bonus, so Attack 40 gives RandomInt(0, 5).
            short magicAttackPower = (short)(spell.Attack +
                                     (UtilityMath.RandomInt(0, spell.Attack / 8)));
            short attackerLv = 0;
            if (isAttackerHero)
            {
                attackerLv = (short)((attackerHero.Level * attackerHero.GetAttributeHero().EffectiveMagic / 256) + 4);
            }
            else
            {
                attackerLv = (short)((attackerMonster.Level * attackerMonster.GetAttributeMonster().MagicPower / 256) + 4);
            }
            short magicDefense = 0;
            if (isTargetHero)
            {
                // Full magic defence is subtracted here. For monsters it is read from the block
                // returned by GetAttributeMonster.
                magicDefense = targetHero.GetEquipment().GetMagicDefense();
            }
            else
            {
                magicDefense = targetMonster.GetAttributeMonster().MagicDefense;
            }

            // The spell modifiers adjust the power through ref, based on the target count. They
            // run before the elemental steps, so Elemental Up, half and weakness all scale the
            // modified value.
            AttackCalculator.CalculateSpellModifiers(spell, targetCount, ref magicAttackPower);

            if (isTargetHero && targetHero.GetStatus().HasAegis ||
                !isTargetHero && targetMonster.GetStatus().HasAegis)
            {
                attackerLv /= 2;
            }

            if (isTargetHero && targetHero.GetStatus().HasToad ||
                !isTargetHero && targetMonster.GetStatus().HasToad)
            {
                magicDefense = 0;
            }

            // Elemental Up counts only for hero casters and adds half the power by integer
            // division: 43 becomes 43 + 21 = 64.
            if (isAttackerHero && attackerHero.GetEquipment().HasElementalUp(spell.Element))
            {
                magicAttackPower += (short)(magicAttackPower / 2);
            }
            // Absorption zeroes defence, so the full amount is computed, and sets the flag used
            // for the sign flip further down.
            bool isAbsorb = false;
            if (isTargetHero && targetHero.GetEquipment().HasElementalAbsorbs(spell.Element) ||
                !isTargetHero && targetMonster.Monster.ElementalAbsorb.Contains(spell.Element))
            {
                magicDefense = 0;
                isAbsorb = true;
            }
            // Immunity is tested after absorption, so a target that both absorbs and is immune
            // still shows only MISS. Returning here queues no sound, particle or number.
            if (isTargetHero && targetHero.GetEquipment().HasElementalImmunity(spell.Element) ||
                !isTargetHero && targetMonster.Monster.ElementalImmunity.Contains(spell.Element))
            {
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS", target.GetPosition().Position, Color.White));
                return;
            }
            // Halving exists only for heroes, through equipment; monsters have no half list in
            // this code. It runs after Elemental Up and before weakness, so 64 is halved to 32 and
            // then doubled back to 64 if the target is also weak.
            if (isTargetHero && targetHero.GetEquipment().HasElementalHalf(spell.Element))
            {
                magicAttackPower /= 2;
            }
            // Weakness both removes defence and doubles power. Power 64 against a weak target with
            // factor 9 gives 128 * 9 = 1152, shown as -1152.
            if (isTargetHero && targetHero.GetEquipment().HasElementalWeakness(spell.Element) ||
                !isTargetHero && targetMonster.Monster.ElementalWeakness.Contains(spell.Element))
            {
                magicDefense = 0;
                magicAttackPower *= 2;
            }

            // The damage product is the same capped, negated one as in the pierce formula, now
            // using full defence and the elementally adjusted power.
            short damage = (short)(Math.Min((magicAttackPower - magicDefense) * attackerLv, 
                                                    9999) * -1);
            if (damage > 0)
            {
                damage = 0;
            }

            Color pointsColor = Color.White;
            // Absorption flips the negative damage into a positive amount in light green, so 1152
            // damage becomes 1152 healing.
            if (isAbsorb)
            {
                damage *= -1;
                pointsColor = Color.LightGreen;
            }

            if (!reflected)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
                TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(spell.ParticleType, target));
                TaskletManager.Instance.AddTasklet(new TaskletPointsBounce(damage, true, target, pointsColor));
            }
            else
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("reflect"));
                TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
                TaskletManager.Instance.AddTasklet(new TaskletDelay(800, new TaskletParticleEffect(spell.ParticleType, target)));
                TaskletManager.Instance.AddTasklet(new TaskletDelay(1000, new TaskletPointsBounce(damage, true, target, pointsColor)));
            }
        }

        /// <summary>
        /// Deals the elemental damage of FormulaMagicAttacks, but with the pierce formula's smaller
        /// random bonus and defence divided by 32. It then also inflicts spell.Status for a
        /// duration from AttackCalculator.CalculateDuration. The status lands whenever the target
        /// is not immune, including when it absorbs the element.
        /// </summary>
        public static void FormulaHPLeak(Actor attacker, Actor target, object supplement)
        {
            List<object> supplements = (List<object>)supplement;
            Spell spell = (Spell)supplements[0];
            int targetCount = (int)supplements[1];

            bool isAttackerHero = attacker is HeroActor;
            bool isTargetHero = target is HeroActor;

            HeroActor attackerHero;
            MonsterActor attackerMonster;
            HeroActor targetHero;
            MonsterActor targetMonster;
            ParseParticipants(attacker,
                                ref target,
                                out attackerHero,
                                out attackerMonster,
                                out targetHero,
                                out targetMonster);

            bool reflected = Reflected(spell, targetCount, attacker, ref target);
            if (target == null)
            {
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            if (reflected)
            {
                isTargetHero = target is HeroActor;
                if (isTargetHero)
                {
                    targetHero = (HeroActor)target;
                }
                else
                {
                    targetMonster = (MonsterActor)target;
                }
            }
            
            // The bonus bound is Attack / 32, as in the pierce formula: Attack 96 gives
            // RandomInt(0, 3).
            short spellAttack = (short)(spell.Attack + 
                                (UtilityMath.RandomInt(0, (spell.Attack / 32))));
            short attackerLv = 0;
            if (isAttackerHero)
            {
                attackerLv = (short)(
                    (attackerHero.Level * attackerHero.GetAttributeHero().EffectiveMagic / 256) + 4);
            } 
            else
            {
                attackerLv = (short)(
                    (attackerMonster.Level * 
                        attackerMonster.GetAttributeMonster().MagicPower / 256) + 4);
            }

            short targetDefense = 0;
            if (isTargetHero)
            {
                // Magic defence is divided by 32, so 160 counts as 5.
                targetDefense = (short)(targetHero.GetEquipment().GetMagicDefense() / 32);
            }
            else
            {
                targetDefense = (short)(targetMonster.Monster.MagicDefense / 32);
            }

            // Modifiers come before the elemental steps, which then scale the modified value, as
            // in FormulaMagicAttacks.
            AttackCalculator.CalculateSpellModifiers(spell, targetCount, ref spellAttack);

            if (isTargetHero && targetHero.GetStatus().HasAegis ||
                !isTargetHero && targetMonster.GetStatus().HasAegis)
            {
                attackerLv /= 2;
            }

            if (isTargetHero && targetHero.GetStatus().HasToad ||
                !isTargetHero && targetMonster.GetStatus().HasToad)
            {
                targetDefense = 0;
            }

            // Elemental Up applies only to hero casters: 30 becomes 45.
            if (isAttackerHero && attackerHero.GetEquipment().HasElementalUp(spell.Element))
            {
                spellAttack += (short)(spellAttack / 2);
            }
            bool isAbsorb = false;
            if (isTargetHero && targetHero.GetEquipment().HasElementalAbsorbs(spell.Element) ||
                !isTargetHero && targetMonster.Monster.ElementalAbsorb.Contains(spell.Element))
            {
                targetDefense = 0;
                isAbsorb = true;
            }
            if (isTargetHero && targetHero.GetEquipment().HasElementalImmunity(spell.Element) ||
                !isTargetHero && targetMonster.Monster.ElementalImmunity.Contains(spell.Element))
            {
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS", target.GetPosition().Position, Color.White));
                return;
            }
            if (isTargetHero && targetHero.GetEquipment().HasElementalHalf(spell.Element))
            {
                spellAttack /= 2;
            }
            if (isTargetHero && targetHero.GetEquipment().HasElementalWeakness(spell.Element) ||
                !isTargetHero && targetMonster.Monster.ElementalWeakness.Contains(spell.Element))
            {
                targetDefense = 0;
                spellAttack *= 2;
            }

            short damage = (short)(Math.Min((spellAttack - targetDefense) * attackerLv, 9999) * -1);
            if (damage > 0)
            {
                damage = 0;
            }

            // The status is applied after the immunity return, so an immune target gets neither
            // damage nor status. It is applied before any tasklet is queued and uses a duration
            // calculated from both actors, unlike the fixed spell.Duration used by
            // FormulaStatusEffect1.
            int duration = AttackCalculator.CalculateDuration(attacker, target, spell);
            target.GetStatus().InflictStatus(spell.Status, duration);
            
            Color pointsColor = Color.White;
            if (isAbsorb)
            {
                damage *= -1;
                pointsColor = Color.LightGreen;
            }

            if (!reflected)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
                TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(spell.ParticleType, target));
                TaskletManager.Instance.AddTasklet(new TaskletPointsBounce(damage, true, target, pointsColor));
            }
            else
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("reflect"));
                TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
                TaskletManager.Instance.AddTasklet(new TaskletDelay(800, new TaskletParticleEffect(spell.ParticleType, target)));
                TaskletManager.Instance.AddTasklet(new TaskletDelay(1000, new TaskletPointsBounce(damage, true, target, pointsColor)));
            }
        }

        /// <summary>
        /// Restores HP using the damage product with no defence, Aegis, Toad or elemental checks.
        /// Power is Attack plus up to Attack / 8, passed through the spell modifiers and multiplied
        /// by the caster's level factor, capped at 9999. The sign is then flipped to healing for
        /// every target except undead monsters, which take the amount as white damage.
        /// </summary>
        public static void FormulaHeal(Actor attacker, Actor target, object supplement)
        {
            List<object> supplements = (List<object>)supplement;
            Spell spell = (Spell)supplements[0];
            int targetCount = (int)supplements[1];

            bool isAttackerHero = attacker is HeroActor;
            bool isTargetHero = target is HeroActor;

            HeroActor attackerHero;
            MonsterActor attackerMonster;
            HeroActor targetHero;
            MonsterActor targetMonster;
            ParseParticipants(attacker,
                                ref target,
                                out attackerHero,
                                out attackerMonster,
                                out targetHero,
                                out targetMonster);

            bool reflected = Reflected(spell, targetCount, attacker, ref target);
            if (target == null)
            {
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            if (reflected)
            {
                isTargetHero = target is HeroActor;
                if (isTargetHero)
                {
                    targetHero = (HeroActor)target;
                }
                else
                {
                    targetMonster = (MonsterActor)target;
                }
            }

            // Attack 20 gives a bonus bound of 2; power 22 with factor 9 yields 198.
            short healingPower = (short)(spell.Attack + 
                                (UtilityMath.RandomInt(0, (spell.Attack / 8))));
            short attackerLv = 0;
            if (isAttackerHero)
            {
                attackerLv = (short)(
                    (attackerHero.Level * attackerHero.GetAttributeHero().EffectiveMagic / 256) + 4);
            } 
            else
            {
                attackerLv = (short)(
                    (attackerMonster.Level * 
                        attackerMonster.GetAttributeMonster().MagicPower / 256) + 4);
            }
            
            // Defence is fixed at 0 for healing, so the product is just power times level factor.
            short targetDefense = 0;

            AttackCalculator.CalculateSpellModifiers(spell, targetCount, ref healingPower);

            // The product is built negative like damage, so the flip below is what makes it
            // healing. For example, 198 is stored here as -198.
            short damage = (short)(Math.Min((healingPower - targetDefense) * attackerLv, 9999) * -1);
            if (damage > 0)
            {
                damage = 0;
            }

            bool isPositive = true;
            // Only undead monsters reverse healing; heroes and other monsters always get the
            // positive amount.
            if (!isTargetHero && targetMonster.Monster.CreatureCat == Monster.CreatureType.UNDEAD)
            {
                isPositive = false;
            }
            Color pointsColor = Color.White;
            if (isPositive)
            {
                // The -198 from the product becomes +198, shown in light green.
                damage *= -1;
                pointsColor = Color.LightGreen;
            }

            if (!reflected)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
                TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(spell.ParticleType, target));
                TaskletManager.Instance.AddTasklet(new TaskletPointsBounce(damage, true, target, pointsColor));
            }
            else
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("reflect"));
                TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
                TaskletManager.Instance.AddTasklet(new TaskletDelay(800, new TaskletParticleEffect(spell.ParticleType, target)));
                TaskletManager.Instance.AddTasklet(new TaskletDelay(1000, new TaskletPointsBounce(damage, true, target, pointsColor)));
            }
        }

        /// <summary>
        /// Heals a single target to its full maximum HP, or uses the FormulaHeal product when the
        /// spell hits several targets. Undead monsters are handled separately. If their current HP
        /// is above a RandomInt(1, 9) roll, it is set straight to the roll and the action ends with
        /// no visuals; otherwise they take the amount as damage.
        /// </summary>
        public static void FormulaFullHeal(Actor attacker, Actor target, object supplement)
        {
            List<object> supplements = (List<object>)supplement;
            Spell spell = (Spell)supplements[0];
            int targetCount = (int)supplements[1];

            bool isAttackerHero = attacker is HeroActor;
            bool isTargetHero = target is HeroActor;

            HeroActor attackerHero;
            MonsterActor attackerMonster;
            HeroActor targetHero;
            MonsterActor targetMonster;
            ParseParticipants(attacker,
                                ref target,
                                out attackerHero,
                                out attackerMonster,
                                out targetHero,
                                out targetMonster);

            bool reflected = Reflected(spell, targetCount, attacker, ref target);
            if (target == null)
            {
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            if (reflected)
            {
                isTargetHero = target is HeroActor;
                if (isTargetHero)
                {
                    targetHero = (HeroActor)target;
                }
                else
                {
                    targetMonster = (MonsterActor)target;
                }
            }

            short healingPower = (short)(spell.Attack + 
                                (UtilityMath.RandomInt(0, (spell.Attack / 8))));
            short attackerLv = 0;
            if (isAttackerHero)
            {
                attackerLv = (short)(
                    (attackerHero.Level * attackerHero.GetAttributeHero().EffectiveMagic / 256) + 4);
            } 
            else
            {
                attackerLv = (short)(
                    (attackerMonster.Level * 
                        attackerMonster.GetAttributeMonster().MagicPower / 256) + 4);
            }
            
            short targetDefense = 0;

            // healingStat holds the target's maximum HP only for single-target casts. With more
            // targets it stays 0 and is replaced by the power product below.
            short healingStat = 0;
            if (targetCount == 1)
            {
                if (isTargetHero)
                {
                    healingStat = target.GetAttributeHero().EffectiveMaxHitPoints;
                }
                else
                {
                    healingStat = target.GetAttributeMonster().MaxHitPoints;
                }
            }

            if (!isTargetHero && targetMonster.Monster.CreatureCat == Monster.CreatureType.UNDEAD)
            {
                // This writes hit points directly instead of going through a tasklet. An undead
                // monster at 500 HP with a roll of 6 drops to 6.
                int targetHP = UtilityMath.RandomInt(1, 9);
                if (target.GetAttributeMonster().CurrentHitPoints > targetHP)
                {
                    target.GetAttributeMonster().CurrentHitPoints = (short)targetHP;
                    // The cancel event ends the action here; no sound, particle or number is
                    // queued for this outcome.
                    EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                    return;
                }
            }

            AttackCalculator.CalculateSpellModifiers(spell, targetCount, ref healingPower);

            // For a single target this is -min(9999, max HP), so max HP 5000 gives -5000, which
            // becomes +5000 after the flip below. For several targets it is -min(9999, power *
            // factor), as in FormulaHeal.
            healingStat = (short)(Math.Min(9999, targetCount == 1 ? healingStat : (healingPower - targetDefense) * attackerLv) * -1);
            if (healingStat > 0)
            {
                healingStat = 0;
            }

            bool isPositive = true;
            // An undead monster that reaches this point, with current HP at or below the roll,
            // keeps the negative value. A single-target cast therefore deals damage equal to its
            // maximum HP, capped at 9999.
            if (!isTargetHero && targetMonster.Monster.CreatureCat == Monster.CreatureType.UNDEAD)
            {
                isPositive = false;
            }
            Color pointsColor = Color.White;
            if (isPositive)
            {
                healingStat *= -1;
                pointsColor = Color.LightGreen;
            }

            if (!reflected)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
                TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(spell.ParticleType, target));
                TaskletManager.Instance.AddTasklet(new TaskletPointsBounce(healingStat, true, target, pointsColor));
            }
            else
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("reflect"));
                TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
                TaskletManager.Instance.AddTasklet(new TaskletDelay(800, new TaskletParticleEffect(spell.ParticleType, target)));
                TaskletManager.Instance.AddTasklet(new TaskletDelay(1000, new TaskletPointsBounce(healingStat, true, target, pointsColor)));
            }
        }

        /// <summary>
        /// Applies spell.Status for the spell's fixed Duration when AttackCalculator.PerformMagical
        /// succeeds against the target, which may have been changed by reflection. No HP amount is
        /// computed. A failed roll shows MISS and returns; a successful one queues the spell's
        /// visuals followed by a UICancelActionTriggerEvent.
        /// </summary>
        public static void FormulaStatusEffect1(Actor attacker, Actor target, object supplement)
        {
            List<object> supplements = (List<object>)supplement;
            Spell spell = (Spell)supplements[0];
            int targetCount = (int)supplements[1];

            bool isTargetHero = target is HeroActor;

            HeroActor attackerHero;
            MonsterActor attackerMonster;
            HeroActor targetHero;
            MonsterActor targetMonster;
            ParseParticipants(attacker,
                                ref target,
                                out attackerHero,
                                out attackerMonster,
                                out targetHero,
                                out targetMonster);

            bool reflected = Reflected(spell, targetCount, attacker, ref target);
            if (target == null)
            {
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            if (reflected)
            {
                isTargetHero = target is HeroActor;
                if (isTargetHero)
                {
                    targetHero = (HeroActor)target;
                }
                else
                {
                    targetMonster = (MonsterActor)target;
                }
            }

            // The hit roll uses the final target, so after a reflection it is rolled against the
            // new target rather than the reflector.
            bool result = AttackCalculator.PerformMagical(attacker, target, spell, targetCount);
            if (!result)
            {
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS", target.GetPosition().Position, Color.White));
                return;
            }

            // The status is applied before any visuals are queued, and only on a hit.
            target.GetStatus().InflictStatus(spell.Status, spell.Duration);

            if (!reflected)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
                TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(spell.ParticleType, target));

                // Both branches end with the same cancel event after their visuals; there is no
                // number to bounce.
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
            }
            else
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("reflect"));
                TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
                TaskletManager.Instance.AddTasklet(new TaskletDelay(800, new TaskletParticleEffect(spell.ParticleType, target)));

                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
            }
        }

        /// <summary>
        /// Follows the same flow as FormulaStatusEffect1, except that the status length comes from
        /// AttackCalculator.CalculateDuration(attacker, target, spell) instead of spell.Duration.
        /// </summary>
        public static void FormulaStatusEffect2(Actor attacker, Actor target, object supplement)
        {
            List<object> supplements = (List<object>)supplement;
            Spell spell = (Spell)supplements[0];
            int targetCount = (int)supplements[1];

            bool isTargetHero = target is HeroActor;

            HeroActor attackerHero;
            MonsterActor attackerMonster;
            HeroActor targetHero;
            MonsterActor targetMonster;
            ParseParticipants(attacker,
                                ref target,
                                out attackerHero,
                                out attackerMonster,
                                out targetHero,
                                out targetMonster);

            bool reflected = Reflected(spell, targetCount, attacker, ref target);
            if (target == null)
            {
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            if (reflected)
            {
                isTargetHero = target is HeroActor;
                if (isTargetHero)
                {
                    targetHero = (HeroActor)target;
                }
                else
                {
                    targetMonster = (MonsterActor)target;
                }
            }

            bool result = AttackCalculator.PerformMagical(attacker, target, spell, targetCount);
            if (!result)
            {
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS", target.GetPosition().Position, Color.White));
                return;
            }
            
            // The duration is computed only after a successful hit, against the final target.
            int duration = AttackCalculator.CalculateDuration(attacker, target, spell);
            target.GetStatus().InflictStatus(spell.Status, duration);

            if (!reflected)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
                TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(spell.ParticleType, target));

                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
            }
            else
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("reflect"));
                TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
                TaskletManager.Instance.AddTasklet(new TaskletDelay(800, new TaskletParticleEffect(spell.ParticleType, target)));

                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
            }
        }

        /// <summary>
        /// Applies a status after a PerformMagical roll. It calls RemoveStatus for HASTE before
        /// inflicting SLOW, and for SLOW before inflicting HASTE, so this call does not stack the
        /// two. For any other status it behaves like FormulaStatusEffect1, using the fixed
        /// spell.Duration.
        /// </summary>
        public static void FormulaMutallyExlusiveStatusEffect(Actor attacker, Actor target, object supplement)
        {
            List<object> supplements = (List<object>)supplement;
            Spell spell = (Spell)supplements[0];
            int targetCount = (int)supplements[1];

            bool isTargetHero = target is HeroActor;

            HeroActor attackerHero;
            MonsterActor attackerMonster;
            HeroActor targetHero;
            MonsterActor targetMonster;
            ParseParticipants(attacker,
                                ref target,
                                out attackerHero,
                                out attackerMonster,
                                out targetHero,
                                out targetMonster);

            bool reflected = Reflected(spell, targetCount, attacker, ref target);
            if (target == null)
            {
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            if (reflected)
            {
                isTargetHero = target is HeroActor;
                if (isTargetHero)
                {
                    targetHero = (HeroActor)target;
                }
                else
                {
                    targetMonster = (MonsterActor)target;
                }
            }

            bool result = AttackCalculator.PerformMagical(attacker, target, spell, targetCount);
            if (!result)
            {
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS", target.GetPosition().Position, Color.White));
                return;
            }

            // The removal has to come before InflictStatus; other status types skip both branches.
            if (spell.Status == StatusType.SLOW)
            {
                target.GetStatus().RemoveStatus(StatusType.HASTE);
            }
            else if (spell.Status == StatusType.HASTE)
            {
                target.GetStatus().RemoveStatus(StatusType.SLOW);
            }            
            target.GetStatus().InflictStatus(spell.Status, spell.Duration);

            if (!reflected)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
                TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(spell.ParticleType, target));

                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
            }
            else
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("reflect"));
                TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
                TaskletManager.Instance.AddTasklet(new TaskletDelay(800, new TaskletParticleEffect(spell.ParticleType, target)));

                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
            }
        }

        /// <summary>
        /// Kills outright. HEAVY monsters always miss, other targets must pass PerformMagical, and
        /// a hit bounces a negative amount equal to the target's full maximum HP. Reflection is
        /// never checked, and unlike the damage formulas the amount is not capped at 9999.
        /// FormulaLife also sends Life cast on an undead monster here.
        /// </summary>
        public static void FormulaInstantDeath(Actor attacker, Actor target, object supplement)
        {
            List<object> supplements = (List<object>)supplement;
            Spell spell = (Spell)supplements[0];
            int targetCount = (int)supplements[1];

            bool isTargetHero = target is HeroActor;

            HeroActor attackerHero;
            MonsterActor attackerMonster;
            HeroActor targetHero;
            MonsterActor targetMonster;
            ParseParticipants(attacker,
                                ref target,
                                out attackerHero,
                                out attackerMonster,
                                out targetHero,
                                out targetMonster);

            // Do not use reflect on this spell.
            if (target is MonsterActor &&
                ((MonsterActor)target).Monster.CreatureCat == Monster.CreatureType.HEAVY)
            {
                // HEAVY monsters are checked before the hit roll, so no roll is made for them.
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS", target.GetPosition().Position, Color.White));
                return;
            }

            bool result = AttackCalculator.PerformMagical(attacker, target, spell, targetCount);
            if (!result)
            {
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS", target.GetPosition().Position, Color.White));
                return;
            }

            // The amount is the full maximum HP, not current HP: a hero with effective max HP 800
            // gets -800.
            short HPDrain = 0;
            if (isTargetHero)
            {
                HPDrain = (short)(-targetHero.GetAttributeHero().EffectiveMaxHitPoints);
            }
            else
            {
                HPDrain = (short)(-targetMonster.GetAttributeMonster().MaxHitPoints);
            }

            // The visuals are queued at once; there is no delayed reflect variant because this
            // spell never reflects.
            TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(spell.ParticleType, target));
            TaskletManager.Instance.AddTasklet(new TaskletPointsBounce(HPDrain, true, target, Color.White));
        }

        /// <summary>
        /// Removes one status from the target, driven by either a Spell or a Consumable in
        /// supplement[0]. Items skip reflection and play no sound, while spells may be reflected
        /// like the other formulas. A charmed caster cancels the action before anything is removed,
        /// and every path that gets past the checks ends with a UICancelActionTriggerEvent.
        /// </summary>
        public static void FormulaClearStatus(Actor attacker, Actor target, object supplement)
        {
            bool isItem = false;
            Consumable item = null;

            // The as operator yields null instead of throwing, so a non-Spell entry falls through
            // to the Consumable lookup below.
            Spell spell = ((List<object>)supplement)[0] as Spell;
            if (spell == null)
            {
                item = ((List<object>)supplement)[0] as Consumable;
                isItem = true;
            }
            // The target count is still needed for spells, because Reflected uses it to decide
            // whether to cancel.
            int targetCount = (int)((List<object>)supplement)[1];

            bool isTargetHero = target is HeroActor;
            
            HeroActor attackerHero;
            MonsterActor attackerMonster;
            HeroActor targetHero;
            MonsterActor targetMonster;
            ParseParticipants(attacker,
                                ref target,
                                out attackerHero,
                                out attackerMonster,
                                out targetHero,
                                out targetMonster);

            // Only spells are reflected. For items reflected stays false and the original target
            // keeps the effect.
            bool reflected = false;
            if (!isItem)
            {
                reflected = Reflected(spell, targetCount, attacker, ref target);
                if (target == null)
                {
                    EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                    return;
                }
                if (reflected)
                {
                    isTargetHero = target is HeroActor;
                    if (isTargetHero)
                    {
                        targetHero = (HeroActor)target;
                    }
                    else
                    {
                        targetMonster = (MonsterActor)target;
                    }
                }
            }

            // Charm is checked on the caster after reflection has been resolved, so a reflected
            // spell's REFLECTED particle may already be queued when this cancels.
            if (attacker.GetStatus().HasCharm)
            {
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }

            if (isItem)
            {
                target.GetStatus().RemoveStatus(item.Status);
            }
            else
            {
                target.GetStatus().RemoveStatus(spell.Status);
            }

            // isItem is tested again because reflected is always false for items; item visuals are
            // a particle only.
            if (!reflected || isItem)
            {
                if (isItem)
                {
                    TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(item.ParticleType, target));
                }
                else
                {
                    TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
                    TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(spell.ParticleType, target));
                }

                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
            }
            else
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("reflect"));
                TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
                TaskletManager.Instance.AddTasklet(new TaskletDelay(800, new TaskletParticleEffect(spell.ParticleType, target)));

                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
            }
        }

        /// <summary>
        /// Revives a dead target with HP equal to Attack / 16 of its maximum, from either a Spell
        /// or a Consumable. It skips ParseParticipants, which would replace a dead target, and
        /// never checks reflection. Undead monsters are passed to FormulaInstantDeath with the same
        /// arguments, and a target that is still alive cancels the action.
        /// </summary>
        public static void FormulaLife(Actor attacker, Actor target, object supplement)
        {
            bool isItem = false;
            Consumable item = null;

            Spell spell = ((List<object>)supplement)[0] as Spell;
            if (spell == null)
            {
                item = ((List<object>)supplement)[0] as Consumable;
                isItem = true;
            }
            int targetCount = (int)((List<object>)supplement)[1];

            bool isAttackerHero = attacker is HeroActor;
            bool isTargetHero = target is HeroActor;

            HeroActor attackerHero;
            MonsterActor attackerMonster;
            if (isAttackerHero)
            {
                attackerHero = (HeroActor)attacker;
            } 
            else
            {
                attackerMonster = (MonsterActor)attacker;
            }

            // The target handles are filled directly from target, so a dead target stays the
            // target, which reviving requires.
            HeroActor targetHero = null;
            MonsterActor targetMonster = null;
            if (isTargetHero)
            {
                targetHero = (HeroActor)target;
            }
            else if (target != null)
            {
                targetMonster = (MonsterActor)target;
            }

            // The undead check runs before the alive check. Life therefore goes to
            // FormulaInstantDeath for an undead monster whether it is alive or dead, subject to
            // that method's HEAVY check and hit roll.
            if (target is MonsterActor &&
                ((MonsterActor)target).Monster.CreatureCat == Monster.CreatureType.UNDEAD)
            {
                FormulaInstantDeath(attacker, target, supplement);
                return;
            }

            // Reviving only goes ahead on dead targets; a living one just ends the action.
            if (!isTargetHero && !targetMonster.GetAttributeMonster().IsDead ||
                 isTargetHero && !targetHero.GetAttributeHero().IsDead)
            {
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }

            short healPower;
            if (isTargetHero)
            {
                if (isItem)
                {
                    // Float division keeps fractions: Attack 4 gives 4 / 16 = 0.25, so max HP 800
                    // yields 200, and Attack 16 gives the full maximum. The cast truncates, and no
                    // 9999 cap is applied.
                    healPower = (short)((item.Attack / 16.0f) * targetHero.GetAttributeHero().EffectiveMaxHitPoints);
                }
                else
                {
                    healPower = (short)((spell.Attack / 16.0f) * targetHero.GetAttributeHero().EffectiveMaxHitPoints);
                }
            }
            else
            {
                if (isItem)
                {
                    healPower = (short)((item.Attack / 16.0f) * targetMonster.GetAttributeMonster().MaxHitPoints);
                }
                else
                {
                    healPower = (short)((spell.Attack / 16.0f) * targetMonster.GetAttributeMonster().MaxHitPoints);
                }
            }

            // Spells add their sound; items show only their particle.
            ParticleType type = ParticleType.UNKNOWN;
            if (isItem)
            {
                type = item.ParticleType;
            } 
            else
            {
                type = spell.ParticleType;
                TaskletManager.Instance.AddTasklet(new TaskletSound(spell.Sound));
            }
            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(type, target));
            // The revive amount is bounced as a positive light-green number on the revived target.
            TaskletManager.Instance.AddTasklet(new TaskletPointsBounce(healPower, true, target, Color.LightGreen));
        }

        /// <summary>
        /// Heals by the item's flat Attack value, capped at 9999; a level factor of 1 and defence
        /// of 0 reduce the shared formula to that. Undead monsters take it as white damage instead.
        /// A dead target is replaced through ParseParticipants before the amount is shown.
        /// </summary>
        public static void HPPotions(Actor attacker, Actor target, object supplement)
        {
            Consumable item = (Consumable)((List<object>)supplement)[0];
            int targetCount = (int)((List<object>)supplement)[1];

            HeroActor attackerHero;
            MonsterActor attackerMonster;
            HeroActor targetHero;
            MonsterActor targetMonster;
            ParseParticipants(attacker,
                                ref target,
                                out attackerHero,
                                out attackerMonster,
                                out targetHero,
                                out targetMonster);

            short healingPower = item.Attack;
            short attackerLv = 1;
            short targetDefense = 0;

            // Unlike the spell formulas, this starts positive. For example, a potion with Attack
            // 500 gives min(9999, 500 * 1) = 500, shown as +500.
            short healingStat = (short)Math.Min(9999, (healingPower - targetDefense) * attackerLv);
            Color pointsColor = Color.LightGreen;
            // For an undead monster the positive amount is negated into damage, so 500 becomes
            // -500 in white.
            if (target is MonsterActor &&
                ((MonsterActor)target).Monster.CreatureCat == Monster.CreatureType.UNDEAD)
            {
                pointsColor = Color.White;
                healingStat *= -1;
            }

            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(item.ParticleType, target));
            TaskletManager.Instance.AddTasklet(new TaskletPointsBounce(healingStat, true, target, pointsColor));
        }

        /// <summary>
        /// Restores MP by the item's Attack, capped at 9999. It passes false to TaskletPointsBounce
        /// where the HP paths pass true. There is no undead check, so every target gets the
        /// positive amount.
        /// </summary>
        public static void MPPotions(Actor attacker, Actor target, object supplement)
        {
            Consumable item = (Consumable)((List<object>)supplement)[0];
            int targetCount = (int)((List<object>)supplement)[1];

            HeroActor attackerHero;
            MonsterActor attackerMonster;
            HeroActor targetHero;
            MonsterActor targetMonster;
            ParseParticipants(attacker,
                                ref target,
                                out attackerHero,
                                out attackerMonster,
                                out targetHero,
                                out targetMonster);

            short healingPower = item.Attack;
            short attackerLv = 1;
            short targetDefense = 0;

            short healingStat = (short)Math.Min(9999, (healingPower - targetDefense) * attackerLv);
            Color pointsColor = Color.LightGreen;

            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(item.ParticleType, target));
            TaskletManager.Instance.AddTasklet(new TaskletPointsBounce(healingStat, false, target, pointsColor));
        }

        /// <summary>
        /// Restores both pools. Only an item whose lower-cased name equals "elixir" sets amounts,
        /// both to the target's maximum HP and MP; any other item bounces 0 for each. Undead
        /// monsters whose current HP is above a RandomInt(1, 9) roll have it set to the roll, and
        /// the method returns without queuing anything.
        /// </summary>
        public static void HPMPPotions(Actor attacker, Actor target, object supplement)
        {
            Consumable item = (Consumable)((List<object>)supplement)[0];
            int targetCount = (int)((List<object>)supplement)[1];

            bool isTargetHero = target is HeroActor;

            HeroActor attackerHero;
            MonsterActor attackerMonster;
            HeroActor targetHero;
            MonsterActor targetMonster;
            ParseParticipants(attacker,
                                ref target,
                                out attackerHero,
                                out attackerMonster,
                                out targetHero,
                                out targetMonster);

            short HPIncrease = 0;
            short MPIncrease = 0;
            // ToLower makes this name test case-insensitive; the same test is repeated for MP
            // after the undead check.
            if (item.Name.ToLower() == "elixir")
            {
                if (isTargetHero)
                {
                    HPIncrease = target.GetAttributeHero().EffectiveMaxHitPoints;
                }
                else
                {
                    HPIncrease = target.GetAttributeMonster().MaxHitPoints;
                }
            }

            // Any non-hero target is cast to MonsterActor here to read its creature category.
            if (!isTargetHero && ((MonsterActor)target).Monster.CreatureCat == Monster.CreatureType.UNDEAD)
            {
                int resetHP = UtilityMath.RandomInt(1, 9);
                // This writes HP directly: an undead monster at 300 HP with a roll of 4 drops to
                // 4, and no particle or number is shown.
                if (target.GetAttributeMonster().CurrentHitPoints > resetHP)
                {
                    ((MonsterActor)target).GetAttributeMonster().CurrentHitPoints = (short)resetHP;
                    return;
                }
            }

            if (item.Name.ToLower() == "elixir")
            {
                if (isTargetHero)
                {
                    MPIncrease = target.GetAttributeHero().EffectiveMaxMagicPoints;
                }
                else
                {
                    MPIncrease = target.GetAttributeMonster().MaxMagicPoints;
                }
            }

            Color pointsColor = Color.LightGreen;

            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(item.ParticleType, target));
            // Two bounces go to the same target: true with the HP amount and false with the MP
            // amount, matching the flags of the single-pool potion methods.
            TaskletManager.Instance.AddTasklet(new TaskletPointsBounce(HPIncrease, true, target, pointsColor));
            TaskletManager.Instance.AddTasklet(new TaskletPointsBounce(MPIncrease, false, target, pointsColor));
        }

        /// <summary>
        /// Splits attacker and target into HeroActor or MonsterActor handles and replaces a dead
        /// target. A dead hero target is replaced through ChooseAllieTarget when the attacker is a
        /// hero, and through ChooseEnemyTarget otherwise. A dead monster target uses
        /// ChooseAllieTarget for a monster attacker and ChooseEnemyTarget for a hero attacker. Each
        /// replacement is parsed again recursively, so the method returns only once the target is
        /// living or null.
        /// </summary>
        private static void ParseParticipants(Actor attacker,
                                              ref Actor target,
                                              out HeroActor attackerHero,
                                              out MonsterActor attackerMonster,
                                              out HeroActor targetHero,
                                              out MonsterActor targetMonster)
        {
            // The out parameters are cleared up front, so a null target returns with both target
            // handles null.
            attackerHero = null;
            attackerMonster = null;
            bool isAttackerHero = attacker is HeroActor;
            if (isAttackerHero)
            {
                attackerHero = (HeroActor)attacker;
            }
            else
            {
                // Any attacker that is not a HeroActor is cast to MonsterActor; another Actor
                // subtype would make this cast throw.
                attackerMonster = (MonsterActor)attacker;
            }
            targetHero = null;
            targetMonster = null;
            bool isTargetHero = target is HeroActor;
            if (isTargetHero)
            {
                targetHero = (HeroActor)target;
                if (targetHero.GetAttributeHero().IsDead)
                {
                    if (isAttackerHero)
                    {
                        // The replacement is written through the ref parameter, so the caller's
                        // target variable changes too.
                        target = AITactition.ChooseAllieTarget(attacker);
                    }
                    else
                    {
                        target = AITactition.ChooseEnemyTarget(attacker);
                    }
                    // The recursive call re-splits the new target and sets the attacker handles
                    // again to the same values.
                    ParseParticipants(attacker,
                                        ref target,
                                        out attackerHero,
                                        out attackerMonster,
                                        out targetHero,
                                        out targetMonster);
                }
            }
            else if (target != null)
            {
                targetMonster = (MonsterActor)target;
                if (targetMonster.GetAttributeMonster().IsDead)
                {
                    if (!isAttackerHero)
                    {
                        target = AITactition.ChooseAllieTarget(attacker);
                    }
                    else
                    {
                        target = AITactition.ChooseEnemyTarget(attacker);
                    }
                    ParseParticipants(attacker,
                                        ref target,
                                        out attackerHero,
                                        out attackerMonster,
                                        out targetHero,
                                        out targetMonster);
                }
            }
        }

        /// <summary>
        /// Decides whether a spell bounces. If it does, the method queues the REFLECTED particle on
        /// the reflector and redirects target, through the ref parameter, to
        /// AITactition.ChooseRandomEnemyTarget(target). It also deals with a null target, whether
        /// passed in or produced by the redirect: a single-target cast queues a
        /// UICancelActionTriggerEvent and the method returns false. Callers still check target for
        /// null after the call.
        /// </summary>
        private static bool Reflected(Spell spell,
                                      int targetCount,
                                      Actor attacker,
                                      ref Actor target)
        {
            bool reflected = false;
            // All three conditions are needed; a non-reflectable spell, a missing target or a
            // target without reflect status leaves target unchanged.
            if (spell.Reflectable &&
                target != null &&
                target.GetStatus().HasReflect)
            {
                reflected = true;
                // The particle is queued on the reflecting actor before target is overwritten, so
                // it plays where the spell was stopped.
                TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(ParticleType.REFLECTED, target));
                target = AITactition.ChooseRandomEnemyTarget(target);            
            }

            // The cancel event is queued here only for single-target casts; with more targets this
            // method queues nothing for the null case and just returns false.
            if (target == null)
            {
                if (targetCount == 1)
                {
                    EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                }
                return false;
            }

            return reflected;
        }
    }
}
