/*
 * Concrete battle action triggers, each giving its ActionTriggerType and its own binary Write and
 * Read. Read runs on an instance built by the parameterless constructor. It must consume exactly
 * the fields Write produced, in the same order, because records follow each other in one stream.
 * Enum values are stored by name and parsed back case-insensitively. Actors are stored by ActorID
 * and looked up again through ActorFactory, so those ids must be registered before a trigger that
 * names them is read.
 */
using System;
using System.IO;
using System.Collections.Generic;

using LootGrinder.Graphics.Animations;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Battles.Formulas;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.Tasklets.Tasks;
using LootGrinder.Logic.Items;

namespace LootGrinder.Logic.Battles.Actions
{

    /**
     * The complete trigger is useful for completing sequential things.
     * More complex actions can be composed of a collection of ActionTriggers,
     * which the BattleManager handles.
     * 
     * If you're going to make your action out of multiple triggers, you'll
     * want to make map your action to go to the next trigger once this one
     * is completed.
     */
    public class CompleteTrigger : IActionTrigger
    {
        public override ActionTriggerType TriggerType { get { return ActionTriggerType.COMPLETE; } }

        public CompleteTrigger() : base()
        {
            this.Blocking = false;
        }

        /// <summary>
        /// Only the Blocking flag is stored; this trigger carries no other data.
        /// </summary>
        public override void Write(BinaryWriter writer)
        {
            writer.Write(this.Blocking);
        }
        public override void Read(BinaryReader reader)
        {
            this.Blocking = reader.ReadBoolean();
        }
    }

    /**
     * Resets the actor's ATB.
     */
    public class ResetATBTrigger : IActionTrigger
    {
        public override ActionTriggerType TriggerType { get { return ActionTriggerType.RESET_ATB; } }

        public ResetATBTrigger() : base()
        {
            this.Blocking = false;
        }

        /// <summary>
        /// Same one-field format as CompleteTrigger.
        /// </summary>
        public override void Write(BinaryWriter writer)
        {
            writer.Write(this.Blocking);
        }
        public override void Read(BinaryReader reader)
        {
            this.Blocking = reader.ReadBoolean();
        }
    }

    /**
     * For displaying the actor's animation.
     */
    public class AnimationTrigger : IActionTrigger
    {
        public override ActionTriggerType TriggerType { get { return ActionTriggerType.ANIMATION; } }

        public AnimationType Animation { get; set; }
        public Graphics.Animations.Animation.AnimationHelper Helper { get; set; }
        public AnimationInsertionType Insertion { get; set; }
        public enum AnimationInsertionType
        {
            PLAY,           // play the animation, and wait for it to complete
            ENQUEUE,        // queue the animation (ie. don't block the next trigger)
            FORCE           // force the animation to play, then come back to it (usually for hit status effects)
        }

        /// <summary>
        /// Used before Read, which fills every property and creates a fresh Helper.
        /// </summary>
        public AnimationTrigger() : base() { }

        public AnimationTrigger(AnimationType anim, Graphics.Animations.Animation.AnimationHelper helper, AnimationInsertionType insertion)
            : base()
        {
            // Blocking is the helper's NotBlocking flag inverted; the insertion type has no effect
            // on it.
            this.Blocking = (!helper.NotBlocking);
            this.Animation = anim;
            this.Helper = helper;
            this.Insertion = insertion;
        }

        /// <summary>
        /// Format: Blocking, animation name, insertion name, then the helper's own data. Read
        /// follows the same order.
        /// </summary>
        public override void Write(BinaryWriter writer)
        {
            writer.Write(this.Blocking);
            writer.Write(this.Animation.ToString());
            writer.Write(this.Insertion.ToString());
            this.Helper.Write(writer);
        }
        public override void Read(BinaryReader reader)
        {
            this.Blocking = reader.ReadBoolean();
            String animType = reader.ReadString();
            this.Animation = (AnimationType)Enum.Parse(typeof(AnimationType), animType, true);
            animType = reader.ReadString();
            this.Insertion = (AnimationInsertionType)Enum.Parse(typeof(AnimationInsertionType), animType, true);
            // A new helper is created here because the parameterless constructor leaves Helper
            // null.
            this.Helper = new Graphics.Animations.Animation.AnimationHelper();
            this.Helper.Read(reader);
        }
    }

    /**
     * For signalling physical damage to a target.
     * By definition, is a blocking trigger
     */
    public class AttackTrigger : IActionTrigger
    {
        public override ActionTriggerType TriggerType { get { return ActionTriggerType.ATTACK; } }

        public short DamageFormula { get; set; }
        public Actor Attacker { get; set; }
        public List<Actor> Targets { get; set; }
        public object Supplement { get; set; }

        public AttackTrigger() : base()
        {
            // Blocking is never written, so a trigger that is read back keeps this true.
            this.Blocking = true;
        }

        public AttackTrigger(short formulaId, Actor attacker, List<Actor> targets, object supplement)
            : base()
        {
            this.DamageFormula = formulaId;
            this.Attacker = attacker;
            this.Targets = targets;
            this.Supplement = supplement;
            this.Blocking = true;
        }

