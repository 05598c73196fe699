/*
 * Abstract base for battle action triggers: a trigger type that defaults to UNKNOWN, a Blocking
 * flag, and binary Write and Read.
 */
using System.IO;

namespace LootGrinder.Logic.Battles.Actions
{
    public abstract class IActionTrigger
    {
        public virtual ActionTriggerType TriggerType { get { return ActionTriggerType.UNKNOWN; } }

        public bool Blocking { get; set; }

        public abstract void Write(BinaryWriter writer);
        public abstract void Read(BinaryReader reader);

        protected IActionTrigger() { }
    }
}
