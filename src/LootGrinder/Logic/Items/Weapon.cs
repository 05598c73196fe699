/*
 * Holds the stats and flags of one weapon as public get/set properties, so ItemTypes can fill
 * Weapon arrays from the weapon XML files and then adjust the BuyPrice and SellPrice inherited
 * from Item. The class has no behavior of its own, and its two enums classify the attack and the
 * weapon kind.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using LootGrinder.Graphics.Animations;
using System.Xml.Serialization;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.Monsters;

namespace LootGrinder.Logic.Items
{
    public class Weapon : Item
    {
        public short Attack {get; set;}
        public byte ToHit {get;set;}

        public short ThrowAttack { get; set; }

        public short DamageFormula { get; set; }
        public byte ToCritical { get; set; }
        /// <summary>
        /// UNKNOWN is 0, the enum's default value, so a weapon whose AttackCat is never set reads
        /// as UNKNOWN. END follows the last real category.
        /// </summary>
        public enum AttackCategory
        {
            UNKNOWN = 0,
            AERIAL,
            BLACK,
            BLUE,
            PHYSICAL,
            SONG,
            SUMMON,
            TIME,
            WHITE,
            END
        }
        public bool Throwable { get; set; }
        public short StatAgility { get; set; }
        public short StatStrength { get; set; }
        public short StatVitality { get; set; }
        public short StatMagic { get; set; }
        public AttackCategory AttackCat { get; set; }

        public ElementType ElementUp { get; set; }

        public Monster.CreatureType StrongVerses { get; set; }

        public ElementType AttackElement { get; set; }
        /// <summary>
        /// As with AttackCategory, an unset WeaponCat reads as UNKNOWN because it is 0. END follows
        /// the last real kind.
        /// </summary>
        public enum WeaponType
        {
            UNKNOWN = 0,
            EMPTY,
            SWORD,
            DAGGER,
            ROD,
            STAFF,
            SPEAR,
            AXE,
            HAMMER,
            KATANA,
            BOW,
            BELL,
            WHIP,
            HARP,
            END
        }
        public WeaponType WeaponCat { get; set; }
        public bool DoubleGripOk { get; set; }
        public bool BackRowOk { get; set; }
        public bool MagicSwordOk { get; set; }
        public bool WeaponBlock { get; set; }
        public bool Jump { get; set; }
        public bool Initiative { get; set; }

        public byte CommandChance {get;set;}
        public String Command {get;set;}

        public StatusType Status { get; set; }
        public byte ToStatus { get; set; } //chance to do status
       
        public Spell UsedAsItem { get; set; }
        public short RuneBonus { get; set; }
        
        public byte MagicPointCost { get; set; }

        public Animation.ItemAnimationType ItemAnimation { get; set; }

        public LootGrinder.Graphics.Effects.ParticleType ParticleType { get; set; }
    }
}
