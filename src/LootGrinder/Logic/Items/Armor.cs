/*
 * Holds the stats, elemental and status lists, category and flag set of one armor piece, and
 * derives its sell price from the buy price.
 */
using System.Collections.Generic;
using LootGrinder.Graphics.UI;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Jobs;
using LootGrinder.Logic.Spells;

namespace LootGrinder.Logic.Items {
    public class Armor : Item {
        /// <summary>
        /// Each list starts empty so it can be read without a null check. The matching property
        /// setters replace it with the caller's own list object.
        /// </summary>
        private List<ElementType> elementalAbsorbs = new List<ElementType>();
        private List<ElementType> elementalImmunity = new List<ElementType>();
        private List<ElementType> elementalHalf = new List<ElementType>();
        private List<ElementType> elementalWeakness = new List<ElementType>();
        private List<StatusType> immunityStatus = new List<StatusType>();

        /// <summary>
        /// JobAbilityEquippable saves these values as member names and parses them back
        /// case-insensitively, so renaming a member breaks stored data that uses the old name.
        /// </summary>
        public enum ArmorType {
            UNKNOWN,
            EMPTY,
            SHIELD,
            LIGHT_HEADGEAR,
            MEDIUM_HEADGEAR,
            HEAVY_HEADGEAR,
            LIGHT_BODY,
            MEDIUM_BODY,
            HEAVY_BODY,
            ACCESSORY,
            END
        }

        public short Defense { get; set; }
        public short MagicDefense { get; set; }
        /// <summary>
        /// ToEvade is a byte, limited to 0 through 255, while ToMagicEvade is a short.
        /// </summary>
        public byte ToEvade { get; set; }
        public short ToMagicEvade { get; set; }
        public short Weight { get; set; }

        /// <summary>
        /// Integer division rounds down: a buy price of 100 sells for 33, and any buy price under 3
        /// sells for 0.
        /// </summary>
        public override int SellPrice { get { return BuyPrice / 3; } }

        public short StatAgility { get; set; }
        public short StatStrength { get; set; }
        public short StatVitality { get; set; }
        public short StatMagic { get; set; }

        public List<ElementType> ElementalAbsorb { get { return elementalAbsorbs; } set { elementalAbsorbs = value; } }
        public List<ElementType> ElementalImmunity { get { return elementalImmunity; } set { elementalImmunity = value; } }
        public List<ElementType> ElementalHalf { get { return elementalHalf; } set { elementalHalf = value; } }
        public List<ElementType> ElementalWeakness { get { return elementalWeakness; } set { elementalWeakness = value; } }
        public StatusType InitialStatus { get; set; }
        public List<StatusType> ImmunityStatus { get { return immunityStatus; } set { immunityStatus = value; } }
        public ElementType ElementUp { get; set; }
        public ArmorType ArmorCat { get; set; }

        public bool EvadeMagic { get; set; }
        public bool EvadePhysical { get; set; }
        public bool CatchUp { get; set; }
        public bool Undead { get; set; }
        public bool SwordDanceUp { get; set; }
        public bool Dancer { get; set; }
        public bool HalfMP { get; set; }
        public bool StealUp { get; set; }
        public bool BrawlUp { get; set; }
        public bool ControlUp { get; set; }

        public Armor() {
        }
    }
}