        /// <summary>
        /// Builds one formula from the id and supplement, then applies it from the same attacker to
        /// each target in list order. An empty target list does nothing.
        /// </summary>
        public void Perform()
        {
            DamageFormula formula = DamageFormulator.GenerateFormula(this.DamageFormula, this.Supplement);

            foreach (Actor target in this.Targets)
            {
                formula.Perform(this.Attacker, target);
            }
        }

        /// <summary>
        /// Format: formula id (Int16), attacker ActorID (UInt16), target count (Int32), each target
        /// id (UInt16), then a supplement tag.
        /// </summary>
        public override void Write(BinaryWriter writer)
        {
            writer.Write(this.DamageFormula);
            writer.Write(this.Attacker.ActorID);
            writer.Write(this.Targets.Count);
            for (int i = 0; i < this.Targets.Count; i++)
            {
                writer.Write(this.Targets[i].ActorID);
            }

            // Supplement tags: "none"; "item" plus the item name; or "list", followed by "spell",
            // the spell name and an int when the list starts with a Spell.
            if (this.Supplement == null)
            {
                writer.Write("none");
            }
            else if (this.Supplement is Item)
            {
                writer.Write("item");
                writer.Write(((Item)this.Supplement).Name);
            }
            else if (this.Supplement is List<Object>)
            {
                writer.Write("list");
                List<object> suppList = (List<object>)this.Supplement;
                if ((suppList.Count > 0) && (suppList[0] is Spell))
                {
                    writer.Write("spell");
                    writer.Write(((Spell)suppList[0]).Name);
                    // The unboxing cast requires the second list entry to be an int.
                    writer.Write((int)suppList[1]);
                }
            }
        }
        public override void Read(BinaryReader reader)
        {
            this.DamageFormula = reader.ReadInt16();
            ushort actorid = reader.ReadUInt16();
            // GetActor returns null for an id that isn't registered, so Attacker can be null after
            // a read.
            this.Attacker = ActorFactory.Instance.GetActor(actorid);

            // Get the targets
            int count = reader.ReadInt32();
            this.Targets = new List<Actor>(count);
            for (int i = 0; i < count; i++)
            {
                actorid = reader.ReadUInt16();
                Actor a = ActorFactory.Instance.GetActor(actorid);
                // Unregistered target ids are dropped, so the read list can be shorter than the
                // written count.
                if (a != null)
                {
                    this.Targets.Add(a);
                }
            }

            String suppInfo = reader.ReadString();
            if (suppInfo == "none")
            {
                this.Supplement = null;
            }
            else if (suppInfo == "item")
            {
                suppInfo = reader.ReadString();
                // Restored by name through ItemTypes rather than as a stored object.
                this.Supplement = ItemTypes.GetItem(suppInfo);
            }
            else if (suppInfo == "list")
            {
                suppInfo = reader.ReadString();
                if (suppInfo == "spell")
                {
                    Spell s = SpellBook.GetSpell(reader.ReadString());
                    int p = reader.ReadInt32();
                    // Rebuilds the two-entry shape that Write read from: the Spell first, then the
                    // int.
                    List<object> supp = new List<object>(2);
                    supp.Add(s);
                    supp.Add(p);
                    this.Supplement = supp;
                }
            }
        }
    }

    /**
     * Simply waits for a specified amount of time before completing itself.
     */
    public class WaitTrigger : IActionTrigger
    {
        public override ActionTriggerType TriggerType { get { return ActionTriggerType.WAIT; } }
        public int WaitTime;

        public WaitTrigger() : base() { }

        public WaitTrigger(int waitTime) : base()
        {
            this.WaitTime = waitTime;
            this.Blocking = false;
        }

        /// <summary>
        /// Only WaitTime is stored. Blocking is not written, and both constructors leave it false.
        /// </summary>
        public override void Write(BinaryWriter writer)
        {
            writer.Write(this.WaitTime);
        }
        public override void Read(BinaryReader reader)
        {
            this.WaitTime = reader.ReadInt32();
        }
    }

    /**
     * Supplies a tasklet: useful for stacking complicated formulas in with
     * (for example) attack actions.
     */
    public class TaskletTrigger : IActionTrigger
    {
        public override ActionTriggerType TriggerType { get { return ActionTriggerType.TASKLET; } }
        public Tasklet Task;

        public TaskletTrigger() : base() { }

        public TaskletTrigger(Tasklet tasklet) : base()
        {
            this.Task = tasklet;
        }

        /// <summary>
        /// The type name comes first, so Read can create the right Tasklet subclass before it reads
        /// the rest of the stream.
        /// </summary>
        public override void Write(BinaryWriter writer)
        {
            writer.Write(this.Task.TaskType.ToString());
            this.Task.Write(writer);
        }
        public override void Read(BinaryReader reader)
        {
            String taskType = reader.ReadString();
            TaskletType tt = (TaskletType)Enum.Parse(typeof(TaskletType), taskType, true);
            // GenerateTasklet supplies a tasklet of the named type, which then reads its own
            // fields.
            this.Task = Tasklet.GenerateTasklet(tt);
            this.Task.Read(reader);
        }
    }
}
