/*
 * Battle command handlers that share one signature of attacker, target and a supplement object;
 * each path ends by queueing a UICancelActionTriggerEvent for the attacker. The steal command
 * retargets away from a dead or non-monster target and rolls for success. It then rolls for a rare
 * or common item, adds that item to the player's inventory and marks the monster as robbed.
 */
using System;
using Microsoft.Xna.Framework;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.Events;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Tasklets.Tasks;
using LootGrinder.Utility;

namespace LootGrinder.Logic.Battles.Formulas {
    public static class FormulaCommand {
        public static void FormulaNoOp(Actor attacker, Actor target, object supplement) {
            // Does nothing except end the attacker's action, using the same event the other paths
            // send.
            EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
        }

        public static void FormulaSteal(Actor attacker, Actor target, object supplement) {
            // The cast requires the attacker to be a HeroActor and throws InvalidCastException
            // otherwise.
            HeroActor hero = (HeroActor)attacker;

            if((target is MonsterActor && target.GetAttributeMonster().IsDead)||
                !(target is MonsterActor)) {
                target = AITactition.ChooseEnemyTarget(attacker);
            }

            if(target == null) {
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }

            MonsterActor monster = (target as MonsterActor);
            // A monster that was already robbed, or that has neither steal name set, ends the
            // action without a roll and without changing Robbed.
            if(monster.Robbed || (String.IsNullOrEmpty(monster.Monster.StealRare) && String.IsNullOrEmpty(monster.Monster.StealCommon))) {
                TaskletManager.Instance.AddTasklet(new TaskletDialog("Nothing to Steal!"));
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }

            // 40% of success
            short initialRoll = 40;
            short roll = (short)UtilityMath.RandomInt(0, 99);
            // A roll of 40 or more fails and leaves Robbed unset, so the player can try again.
            if(roll >= initialRoll) {
                TaskletManager.Instance.AddTasklet(new TaskletDialog("Couldn't Steal!"));
                EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                return;
            }

            // Handle success
            short itemRoll = (short)UtilityMath.RandomInt(0, 255);
            if(itemRoll < 10) { // 10/256 rare steal ~ 4%
                // If the rare item cannot be resolved, the common one is given instead. If neither
                // resolves, the steal still counts and Robbed is set.
                Item item = ItemTypes.GetItem(monster.Monster.StealRare);
                if(item == null) {
                    item = ItemTypes.GetItem(monster.Monster.StealCommon);
                    if(item != null) {
                        TaskletManager.Instance.AddTasklet(new TaskletDialog("Stole " + item.Name));
                        Player.Instance.Inventory.AddItem(item);
                    }
                    else {
                        TaskletManager.Instance.AddTasklet(new TaskletDialog("Nothing to Steal!"));
                    }
                }
                else {
                    TaskletManager.Instance.AddTasklet(new TaskletDialog("Stole " + item.Name));
                    Player.Instance.Inventory.AddItem(item);
                }
            } else {
                Item item = ItemTypes.GetItem(monster.Monster.StealCommon);
                if(item == null) {
                    // A missing common item with a rare one present counts as a failed attempt. It
                    // returns before Robbed is set, so the rare item stays available to later
                    // tries.
                    if(ItemTypes.GetItem(monster.Monster.StealRare) != null) {
                        TaskletManager.Instance.AddTasklet(new TaskletDialog("Couldn't Steal!"));
                        EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
                        return;
                    }
                    else {
                        TaskletManager.Instance.AddTasklet(new TaskletDialog("Nothing to Steal!"));
                    }
                }
                else {
                    TaskletManager.Instance.AddTasklet(new TaskletDialog("Stole " + item.Name));
                    Player.Instance.Inventory.AddItem(item);
                }
            }

            monster.Robbed = true;
            EventManager.Instance.QueueEvent(new UICancelActionTriggerEvent(attacker));
        }
    }
}
