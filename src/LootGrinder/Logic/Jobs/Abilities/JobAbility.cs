/*
 * Abstract base for an equippable hero ability. Subclasses supply its type, description, equip and
 * unequip hooks, action queuing against targets, and binary save and load. The base only stores a
 * button frame and a UI handler, and reports that silence does not affect the ability.
 */
using System.IO;
using Microsoft.Xna.Framework;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Actors;
using LootGrinder.Graphics.Animations;
using System.Collections.Generic;
using LootGrinder.Logic.Tasklets.Tasks;
using Microsoft.Xna.Framework.Graphics;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Spells;
using System.Xml.Serialization;

namespace LootGrinder.Logic.Jobs.Abilities
{
    public abstract class JobAbility
    {
        public abstract JobAbilityTypes JobAbilityType { get; }
        public abstract string Description();

        public abstract void OnEquip(HeroActor owner);
        public abstract void OnUnEquip(HeroActor owner);

        public abstract void EnqueueActions(HeroActor hero, List<Actor> targets);

        public Rectangle ActionButtonFrame { get; set; }
        public AbilityUIHandleTypes AbilityUIHandler { get; set; }

        public virtual bool SilenceEffected { get { return false; } }

        /// <summary>
        /// Read must consume fields in the same order and format that Write emits them, or every
        /// later value in the stream is misread.
        /// </summary>
        public abstract void Write(BinaryWriter writer);
        public abstract void Read(BinaryReader reader);
    }
}
