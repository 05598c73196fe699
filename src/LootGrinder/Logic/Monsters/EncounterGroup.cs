using System.Collections.Generic;
using LootGrinder.Logic.World;
using Microsoft.Xna.Framework;

namespace LootGrinder.Logic.Monsters
{
    // Encounter Group
    // This is a grouping of monsters that can be encountered in a particular area
    public class EncounterGroup
    {
        #region EncounterGroup Fields

        private List<Point> formationChance = new List<Point>();
        public List<Point> FormationChance
        {
            get { return formationChance; }
            set { formationChance = value; }
        }

        public WorldTypes WorldType { get; set; }
        public byte DifficultyLevel { get; set; }

        #endregion
    }
}
