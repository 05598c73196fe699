/*
 * Runs one actor's battle actions as a queue of triggers. PerformHeroAction and
 * PerformMonsterAction fill the triggers list with animation, attack, tasklet, wait, ATB-reset and
 * completion steps. Update pops the head into currentTrigger and carries it out, at most one
 * trigger per call, and only while the BattleManager is enabled and not waiting. A non-blocking
 * trigger is dropped at once, while a blocking one stays current until an animation-done, cancel
 * or text-bounce tasklet event clears it through HandleEvents. Write and Read save and restore the
 * current trigger and the queue in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Battles.Actions;
using LootGrinder.Logic.Battles.Actions.HeroActions;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Events;
using LootGrinder.Logic.Items;

namespace LootGrinder.Logic.ClassComponents
{
    /// <summary>
    /// Battle-action component of an Actor; it owns the trigger queue and is driven both by Update
    /// calls and by EventManager events registered in its constructor.
    /// </summary>
    public class ActionComponent : ClassComponent
    {
        /// <summary>
        /// The trigger being carried out. While it is non-null, Update starts nothing new, so a
        /// blocking trigger holds back the rest of the queue until an event handler sets this to
        /// null.
        /// </summary>
        private IActionTrigger currentTrigger;
        /// <summary>
        /// Pending triggers in execution order; index 0 runs next. Most actions append, but the
        /// interrupt actions (blocks, HIT, RUN, VICTORY) insert at the front.
        /// </summary>
        private List<IActionTrigger> triggers = new List<IActionTrigger>();

        public override ComponentType ComponentType
        {
            get { return ComponentType.ACTION; }
        }

        /// <summary>
        /// Read-only view of the trigger being carried out, or null when the component is ready to
        /// start the next queued one.
        /// </summary>
        public IActionTrigger CurrentTrigger
        {
            get { return currentTrigger; }
        }

        /// <summary>
        /// Registers one listener for the three event types that can end a blocking trigger; every
        /// component receives every such event, so the handlers filter by actor where needed.
        /// </summary>
        public ActionComponent(Actor owner) : base(owner)
        {
            EventListener listener = new EventListener(HandleEvents);

            EventManager.Instance.AddListener(listener, EventType.ANIMATION_DONE);
            EventManager.Instance.AddListener(listener, EventType.UI_CANCEL_ACTION_TRIGGER);
            EventManager.Instance.AddListener(listener, EventType.UI_TASKLET_DONE);
        }

        /// <summary>
        /// Advances the queue by at most one trigger per call; when nothing new can start, it keeps
        /// heroes in their idle pose and starts the death animation for dead monsters.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // BattleManager.Wait, called by a WaitTrigger, sets the Waiting state, so this early
            // return is what pauses the whole trigger sequence for the wait time.
            if (!BattleManager.Instance.Enabled || BattleManager.Instance.Waiting)
            {
                return;
            }

            // A new trigger starts only when none is current, so blocking triggers serialise the
            // sequence.
            if (currentTrigger == null && triggers.Count > 0)
            {
                currentTrigger = triggers[0];
                triggers.RemoveAt(0);

                // Dispatch on the trigger's concrete type; a type not listed here is still taken
                // off the queue and only goes through the Blocking check below.
                if (currentTrigger is AnimationTrigger)
                {
                    AnimationTrigger anim = currentTrigger as AnimationTrigger;

                    // FORCE, PLAY and ENQUEUE map to the sprite's three ways of starting an
                    // animation; each wraps the trigger's animation type and helper in a new
                    // Animation.
                    switch (anim.Insertion)
                    {
                        case AnimationTrigger.AnimationInsertionType.FORCE:
                            owner.GetSprite().ForceAnimation(new Graphics.Animations.Animation(anim.Animation, anim.Helper));
                            break;
                        case AnimationTrigger.AnimationInsertionType.PLAY:
                            owner.GetSprite().PlayAnimation(new Graphics.Animations.Animation(anim.Animation, anim.Helper));
                            break;
                        case AnimationTrigger.AnimationInsertionType.ENQUEUE:
                            owner.GetSprite().EnqueueAnimation(new Graphics.Animations.Animation(anim.Animation, anim.Helper));
                            break;
                    }
                }
                else if (currentTrigger is AttackTrigger)
                {
                    // A dead attacker's attack is dropped: currentTrigger is cleared and the
                    // method returns before the Blocking check, so the next queued trigger starts
                    // on the following call.
                    if (owner.ActorType == ActorType.HERO && (owner as HeroActor).GetAttributeHero().IsDead ||
                        owner.ActorType == ActorType.MONSTER && (owner as MonsterActor).GetAttributeMonster().IsDead)
                    {
                        currentTrigger = null;
                        return;
                    }

                    (currentTrigger as AttackTrigger).Perform();
                }
                else if (currentTrigger is TaskletTrigger)
                {
                    // Hands the trigger's tasklet to the global TaskletManager; if the trigger is
                    // blocking, it stays current until HandleTaskletDone or a cancel event clears
                    // it.
                    Tasklets.TaskletManager.Instance.AddTasklet((currentTrigger as TaskletTrigger).Task);
                }
                else if (currentTrigger is WaitTrigger)
                {
                    // Puts the BattleManager into its waiting state, which stops this and every
                    // other Update at the guard above until the wait ends.
                    BattleManager.Instance.Wait((currentTrigger as WaitTrigger).WaitTime);
                }
                else if (currentTrigger is CompleteTrigger)
                {
                    // The last step of each full action sequence; it clears the BattleManager's
                    // BlockingMajor flag.
                    BattleManager.Instance.BlockingMajor = false;
                }
                else if (currentTrigger is ResetATBTrigger)
                {
                    // Restarts the owner's ATB; action sequences queue this just before their
                    // CompleteTrigger.
                    owner.GetATB().Reset();
                }

                // Non-blocking triggers are cleared at once, so the next queued trigger starts on
                // the following Update; blocking ones wait for an event handler.
                if (!currentTrigger.Blocking)
                {
                    currentTrigger = null;
                }
            }
            else
            {
                // Reached when a trigger is still current or the queue is empty; a hero is set
                // back to its idle animation on each such call.
                if (owner is HeroActor)
                {
                    (owner as HeroActor).SetIdleAnimation();
                }
                else if (owner is MonsterActor)
                {
                    // Only when the monster is dead and nothing is running: the death animation is
                    // started once and then recognised below as queued or current, so later calls
                    // add nothing.
                    if (currentTrigger == null && owner.GetAttributeMonster().IsDead)
                    {
                        if (!owner.GetSprite().IsQueued(Graphics.Animations.AnimationType.MONSTER_DEATH))
                        {
                            if (owner.GetSprite().CurrentAnimation == null || owner.GetSprite().CurrentAnimation.AnimType != Graphics.Animations.AnimationType.MONSTER_DEATH)
                            {
                                // If another animation is playing, the death animation is queued
                                // behind it rather than cutting it off; otherwise it plays at
                                // once.
                                if (owner.GetSprite().CurrentAnimation != null)
                                {
                                    owner.GetSprite().EnqueueAnimation(new Graphics.Animations.Animation(Graphics.Animations.AnimationType.MONSTER_DEATH, new Graphics.Animations.Animation.AnimationHelper()));
                                }
                                else
                                {
                                    owner.GetSprite().PlayAnimation(new Graphics.Animations.Animation(Graphics.Animations.AnimationType.MONSTER_DEATH, new Graphics.Animations.Animation.AnimationHelper()));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the current trigger as its type name followed by its own data (or UNKNOWN with no
        /// data when none is current), then the queue length and each queued trigger the same way;
        /// Read must consume the same sequence.
        /// </summary>
        public void Write(System.IO.BinaryWriter writer)
        {
            if (currentTrigger != null)
            {
                // Types are stored by enum member name, so renaming an ActionTriggerType member
                // changes what Read can parse.
                writer.Write(currentTrigger.TriggerType.ToString());
                currentTrigger.Write(writer);
            }
            else
            {
                writer.Write(ActionTriggerType.UNKNOWN.ToString());
            }

            writer.Write(triggers.Count);

            for (int i = 0; i < triggers.Count; ++i)
            {
                writer.Write(triggers[i].TriggerType.ToString());
                triggers[i].Write(writer);
            }
        }

        /// <summary>
        /// Restores state written by Write, replacing both the current trigger and the whole queue.
        /// </summary>
        public void Read(System.IO.BinaryReader reader)
        {
            String tempStr = reader.ReadString();
            // Parsing ignores case; a name that is not an ActionTriggerType member makes
            // Enum.Parse throw.
            ActionTriggerType type = (ActionTriggerType)Enum.Parse(typeof(ActionTriggerType), tempStr, true);

            // An UNKNOWN entry matches no case below and has no trigger data after it, so
            // currentTrigger stays null, matching the empty current trigger that Write recorded.
            currentTrigger = null;
            switch (type)
            {
                case ActionTriggerType.COMPLETE:
                    {
                        currentTrigger = new CompleteTrigger();
                        currentTrigger.Read(reader);
                        break;
                    }
                case ActionTriggerType.RESET_ATB:
                    {
                        currentTrigger = new ResetATBTrigger();
                        currentTrigger.Read(reader);
                        break;
                    }
                case ActionTriggerType.ANIMATION:
                    {
                        currentTrigger = new AnimationTrigger();
                        currentTrigger.Read(reader);
                        break;
                    }
                case ActionTriggerType.ATTACK:
                    {
                        currentTrigger = new AttackTrigger();
                        currentTrigger.Read(reader);
                        break;
                    }
                case ActionTriggerType.WAIT:
                    {
                        currentTrigger = new WaitTrigger();
                        currentTrigger.Read(reader);
                        break;
                    }
                case ActionTriggerType.TASKLET:
                    {
                        currentTrigger = new TaskletTrigger();
                        currentTrigger.Read(reader);
                        break;
                    }
            }

            int trigCount = reader.ReadInt32();

            // The queue is rebuilt from scratch, so anything queued before the read is discarded.
            triggers = new List<IActionTrigger>();

            for (int i = 0; i < trigCount; ++i)
            {
                IActionTrigger _t = null;

                tempStr = reader.ReadString();
                type = (ActionTriggerType)Enum.Parse(typeof(ActionTriggerType), tempStr, true);

                switch (type)
                {
                    case ActionTriggerType.COMPLETE:
                        {
                            _t = new CompleteTrigger();
                            _t.Read(reader);
                            break;
                        }
                    case ActionTriggerType.RESET_ATB:
                        {
                            _t = new ResetATBTrigger();
                            _t.Read(reader);
                            break;
                        }
                    case ActionTriggerType.ANIMATION:
                        {
                            _t = new AnimationTrigger();
                            _t.Read(reader);
                            break;
                        }
                    case ActionTriggerType.ATTACK:
                        {
                            _t = new AttackTrigger();
                            _t.Read(reader);
                            break;
                        }
                    case ActionTriggerType.WAIT:
                        {
                            _t = new WaitTrigger();
                            _t.Read(reader);
                            break;
                        }
                    case ActionTriggerType.TASKLET:
                        {
                            _t = new TaskletTrigger();
                            _t.Read(reader);
                            break;
                        }
                }

                triggers.Add(_t);
            }
        }

        /// <summary>
        /// Queues the trigger sequence for a hero action. It returns true when a turn's sequence or
        /// an interrupt was queued, and false for pose-only actions, for a dead hero and when every
        /// target was removed.
        /// </summary>
        public Boolean PerformHeroAction(HeroActionType heroActionType, List<Actor> targets)
        {
            // A dead hero queues nothing for any action type.
            if (owner.GetAttributeHero().IsDead)
            {
                return false;
            }

            switch (heroActionType)
            {
                // READY, MAGIC_READY and DEFEND append a single non-blocking forced pose and
                // return false, since they do not make up a turn.
                case HeroActionType.READY:
                    {
                        Graphics.Animations.Animation.AnimationHelper a = new Graphics.Animations.Animation.AnimationHelper();
                        a.NotBlocking = true;

                        triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.READY, a, AnimationTrigger.AnimationInsertionType.FORCE));

                        return false;
                    }
                case HeroActionType.MAGIC_READY:
                    {
                        Graphics.Animations.Animation.AnimationHelper a = new Graphics.Animations.Animation.AnimationHelper();
                        a.NotBlocking = true;

                        triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.MAGIC_READY, a, AnimationTrigger.AnimationInsertionType.FORCE));

                        return false;
                    }
                case HeroActionType.ATTACK:
                    {
                        // Drops heroes that ran away; the same list, already filtered, is what the
                        // attack triggers below receive.
                        CleanBadTargets(ref targets);

                        if (targets.Count == 0)
                        {
                            return false;
                        }

                        // Dropping the current trigger lets Update start the new sequence at once;
                        // the trigger dropped here is not re-queued.
                        currentTrigger = null;

                        triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.MOVE_FORWARD, new Graphics.Animations.Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.PLAY));

                        EquipmentComponent equip = owner.GetEquipment();
                        Weapon weapon = null;
                        Boolean right = false;
                        Boolean left = false;

                        // Dual wielding attacks with the right hand and then the left; otherwise
                        // only the primary hand attacks, the left when the right is not primary.
                        if (equip.IsDuelWielding())
                        {
                            right = true;
                            left = true;
                        }
                        else
                        {
                            // Example: a single weapon in the left hand with the right hand not
                            // primary gives right = false, left = true, so only the left-hand
                            // block below runs.
                            right = equip.IsRightHandPrimary();

                            if (!right)
                            {
                                left = true;
                            }
                        }

                        // A hand holding something other than a Weapon is skipped, so it adds
                        // neither a swing animation nor an AttackTrigger.
                        if (right)
                        {
                            weapon = equip.RightHand as Weapon;

                            if (weapon != null)
                            {
                                Graphics.Animations.Animation.AnimationHelper a = new Graphics.Animations.Animation.AnimationHelper();
                                a.Item = weapon;
                                // The right-hand item is drawn behind the body and the left-hand
                                // one in front.
                                a.ItemBehind = true;

                                // Each weapon category maps to a swing, punch, thrust or jab
                                // animation; the EMPTY category gives the punch variants.
                                switch (weapon.WeaponCat)
                                {
                                    case Weapon.WeaponType.AXE:
                                    case Weapon.WeaponType.BELL:
                                    case Weapon.WeaponType.DAGGER:
                                    case Weapon.WeaponType.HAMMER:
                                    case Weapon.WeaponType.KATANA:
                                    case Weapon.WeaponType.ROD:
                                    case Weapon.WeaponType.STAFF:
                                    case Weapon.WeaponType.SWORD:
                                        {
                                            triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.ATTACK_SWING_RIGHT, a, AnimationTrigger.AnimationInsertionType.ENQUEUE));

                                            break;
                                        }
                                    case Weapon.WeaponType.EMPTY:
                                        {
                                            triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.ATTACK_PUNCH_RIGHT, a, AnimationTrigger.AnimationInsertionType.ENQUEUE));

                                            break;
                                        }
                                    case Weapon.WeaponType.BOW:
                                        {
                                            triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.ATTACK_THRUST, a, AnimationTrigger.AnimationInsertionType.ENQUEUE));

                                            break;
                                        }
                                    case Weapon.WeaponType.SPEAR:
                                    case Weapon.WeaponType.WHIP:
                                    case Weapon.WeaponType.HARP:
                                        {
                                            triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.ATTACK_JAB, a, AnimationTrigger.AnimationInsertionType.ENQUEUE));

                                            break;
                                        }
                                    // A weapon category missing from this switch throws while the
                                    // sequence is being built, so adding a WeaponType needs a case
                                    // in both hand switches.
                                    default: throw new NotImplementedException("Don't know how to handle the animation of " + weapon.WeaponCat);
                                }

                                // Each hand's AttackTrigger follows its swing animation; dual
                                // wielding a sword and a dagger gives MOVE_FORWARD, SWING_RIGHT,
                                // sword attack, SWING_LEFT, dagger attack, MOVE_BACKWARD,
                                // ResetATB, Complete.
                                triggers.Add(new AttackTrigger(weapon.DamageFormula, owner, targets, weapon));
                            }
                        }

                        // Same mapping as the right hand, with the left-hand swing and punch
                        // animations and the item drawn in front.
                        if (left)
                        {
                            weapon = equip.LeftHand as Weapon;

                            if (weapon != null)
                            {
                                Graphics.Animations.Animation.AnimationHelper a = new Graphics.Animations.Animation.AnimationHelper();
                                a.Item = weapon;
                                a.ItemBehind = false;

                                switch (weapon.WeaponCat)
                                {
                                    case Weapon.WeaponType.AXE:
                                    case Weapon.WeaponType.BELL:
                                    case Weapon.WeaponType.DAGGER:
                                    case Weapon.WeaponType.HAMMER:
                                    case Weapon.WeaponType.KATANA:
                                    case Weapon.WeaponType.ROD:
                                    case Weapon.WeaponType.STAFF:
                                    case Weapon.WeaponType.SWORD:
                                        {
                                            triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.ATTACK_SWING_LEFT, a, AnimationTrigger.AnimationInsertionType.ENQUEUE));

                                            break;
                                        }
                                    case Weapon.WeaponType.EMPTY:
                                        {
                                            triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.ATTACK_PUNCH_LEFT, a, AnimationTrigger.AnimationInsertionType.ENQUEUE));

                                            break;
                                        }
                                    case Weapon.WeaponType.BOW:
                                        {
                                            triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.ATTACK_THRUST, a, AnimationTrigger.AnimationInsertionType.ENQUEUE));

                                            break;
                                        }
                                    case Weapon.WeaponType.SPEAR:
                                    case Weapon.WeaponType.WHIP:
                                    case Weapon.WeaponType.HARP:
                                        {
                                            triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.ATTACK_JAB, a, AnimationTrigger.AnimationInsertionType.ENQUEUE));

                                            break;
                                        }
                                    default: throw new NotImplementedException("Don't know how to handle the animation of " + weapon.WeaponCat);
                                }

                                triggers.Add(new AttackTrigger(weapon.DamageFormula, owner, targets, weapon));
                            }
                        }

                        // Every full turn ends with the same three steps: step back, reset the
                        // ATB, and mark the action complete.
                        triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.MOVE_BACKWARD, new Graphics.Animations.Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.ENQUEUE));
                        triggers.Add(new ResetATBTrigger());
                        triggers.Add(new CompleteTrigger());

                        return true;
                    }
                case HeroActionType.CAST:
                    {
                        // The spell is looked up from the hero's CurrentCastOrUse, and a missing
                        // spell throws, since nothing sensible can be queued for it.
                        CleanBadTargets(ref targets);

                        if (targets.Count == 0)
                        {
                            return false;
                        }

                        Spells.Spell spell = Spells.SpellBook.GetSpell((owner as HeroActor).CurrentCastOrUse);

                        if (spell == null)
                        {
                            throw new Exception("No Spell found to cast: " + (owner as HeroActor).CurrentCastOrUse + "!");
                        }

                        // The cast particle comes from whichever ability slot is the hero's
                        // current action; for any other action it stays UNKNOWN.
                        Graphics.Effects.ParticleType particleType = Graphics.Effects.ParticleType.UNKNOWN;

                        // The cast assumes the ability in that slot implements ISpellCaster.
                        if ((owner as HeroActor).CurrentAction == HeroBattleTypes.ABILITY1)
                        {
                            particleType = ((owner as HeroActor).Ability1 as Logic.Jobs.Abilities.ISpellCaster).OnCastParticleType;
                        }

                        if ((owner as HeroActor).CurrentAction == HeroBattleTypes.ABILITY2)
                        {
                            particleType = ((owner as HeroActor).Ability2 as Logic.Jobs.Abilities.ISpellCaster).OnCastParticleType;
                        }

                        // Silence and too little MP both still play the cast motion and particle,
                        // followed by a dialog and a longer wait (1500 against 800 for a
                        // successful cast), but they queue no attack.
                        currentTrigger = null;

                        triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.MOVE_FORWARD, new Graphics.Animations.Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.PLAY));

                        // Silence is checked before MP, so a silenced hero keeps their magic
                        // points.
                        if (owner.GetStatus().HasSilence)
                        {
                            triggers.Add(new TaskletTrigger(new Tasklets.Tasks.TaskletDialog(owner.Name + " is Silenced!")));
                            triggers.Add(new TaskletTrigger(new Tasklets.Tasks.TaskletParticleEffect(particleType, owner)));
                            triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.CAST_USE, new Graphics.Animations.Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.ENQUEUE));
                            triggers.Add(new WaitTrigger(1500));
                        }
                        else if (owner.GetAttributeHero().CurrentMagicPoints - spell.MPCost >= 0)
                        {
                            // MP is deducted when the sequence is queued, not when the attack
                            // lands. Example: 10 MP and a cost of 10 gives 10 - 10 = 0, which
                            // passes the check and leaves 0 MP.
                            owner.GetAttributeHero().ChangeMagicPoints((short)(-spell.MPCost));

                            triggers.Add(new TaskletTrigger(new Tasklets.Tasks.TaskletDialog(spell.Name)));
                            triggers.Add(new TaskletTrigger(new Tasklets.Tasks.TaskletParticleEffect(particleType, owner)));
                            triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.CAST_USE, new Graphics.Animations.Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.ENQUEUE));
                            triggers.Add(new WaitTrigger(800));

                            // The attack's extra data carries the spell and the number of targets
                            // after filtering.
                            List<Object> dataObj = new List<Object>(2);
                            dataObj.Add(spell);
                            dataObj.Add(targets.Count);

                            triggers.Add(new AttackTrigger(spell.DamageFormula, owner, targets, dataObj));
                        }
                        else
                        {
                            triggers.Add(new TaskletTrigger(new Tasklets.Tasks.TaskletDialog("Not enough Magic Points!")));
                            triggers.Add(new TaskletTrigger(new Tasklets.Tasks.TaskletParticleEffect(particleType, owner)));
                            triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.CAST_USE, new Graphics.Animations.Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.ENQUEUE));
                            triggers.Add(new WaitTrigger(1500));
                        }

                        triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.MOVE_BACKWARD, new Graphics.Animations.Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.ENQUEUE));
                        triggers.Add(new ResetATBTrigger());
                        triggers.Add(new CompleteTrigger());

                        return true;
                    }
                case HeroActionType.USE:
                    {
                        // Items go through the same target filtering as attacks and spells.
                        CleanBadTargets(ref targets);

                        if (targets.Count == 0)
                        {
                            return false;
                        }

                        // The consumable is resolved from CurrentCastOrUse and kept only if the
                        // player's inventory holds it as a key.
                        Consumable consume = ItemTypes.GetConsumable((Owner as HeroActor).CurrentCastOrUse);
                        
                        if (!Player.Instance.Inventory.Items.ContainsKey(consume))
                        {
                            consume = null;
                        }
                        else
                        {
                            // One unit is removed right away, before any animation plays.
                            Player.Instance.Inventory.RemoveItem(consume, 1);
                        }

                        currentTrigger = null;

                        triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.MOVE_FORWARD, new Graphics.Animations.Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.PLAY));
                        triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.CAST_USE, new Graphics.Animations.Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.ENQUEUE));
                        if (consume != null)
                        {
                            // The bottle sound name gets a random number suffix.
                            triggers.Add(new TaskletTrigger(new Tasklets.Tasks.TaskletSound("bottle" + Utility.UtilityMath.RandomInt(1, 4))));

                            // As with spells, the extra data holds the item and the count of
                            // targets.
                            List<Object> dataObj = new List<Object>(2);
                            dataObj.Add(consume);
                            dataObj.Add(targets.Count);

                            triggers.Add(new AttackTrigger(consume.DamageFormula, owner, targets, dataObj));
                        }
                        else
                        {
                            // With no item, the hero still steps forward and does the use motion,
                            // shows a dialog and then finishes the turn normally.
                            triggers.Add(new TaskletTrigger(new Tasklets.Tasks.TaskletDialog("No " + (Owner as HeroActor).CurrentCastOrUse + " in inventory!")));
                        }
                        triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.MOVE_BACKWARD, new Graphics.Animations.Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.ENQUEUE));
                        triggers.Add(new ResetATBTrigger());
                        triggers.Add(new CompleteTrigger());

                        return true;
                    }
                // Blocks and HIT are interrupts: they go to the front of the queue and queue no
                // CompleteTrigger or ATB reset of their own.
                case HeroActionType.BLOCK_SHIELD:
                    {
                        // A right-hand Armor is preferred over a left-hand one; with neither, the
                        // helper's Item stays null.
                        Armor armor = null;

                        if (owner.GetEquipment().RightHand is Armor)
                        {
                            armor = owner.GetEquipment().RightHand as Armor;
                        }
                        else if (owner.GetEquipment().LeftHand is Armor)
                        {
                            armor = owner.GetEquipment().LeftHand as Armor;
                        }

                        Graphics.Animations.Animation.AnimationHelper a = new Graphics.Animations.Animation.AnimationHelper();
                        a.Item = armor;
                        a.ItemBehind = false;

                        // Insert at 0 and 1 so the forced block pose and its sound run before
                        // anything already queued.
                        triggers.Insert(0, new AnimationTrigger(Graphics.Animations.AnimationType.BLOCK_SHIELD, a, AnimationTrigger.AnimationInsertionType.FORCE));
                        triggers.Insert(1, new TaskletTrigger(new Tasklets.Tasks.TaskletSound("shield")));

                        // An animation cut off by the interrupt is put back at index 2, so it
                        // replays right after the block. Example: current MOVE_FORWARD with queue
                        // [SWING, ATTACK] gives [BLOCK_SHIELD, sound, MOVE_FORWARD, SWING,
                        // ATTACK]. A current non-animation trigger stays current and is not
                        // re-queued.
                        if (currentTrigger != null && (currentTrigger is AnimationTrigger))
                        {
                            triggers.Insert(2, currentTrigger);
                            currentTrigger = null;
                        }

                        return true;
                    }
                case HeroActionType.BLOCK_WEAPON:
                    {
                        Weapon weapon = null;

                        // Only a weapon whose WeaponBlock flag is set can block, and the right
                        // hand is checked first.
                        if (owner.GetEquipment().RightHand is Weapon && (owner.GetEquipment().RightHand as Weapon).WeaponBlock)
                        {
                            weapon = owner.GetEquipment().RightHand as Weapon;
                        }
                        else if (owner.GetEquipment().LeftHand is Weapon && (owner.GetEquipment().LeftHand as Weapon).WeaponBlock)
                        {
                            weapon = owner.GetEquipment().LeftHand as Weapon;
                        }

                        Graphics.Animations.Animation.AnimationHelper a = new Graphics.Animations.Animation.AnimationHelper();
                        a.Item = weapon;
                        a.ItemBehind = false;

                        triggers.Insert(0, new AnimationTrigger(Graphics.Animations.AnimationType.BLOCK_WEAPON, a, AnimationTrigger.AnimationInsertionType.FORCE));
                        triggers.Insert(1, new TaskletTrigger(new Tasklets.Tasks.TaskletSound("shield")));

                        if (currentTrigger != null && (currentTrigger is AnimationTrigger))
                        {
                            triggers.Insert(2, currentTrigger);
                            currentTrigger = null;
                        }

                        return true;
                    }
                // The hurt pose and a sound with a random suffix run before the rest of the queue,
                // with the same replay of a cut-off animation as the blocks.
                case HeroActionType.HIT:
                    {
                        triggers.Insert(0, new AnimationTrigger(Graphics.Animations.AnimationType.HURT, new Graphics.Animations.Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.FORCE));
                        triggers.Insert(1, new TaskletTrigger(new Tasklets.Tasks.TaskletSound("hurt" + Utility.UtilityMath.RandomInt(1, 2))));

                        if (currentTrigger != null && (currentTrigger is AnimationTrigger))
                        {
                            triggers.Insert(2, currentTrigger);
                            currentTrigger = null;
                        }

                        return true;
                    }
                case HeroActionType.DEFEND:
                    {
                        Graphics.Animations.Animation.AnimationHelper a = new Graphics.Animations.Animation.AnimationHelper();
                        a.NotBlocking = true;

                        triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.DEFEND, a, AnimationTrigger.AnimationInsertionType.FORCE));

                        return false;
                    }
                // RUN clears the current trigger and puts the run animation first, ahead of
                // whatever is queued, without ending the turn.
                case HeroActionType.RUN:
                    {
                        currentTrigger = null;

                        triggers.Insert(0, new AnimationTrigger(Graphics.Animations.AnimationType.RUN, new Graphics.Animations.Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.PLAY));

                        return false;
                    }
                // RUN_AWAY is appended and followed by a CompleteTrigger; HandleAnimationDone
                // marks the hero RanAway when this animation trigger finishes as the current one.
                case HeroActionType.RUN_AWAY:
                    {
                        currentTrigger = null;

                        triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.RUN_AWAY, new Graphics.Animations.Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.PLAY));
                        triggers.Add(new CompleteTrigger());

                        return true;
                    }
                case HeroActionType.STEAL:
                    {
                        currentTrigger = null;

                        triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.MOVE_FORWARD, new Graphics.Animations.Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.PLAY));
                        triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.STEAL, new Graphics.Animations.Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.ENQUEUE));
                        // The steal attack gets the fixed value 67 in the place where the other
                        // attacks pass a damage formula, and no extra data.
                        triggers.Add(new AttackTrigger(67, owner, targets, null));
                        triggers.Add(new AnimationTrigger(Graphics.Animations.AnimationType.MOVE_BACKWARD, new Graphics.Animations.Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.ENQUEUE));
                        triggers.Add(new ResetATBTrigger());
                        triggers.Add(new CompleteTrigger());

                        return true;
                    }
                // The victory pose goes to the front of the queue and does not end a turn.
                case HeroActionType.VICTORY:
                    {
                        currentTrigger = null;

                        triggers.Insert(0, new AnimationTrigger(Graphics.Animations.AnimationType.VICTORY, new Graphics.Animations.Animation.AnimationHelper(), AnimationTrigger.AnimationInsertionType.PLAY));

                        return false;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Picks one of the monster's AI actions at random and replaces the whole queue with the
        /// triggers it returns.
        /// </summary>
        public Boolean PerformMonsterAction()
        {
            MonsterActor owner = Owner as MonsterActor;

            // A monster with no AI actions throws, since there would be nothing to pick from.
            if(owner.Monster.AIActions.Count == 0)
            {
                throw new Exception("Monster doesn't have any AI! : " + owner.Monster.Name);
            }

            // The AI check comes first, so a dead monster without AI still throws.
            if(owner.GetAttributeMonster().IsDead)
            {
                return false;
            }

            // The random index is taken between 0 and Count - 1, one of the monster's AI actions.
            List<IActionTrigger> newTriggers = owner.Monster.AIActions[Utility.UtilityMath.RandomInt(0, owner.Monster.AIActions.Count - 1)].Perform(owner);

            if(newTriggers != null && newTriggers.Count > 0)
            {
                currentTrigger = null;
                // The AI's list is stored as the queue itself, replacing rather than adding to
                // what was pending.
                triggers = newTriggers;

                return true;
            }

            // When the AI returns no triggers, a ResetATB and Complete pair still ends the turn,
            // and false reports that no action was taken.
            newTriggers = new List<IActionTrigger>();
            newTriggers.Add(new ResetATBTrigger());
            newTriggers.Add(new CompleteTrigger());

            currentTrigger = null;
            triggers = newTriggers;

            return false;
        }

        /// <summary>
        /// Removes, in place from the caller's list, every hero whose RanAway flag is set; non-hero
        /// actors are always kept.
        /// </summary>
        private void CleanBadTargets(ref List<Actor> targets)
        {
            // Removals are collected first and applied after the loop, because removing from a
            // List while enumerating it with foreach throws.
            List<Actor> toRemove = new List<Actor>();

            foreach (Actor a in targets)
            {
                if (a is HeroActor && (a as HeroActor).RanAway)
                {
                    toRemove.Add(a);
                }
            }

            foreach (Actor a in toRemove)
            {
                targets.Remove(a);
            }
        }

        /// <summary>
        /// Routes the three registered event types to their handlers; the cast matches each event
        /// type to its event class.
        /// </summary>
        private void HandleEvents(Event evt)
        {
            switch (evt.EventType)
            {
                case EventType.ANIMATION_DONE:
                    {
                        HandleAnimationDone((evt as AnimationDoneEvent));

                        break;
                    }
                case EventType.UI_CANCEL_ACTION_TRIGGER:
                    {
                        HandleCancelAction((evt as UICancelActionTriggerEvent));

                        break;
                    }
                case EventType.UI_TASKLET_DONE:
                    {
                        HandleTaskletDone((evt as TaskletDoneEvent));

                        break;
                    }
            }
        }

        /// <summary>
        /// Ends a current animation trigger when this actor's sprite reports an animation done;
        /// events for other actors are ignored.
        /// </summary>
        private void HandleAnimationDone(AnimationDoneEvent evt)
        {
            if (evt.Actor != owner)
            {
                return;
            }

            // The animation type of the finished animation is not compared, so any done event for
            // this actor clears a current animation trigger.
            if (currentTrigger is AnimationTrigger)
            {
                // Finishing RUN_AWAY is where a hero becomes RanAway, which later removes it from
                // target lists.
                if (owner is HeroActor && (currentTrigger as AnimationTrigger).Animation == Graphics.Animations.AnimationType.RUN_AWAY)
                {
                    (owner as HeroActor).RanAway = true;
                }

                currentTrigger = null;
            }
        }

        /// <summary>
        /// A UI cancel for this actor clears whatever trigger is current, letting Update start the
        /// next one.
        /// </summary>
        private void HandleCancelAction(UICancelActionTriggerEvent evt)
        {
            if (evt.Actor != owner)
            {
                return;
            }

            currentTrigger = null;
        }

        /// <summary>
        /// A finished text-bounce tasklet is what releases a current attack trigger. No actor check
        /// is made here, so every component whose current trigger is an attack is cleared by such
        /// an event.
        /// </summary>
        private void HandleTaskletDone(TaskletDoneEvent evt)
        {
            if (evt.Tasklet is Tasklets.Tasks.TaskletTextBounce && currentTrigger is AttackTrigger)
            {
                currentTrigger = null;
            }
        }
    }
}
