/*
 * Works out and stages the result of a hero's weapon attack. There is one public method per weapon
 * family, each taking (attacker, target, supplement), with attacker cast to HeroActor and
 * supplement cast to Weapon. Each method follows the same steps: replace a dead target through
 * AITactition or cancel the action, roll to hit, then build an attack power, a stat-and-level
 * multiplier and a defense value. AttackCalculator and status flags adjust those three, and they
 * become a negative damage number whose size is capped at 9999. Damage is not applied here; it is
 * queued on TaskletManager as sounds, particles, MISS text and a points bounce. Most methods end
 * with CastCommandSpell, which may chain a spell attached to the weapon, while FormulaCommand
 * passes a successful roll to FormulaMagic.FormulaHeal.
 */
using System;
using System.Collections.Generic;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Events;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Tasklets.Tasks;
using LootGrinder.Graphics.Effects;
using LootGrinder.Utility;

namespace LootGrinder.Logic.Battles.Formulas
{
    /// <summary>
    /// Every formula casts attacker to HeroActor and supplement to Weapon, so a monster attacker or
    /// a supplement of another type makes the cast throw InvalidCastException before any work is
    /// done.
    /// </summary>
    public static class FormulaWeapon
    {
        //Weapons
        public static void FormulaFists(Actor attacker, Actor target, object supplement)
        {
            // source is the hero view of the attacker; in this formula it is read only for Level,
            // while the other formulas also read its attributes and equipment.
            HeroActor source = (HeroActor)attacker;
            bool targetIsMonster = (target is MonsterActor);
            Weapon weapon = (Weapon)supplement;
            // The chosen target may have died earlier in the turn. Liveness is read from the
            // monster or hero attribute set, matching the actor's kind, and a dead target is
            // replaced by whatever AITactition.ChooseEnemyTarget picks for this attacker.
            if ((targetIsMonster && target.GetAttributeMonster().IsDead)
                || (!targetIsMonster && target.GetAttributeHero().IsDead))
            {
                target = AITactition.ChooseEnemyTarget(attacker);
            }
            // Recomputed because the replacement can be a different kind of actor from the
            // original target. Every later branch on targetIsMonster has to match the new target.
            targetIsMonster = (target is MonsterActor);
            // Checked only after retargeting, so a null result means the cancel event is queued
            // and no hit roll, sound or damage tasklet is produced.
            if (target == null)
            {
                // No targets left, cancel out.
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            // A fixed 100 is passed as the hit value. AttackCalculator.PerformPhysical decides the
            // hit from this value and the target's evasion, which comes from monster attributes or
            // from hero equipment.
            byte weaponHit = 100;
            byte targetEvasion = 0;
            if (targetIsMonster)
            {
                targetEvasion = target.GetAttributeMonster().ToEvade;
            }
            else
            {
                targetEvasion = target.GetEquipment().GetToEvade();
            }
            bool hit = AttackCalculator.PerformPhysical(attacker, target, weapon, weaponHit, targetEvasion);
            // On a miss, only a sound and white MISS text at the target's position are queued, and
            // the method returns before any damage math.
            if (!hit)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS",
                    target.GetPosition().Position,
                    Microsoft.Xna.Framework.Color.White)); //Default damage color is white. 
                return;
            }
            // Example: at Level 20 the power is 3 + RandomInt(0, 5). Below level 4, Level / 4
            // truncates to 0, so the random part is RandomInt(0, 0).
            short weaponAttackPower = (short)(3 + UtilityMath.RandomInt(0, source.Level / 4));
            // Fixed at 2, instead of the strength-and-level formula used by the weapon formulas.
            short strAndLevelMod = 2;
            short targetDefense = 0;
            if (targetIsMonster)
            {
                targetDefense = ((target) as MonsterActor).GetAttributeMonster().Defense;
            }
            else
            {
                targetDefense = ((target) as HeroActor).GetEquipment().GetDefense();
            }
            // The row modifier is clamped to at least 1, so a zero or negative result can neither
            // divide by zero nor flip the sign. A result of 2 turns the multiplier 2 into 1.
            strAndLevelMod /= (short)Math.Max(1, AttackCalculator.CalculateRowModifier(attacker, target));
            // All three values are passed by ref, so command modifiers may change any of them. The
            // status checks below run afterwards and override whatever they set.
            AttackCalculator.CalculateCommandModifiers(attacker, target, ref weaponAttackPower, ref strAndLevelMod, ref targetDefense);
            // Armor on the target halves the multiplier with integer division; for example, 5
            // becomes 2.
            if (target.GetStatus().HasArmor)
            {
                strAndLevelMod /= 2;
            }
            if (target.GetStatus().HasToad)
            {
                targetDefense = 0;
            }
            // Toad or Mini on the attacker forces power to 3, discarding the roll and any change
            // made by the command modifiers.
            if (attacker.GetStatus().HasToad || attacker.GetStatus().HasMini)
            {
                weaponAttackPower = 3;
            }
            // Runs after the Toad/Mini override and uses integer math, so a forced 3 becomes 3 * 3
            // / 2 = 4.
            if (attacker.GetStatus().HasBerserk)
            {
                weaponAttackPower = (short)(weaponAttackPower * 3 / 2);
            }

