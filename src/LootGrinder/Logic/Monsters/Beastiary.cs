/*
 * Static registry of monster definitions, keyed by the lowercased monster name. Initialize must
 * run before GetMonsterActor. It deserializes eight XML files in a fixed order, four regions and
 * then four boss files, and stamps each monster with its region's texture before adding it. A name
 * that is already present, in any letter case, throws and stops the load partway, leaving the
 * earlier entries in place. A second call throws on the first name that was already loaded.
 * GetMonsterActor lowercases the requested name, looks it up, and hands the stored Monster to
 * ActorFactory.
 */
using System;
using System.Collections.Generic;

using LootGrinder.Logic.Actors;
using LootGrinder.Utility;

using Microsoft.Xna.Framework;

namespace LootGrinder.Logic.Monsters
{
    /// <summary>
    /// Singleton for holding the data to each monster. Data is
    /// initialized (read in) at the time at the initialization of this class.
    /// </summary>
    public static class Beastiary
    {
        // Attributes
        public static Dictionary<string, Monster> Monsters = new Dictionary<string, Monster>();


        /// <summary>
        /// Initialize by reading in all of the monsters from the monster xml files.
        /// </summary>
        public static void Initialize()
        {
            // Read in forest.xml
            Monster[] monsterArray = UtilityPhone.DeserializeFromXML<Monster[]>("Monsters/forest.xml");
            // An empty file adds nothing, and every file after it is still read.
            for (int i = 0; i < monsterArray.Length; ++i)
            {
                // Keys are lowercased, so two names that differ only in case count as duplicates.
                // This check fires before Add, so the message names the file that caused the
                // clash.
                if (Monsters.ContainsKey(monsterArray[i].Name.ToLower()))
                    throw new Exception("There is a monster already that contains that Name, from forest.");
                // The texture is set here after deserializing, which overwrites any value the XML
                // supplied.
                monsterArray[i].TextureFile = "forest1";
                // The Monster object itself is stored, and later lookups return this same entry.
                Monsters.Add(monsterArray[i].Name.ToLower(), monsterArray[i]);
            }

            // Read in field.xml
            monsterArray = UtilityPhone.DeserializeFromXML<Monster[]>("Monsters/field.xml");
            // Same pattern as the forest loop, with field monsters getting the field1 texture.
            for (int i = 0; i < monsterArray.Length; ++i)
            {
                if (Monsters.ContainsKey(monsterArray[i].Name.ToLower()))
                    throw new Exception("There is a monster already that contains that Name, from field.");
                monsterArray[i].TextureFile = "field1";
                Monsters.Add(monsterArray[i].Name.ToLower(), monsterArray[i]);
            }

            // Read in mountain.xml
            monsterArray = UtilityPhone.DeserializeFromXML<Monster[]>("Monsters/mountain.xml");
            // Mountain monsters get the mountain1 texture.
            for (int i = 0; i < monsterArray.Length; ++i)
            {
                if (Monsters.ContainsKey(monsterArray[i].Name.ToLower()))
                    throw new Exception("There is a monster already that contains that Name, from mountain.");
                monsterArray[i].TextureFile = "mountain1";
                Monsters.Add(monsterArray[i].Name.ToLower(), monsterArray[i]);
            }

            // Read in desert.xml
            monsterArray = UtilityPhone.DeserializeFromXML<Monster[]>("Monsters/desert.xml");
            // Desert monsters get the desert1 texture.
            for (int i = 0; i < monsterArray.Length; ++i)
            {
                if (Monsters.ContainsKey(monsterArray[i].Name.ToLower()))
                    throw new Exception("There is a monster already that contains that Name, from desert.");
                monsterArray[i].TextureFile = "desert1";
                Monsters.Add(monsterArray[i].Name.ToLower(), monsterArray[i]);
            }

            // Read in field bosses
            monsterArray = UtilityPhone.DeserializeFromXML<Monster[]>("Monsters/field_boss.xml");
            // Bosses share the same dictionary as regular monsters, so a boss name must not match
            // any monster name. Field bosses reuse the field1 texture.
            for (int i = 0; i < monsterArray.Length; ++i)
            {
                if (Monsters.ContainsKey(monsterArray[i].Name.ToLower()))
                    throw new Exception("There is a boss that contains that Name, from fieldboss.");
                monsterArray[i].TextureFile = "field1";
                Monsters.Add(monsterArray[i].Name.ToLower(), monsterArray[i]);
            }

            // Mountain bosses reuse the mountain1 texture and follow the same duplicate check.
            monsterArray = UtilityPhone.DeserializeFromXML<Monster[]>("Monsters/mountain_boss.xml");
            for (int i = 0; i < monsterArray.Length; ++i)
            {
                if (Monsters.ContainsKey(monsterArray[i].Name.ToLower()))
                    throw new Exception("There is a boss that contains that Name, from mountain.");
                monsterArray[i].TextureFile = "mountain1";
                Monsters.Add(monsterArray[i].Name.ToLower(), monsterArray[i]);
            }

            // Forest bosses reuse the forest1 texture.
            monsterArray = UtilityPhone.DeserializeFromXML<Monster[]>("Monsters/forest_boss.xml");
            for (int i = 0; i < monsterArray.Length; ++i)
            {
                if (Monsters.ContainsKey(monsterArray[i].Name.ToLower()))
                    throw new Exception("There is a boss that contains that Name, from forest.");
                monsterArray[i].TextureFile = "forest1";
                Monsters.Add(monsterArray[i].Name.ToLower(), monsterArray[i]);
            }

            // Desert bosses reuse the desert1 texture and are the last file loaded.
            monsterArray = UtilityPhone.DeserializeFromXML<Monster[]>("Monsters/desert_boss.xml");
            for (int i = 0; i < monsterArray.Length; ++i)
            {
                if (Monsters.ContainsKey(monsterArray[i].Name.ToLower()))
                    throw new Exception("There is a boss that contains that Name, from desert.");
                monsterArray[i].TextureFile = "desert1";
                Monsters.Add(monsterArray[i].Name.ToLower(), monsterArray[i]);
            }
        }


        /// <summary>
        /// Helper method to get a monster actor.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static MonsterActor GetMonsterActor(string name, Vector2 position,
            FormationPositions formationPos)
        {
            // Lowercasing matches the key form used by Initialize; a null name throws at this
            // call.
            name = name.ToLower();
            if (Monsters.ContainsKey(name))
            {
                // Passes the dictionary's Monster entry together with the requested position and
                // formation slot.
                return ActorFactory.Instance.CreateMonster(Monsters[name],
                    position, formationPos);
            }
            else
            {
                // An unknown name throws instead of returning null, and the message shows the
                // lowercased name.
                throw new Exception("Unknown monster with name: " + name);
            }
        }
    }
}
