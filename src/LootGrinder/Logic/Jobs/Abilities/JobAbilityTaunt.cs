/*
 * Defines the taunt job ability, which carries only its type, name, description text and blank UI
 * settings; its equip hooks, action queueing and Write do nothing. Read restores the same empty
 * button frame and no-UI handler that the constructor sets.
 */
using System.IO;
using Microsoft.Xna.Framework;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Actors;
using LootGrinder.Graphics.Animations;
using System.Collections.Generic;
using LootGrinder.Logic.Tasklets.Tasks;

namespace LootGrinder.Logic.Jobs.Abilities
{
    public class JobAbilityTaunt : JobAbility
    {
        public override JobAbilityTypes JobAbilityType { get { return JobAbilityTypes.TAUNT; } }

        public JobAbilityTaunt()
        {
            this.ActionButtonFrame = Rectangle.Empty;
            this.AbilityUIHandler = AbilityUIHandleTypes.NONE;
        }

        public override string Description() { return "Enemies prefer to target this hero"; }

        public override void OnEquip(HeroActor owner) { }
        public override void OnUnEquip(HeroActor owner) { }

        public override void EnqueueActions(HeroActor hero, List<Actor> targets) { }

        public override void Write(BinaryWriter writer) { }
        /// <summary>
        /// Nothing is read because Write writes nothing. Resetting the two fields leaves a loaded
        /// instance equal to a freshly built one.
        /// </summary>
        public override void Read(BinaryReader reader)
        { 
            this.ActionButtonFrame = Rectangle.Empty;
            this.AbilityUIHandler = AbilityUIHandleTypes.NONE;
        }

        public override string ToString() { return "Taunt"; }
    }
}
