/*
 * Chooses battle targets for automatically acting actors. Each chooser returns null when the
 * battle manager is disabled. Otherwise it asks ShuffleTargets for a randomly ordered list of
 * either monsters or heroes and walks it, returning the first candidate that is not dead, not
 * stoned and, for heroes, has not run away. Charm on the acting actor flips which side counts as
 * the enemy in the two enemy choosers, while the ally choosers use the actor's own side. Null also
 * comes back when no candidate passes the filters.
 */
using System.Collections.Generic;
using LootGrinder.Utility;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.ClassComponents;
using LootGrinder.Logic.Jobs;
using LootGrinder.Logic.Jobs.Abilities;

namespace LootGrinder.Logic.Battles
{
    /// <summary>
    /// A static class that handles estimating the appropriate action depending on the users AI setup
    /// </summary>
    public static class AITactition
    {
        /// <summary>
        /// Combines a taunt preference with a preference for targets free of charm, sleep and
        /// zombie. It falls back to an afflicted target when nothing better turns up.
        /// </summary>
        public static Actor ChooseEnemyTarget(Actor attacker) {
            Actor target = null;
            Actor targetTemp = null;
            if (BattleManager.Instance.Enabled) {
                bool attackerIsHero = attacker is HeroActor;
                bool targetMonsters = false;
                bool checkTaunt = false;
                // An uncharmed hero or a charmed monster attacks monsters. An uncharmed monster or
                // a charmed hero attacks heroes, and only in that case can taunt be checked.
                if ((!attackerIsHero && attacker.GetStatus().HasCharm) || (attackerIsHero && !attacker.GetStatus().HasCharm)) {
                    targetMonsters = true;
                } else {
                    // Attack first taunt hero if RNG says so or by default look for normal target
                    checkTaunt = UtilityMath.RandomInt(0, 2) == 2;
                }

                List<Actor> actorTargets = ShuffleTargets(targetMonsters);

                if (checkTaunt) {
                    // The list holds heroes here because checkTaunt is set only when
                    // targetMonsters is false. The first taunting hero that is alive, unstoned and
                    // still present wins outright, skipping the later random preference.
                    foreach (HeroActor heroTarget in actorTargets) {
                        if (heroTarget.HasAbility(JobAbilityTypes.TAUNT)) {
                            var targetAttributes = heroTarget.GetAttributeHero();
                            if (!targetAttributes.IsDead && !heroTarget.GetStatus().HasStone && !heroTarget.RanAway) {
                                return heroTarget;
                            }
                        }
                    }
                }

                for (int i = 0; i < actorTargets.Count; i++) {
                    Actor target_ = actorTargets[i];
                    StatusComponent targetStatus = target_.GetStatus();
                    // Monsters are filtered on death and stone; heroes are also filtered on having
                    // run away.
                    if (targetMonsters) {
                        AttributesMonsterComponent targetAttributes = target_.GetAttributeMonster();
                        if (targetAttributes.IsDead || targetStatus.HasStone) {
                            continue;
                        }
                    } else {
                        AttributesHeroComponent targetAttributes = target_.GetAttributeHero();
                        if (targetAttributes.IsDead || targetStatus.HasStone || (target_ as HeroActor).RanAway) {
                            continue;
                        }
                    }

                    // When this draw comes up 1, an afflicted candidate is only set aside: the
                    // first becomes the fallback, later ones are skipped, and the loop keeps
                    // looking for an unafflicted target. Otherwise the candidate is taken even if
                    // afflicted. Example: with shuffled heroes A (sleeping) then B (healthy), a
                    // draw of 1 on A parks A and returns B.
                    bool isTargetTemp = UtilityMath.RandomInt(0, 1) == 1;
                    if (isTargetTemp) {
                        if (targetStatus.HasCharm || targetStatus.HasSleep || targetStatus.HasZombie) {
                            if (targetTemp != null) {
                                continue;
                            } else {
                                targetTemp = target_;
                                continue;
                            }
                        }
                    }

                    target = target_;
                    break;
                }
            }

            // Also reached when the loop ends without a break. targetTemp may itself be null,
            // giving no target at all.
            if (target == null) {
                target = targetTemp;
            }

            return target;
        }

