/*
 * Describes a monster formation as an identifier, job points, an escape value (zero makes the
 * escape ability refuse), and a list of monsters, each placed by name, screen position and
 * formation slot.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace LootGrinder.Logic.Monsters
{
    public class Formation
    {
        public short FormationID { get; set; }
        public byte JobPoints { get; set; }
        public byte ToEscape { get; set; }

        private List<MonsterPositioning> monsters = new List<MonsterPositioning>();
        public List<MonsterPositioning> Monsters { get { return monsters; } set { monsters = value; } }
    }

    public class MonsterPositioning
    {
        public string Name { get; set; }
        public Vector2 Position { get; set; }
        public FormationPositions FormationPostion { get; set; }
    }
}
