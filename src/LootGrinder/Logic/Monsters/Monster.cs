/*
 * Holds the data for one monster type: its stats, resistances, weaknesses, AI actions, spells,
 * drop and steal item names, and where its sprite is found. It has no logic; other code reads and
 * fills its properties. Every list field starts empty, so a definition that leaves a list out gets
 * an empty list rather than null, unless a setter assigns null. Numeric stats use byte and short,
 * which limits their range.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using LootGrinder.Graphics.Animations;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Battles.Actions.MonsterActions;
using static LootGrinder.Logic.Items.Weapon;
using LootGrinder.Logic.Spells;
using static LootGrinder.Utility.UtilityCollection;

namespace LootGrinder.Logic.Monsters
{
    public class Monster
    {

        private List<StatusType> statusStart = new List<StatusType>();
        private List<StatusType> statusImmunity = new List<StatusType>();

        private List<ElementType> elementalAbsorbs = new List<ElementType>();
        private List<ElementType> elementalImmunity = new List<ElementType>();
        private List<ElementType> elementalWeakness = new List<ElementType>();

        private List<AttackCategory> cantEvade = new List<AttackCategory>();

        /// <summary>
        /// AI actions are kept in a SerializableList rather than a List.
        /// </summary>
        private SerializableList<MonsterAction> aiActions = new SerializableList<MonsterAction>();

        private List<string> spells = new List<string>();

        /// <summary>
        /// UNKNOWN is 0, so an unset CreatureCat reads as UNKNOWN; the remaining values count up
        /// from NONE = 1 to END = 6.
        /// </summary>
        public enum CreatureType
        {
            UNKNOWN = 0,
            NONE,
            CREATURE,
            HEAVY,
            HUMAN,
            UNDEAD,
            END
        }

        public string Name { get; set; }
        public Color RenderColor { get; set; }

        /// <summary>
        /// Level, ToEvade and ToEvadeMagic are bytes (0 to 255); the short stats below hold at most
        /// 32767.
        /// </summary>
        public byte Level { get; set; }
        public short HitPoints { get; set; }
        public short MagicPoints { get; set; }
        public short Speed { get; set; }

        public short Experience { get; set; }
        public short GoldPieces { get; set; }

        public short Attack { get; set; }
        public short AttackMultiplier { get; set; }
        public byte ToEvade { get; set; }

        public short Defense { get; set; }

        public short MagicPower { get; set; }
        public short MagicMultiplier { get; set; }
        public byte ToEvadeMagic { get; set; }

        public short MagicDefense { get; set; }

        /// <summary>
        /// Each list setter replaces the stored list itself, so a null assigned here is what later
        /// reads return.
        /// </summary>
        public List<StatusType> StatusStart
        {
            get { return statusStart; }
            set { statusStart = value; }
        }

        public List<StatusType> StatusImmunity
        {
            get { return statusImmunity; }
            set { statusImmunity = value; }
        }

        public List<ElementType> ElementalAbsorb
        {
            get { return elementalAbsorbs; }
            set { elementalAbsorbs = value; }
        }

        public List<ElementType> ElementalImmunity
        {
            get { return elementalImmunity; }
            set { elementalImmunity = value; }
        }

        public List<ElementType> ElementalWeakness
        {
            get { return elementalWeakness; }
            set { elementalWeakness = value; }
        }

        public List<AttackCategory> CantEvade
        {
            get { return cantEvade; }
            set { cantEvade = value; }
        }

        public CreatureType CreatureCat { get; set; }

        public bool ImmuneToScan { get; set; }
        public bool ImmuneToControl { get; set; }
        public bool ImmuneToCatch { get; set; }

        public SerializableList<MonsterAction> AIActions
        {
            get { return aiActions; }
            set { aiActions = value; }
        }

        public string SpecialtyName { get; set; }
        public SpecialtyEffects SpecialtyEffect { get; set; }
        public int SpecialtyValue { get; set; }

        public List<string> Spells
        {
            get { return spells; }
            set { spells = value; }
        }

        /// <summary>
        /// Item names stay null when a definition leaves them unset.
        /// </summary>
        public string DropAlways { get; set; }
        public string DropRare { get; set; }

        public string StealCommon { get; set; }
        public string StealRare { get; set; }

        public string TextureFile { get; set; }
        /// <summary>
        /// Source rectangle within the texture named by TextureFile.
        /// </summary>
        public Rectangle TextureFrame { get; set; }
    }
}