        /// <summary>
        /// A hero gets the hero list and a monster the monster list, regardless of charm. The actor
        /// itself may be returned.
        /// </summary>
        public static Actor ChooseAllieTarget(Actor actor) {
            Actor target = null;
            if (BattleManager.Instance.Enabled) {
                bool actorIsHero = actor is HeroActor;
                List<Actor> actorTargets = ShuffleTargets(!actorIsHero);
                
                for (int i = 0; i < actorTargets.Count; i++) {
                    Actor target_ = actorTargets[i];
                    StatusComponent targetStatus = target_.GetStatus();
                    if (actorIsHero) {
                        AttributesHeroComponent targetAttributes = target_.GetAttributeHero();
                        if (targetAttributes.IsDead || targetStatus.HasStone) {
                            continue;
                        }

                        if ((target_ as HeroActor).RanAway) {
                            continue;
                        }
                    } else {
                        AttributesMonsterComponent targetAttributes = target_.GetAttributeMonster();
                        if (targetAttributes.IsDead || targetStatus.HasStone) {
                            continue;
                        }
                    }

                    target = target_;
                    break;
                }
            }

            return target;
        }

        public static Actor ChooseRandomTeamTarget(Actor actor) {
            Actor target = null;
            if (BattleManager.Instance.Enabled) {
                bool actorIsHero = actor is HeroActor;
                List<Actor> actorTargets = ShuffleTargets(!actorIsHero);

                for (int i = 0; i < actorTargets.Count; i++) {
                    Actor target_ = actorTargets[i];

                    // Unlike ChooseAllieTarget, the actor never picks itself, so a lone surviving
                    // actor gets null.
                    if (actor == target_) {
                        continue;
                    }

                    StatusComponent targetStatus = target_.GetStatus();
                    if (actorIsHero) {
                        AttributesHeroComponent targetAttributes = target_.GetAttributeHero();
                        if (targetAttributes.IsDead || targetStatus.HasStone) {
                            continue;
                        }

                        if ((target_ as HeroActor).RanAway) {
                            continue;
                        }
                    } else {
                        AttributesMonsterComponent targetAttributes = target_.GetAttributeMonster();
                        if (targetAttributes.IsDead || targetStatus.HasStone) {
                            continue;
                        }
                    }

                    target = target_;
                    break;
                }
            }

            return target;
        }

        /// <summary>
        /// Uses the same side selection as ChooseEnemyTarget but with no taunt check and no
        /// preference against afflicted targets; the first eligible candidate in shuffled order is
        /// taken.
        /// </summary>
        public static Actor ChooseRandomEnemyTarget(Actor attacker) {
            Actor target = null;
            if (BattleManager.Instance.Enabled) {
                bool attackerIsHero = attacker is HeroActor;
                bool targetMonsters = false;
                if ((!attackerIsHero && attacker.GetStatus().HasCharm) || (attackerIsHero && !attacker.GetStatus().HasCharm)) {
                    targetMonsters = true;
                }

                List<Actor> actorTargets = ShuffleTargets(targetMonsters);

                for (int i = 0; i < actorTargets.Count; i++) {
                    Actor target_ = actorTargets[i];
                    StatusComponent targetStatus = target_.GetStatus();

                    if (targetMonsters) {
                        AttributesMonsterComponent targetAttributes = target_.GetAttributeMonster();
                        if (targetAttributes.IsDead || targetStatus.HasStone) {
                            continue;
                        }
                    } else {
                        AttributesHeroComponent targetAttributes = target_.GetAttributeHero();
                        if (targetAttributes.IsDead || targetStatus.HasStone || (!targetMonsters && (target_ as HeroActor).RanAway)) {
                            continue;
                        }
                    }

                    target = target_;
                    break;
                }
            }

            return target;
        }

        /// <summary>
        /// This method will take all the targets of a certain type (monster or hero) and sort them
        /// into random order.
        /// </summary>
        /// <param name="targetMonsters">If true, returns monsters. Otherwise returns heroes</param>
        /// <returns>A list of randomized targets from either heroes or monsters</returns>
        private static List<Actor> ShuffleTargets(bool targetMonsters) {
            // Candidates, dead or absent ones included, are copied into a new list sized to the
            // source count. The list handed to the shuffle is therefore never the battle manager's
            // or the player's own collection, and each call feeds the shuffle a fresh random
            // double from UtilityMath.Random.
            List<Actor> actorTargets;
            if (targetMonsters) {
                actorTargets = new List<Actor>(BattleManager.Instance.Monsters.Count);
                foreach (Actor monsterTarget in BattleManager.Instance.Monsters) {
                    actorTargets.Add(monsterTarget);
                }

                actorTargets = UtilityCollection.ShuffleList<Actor>(UtilityMath.Random.NextDouble(), actorTargets);
            } else {
                actorTargets = new List<Actor>(Player.Instance.Heroes.Count);
                foreach (Actor heroTarget in Player.Instance.Heroes) {
                    actorTargets.Add(heroTarget);
                }

                actorTargets = UtilityCollection.ShuffleList<Actor>(UtilityMath.Random.NextDouble(), actorTargets);
            }


            return actorTargets;
        }
    }
}