            // A roll from RandomInt(0, 99) that is below weapon.ToCritical is a critical: power
            // doubles and defense is dropped. It comes after Berserk, so both stack; power 20
            // under Berserk becomes 30, then 60.
            int critical = UtilityMath.RandomInt(0, 99);
            if (critical < weapon.ToCritical)
            {
                weaponAttackPower *= 2;
                targetDefense = 0;
                TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(ParticleType.CRITICAL, target));
            }
            // The raw product is capped at 9999 and then negated, so damage is carried as a
            // negative number. Example: power 10, defense 4 and multiplier 2 give (10 - 4) * 2 =
            // 12, stored as -12.
            short damage = (short)(Math.Min(((weaponAttackPower - targetDefense) * strAndLevelMod), 9999) * -1);
            // When defense exceeds power, the product is negative and negation makes it positive,
            // so it is clamped to 0. For example, power 3, defense 7 and multiplier 2 give -8,
            // then 8, then 0.
            if (damage > 0)
            {
                damage = 0;
            }
            // The particle, the punch sound and the negative amount for TaskletPointsBounce are
            // queued in that order, with no delay in front of the bounce.
            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(weapon.ParticleType, target));
            TaskletManager.Instance.AddTasklet(new TaskletSound("punch"));
            TaskletManager.Instance.AddTasklet(new TaskletPointsBounce(damage, true, target, Microsoft.Xna.Framework.Color.White)); //Default damage color is white.
        }

        /// <summary>
        /// Sword attack. Power is weapon.Attack plus up to an eighth of it, and the multiplier
        /// grows with level and strength. A two-handed grip doubles the multiplier, and the
        /// elemental step can still turn the hit into a miss. The damage bounce is delayed, and a
        /// weapon command spell may follow.
        /// </summary>
        public static void FormulaSwords(Actor attacker, Actor target, object supplement)
        {
            HeroActor source = (HeroActor)attacker;
            bool targetIsMonster = (target is MonsterActor);
            Weapon weapon = (Weapon)supplement;
            if ((targetIsMonster && target.GetAttributeMonster().IsDead)
                || (!targetIsMonster && target.GetAttributeHero().IsDead))
            {
                target = AITactition.ChooseEnemyTarget(attacker);
            }
            targetIsMonster = (target is MonsterActor);
            if (target == null)
            {
                // No targets left, cancel out.
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            byte weaponHit = 100;
            byte targetEvasion = 0;
            if (targetIsMonster)
            {
                targetEvasion = target.GetAttributeMonster().ToEvade;
            }
            else
            {
                targetEvasion = target.GetEquipment().GetToEvade();
            }
            bool hit = AttackCalculator.PerformPhysical(attacker, target, weapon, weaponHit, targetEvasion);
            if (!hit)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS",
                    target.GetPosition().Position,
                    Microsoft.Xna.Framework.Color.White)); //Default damage color is white. 
                return;
            }
            // Example: Attack 40 gives 40 + RandomInt(0, 5). With Attack below 8, Attack / 8 is 0,
            // so the random part is RandomInt(0, 0).
            short weaponAttackPower = (short)(weapon.Attack + UtilityMath.RandomInt(0, weapon.Attack / 8));
            // Division by 128 truncates. For example, Level 10 with strength 40 gives 400 / 128 =
            // 3, plus 2 = 5.
            short strAndLevelMod = (short)(source.Level * source.GetAttributeHero().EffectiveStrength / 128 + 2); //(Next Strength*Level/128) + 2
            short targetDefense = 0;
            if (targetIsMonster)
            {
                targetDefense = ((target) as MonsterActor).GetAttributeMonster().Defense;
            }
            else
            {
                targetDefense = ((target) as HeroActor).GetEquipment().GetDefense();
            }
            // The row divisor is applied before the command modifiers and the two-handed doubling,
            // so truncation happens early: 5 / 2 = 2, which doubles to 4 rather than back to 5.
            strAndLevelMod /= (short)Math.Max(1, AttackCalculator.CalculateRowModifier(attacker, target));
            AttackCalculator.CalculateCommandModifiers(attacker, target, ref weaponAttackPower, ref strAndLevelMod, ref targetDefense);
            // IsTwoHanded is read from the attacker's equipment. Doubling comes before the Armor
            // halving, so the two roughly cancel: 5 becomes 10, then 5 again.
            if (source.GetEquipment().IsTwoHanded())
            {
                strAndLevelMod *= 2;
            }
            if (target.GetStatus().HasArmor)
            {
                strAndLevelMod /= 2;
            }
            if (target.GetStatus().HasToad)
            {
                targetDefense = 0;
            }
            if (attacker.GetStatus().HasToad || attacker.GetStatus().HasMini)
            {
                weaponAttackPower = 3;
            }
            if (attacker.GetStatus().HasBerserk)
            {
                weaponAttackPower = (short)(weaponAttackPower * 3 / 2);
            }
            // The elemental step runs after Berserk, sees the final power and defense, and may
            // rewrite both by ref.
            AttackCalculator.CalculateElementalModifiers(attacker, target,
                weapon.AttackElement, ref weaponAttackPower, ref targetDefense);
            // A power of exactly -1 after the elemental step counts as a miss, even though
            // PerformPhysical already reported a hit. It gives the same MISS feedback and no
            // damage.
            if (weaponAttackPower == -1)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS",
                    target.GetPosition().Position,
                    Microsoft.Xna.Framework.Color.White)); //Default damage color is white. 
                return;
            }
            // min(((WPWR+rand()%(RPWR+1))-DEF)*(STR*Level/128+2)
            short damage = (short)(Math.Min(((weaponAttackPower - targetDefense) * strAndLevelMod), 9999) * -1);
            // The same clamp as in the other formulas: when defense exceeds power the result is 0,
            // never a positive value.
            if (damage > 0)
            {
                damage = 0;
            }
            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(weapon.ParticleType, target));
            // RandomInt(1, 2) is appended to the name to pick one of the sword sounds.
            TaskletManager.Instance.AddTasklet(new TaskletSound("sword" + UtilityMath.RandomInt(1, 2)));
            // The bounce is wrapped in a TaskletDelay of 500, so it is not queued directly behind
            // the particle and sound as it is in FormulaFists.
            TaskletManager.Instance.AddTasklet(new TaskletDelay(500, new TaskletPointsBounce(damage, true, target, Microsoft.Xna.Framework.Color.White))); //Default damage color is white.
            // Called only after this attack's own tasklets are queued, so any triggered spell's
            // dialog and effects are queued after them.
            CastCommandSpell(weapon, attacker, target);
        }

        /// <summary>
        /// Knife attack. Monster evasion is halved but hero evasion is not. Power adds only a small
        /// RandomInt(0, 3), and the multiplier adds an agility term to the strength term. The rest
        /// follows the sword steps, including row, two-handed and elemental handling.
        /// </summary>
        public static void FormulaKnives(Actor attacker, Actor target, object supplement)
        {
            HeroActor source = (HeroActor)attacker;
            bool targetIsMonster = (target is MonsterActor);
            Weapon weapon = (Weapon)supplement;
            if ((targetIsMonster && target.GetAttributeMonster().IsDead)
                || (!targetIsMonster && target.GetAttributeHero().IsDead))
            {
                target = AITactition.ChooseEnemyTarget(attacker);
            }
            targetIsMonster = (target is MonsterActor);
            if (target == null)
            {
                // No targets left, cancel out.
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            byte weaponHit = 100;
            byte targetEvasion = 0;
            if (targetIsMonster)
            {
                // Integer halving: ToEvade 25 becomes 12. The hero branch below keeps the full
                // equipment evasion.
                targetEvasion = (byte)(target.GetAttributeMonster().ToEvade / 2);
            }
            else
            {
                targetEvasion = target.GetEquipment().GetToEvade();
            }
            bool hit = AttackCalculator.PerformPhysical(attacker, target, weapon, weaponHit, targetEvasion);
            if (!hit)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS",
                    target.GetPosition().Position,
                    Microsoft.Xna.Framework.Color.White)); //Default damage color is white. 
                return;
            }
            // The random part does not scale with Attack; for example, Attack 30 gives 30 +
            // RandomInt(0, 3).
            short weaponAttackPower = (short)(weapon.Attack + UtilityMath.RandomInt(0, 3));
            // Each term is truncated on its own. For example, Level 16 with strength 32 and
            // agility 48 gives 512/128 = 4, 768/128 = 6, plus 2 = 10.
            short strAndLevelMod = (short)(source.Level * source.GetAttributeHero().EffectiveStrength / 128 + source.Level * source.GetAttributeHero().EffectiveAgility / 128 + 2); //(Next Strength*Level/128) + (Next Speed*Level/128) +2
            short targetDefense = 0;
            if (targetIsMonster)
            {
                targetDefense = ((target) as MonsterActor).GetAttributeMonster().Defense;
            }
            else
            {
                targetDefense = ((target) as HeroActor).GetEquipment().GetDefense();
            }
            strAndLevelMod /= (short)Math.Max(1, AttackCalculator.CalculateRowModifier(attacker, target));
            AttackCalculator.CalculateCommandModifiers(attacker, target, ref weaponAttackPower, ref strAndLevelMod, ref targetDefense);
            if (source.GetEquipment().IsTwoHanded())
            {
                strAndLevelMod *= 2;
            }
            if (target.GetStatus().HasArmor)
            {
                strAndLevelMod /= 2;
            }
            if (target.GetStatus().HasToad)
            {
                targetDefense = 0;
            }
            if (attacker.GetStatus().HasToad || attacker.GetStatus().HasMini)
            {
                weaponAttackPower = 3;
            }
            if (attacker.GetStatus().HasBerserk)
            {
                weaponAttackPower = (short)(weaponAttackPower * 3 / 2);
            }
            AttackCalculator.CalculateElementalModifiers(attacker, target,
                weapon.AttackElement, ref weaponAttackPower, ref targetDefense);
            // Same -1 rule as in swords: the elemental step can cancel a hit that PerformPhysical
            // already granted.
            if (weaponAttackPower == -1)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS",
                    target.GetPosition().Position,
                    Microsoft.Xna.Framework.Color.White)); //Default damage color is white. 
                return;
            }
            short damage = (short)(Math.Min(((weaponAttackPower - targetDefense) * strAndLevelMod), 9999) * -1);
            if (damage > 0)
            {
                damage = 0;
            }
            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(weapon.ParticleType, target));
            // RandomInt(1, 2) picks one of the dagger sounds by suffix.
            TaskletManager.Instance.AddTasklet(new TaskletSound("dagger" + UtilityMath.RandomInt(1, 2)));
            TaskletManager.Instance.AddTasklet(new TaskletDelay(500, new TaskletPointsBounce(damage, true, target, Microsoft.Xna.Framework.Color.White))); //Default damage color is white.
            CastCommandSpell(weapon, attacker, target);
        }

        /// <summary>
        /// Spear attack. Power and multiplier are like swords, but the command modifiers run before
        /// the row divisor. There is no two-handed doubling and no attack sound, while the
        /// elemental step and its -1 miss check remain.
        /// </summary>
        public static void FormulaSpears(Actor attacker, Actor target, object supplement)
        {
            HeroActor source = (HeroActor)attacker;
            bool targetIsMonster = (target is MonsterActor);
            Weapon weapon = (Weapon)supplement;
            if ((targetIsMonster && target.GetAttributeMonster().IsDead)
                || (!targetIsMonster && target.GetAttributeHero().IsDead))
            {
                target = AITactition.ChooseEnemyTarget(attacker);
            }
            targetIsMonster = (target is MonsterActor);
            if (target == null)
            {
                // No targets left, cancel out.
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            byte weaponHit = 100;
            byte targetEvasion = 0;
            if (targetIsMonster)
            {
                targetEvasion = target.GetAttributeMonster().ToEvade;
            }
            else
            {
                targetEvasion = target.GetEquipment().GetToEvade();
            }
            bool hit = AttackCalculator.PerformPhysical(attacker, target, weapon, weaponHit, targetEvasion);
            if (!hit)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS",
                    target.GetPosition().Position,
                    Microsoft.Xna.Framework.Color.White)); //Default damage color is white. 
                return;
            }
            // The division by 8 applies to the roll, not to Attack. With Attack 40 and a roll of
            // 30, the bonus is 30 / 8 = 3.
            short weaponAttackPower = (short)(weapon.Attack + UtilityMath.RandomInt(0, weapon.Attack) / 8);
            short strAndLevelMod = (short)(source.Level * source.GetAttributeHero().EffectiveStrength / 128 + 2); //(Next Strength*Level/128) + 2
            short targetDefense = 0;
            if (targetIsMonster)
            {
                targetDefense = ((target) as MonsterActor).GetAttributeMonster().Defense;
            }
            else
            {
                targetDefense = ((target) as HeroActor).GetEquipment().GetDefense();
            }
            AttackCalculator.CalculateCommandModifiers(attacker, target, ref weaponAttackPower, ref strAndLevelMod, ref targetDefense);
            // Because it comes after CalculateCommandModifiers, any change those modifiers make to
            // the multiplier is also divided by the row value.
            strAndLevelMod /= (short)Math.Max(1, AttackCalculator.CalculateRowModifier(attacker, target));
            if (target.GetStatus().HasArmor)
            {
                strAndLevelMod /= 2;
            }
            if (target.GetStatus().HasToad)
            {
                targetDefense = 0;
            }
            if (attacker.GetStatus().HasToad || attacker.GetStatus().HasMini)
            {
                weaponAttackPower = 3;
            }
            if (attacker.GetStatus().HasBerserk)
            {
                weaponAttackPower = (short)(weaponAttackPower * 3 / 2);
            }
            AttackCalculator.CalculateElementalModifiers(attacker, target,
                weapon.AttackElement, ref weaponAttackPower, ref targetDefense);
            if (weaponAttackPower == -1)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS",
                    target.GetPosition().Position,
                    Microsoft.Xna.Framework.Color.White)); //Default damage color is white. 
                return;
            }
            // min(((WPWR+rand()%(RPWR+1))-DEF)*(STR*Level/128+2)
            short damage = (short)(Math.Min(((weaponAttackPower - targetDefense) * strAndLevelMod), 9999) * -1);
            if (damage > 0)
            {
                damage = 0;
            }
            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(weapon.ParticleType, target));
            // Only the particle and the delayed bounce are queued here; unlike swords, no
            // TaskletSound is added.
            TaskletManager.Instance.AddTasklet(new TaskletDelay(500, new TaskletPointsBounce(damage, true, target, Microsoft.Xna.Framework.Color.White))); //Default damage color is white.
            CastCommandSpell(weapon, attacker, target);
        }

        /// <summary>
        /// Axe and staff attack. The hit uses weapon.ToHit, power spreads widely from half the
        /// weapon's attack upward, and only a quarter of the target's defense counts. There is no
        /// elemental step, so there is no -1 miss branch after the hit roll.
        /// </summary>
        public static void FormulaAxesStaves(Actor attacker, Actor target, object supplement)
        {
            HeroActor source = (HeroActor)attacker;
            bool targetIsMonster = (target is MonsterActor);
            Weapon weapon = (Weapon)supplement;
            if ((targetIsMonster && target.GetAttributeMonster().IsDead)
                || (!targetIsMonster && target.GetAttributeHero().IsDead))
            {
                target = AITactition.ChooseEnemyTarget(attacker);
            }
            targetIsMonster = (target is MonsterActor);
            if (target == null)
            {
                // No targets left, cancel out.
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            // Instead of the fixed 100 used by swords, the weapon's own ToHit goes to
            // PerformPhysical.
            byte weaponHit = weapon.ToHit; // To Hit is much lower for Staves
            byte targetEvasion = 0;
            if (targetIsMonster)
            {
                targetEvasion = target.GetAttributeMonster().ToEvade;
            }
            else
            {
                targetEvasion = target.GetEquipment().GetToEvade();
            }
            bool hit = AttackCalculator.PerformPhysical(attacker, target, weapon, weaponHit, targetEvasion);
            if (!hit)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS",
                    target.GetPosition().Position,
                    Microsoft.Xna.Framework.Color.White)); //Default damage color is white. 
                return;
            }
            // Example: Attack 30 gives 15 + RandomInt(0, 30), so the lowest power is half the
            // attack.
            short weaponAttackPower = (short)(weapon.Attack / 2 + UtilityMath.RandomInt(0, weapon.Attack));
            short strAndLevelMod = (short)(source.Level * source.GetAttributeHero().EffectiveStrength / 128 + 2); //(Next Strength*Level/128) + 2
            short targetDefense = 0;
            if (targetIsMonster)
            {
                // Defense is quartered with integer division: 10 becomes 2, and any defense below
                // 4 becomes 0. The hero branch quarters in the same way.
                targetDefense = (short)(((target) as MonsterActor).GetAttributeMonster().Defense / 4);
            }
            else
            {
                targetDefense = (short)(((target) as HeroActor).GetEquipment().GetDefense() / 4);
            }
            strAndLevelMod /= (short)Math.Max(1, AttackCalculator.CalculateRowModifier(attacker, target));
            // Command modifiers see the quartered defense, so any defense they add is not reduced
            // by the quarter.
            AttackCalculator.CalculateCommandModifiers(attacker, target, ref weaponAttackPower, ref strAndLevelMod, ref targetDefense);
            if (source.GetEquipment().IsTwoHanded())
            {
                strAndLevelMod *= 2;
            }
            if (target.GetStatus().HasArmor)
            {
                strAndLevelMod /= 2;
            }
            if (target.GetStatus().HasToad)
            {
                targetDefense = 0;
            }
            if (attacker.GetStatus().HasToad || attacker.GetStatus().HasMini)
            {
                weaponAttackPower = 3;
            }
            if (attacker.GetStatus().HasBerserk)
            {
                weaponAttackPower = (short)(weaponAttackPower * 3 / 2);
            }
            // min(((WPWR+rand()%(RPWR+1))-DEF)*(STR*Level/128+2)
            short damage = (short)(Math.Min(((weaponAttackPower - targetDefense) * strAndLevelMod), 9999) * -1);
            if (damage > 0)
            {
                damage = 0;
            }
            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(weapon.ParticleType, target));
            // RandomInt(1, 2) picks one of the staff sounds.
            TaskletManager.Instance.AddTasklet(new TaskletSound("staff" + UtilityMath.RandomInt(1, 2)));
            TaskletManager.Instance.AddTasklet(new TaskletDelay(500, new TaskletPointsBounce(damage, true, target, Microsoft.Xna.Framework.Color.White))); //Default damage color is white.
            CastCommandSpell(weapon, attacker, target);
        }

        /// <summary>
        /// Bow attack that may also inflict the weapon's status. Evasion is halved for monsters and
        /// heroes alike. There is no row divisor, no two-handed doubling, no elemental step and no
        /// critical roll.
        /// </summary>
        public static void FormulaBowsStatus(Actor attacker, Actor target, object supplement)
        {
            HeroActor source = (HeroActor)attacker;
            bool targetIsMonster = (target is MonsterActor);
            Weapon weapon = (Weapon)supplement;
            if ((targetIsMonster && target.GetAttributeMonster().IsDead)
                || (!targetIsMonster && target.GetAttributeHero().IsDead))
            {
                target = AITactition.ChooseEnemyTarget(attacker);
            }
            targetIsMonster = (target is MonsterActor);
            if (target == null)
            {
                // No targets left, cancel out.
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            byte weaponHit = weapon.ToHit;
            byte targetEvasion = 0;
            if (targetIsMonster)
            {
                targetEvasion = (byte)(target.GetAttributeMonster().ToEvade / 2); // Halve evasion for Bows
            }
            else
            {
                // Hero evasion is halved too, unlike the knife formula, which halves only monster
                // evasion.
                targetEvasion = (byte)(target.GetEquipment().GetToEvade() / 2);
            }
            bool hit = AttackCalculator.PerformPhysical(attacker, target, weapon, weaponHit, targetEvasion);
            if (!hit)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS",
                    target.GetPosition().Position,
                    Microsoft.Xna.Framework.Color.White)); //Default damage color is white. 
                return;
            }
            short weaponAttackPower = (short)(weapon.Attack + UtilityMath.RandomInt(0, 3));
            // The same strength-plus-agility multiplier as knives and whips; for example, Level 16
            // with strength 32 and agility 48 gives 4 + 6 + 2 = 12.
            short strAndSpeedAndLevelMod = (short)(source.Level * source.GetAttributeHero().EffectiveStrength / 128 + source.Level * source.GetAttributeHero().EffectiveAgility / 128 + 2); //(Next Strength*Level/128) + (Next Speed*Level/128) +2
            short targetDefense = 0;
            if (targetIsMonster)
            {
                targetDefense = ((target) as MonsterActor).GetAttributeMonster().Defense;
            }
            else
            {
                targetDefense = ((target) as HeroActor).GetEquipment().GetDefense();
            }
            // CalculateRowModifier is never called here, so the multiplier is not divided by a row
            // value.
            AttackCalculator.CalculateCommandModifiers(attacker, target, ref weaponAttackPower, ref strAndSpeedAndLevelMod, ref targetDefense);
            if (target.GetStatus().HasArmor)
            {
                strAndSpeedAndLevelMod /= 2;
            }
            if (target.GetStatus().HasToad)
            {
                targetDefense = 0;
            }
            if (attacker.GetStatus().HasToad || attacker.GetStatus().HasMini)
            {
                weaponAttackPower = 3;
            }
            if (attacker.GetStatus().HasBerserk)
            {
                weaponAttackPower = (short)(weaponAttackPower * 3 / 2);
            }
            short damage = (short)(Math.Min(((weaponAttackPower - targetDefense) * strAndSpeedAndLevelMod), 9999) * -1);
            if (damage > 0)
            {
                damage = 0;
            }
            // A roll from RandomInt(0, 99) below weapon.ToStatus calls InflictStatus with
            // weapon.Status and -1. The status change happens immediately, while the damage bounce
            // is only queued. It is rolled even when the damage clamped to 0.
            int chanceToStatus = UtilityMath.RandomInt(0, 99);
            if (chanceToStatus < weapon.ToStatus)
            {
                target.GetStatus().InflictStatus(weapon.Status, -1);
            }
            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(weapon.ParticleType, target));
            TaskletManager.Instance.AddTasklet(new TaskletDelay(500, new TaskletPointsBounce(damage, true, target, Microsoft.Xna.Framework.Color.White)));
            CastCommandSpell(weapon, attacker, target);
        }

        /// <summary>
        /// Bow attack with an element. The hit, power and multiplier rules match the status bow. It
        /// adds the elemental step with its -1 miss check, then a critical roll, and it inflicts no
        /// status.
        /// </summary>
        public static void FormulaBowsElemental(Actor attacker, Actor target, object supplement)
        {
            HeroActor source = (HeroActor)attacker;
            bool targetIsMonster = (target is MonsterActor);
            Weapon weapon = (Weapon)supplement;
            if ((targetIsMonster && target.GetAttributeMonster().IsDead)
                || (!targetIsMonster && target.GetAttributeHero().IsDead))
            {
                target = AITactition.ChooseEnemyTarget(attacker);
            }
            targetIsMonster = (target is MonsterActor);
            if (target == null)
            {
                // No targets left, cancel out.
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            byte weaponHit = weapon.ToHit;
            byte targetEvasion = 0;
            if (targetIsMonster)
            {
                targetEvasion = (byte)(target.GetAttributeMonster().ToEvade / 2); // Halve evasion for Bows
            }
            else
            {
                targetEvasion = (byte)(target.GetEquipment().GetToEvade() / 2);
            }
            bool hit = AttackCalculator.PerformPhysical(attacker, target, weapon, weaponHit, targetEvasion);
            if (!hit)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS",
                    target.GetPosition().Position,
                    Microsoft.Xna.Framework.Color.White)); //Default damage color is white. 
                return;
            }
            short weaponAttackPower = (short)(weapon.Attack + UtilityMath.RandomInt(0, 3));
            short strAndSpeedAndLevelMod = (short)(source.Level * source.GetAttributeHero().EffectiveStrength / 128 + source.Level * source.GetAttributeHero().EffectiveAgility / 128 + 2); //(Next Strength*Level/128) + (Next Speed*Level/128) +2
            short targetDefense = 0;
            if (targetIsMonster)
            {
                targetDefense = ((target) as MonsterActor).GetAttributeMonster().Defense;
            }
            else
            {
                targetDefense = ((target) as HeroActor).GetEquipment().GetDefense();
            }
            // As with the status bow, there is no row divisor and no two-handed doubling before
            // the status checks.
            AttackCalculator.CalculateCommandModifiers(attacker, target, ref weaponAttackPower, ref strAndSpeedAndLevelMod, ref targetDefense);
            if (target.GetStatus().HasArmor)
            {
                strAndSpeedAndLevelMod /= 2;
            }
            if (target.GetStatus().HasToad)
            {
                targetDefense = 0;
            }
            if (attacker.GetStatus().HasToad || attacker.GetStatus().HasMini)
            {
                weaponAttackPower = 3;
            }
            if (attacker.GetStatus().HasBerserk)
            {
                weaponAttackPower = (short)(weaponAttackPower * 3 / 2);
            }
            AttackCalculator.CalculateElementalModifiers(attacker, target,
                weapon.AttackElement, ref weaponAttackPower, ref targetDefense);
            if (weaponAttackPower == -1)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS",
                    target.GetPosition().Position,
                    Microsoft.Xna.Framework.Color.White)); //Default damage color is white. 
                return;
            }
            // The critical roll comes after the elemental step, so it doubles the elementally
            // adjusted power and then drops defense to 0, whatever the element did to defense.
            int critical = UtilityMath.RandomInt(0, 99);
            if (critical < weapon.ToCritical)
            {
                weaponAttackPower *= 2;
                targetDefense = 0;
                TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(ParticleType.CRITICAL, target));
            }
            short damage = (short)(Math.Min(((weaponAttackPower - targetDefense) * strAndSpeedAndLevelMod), 9999) * -1);
            if (damage > 0)
            {
                damage = 0;
            }
            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(weapon.ParticleType, target));
            TaskletManager.Instance.AddTasklet(new TaskletDelay(500, new TaskletPointsBounce(damage, true, target, Microsoft.Xna.Framework.Color.White)));
            CastCommandSpell(weapon, attacker, target);
        }

        /// <summary>
        /// Katana attack. Power, multiplier, row divisor and two-handed doubling match the sword
        /// formula. A critical roll takes the place of the elemental step, so there is no -1 miss
        /// check, and no attack sound is queued.
        /// </summary>
        public static void FormulaKatanas(Actor attacker, Actor target, object supplement)
        {
            HeroActor source = (HeroActor)attacker;
            bool targetIsMonster = (target is MonsterActor);
            Weapon weapon = (Weapon)supplement;
            if ((targetIsMonster && target.GetAttributeMonster().IsDead)
                || (!targetIsMonster && target.GetAttributeHero().IsDead))
            {
                target = AITactition.ChooseEnemyTarget(attacker);
            }
            targetIsMonster = (target is MonsterActor);
            if (target == null)
            {
                // No targets left, cancel out.
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            byte weaponHit = 100;
            byte targetEvasion = 0;
            if (targetIsMonster)
            {
                targetEvasion = target.GetAttributeMonster().ToEvade;
            }
            else
            {
                targetEvasion = target.GetEquipment().GetToEvade();
            }
            bool hit = AttackCalculator.PerformPhysical(attacker, target, weapon, weaponHit, targetEvasion);
            if (!hit)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS",
                    target.GetPosition().Position,
                    Microsoft.Xna.Framework.Color.White)); //Default damage color is white. 
                return;
            }
            // Same spread as swords: Attack 40 gives 40 + RandomInt(0, 5).
            short weaponAttackPower = (short)(weapon.Attack + UtilityMath.RandomInt(0, weapon.Attack / 8));
            short strAndLevelMod = (short)(source.Level * source.GetAttributeHero().EffectiveStrength / 128 + 2); //(Next Strength*Level/128) + 2.
            short targetDefense = 0;
            if (targetIsMonster)
            {
                targetDefense = ((target) as MonsterActor).GetAttributeMonster().Defense;
            }
            else
            {
                targetDefense = ((target) as HeroActor).GetEquipment().GetDefense();
            }
            strAndLevelMod /= (short)Math.Max(1, AttackCalculator.CalculateRowModifier(attacker, target));
            AttackCalculator.CalculateCommandModifiers(attacker, target, ref weaponAttackPower, ref strAndLevelMod, ref targetDefense);
            if (source.GetEquipment().IsTwoHanded())
            {
                strAndLevelMod *= 2;
            }
            if (target.GetStatus().HasArmor)
            {
                strAndLevelMod /= 2;
            }
            if (target.GetStatus().HasToad)
            {
                targetDefense = 0;
            }
            if (attacker.GetStatus().HasToad || attacker.GetStatus().HasMini)
            {
                weaponAttackPower = 3;
            }
            if (attacker.GetStatus().HasBerserk)
            {
                weaponAttackPower = (short)(weaponAttackPower * 3 / 2);
            }
            // The critical comes after Berserk, so both stack: power 20 under Berserk becomes 30,
            // then 60 on a critical, with defense 0.
            int critical = UtilityMath.RandomInt(0, 99);
            if (critical < weapon.ToCritical)
            {
                weaponAttackPower *= 2;
                targetDefense = 0;
                TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(ParticleType.CRITICAL, target));
            }
            // min(((WPWR+rand()%(RPWR+1))-DEF)*(STR*Level/128+2)
            short damage = (short)(Math.Min(((weaponAttackPower - targetDefense) * strAndLevelMod), 9999) * -1);
            if (damage > 0)
            {
                damage = 0;
            }
            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(weapon.ParticleType, target));
            TaskletManager.Instance.AddTasklet(new TaskletDelay(500, new TaskletPointsBounce(damage, true, target, Microsoft.Xna.Framework.Color.White))); //Default damage color is white.
            CastCommandSpell(weapon, attacker, target);
        }

        /// <summary>
        /// Whip attack. It uses weapon.ToHit with unhalved evasion, a small random power and a
        /// strength-plus-agility multiplier. There is no row divisor, no two-handed doubling, and
        /// no elemental or critical step.
        /// </summary>
        public static void FormulaWhips(Actor attacker, Actor target, object supplement)
        {
            HeroActor source = (HeroActor)attacker;
            bool targetIsMonster = (target is MonsterActor);
            Weapon weapon = (Weapon)supplement;
            if ((targetIsMonster && target.GetAttributeMonster().IsDead)
                || (!targetIsMonster && target.GetAttributeHero().IsDead))
            {
                target = AITactition.ChooseEnemyTarget(attacker);
            }
            targetIsMonster = (target is MonsterActor);
            if (target == null)
            {
                // No targets left, cancel out.
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            byte weaponHit = weapon.ToHit; // To Hit is much higher for Whips
            byte targetEvasion = 0;
            if (targetIsMonster)
            {
                targetEvasion = target.GetAttributeMonster().ToEvade;
            }
            else
            {
                targetEvasion = target.GetEquipment().GetToEvade();
            }
            bool hit = AttackCalculator.PerformPhysical(attacker, target, weapon, weaponHit, targetEvasion);
            if (!hit)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS",
                    target.GetPosition().Position,
                    Microsoft.Xna.Framework.Color.White)); //Default damage color is white. 
                return;
            }
            // As with knives and bows, the random part is RandomInt(0, 3) regardless of Attack.
            short weaponAttackPower = (short)(weapon.Attack + UtilityMath.RandomInt(0, 3));
            short strAndSpeedAndLevelMod = (short)(source.Level * source.GetAttributeHero().EffectiveStrength / 128 + source.Level * source.GetAttributeHero().EffectiveAgility / 128 + 2); //(Next Strength*Level/128) + (Next Speed*Level/128) +2
            short targetDefense = 0;
            if (targetIsMonster)
            {
                targetDefense = ((target) as MonsterActor).GetAttributeMonster().Defense;
            }
            else
            {
                targetDefense = ((target) as HeroActor).GetEquipment().GetDefense();
            }
            // Command modifiers are the only AttackCalculator adjustment here; the multiplier is
            // never divided by CalculateRowModifier.
            AttackCalculator.CalculateCommandModifiers(attacker, target, ref weaponAttackPower, ref strAndSpeedAndLevelMod, ref targetDefense);
            if (target.GetStatus().HasArmor)
            {
                strAndSpeedAndLevelMod /= 2;
            }
            if (target.GetStatus().HasToad)
            {
                targetDefense = 0;
            }
            if (attacker.GetStatus().HasToad || attacker.GetStatus().HasMini)
            {
                weaponAttackPower = 3;
            }
            if (attacker.GetStatus().HasBerserk)
            {
                weaponAttackPower = (short)(weaponAttackPower * 3 / 2);
            }
            short damage = (short)(Math.Min(((weaponAttackPower - targetDefense) * strAndSpeedAndLevelMod), 9999) * -1);
            if (damage > 0)
            {
                damage = 0;
            }
            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(weapon.ParticleType, target));
            TaskletManager.Instance.AddTasklet(new TaskletDelay(500, new TaskletPointsBounce(damage, true, target, Microsoft.Xna.Framework.Color.White)));
            CastCommandSpell(weapon, attacker, target);
        }

        /// <summary>
        /// Bell attack, resolved on magical stats. There is no hit roll. Power and multiplier use
        /// magic and agility, and the target's magic defense applies. Aegis rather than Armor
        /// halves the multiplier. Neither the AttackCalculator modifiers nor the attacker's Toad,
        /// Mini or Berserk affect the result.
        /// </summary>
        public static void FormulaBells(Actor attacker, Actor target, object supplement)
        {
            HeroActor source = (HeroActor)attacker;
            bool targetIsMonster = (target is MonsterActor);
            Weapon weapon = (Weapon)supplement;
            if ((targetIsMonster && target.GetAttributeMonster().IsDead)
                || (!targetIsMonster && target.GetAttributeHero().IsDead))
            {
                target = AITactition.ChooseEnemyTarget(attacker);
            }
            targetIsMonster = (target is MonsterActor);
            if (target == null)
            {
                // No targets left, cancel out.
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            // Bells do not Miss
            short weaponAttackPower = (short)(weapon.Attack / 2 + UtilityMath.RandomInt(0, weapon.Attack / 2));
            // Example: Attack 20 gives power 10 + RandomInt(0, 10). Level 16 with magic 48 and
            // agility 32 gives 768/128 = 6, plus 512/128 = 4, plus 2 = 10.
            short magAndSpeedAndLevelMod = (short)(source.Level * source.GetAttributeHero().EffectiveMagic / 128 + source.Level * source.GetAttributeHero().EffectiveAgility / 128 + 2);
            short targetDefense = 0;
            if (targetIsMonster)
            {
                // Magic defense is subtracted from power in place of physical defense, for both
                // target kinds.
                targetDefense = ((target) as MonsterActor).GetAttributeMonster().MagicDefense;
            }
            else
            {
                targetDefense = ((target) as HeroActor).GetEquipment().GetMagicDefense();
            }
            // Aegis halves the multiplier, so 10 becomes 5. Armor on the target has no effect on
            // bells.
            if (target.GetStatus().HasAegis)
            {
                magAndSpeedAndLevelMod /= 2;
            }
            // Toad on the target still drops its magic defense to 0.
            if (target.GetStatus().HasToad)
            {
                targetDefense = 0;
            }
            // min(((WPWR+rand()%(RPWR+1))-DEF)*(MAG*Level/128+Speed*Level/128+2)
            short damage = (short)(Math.Min(((weaponAttackPower - targetDefense) * magAndSpeedAndLevelMod), 9999) * -1);
            if (damage > 0)
            {
                damage = 0;
            }
            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(weapon.ParticleType, target));
            TaskletManager.Instance.AddTasklet(new TaskletDelay(500, new TaskletPointsBounce(damage, true, target, Microsoft.Xna.Framework.Color.White)));
            CastCommandSpell(weapon, attacker, target);
        }

        /// <summary>
        /// Long-reach attack. Power spread and quartered defense match axes and staves, and the hit
        /// uses weapon.ToHit. No row divisor is applied, and there is no elemental step.
        /// </summary>
        public static void FormulaLongReach(Actor attacker, Actor target, object supplement)
        {
            HeroActor source = (HeroActor)attacker;
            bool targetIsMonster = (target is MonsterActor);
            Weapon weapon = (Weapon)supplement;
            if ((targetIsMonster && target.GetAttributeMonster().IsDead)
                || (!targetIsMonster && target.GetAttributeHero().IsDead))
            {
                target = AITactition.ChooseEnemyTarget(attacker);
            }
            targetIsMonster = (target is MonsterActor);
            if (target == null)
            {
                // No targets left, cancel out.
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            byte weaponHit = weapon.ToHit;
            byte targetEvasion = 0;
            if (targetIsMonster)
            {
                targetEvasion = target.GetAttributeMonster().ToEvade;
            }
            else
            {
                targetEvasion = target.GetEquipment().GetToEvade();
            }
            bool hit = AttackCalculator.PerformPhysical(attacker, target, weapon, weaponHit, targetEvasion);
            if (!hit)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS",
                    target.GetPosition().Position,
                    Microsoft.Xna.Framework.Color.White)); //Default damage color is white. 
                return;
            }
            // Example: Attack 30 gives 15 + RandomInt(0, 30).
            short weaponAttackPower = (short)(weapon.Attack / 2 + UtilityMath.RandomInt(0, weapon.Attack));
            short strAndLevelMod = (short)(source.Level * source.GetAttributeHero().EffectiveStrength / 128 + 2); //(Next Strength*Level/128) + 2
            short targetDefense = 0;
            if (targetIsMonster)
            {
                targetDefense = (short)(((target) as MonsterActor).GetAttributeMonster().Defense / 4);
            }
            else
            {
                targetDefense = (short)(((target) as HeroActor).GetEquipment().GetDefense() / 4);
            }
            // Command modifiers and two-handed doubling still apply; only the CalculateRowModifier
            // step is absent.
            AttackCalculator.CalculateCommandModifiers(attacker, target, ref weaponAttackPower, ref strAndLevelMod, ref targetDefense);
            if (source.GetEquipment().IsTwoHanded())
            {
                strAndLevelMod *= 2;
            }
            if (target.GetStatus().HasArmor)
            {
                strAndLevelMod /= 2;
            }
            if (target.GetStatus().HasToad)
            {
                targetDefense = 0;
            }
            if (attacker.GetStatus().HasToad || attacker.GetStatus().HasMini)
            {
                weaponAttackPower = 3;
            }
            if (attacker.GetStatus().HasBerserk)
            {
                weaponAttackPower = (short)(weaponAttackPower * 3 / 2);
            }
            // min(((WPWR+rand()%(RPWR+1))-DEF)*(STR*Level/128+2)
            short damage = (short)(Math.Min(((weaponAttackPower - targetDefense) * strAndLevelMod), 9999) * -1);
            if (damage > 0)
            {
                damage = 0;
            }
            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(weapon.ParticleType, target));
            TaskletManager.Instance.AddTasklet(new TaskletDelay(500, new TaskletPointsBounce(damage, true, target, Microsoft.Xna.Framework.Color.White)));
            CastCommandSpell(weapon, attacker, target);
        }

        /// <summary>
        /// Rod attack. Hit and evasion are rolled here, not in PerformPhysical, and use magic
        /// evasion. Damage uses magic, magic defense and the elemental step. No command or row
        /// modifiers and no attacker status checks apply.
        /// </summary>
        public static void FormulaRods(Actor attacker, Actor target, object supplement)
        {
            HeroActor source = (HeroActor)attacker;
            bool targetIsMonster = (target is MonsterActor);
            Weapon weapon = (Weapon)supplement;
            if ((targetIsMonster && target.GetAttributeMonster().IsDead)
                || (!targetIsMonster && target.GetAttributeHero().IsDead))
            {
                target = AITactition.ChooseEnemyTarget(attacker);
            }
            targetIsMonster = (target is MonsterActor);
            if (target == null)
            {
                // No targets left, cancel out.
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            // ToHit is used as a threshold for the direct roll below instead of being passed to
            // PerformPhysical.
            byte weaponHit = weapon.ToHit; // This is a little lower for Rods
            byte targetEvasion = 0;
            if (targetIsMonster)
            {
                // Magic evasion, not physical evasion, is used for both monster and hero targets.
                targetEvasion = target.GetAttributeMonster().ToEvadeMagic;
            }
            else
            {
                targetEvasion = target.GetEquipment().GetToMagicEvade();
            }
            // Aegis halves the hit value; for example, 90 becomes 45, so the first roll fails more
            // often.
            if (target.GetStatus().HasAegis)
            {
                weaponHit /= 2;
            }
            // Toad sets evasion to 0. Since accuracyChance is a byte it is never below 0, so the
            // second roll can then never evade.
            if (target.GetStatus().HasToad)
            {
                targetEvasion = 0;
            }
            // First roll: a value at or above weaponHit misses, so a higher ToHit gives fewer
            // misses.
            byte hitChance = (byte)UtilityMath.RandomInt(0, 99);
            if (hitChance >= weaponHit)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS",
                    target.GetPosition().Position,
                    Microsoft.Xna.Framework.Color.White)); //Default damage color is white. 
                return;
            }
            // Second, independent roll: a value below targetEvasion counts as an evasion. Both
            // rolls must pass before any damage is worked out.
            byte accuracyChance = (byte)UtilityMath.RandomInt(0, 99);
            if (accuracyChance < targetEvasion)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS",
                    target.GetPosition().Position,
                    Microsoft.Xna.Framework.Color.White)); //Default damage color is white. 
                return;
            }
            // Power has no fixed base; it is a roll from RandomInt(0, Attack) doubled. A roll of
            // 12 gives 24, and a roll of 0 gives 0.
            short weaponAttackPower = (short)(UtilityMath.RandomInt(0, weapon.Attack) * 2);
            // Example: Level 20 with magic 64 gives 1280/256 = 5, plus 2 = 7.
            short magAndLevelMod = (short)(source.Level * source.GetAttributeHero().EffectiveMagic / 256 + 2); //(Next Magic/2*Level/128) + 2
            short targetDefense = 0;
            if (targetIsMonster)
            {
                targetDefense = ((target) as MonsterActor).GetAttributeMonster().MagicDefense;
            }
            else
            {
                targetDefense = ((target) as HeroActor).GetEquipment().GetMagicDefense();
            }
            // Armor, not Aegis, halves this multiplier; Aegis has already halved the hit value
            // above.
            if (target.GetStatus().HasArmor)
            {
                magAndLevelMod /= 2;
            }
            if (target.GetStatus().HasToad)
            {
                targetDefense = 0;
            }
            // The elemental step can still turn the attack into a miss through the -1 check below,
            // even after both hit rolls succeeded.
            AttackCalculator.CalculateElementalModifiers(attacker, target,
                weapon.AttackElement, ref weaponAttackPower, ref targetDefense);
            if (weaponAttackPower == -1)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS",
                    target.GetPosition().Position,
                    Microsoft.Xna.Framework.Color.White)); //Default damage color is white. 
                return;
            }
            // min(((WPWR+rand()%(RPWR+1))-DEF)*(MAG*Level/256+2)
            short damage = (short)(Math.Min(((weaponAttackPower - targetDefense) * magAndLevelMod), 9999) * -1);
            if (damage > 0)
            {
                damage = 0;
            }
            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(weapon.ParticleType, target));
            // RandomInt(1, 2) picks one of the rod sounds.
            TaskletManager.Instance.AddTasklet(new TaskletSound("rod" + UtilityMath.RandomInt(1, 2)));
            TaskletManager.Instance.AddTasklet(new TaskletDelay(500, new TaskletPointsBounce(damage, true, target, Microsoft.Xna.Framework.Color.White))); //Default damage color is white.
            CastCommandSpell(weapon, attacker, target);
        }

        /// <summary>
        /// Rune attack. It swings like an axe, with quartered defense, row divisor and two-handed
        /// doubling. When the hero has enough magic points it spends weapon.MagicPointCost to add
        /// RuneBonus to power and a magic term to the multiplier.
        /// </summary>
        public static void FormulaRune(Actor attacker, Actor target, object supplement)
        {
            HeroActor source = (HeroActor)attacker;
            bool targetIsMonster = (target is MonsterActor);
            Weapon weapon = (Weapon)supplement;
            if ((targetIsMonster && target.GetAttributeMonster().IsDead)
                || (!targetIsMonster && target.GetAttributeHero().IsDead))
            {
                target = AITactition.ChooseEnemyTarget(attacker);
            }
            targetIsMonster = (target is MonsterActor);
            if (target == null)
            {
                // No targets left, cancel out.
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            byte weaponHit = weapon.ToHit;
            byte targetEvasion = 0;
            if (targetIsMonster)
            {
                targetEvasion = target.GetAttributeMonster().ToEvade;
            }
            else
            {
                targetEvasion = target.GetEquipment().GetToEvade();
            }
            bool hit = AttackCalculator.PerformPhysical(attacker, target, weapon, weaponHit, targetEvasion);
            if (!hit)
            {
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS",
                    target.GetPosition().Position,
                    Microsoft.Xna.Framework.Color.White)); //Default damage color is white. 
                return;
            }
            // Example: Attack 30 gives 15 + RandomInt(0, 30) before any rune bonus.
            short weaponAttackPower = (short)(weapon.Attack / 2 + UtilityMath.RandomInt(0, weapon.Attack));
            short strAndLevelMod = (short)(source.Level * source.GetAttributeHero().EffectiveStrength / 128 + 2); //(Next Strength*Level/128) + 2
            short targetDefense = 0;
            if (targetIsMonster)
            {
                targetDefense = (short)(((target) as MonsterActor).GetAttributeMonster().Defense / 4);
            }
            else
            {
                targetDefense = (short)(((target) as HeroActor).GetEquipment().GetDefense() / 4);
            }
            // Uses >=, so having exactly the cost is enough. With too little MP the attack goes
            // ahead unboosted and nothing is spent.
            if (source.GetAttributeHero().CurrentMagicPoints >= weapon.MagicPointCost)
            {
                // The cost is passed negated, so the hero's MP drops by MagicPointCost before the
                // damage is known.
                source.GetAttributeHero().ChangeMagicPoints((short)-weapon.MagicPointCost);
                weaponAttackPower += weapon.RuneBonus;
                // Example: Level 16 with magic 40 adds 640/128 = 5 to the multiplier. The boost
                // comes before the row divisor, command modifiers and two-handed doubling, so
                // those also act on the boosted values.
                strAndLevelMod += (short)(source.Level * source.GetAttributeHero().EffectiveMagic / 128);
            }
            strAndLevelMod /= (short)Math.Max(1, AttackCalculator.CalculateRowModifier(attacker, target));
            AttackCalculator.CalculateCommandModifiers(attacker, target, ref weaponAttackPower, ref strAndLevelMod, ref targetDefense);
            if (source.GetEquipment().IsTwoHanded())
            {
                strAndLevelMod *= 2;
            }
            if (target.GetStatus().HasArmor)
            {
                strAndLevelMod /= 2;
            }
            if (target.GetStatus().HasToad)
            {
                targetDefense = 0;
            }
            // A Toad or Mini attacker has power forced to 3 here, which drops the RuneBonus even
            // though the MP was already spent.
            if (attacker.GetStatus().HasToad || attacker.GetStatus().HasMini)
            {
                weaponAttackPower = 3;
            }
            if (attacker.GetStatus().HasBerserk)
            {
                weaponAttackPower = (short)(weaponAttackPower * 3 / 2);
            }
            short damage = (short)(Math.Min(((weaponAttackPower - targetDefense) * strAndLevelMod), 9999) * -1);
            if (damage > 0)
            {
                damage = 0;
            }
            TaskletManager.Instance.AddTasklet(new TaskletParticleEffect(weapon.ParticleType, target));
            // Plays the sword sounds, picked by RandomInt(1, 2).
            TaskletManager.Instance.AddTasklet(new TaskletSound("sword" + UtilityMath.RandomInt(1, 2)));
            TaskletManager.Instance.AddTasklet(new TaskletDelay(500, new TaskletPointsBounce(damage, true, target, Microsoft.Xna.Framework.Color.White))); //Default damage color is white.
            CastCommandSpell(weapon, attacker, target);
        }

        /// <summary>
        /// Command-only weapon. There is no physical hit or damage. A single roll decides whether
        /// the weapon's command spell runs through FormulaMagic.FormulaHeal; otherwise MISS is
        /// shown.
        /// </summary>
        public static void FormulaCommand(Actor attacker, Actor target, object supplement)
        {
            HeroActor source = (HeroActor)attacker;
            bool targetIsMonster = (target is MonsterActor);
            Weapon weapon = (Weapon)supplement;
            if ((targetIsMonster && target.GetAttributeMonster().IsDead) 
                || (!targetIsMonster && target.GetAttributeHero().IsDead))
            {
                target = AITactition.ChooseEnemyTarget(attacker);
            }
            targetIsMonster = (target is MonsterActor);
            if (target == null)
            {
                // No targets left, cancel out.
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }
            // This roll uses RandomInt(1, 100), unlike the RandomInt(0, 99) roll in
            // CastCommandSpell; a roll below CommandChance succeeds.
            int commandHitChance = UtilityMath.RandomInt(1, 100);
            if (commandHitChance < weapon.CommandChance)
            {
                // The argument list holds the spell first and the value 1 second, the same layout
                // CastCommandSpell builds, and is handed to FormulaHeal as its supplement.
                List<object> spellArgs = new List<object>(2);
                Spell command = SpellBook.GetSpell(weapon.Command);
                if (command != null)
                {
                    spellArgs.Add(command);
                    spellArgs.Add(1);
                    // FormulaHeal is called for every command spell that is found, whatever that
                    // spell's own DamageFormula says, and it runs immediately within this call.
                    FormulaMagic.FormulaHeal(attacker, target, spellArgs);
                }
                else
                {
                    // The spell is looked up only on a successful roll, so a name that SpellBook
                    // cannot resolve throws only then, with the weapon's name in the message.
                    throw new Exception("Unhandled Weapon for FormulaCommand: " + weapon.Name);
                }
            }
            else
            {
                // On a failed roll only the miss sound and MISS text are queued; nothing about the
                // target or attacker changes.
                TaskletManager.Instance.AddTasklet(new TaskletSound("miss"));
                TaskletManager.Instance.AddTasklet(new TaskletTextBounce("MISS", target.GetPosition().Position, Microsoft.Xna.Framework.Color.White));
            }
        }

        // If a weapon has an extra ability with the weapon, and it rolls a success, it can cast the effect on the target
        private static void CastCommandSpell(Weapon weapon, Actor attacker, Actor target)
        {
            // A null or empty Command means the weapon carries no spell, so no lookup or roll
            // happens.
            if (string.IsNullOrEmpty(weapon.Command))
            {
                return;
            }
            // If GetSpell returns null the method returns without rolling, unlike FormulaCommand,
            // which throws in that case.
            Spell spell = SpellBook.GetSpell(weapon.Command);
            if (spell != null)
            {
                // A roll below weapon.CommandChance triggers the spell; otherwise nothing is
                // queued.
                int commandSuccess = UtilityMath.RandomInt(0, 99);
                if (commandSuccess < weapon.CommandChance)
                {
                    // The spell's name is queued as a dialog before the spell itself is performed.
                    TaskletManager.Instance.AddTasklet(new TaskletDialog(spell.Name));
                    List<object> spellStuff = new List<object>(2);
                    spellStuff.Add(spell);
                    spellStuff.Add(1);
                    // Unlike FormulaCommand, the spell's own DamageFormula picks the formula
                    // through DamageFormulator, with the spell and 1 as the supplement. Perform
                    // runs at once on the same attacker and on the possibly retargeted target.
                    DamageFormula formulaToPerform = DamageFormulator.GenerateFormula(spell.DamageFormula, spellStuff);
                    formulaToPerform.Perform(attacker, target);
                }
            }
        }
    }
}
