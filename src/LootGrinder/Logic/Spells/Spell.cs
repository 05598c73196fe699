using static LootGrinder.Logic.Items.Weapon;
using LootGrinder.Graphics.Effects;

namespace LootGrinder.Logic.Spells
{
    /// <summary>
    /// Represents a spell in the game and all of its data.
    /// This mainly gets read in from xml and gets copied for 
    /// any purpose.
    /// </summary>
    public class Spell
    {
        // Attributes
        public string Name { get; set; }
        public int Attack { get; set; }
        public int MPCost { get; set; }
        public int ToHit { get; set; }
        public bool Reflectable { get; set; }
        public short DamageFormula { get; set; }
        public ElementType Element { get; set; }
        public StatusType Status { get; set; }
        public int Duration { get; set; }
        public int BuyPrice { get; set; }
        public short Level { get; set; }
        public SpellTargetType TargetType { get; set; }
        public bool DeadTargetable { get; set; }
        public bool UsableInUI { get; set; }
        public string Description { get; set; }
        public AttackCategory CastType { get; set; }
        public ParticleType ParticleType { get; set; }
        public string Sound { get; set; }


        public enum SpellTargetType
        {
            UNKNOWN,
            SELF,
            MONSTER_SINGLE,
            MONSTER_MULTI,
            MONSTER_MULTI_ONLY,
            HERO_SINGLE,
            HERO_MULTI,
            HERO_MULTI_ONLY,
            SINGLE_ALLY,
            SINGLE_ENEMY,
            END
        };


        /// <summary>
        /// Intantiates a blank instance used when reading in.
        /// </summary>
        public Spell()
        {
        }
    }
}
