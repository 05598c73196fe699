/*
 * Defines the Two Handed job ability as a passive entry with no action button or UI handler. Its
 * equip, action and save hooks are empty, so only its type, description and display name
 * distinguish it.
 */
using LootGrinder.Logic.Actors;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;

namespace LootGrinder.Logic.Jobs.Abilities
{
    public class JobAbilityTwoHanded : JobAbility
    {
        public override JobAbilityTypes JobAbilityType
        {
            get { return JobAbilityTypes.TWO_HANDED; }
        }

        public JobAbilityTwoHanded()
            : base()
        {
            ActionButtonFrame = Rectangle.Empty;
            AbilityUIHandler = AbilityUIHandleTypes.NONE;
        }

        public override string Description()
        {
            return "Use both hands to grip for more damage";
        }

        public override void OnEquip(HeroActor owner)
        {
        }

        public override void OnUnEquip(HeroActor owner)
        {
        }

        public override void EnqueueActions(HeroActor hero, List<Actor> targets)
        {
        }

        public override void Write(BinaryWriter writer)
        {
        }

        /// <summary>
        /// Write saves nothing, so reading only re-applies the constructor's empty frame and NONE
        /// handler.
        /// </summary>
        public override void Read(BinaryReader reader)
        {
            ActionButtonFrame = Rectangle.Empty;
            AbilityUIHandler = AbilityUIHandleTypes.NONE;
        }

        public override string ToString()
        {
            return "Two Handed";
        }
    }
}
