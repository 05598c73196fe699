using Microsoft.Xna.Framework;

using LootGrinder.Graphics.Effects;
using LootGrinder.Logic.Spells;

namespace LootGrinder.Logic.Items
{
    /// <summary>
    /// Data class to represent a single consumable item.
    /// </summary>
    public class Consumable : Item
    {
        // Attributes
        public bool UsableInUI { get; set; }
        public short Attack { get; set; }
        public byte ToHit { get; set; }
        public short DamageFormula { get; set; }
        public StatusType Status { get; set; }
        public bool DeadTargetable { get; set; }
        public Spell.SpellTargetType TargetType { get; set; }
        public ParticleType ParticleType { get; set; }


        // Methods
        /// <summary>
        /// Intantiates a blank instance used by serialization.
        /// </summary>
        public Consumable()
        {
        }
    }
}
