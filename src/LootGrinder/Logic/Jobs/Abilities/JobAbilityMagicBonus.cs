using System;
using System.Collections.Generic;
using LootGrinder.Logic.Actors;
using System.IO;
using Microsoft.Xna.Framework;

namespace LootGrinder.Logic.Jobs.Abilities
{
    /// <summary>
    /// Job ability that raises the maximum magic points by a percentage.
    /// </summary>
    public class JobAbilityMagicBonus : JobAbility
    {
        public int percentage;

        public override JobAbilityTypes JobAbilityType
        {
            get { return JobAbilityTypes.MP_BONUS; }
        }

        /// <summary>
        /// Needed to create a new job ability when saving player data.
        /// </summary>
        public JobAbilityMagicBonus() { }

        /// <summary>
        /// Constructs a new JobAbilityMagicBonus.
        /// </summary>
        /// <param name="percent">The percentage added to the maximum magic points.</param>
        public JobAbilityMagicBonus(int percent)
        {
            ActionButtonFrame = Rectangle.Empty;
            percentage = percent;
        }

        public override String Description()
        {
            // For example, a percentage of 15 reads "Increase Maximum Magic Points by +15%".
            return "Increase Maximum Magic Points by +" + percentage + "%";
        }

        public override void OnEquip(HeroActor owner)
        {
            // Adds to the shared scalar, so several bonuses stack. OnUnEquip must take away
            // exactly the same amount.
            owner.GetAttributeHero().MaxMagicBonusScalar += (short)percentage;
        }

        public override void OnUnEquip(HeroActor owner)
        {
            owner.GetAttributeHero().MaxMagicBonusScalar -= (short)percentage;
            // Runs after the scalar is lowered, so a zero change is applied against the reduced
            // maximum. Keep it after the subtraction.
            owner.GetAttributeHero().ChangeMagicPoints(0);
        }

        public override void EnqueueActions(HeroActor hero, List<Actor> targets) { }

        public override void Write(BinaryWriter writer)
        {
            // Only the percentage is saved. ActionButtonFrame is reset in Read rather than stored.
            writer.Write(percentage);
        }

        public override void Read(BinaryReader reader)
        {
            ActionButtonFrame = Rectangle.Empty;
            percentage = reader.ReadInt32();
        }

        ///<summary>
        ///Returns the String "MP +percentage%" shown in the Battle Menu.
        ///</summary>
        public override String ToString()
        {
            return "MP +" +percentage + "%";
        }
    }
}
