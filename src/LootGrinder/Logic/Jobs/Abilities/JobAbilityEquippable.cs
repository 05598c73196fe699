/*
 * A job ability that lets a hero equip the weapon and armor types it lists. It queues no battle
 * actions, and equipping or unequipping it reruns the hero's AutoEquip. Write and Read store the
 * description and both lists, saving each type as its enum name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Items;
using ArmorType = LootGrinder.Logic.Items.Armor.ArmorType;
using WeaponType = LootGrinder.Logic.Items.Weapon.WeaponType;
using Microsoft.Xna.Framework;

namespace LootGrinder.Logic.Jobs.Abilities {
    public class JobAbilityEquippable : JobAbility {
        public override JobAbilityTypes JobAbilityType {
            get { return JobAbilityTypes.EQUIPPABLE; }
        }

        public List<WeaponType> EquippableWeapons {
            get { return equippableWeapons; }
        }

        public List<ArmorType> EquippableArmor {
            get { return equippableArmor; }
        }

        private List<WeaponType> equippableWeapons = new List<WeaponType>();
        private List<ArmorType> equippableArmor = new List<ArmorType>();
        private string descriptionText;

        public JobAbilityEquippable() {
        }

        /// <summary>
        /// Keeps the given lists themselves rather than copies, so later changes the caller makes
        /// to them show up here. Write expects neither list to be null.
        /// </summary>
        public JobAbilityEquippable(string description, List<WeaponType> equippableWeapons, List<ArmorType> equippableArmor) {
            // Also set in Read, so a loaded ability has the same empty frame as a constructed one.
            ActionButtonFrame = Rectangle.Empty;
            descriptionText = description;
            this.equippableWeapons = equippableWeapons;
            this.equippableArmor = equippableArmor;
        }

        public override string Description() {
            return "Gives the ability to equip " + descriptionText;
        }

        public override void OnEquip(HeroActor owner) {
            owner.GetEquipment().AutoEquip();
        }

        public override void OnUnEquip(HeroActor owner) {
            owner.GetEquipment().AutoEquip();
        }

        public override void EnqueueActions(HeroActor hero, List<Actor> targets) {
        }

        /// <summary>
        /// The layout is the description string, then the weapon count and each weapon name, then
        /// the armor count and each armor name. Read must follow the same order.
        /// </summary>
        public override void Write(BinaryWriter writer) {
            // String
            writer.Write(descriptionText);

            // Weapons
            writer.Write(equippableWeapons.Count);
            foreach(WeaponType weapon in equippableWeapons) {
                writer.Write(weapon.ToString());
            }

            // Armor
            writer.Write(equippableArmor.Count);
            foreach(ArmorType armor in equippableArmor) {
                writer.Write(armor.ToString());
            }
        }

        /// <summary>
        /// Adds to the lists already present instead of replacing them, so it expects an instance
        /// whose lists are still empty, as the parameterless constructor leaves them.
        /// </summary>
        public override void Read(BinaryReader reader) {
            ActionButtonFrame = Rectangle.Empty;

            // String
            descriptionText = reader.ReadString();

            int weaponCount = reader.ReadInt32();
            for(int i = 0; i < weaponCount; i++) {
                string weapon = reader.ReadString();
                // Names parse case-insensitively. A name that matches no member makes Enum.Parse
                // throw ArgumentException, which stops the read.
                WeaponType weaponType = (WeaponType)Enum.Parse(typeof(WeaponType), weapon, true);
                equippableWeapons.Add(weaponType);
            }

            int armorCount = reader.ReadInt32();
            for(int i = 0; i < armorCount; i++) {
                string armor = reader.ReadString();
                ArmorType armorType = (ArmorType)Enum.Parse(typeof(ArmorType), armor, true);
                equippableArmor.Add(armorType);
            }
        }

        public override string ToString() {
            return "Equip " + descriptionText;
        }
    }
}
