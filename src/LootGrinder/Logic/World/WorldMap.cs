/*
 * Holds the battle encounter data for each world type and picks a monster formation for a battle
 * from the party's average level. Initialize must run before GetFormation: it loads encounter
 * groups into per-world lists and formations into a table keyed by ID. GetFormation then maps a
 * chosen group's FormationChance entries back into that table. The class also supplies each world
 * type's battle background path, and it prices and applies an inn rest for the party.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Jobs;
using LootGrinder.Utility;
using LootGrinder.Logic.Monsters;
using Microsoft.Xna.Framework;

namespace LootGrinder.Logic.World
{
    public sealed class WorldMap
    {
        /// <summary>
        /// The one shared instance; the constructor is private, so Instance is the only way to
        /// reach it.
        /// </summary>
        static WorldMap instance = new WorldMap();
        public static WorldMap Instance
        {
            get
            {
                return instance;
            }
        }


        /// <summary>
        /// Upper bound on what UseInn charges; 100 is the lower bound.
        /// </summary>
        public const int MaxInnCost = 700;


        /// <summary>
        /// One list per world type; each group from any file goes to the list of its own WorldType.
        /// </summary>
        private Dictionary<WorldTypes, List<EncounterGroup>> encounters = new Dictionary<WorldTypes, List<EncounterGroup>>();
        /// <summary>
        /// Formations from all files keyed by FormationID; an ID must be unique across every file.
        /// </summary>
        private Dictionary<short, Formation> formations = new Dictionary<short, Formation>();

        /// <summary>
        /// Creates an empty list for each world type value from 1 through 8, the only keys
        /// GetEncounters can find.
        /// </summary>
        private WorldMap()
        {
            for (int i = 1; i <= 8; i++)
                encounters.Add((WorldTypes)i, new List<EncounterGroup>());
        }

        /// <summary>
        /// Nothing is cleared first, so a repeated call appends the encounter groups again and
        /// throws at the first formation ID already stored.
        /// </summary>
        public void Initialize()
        {
            // Encounter groups
            EncounterGroup[] encountergroupsForest = UtilityPhone.DeserializeFromXML<EncounterGroup[]>("Monsters/forest_encountergroups.xml");
            for (int i = 0; i < encountergroupsForest.Length; i++)
            {
                List<EncounterGroup> encs = GetEncounters(encountergroupsForest[i].WorldType);
                encs.Add(encountergroupsForest[i]);
            }

            EncounterGroup[] encountergroupsField = UtilityPhone.DeserializeFromXML<EncounterGroup[]>("Monsters/field_encountergroups.xml");
            for (int i = 0; i < encountergroupsField.Length; i++)
            {
                List<EncounterGroup> encs = GetEncounters(encountergroupsField[i].WorldType);
                encs.Add(encountergroupsField[i]);
            }

            EncounterGroup[] encountergroupsMountain = UtilityPhone.DeserializeFromXML<EncounterGroup[]>("Monsters/mountain_encountergroups.xml");
            for (int i = 0; i < encountergroupsMountain.Length; i++)
            {
                List<EncounterGroup> encs = GetEncounters(encountergroupsMountain[i].WorldType);
                encs.Add(encountergroupsMountain[i]);
            }

            EncounterGroup[] encountergroupsDesert = UtilityPhone.DeserializeFromXML<EncounterGroup[]>("Monsters/desert_encountergroups.xml");
            for (int i = 0; i < encountergroupsDesert.Length; i++)
            {
                List<EncounterGroup> encs = GetEncounters(encountergroupsDesert[i].WorldType);
                encs.Add(encountergroupsDesert[i]);
            }

            EncounterGroup[] encountergroupsBoss = UtilityPhone.DeserializeFromXML<EncounterGroup[]>("Monsters/boss_encountergroups.xml");
            for (int i = 0; i < encountergroupsBoss.Length; i++)
            {
                List<EncounterGroup> encs = GetEncounters(encountergroupsBoss[i].WorldType);
                encs.Add(encountergroupsBoss[i]);
            }




            // Formations
            Formation[] formationsForest = UtilityPhone.DeserializeFromXML<Formation[]>("Monsters/forest_formations.xml");
            // A formation whose ID appeared in any earlier file throws here, and the message names
            // the area. Monster names are lowercased in place before the formation is stored.
            for (int i = 0; i < formationsForest.Length; i++)
            {
                if (formations.ContainsKey(formationsForest[i].FormationID))
                    throw new Exception("There is a formation already that contains the ID of " + formationsForest[i].FormationID + ", from forest.");
                for (int j = 0; j < formationsForest[i].Monsters.Count; j++)
                    formationsForest[i].Monsters[j].Name = formationsForest[i].Monsters[j].Name.ToLower();

                formations.Add(formationsForest[i].FormationID, formationsForest[i]);
            }

            Formation[] formationsField = UtilityPhone.DeserializeFromXML<Formation[]>("Monsters/field_formations.xml");
            for (int i = 0; i < formationsField.Length; i++)
            {
                if (formations.ContainsKey(formationsField[i].FormationID))
                    throw new Exception("There is a formation already that contains the ID of " + formationsField[i].FormationID + ", from grassland.");
                for (int j = 0; j < formationsField[i].Monsters.Count; j++)
                    formationsField[i].Monsters[j].Name = formationsField[i].Monsters[j].Name.ToLower();

                formations.Add(formationsField[i].FormationID, formationsField[i]);
            }

            Formation[] formationsMountain = UtilityPhone.DeserializeFromXML<Formation[]>("Monsters/mountain_formations.xml");
            for (int i = 0; i < formationsMountain.Length; i++)
            {
                if (formations.ContainsKey(formationsMountain[i].FormationID))
                    throw new Exception("There is a formation already that contains the ID of " + formationsMountain[i].FormationID + ", from mountain.");
                for (int j = 0; j < formationsMountain[i].Monsters.Count; j++)
                    formationsMountain[i].Monsters[j].Name = formationsMountain[i].Monsters[j].Name.ToLower();

                formations.Add(formationsMountain[i].FormationID, formationsMountain[i]);
            }

            Formation[] formationsDesert = UtilityPhone.DeserializeFromXML<Formation[]>("Monsters/desert_formations.xml");
            for (int i = 0; i < formationsDesert.Length; i++)
            {
                if (formations.ContainsKey(formationsDesert[i].FormationID))
                    throw new Exception("There is a formation already that contains the ID of " + formationsDesert[i].FormationID + ", from desert.");
                for (int j = 0; j < formationsDesert[i].Monsters.Count; j++)
                    formationsDesert[i].Monsters[j].Name = formationsDesert[i].Monsters[j].Name.ToLower();

                formations.Add(formationsDesert[i].FormationID, formationsDesert[i]);
            }

            Formation[] formationsBoss = UtilityPhone.DeserializeFromXML<Formation[]>("Monsters/boss_formations.xml");
            for (int i = 0; i < formationsBoss.Length; i++)
            {
                if (formations.ContainsKey(formationsBoss[i].FormationID))
                    throw new Exception("There is a formation already that contains the ID of " + formationsBoss[i].FormationID + ", from boss.");
                for (int j = 0; j < formationsBoss[i].Monsters.Count; j++)
                    formationsBoss[i].Monsters[j].Name = formationsBoss[i].Monsters[j].Name.ToLower();

                formations.Add(formationsBoss[i].FormationID, formationsBoss[i]);
            }
        }

        /// <summary>
        /// The party level is the sum of hero levels divided by four with integer division, capped
        /// at 50. Heroes at levels 10, 12, 8 and 14 sum to 44 and give 11.
        /// </summary>
        public Formation GetFormation(WorldTypes worldType)
        {
            // Get the average level of your party
            int partylevel = 0;
            foreach (HeroActor hero in Player.Instance.Heroes)
                partylevel += hero.Level;

            partylevel /= 4;

            // config widens the accepted difficulty range. Below party level 5 it is 0, so only
            // groups whose difficulty equals the party level qualify.
            int config = 3;
            if (partylevel < 5)
                config = 0;
            else if (partylevel > 50)
                partylevel = 50;

            // Initialize formations, first determine file level index then
            // generate a formation and return it
            List<EncounterGroup> encounters = new List<EncounterGroup>();
            List<EncounterGroup> all = GetEncounters(worldType);
            if (worldType == WorldTypes.FIELD || worldType == WorldTypes.MOUNTAIN ||
                worldType == WorldTypes.FOREST || worldType == WorldTypes.DESERT)
            {
                foreach (EncounterGroup eg in all)
                {
                    // With config 3, config / 2 is 1, so the window runs from partylevel - 3 to
                    // partylevel + 1; a party level of 11 accepts difficulties 8 through 12.
                    if (partylevel + config / 2 >= eg.DifficultyLevel && partylevel - config <= eg.DifficultyLevel)
                        encounters.Add(eg);
                }
            }
            else // boss
            {
                // Keeps the single group with the smallest difficulty at or above the party level.
                // On a tie the first group found stays, because replacement needs a strictly
                // smaller gap. If every group is below the party level, the list stays empty.
                int bestlv = Int32.MaxValue;
                foreach (EncounterGroup enc in all)
                {
                    if (partylevel <= enc.DifficultyLevel)
                    {
                        if (encounters.Count > 0 && enc.DifficultyLevel - partylevel < bestlv)
                        {
                            bestlv = enc.DifficultyLevel - partylevel;
                            encounters.RemoveAt(0);
                            encounters.Add(enc);
                        }
                        else if (encounters.Count == 0)
                        {
                            bestlv = enc.DifficultyLevel - partylevel;
                            encounters.Add(enc);
                        }
                    }
                }
            }

            // When several groups qualify, shuffling makes the order in which they are tried below
            // random.
            encounters = UtilityCollection.ShuffleList(UtilityMath.Random.NextDouble(), encounters);

            // With no match, one group is taken from the lower part of the list, picked by
            // RandomInt between 0 and all.Count / 2.
            if (encounters.Count == 0)
                encounters.Add(all[UtilityMath.RandomInt(0, all.Count / 2)]);

            foreach (EncounterGroup encounter in encounters)
            {
                // Each FormationChance point pairs a formation ID (X) with a threshold (Y). The
                // points are shuffled, and the first one whose Y is at least the roll wins. With
                // points (4, 60) and (9, 200), a roll of 100 can only pick formation 9, while a
                // roll of 50 picks whichever point the shuffle put first.
                List<Point> possibilities = UtilityCollection.ShuffleList(UtilityMath.Random.NextDouble(), encounter.FormationChance);
                // See what formation was selected, (FORMATION_LEVEL / TOTAL_LEVEL) * 256.0f, chance in 256
                int chance = UtilityMath.RandomInt(0, 255);
                for (int i = 0; i < possibilities.Count; i++)
                {
                    if (chance <= possibilities[i].Y)
                        return formations[(short)possibilities[i].X];
                }
            }

            // Reached only when no point in any group passes its roll; it falls back to the first
            // point of the first group after shuffling.
            return formations[(short)encounters[0].FormationChance[0].X];
        }

        /// <summary>
        /// Maps each world type to its battle background asset path; any other value throws
        /// NotImplementedException.
        /// </summary>
        public string GetBackground(WorldTypes worldTypes)
        {
            switch (worldTypes)
            {
                case WorldTypes.FIELD:
                    return "UI/Battle/Backgrounds/field";
                case WorldTypes.MOUNTAIN:
                    return "UI/Battle/Backgrounds/mountain";
                case WorldTypes.FOREST:
                    return "UI/Battle/Backgrounds/forest";
                case WorldTypes.DESERT:
                    return "UI/Battle/Backgrounds/desert";
                case WorldTypes.DUNGEON:
                    return "UI/Battle/Backgrounds/dungeon";
                case WorldTypes.CAVE:
                    return "UI/Battle/Backgrounds/cave";
                case WorldTypes.TOWER:
                    return "UI/Battle/Backgrounds/tower";
                case WorldTypes.TOMB:
                    return "UI/Battle/Backgrounds/tomb";
            }

            throw new NotImplementedException("Unable to get background for type " + worldTypes);
        }

        /// <summary>
        /// Prices the rest at 4 gold per missing HP, 7 per missing MP and 230 per hero with at
        /// least one of the listed status ailments. A hero missing 50 HP and 10 MP while poisoned
        /// costs 200 + 70 + 230 = 500.
        /// </summary>
        public static int InnCost()
        {
            int total_missinghp = 0;
            int total_missingmp = 0;
            int needsItem = 0;

            // Amt gold to restore missing hp + mp
            foreach (HeroActor hero in Player.Instance.Heroes)
            {
                total_missinghp += hero.GetAttributeHero().EffectiveMaxHitPoints - hero.GetAttributeHero().CurrentHitPoints;
                total_missingmp += hero.GetAttributeHero().EffectiveMaxMagicPoints - hero.GetAttributeHero().CurrentMagicPoints;
                if (hero.GetStatus().HasBlind || hero.GetStatus().HasMini || hero.GetStatus().HasSilence || hero.GetStatus().HasPoison || hero.GetStatus().HasStone || hero.GetStatus().HasToad || hero.GetStatus().HasZombie)
                    needsItem++;
            }

            return total_missinghp * 4 + total_missingmp * 7 + needsItem * 230;
        }

        /// <summary>
        /// The charge is InnCost clamped to the range 100 to MaxInnCost, so an estimate of 40 costs
        /// 100 and one of 900 costs 700. Every hero is then fully restored and all status is
        /// cleared.
        /// </summary>
        public static void UseInn()
        {
            int cost = Math.Min(WorldMap.MaxInnCost, Math.Max(100, InnCost()));
            Player.Instance.ChangeGold(-cost);
            foreach (HeroActor hero in Player.Instance.Heroes)
            {
                hero.GetAttributeHero().CurrentHitPoints = hero.GetAttributeHero().EffectiveMaxHitPoints;
                hero.GetAttributeHero().CurrentMagicPoints = hero.GetAttributeHero().EffectiveMaxMagicPoints;
                hero.GetStatus().ClearAllStatus();
            }
        }

        /// <summary>
        /// Indexes the dictionary directly, so a world type outside 1 to 8 throws
        /// KeyNotFoundException instead of returning an empty list.
        /// </summary>
        private List<EncounterGroup> GetEncounters(WorldTypes worldType)
        {
            return encounters[worldType];
        }
    }
}
