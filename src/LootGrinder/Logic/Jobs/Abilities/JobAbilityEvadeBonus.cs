using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using LootGrinder.Logic.Actors;

namespace LootGrinder.Logic.Jobs.Abilities
{
    /// <summary>
    /// This ability allows someone to increase evade permanently
    /// by 'val' %. Typically passive.
    /// </summary>
    public class JobAbilityEvadeBonus : JobAbility
    {
        /// <summary>
        /// Additional modifier that increases the Evade%
        /// </summary>
        public int value;

        ///<inheritdoc />
        public override JobAbilityTypes JobAbilityType
        {
            get
            {
                return JobAbilityTypes.EVADE_BONUS;
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public JobAbilityEvadeBonus() : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public JobAbilityEvadeBonus(int value)
        {
            // Passive ability, so it has no action button frame.
            ActionButtonFrame = Rectangle.Empty;
            this.value = value;
        }

        ///<inheritdoc />
        public override string Description()
        {
            return "Increase Evade by +" + value;
        }

        ///<inheritdoc />
        public override void OnEquip(HeroActor owner)
        {
            // OnEquip and OnUnEquip must use the same value, or the bonus is left out of balance
            // after unequipping. The cast to short keeps only the low 16 bits, so a value of 70000
            // adds 4464.
            owner.GetEquipment().EvadeAbilityBonus += (short)value;
        }

        ///<inheritdoc />
        public override void OnUnEquip(HeroActor owner)
        {
            owner.GetEquipment().EvadeAbilityBonus -= (short)value;
        }

        ///<inheritdoc />
        public override void EnqueueActions(HeroActor hero, List<Actor> targets)
        {
            // No actions. Passive ability.
        }

        ///<inheritdoc />
        public override void Write(BinaryWriter writer)
        {
            // Stored as a 4-byte int, and Read must consume exactly the same width.
            writer.Write(value);
        }

        ///<inheritdoc />
        public override void Read(BinaryReader reader)
        {
            // The frame is not serialized, so it is reset on load.
            ActionButtonFrame = Rectangle.Empty;
            value = reader.ReadInt32();
        }

        ///<inheritdoc />
        public override string ToString()
        {
            return "Evade +" + value;
        }
    }
}
