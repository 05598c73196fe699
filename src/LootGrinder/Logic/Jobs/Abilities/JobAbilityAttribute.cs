/*
 * Job ability that adds flat bonuses to a hero's agility, magic, strength and vitality. OnEquip
 * adds each nonzero bonus to the hero's ability-bonus totals, and OnUnEquip subtracts the same
 * amounts, so the two calls must be paired. Description and ToString list only the positive
 * bonuses as comma-separated text. Write and Read store the four values as shorts in a fixed
 * order, and ActionButtonFrame is reset rather than stored.
 */
using System.IO;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using LootGrinder.Logic.Actors;

namespace LootGrinder.Logic.Jobs.Abilities
{
    /// <summary>
    /// Ability to increase any attribute.
    /// </summary>
    public class JobAbilityAttribute : JobAbility
    {
        // Attributes
        public short agility;
        /// <summary>
        /// Each bonus is a signed short. OnEquip applies a negative value, but Description and
        /// ToString leave it out.
        /// </summary>
        public short magic;
        public short strength;
        public short vitality;


        // Properties
        public override JobAbilityTypes JobAbilityType
        {
            get { return JobAbilityTypes.ATTRIBUTE; }
        }


        // Methods
        /// <summary>
        /// Intantiates a blank instance used when deserializing.
        /// </summary>
        public JobAbilityAttribute()
        {
        }


        /// <summary>
        /// Constructor which takes initial attribute bonuses.
        /// </summary>
        /// <param name="agility"></param>
        /// <param name="magic"></param>
        /// <param name="strength"></param>
        /// <param name="vitality"></param>
        public JobAbilityAttribute(short agility, short magic, short strength,
            short vitality)
        {
            // Every path that sets up this ability resets ActionButtonFrame to Rectangle.Empty,
            // and the frame is not part of the serialized data.
            this.ActionButtonFrame = Rectangle.Empty;
            this.agility = agility;
            this.magic = magic;
            this.strength = strength;
            this.vitality = vitality;
        }

        /// <summary>
        /// Example: agility 5, magic 0, strength 3, vitality 0 gives "Increases Agility +5,
        /// Strength +3". If no bonus is positive, only "Increases " is returned.
        /// </summary>
        public override string Description()
        {
            string att = "";
            if (agility > 0)
                att = "Agility +" + agility;
            if (magic > 0)
            {
                // The separator is added only after earlier text, so the list never starts with a
                // comma.
                if (att.Length > 0)
                    att += ", ";
                att += "Magic +" + magic;
            }
            if (strength > 0)
            {
                if (att.Length > 0)
                    att += ", ";
                att += "Strength +" + strength;
            }
            if (vitality > 0)
            {
                if (att.Length > 0)
                    att += ", ";
                att += "Vitality +" + vitality;
            }
            return "Increases " + att;
        }


        /// <summary>
        /// Adds to the hero's running totals, so several abilities stack on the same attribute.
        /// </summary>
        public override void OnEquip(HeroActor owner)
        {
            if (agility != 0)
                owner.GetAttributeHero().AgilityAbilityBonus += agility;
            if (magic != 0)
                owner.GetAttributeHero().MagicAbilityBonus += magic;
            if (strength != 0)
                owner.GetAttributeHero().StrengthAbilityBonus += strength;
            if (vitality != 0)
                owner.GetAttributeHero().VitalityAbilityBonus += vitality;
        }


        /// <summary>
        /// Exact inverse of OnEquip. It reads the current field values, so they must still match
        /// the values applied at equip time for the totals to return to their earlier state.
        /// </summary>
        public override void OnUnEquip(HeroActor owner)
        {
            if (agility != 0)
                owner.GetAttributeHero().AgilityAbilityBonus -= agility;
            if (magic != 0)
                owner.GetAttributeHero().MagicAbilityBonus -= magic;
            if (strength != 0)
                owner.GetAttributeHero().StrengthAbilityBonus -= strength;
            if (vitality != 0)
                owner.GetAttributeHero().VitalityAbilityBonus -= vitality;
        }


        /// <summary>
        /// This ability acts only through OnEquip and OnUnEquip, so nothing is queued in battle.
        /// </summary>
        public override void EnqueueActions(HeroActor hero, List<Actor> targets)
        {
            // Do nothing
        }


        // Serialization
        public override void Write(BinaryWriter writer)
        {
            ActionButtonFrame = Rectangle.Empty;
            // Writes four 16-bit values, 8 bytes in all, in the order agility, magic, strength,
            // vitality, and Read must consume them in that same order.
            writer.Write(agility);
            writer.Write(magic);
            writer.Write(strength);
            writer.Write(vitality);
        }


        /// <summary>
        /// Method to read in the data and instantiate this object.
        /// </summary>
        /// <param name="reader"></param>
        public override void Read(BinaryReader reader)
        {
            this.ActionButtonFrame = Rectangle.Empty;
            // Mirrors Write: the four shorts are read back in the order they were written.
            this.agility = reader.ReadInt16();
            this.magic = reader.ReadInt16();
            this.strength = reader.ReadInt16();
            this.vitality = reader.ReadInt16();
        }


        /// <summary>
        /// Builds the same list as Description but with a suffix; for example, vitality 10 alone
        /// gives "Vitality +10 Bonus".
        /// </summary>
        public override string ToString()
        {
            string att = "";
            if (agility > 0)
                att = "Agility +" + agility;
            if (magic > 0)
            {
                if (att.Length > 0)
                    att += ", ";
                att += "Magic +" + magic;
            }
            if (strength > 0)
            {
                if (att.Length > 0)
                    att += ", ";
                att += "Strength +" + strength;
            }
            if (vitality > 0)
            {
                if (att.Length > 0)
                    att += ", ";
                att += "Vitality +" + vitality;
            }
            return att + " Bonus";
        }
    }
}
