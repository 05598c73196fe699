/*
 * Loads the game's data through its own loaders and checks that the names one data file uses for
 * another resolve: items are unique across the three item tables, monsters' drops, steals and
 * spells exist, their AI action kinds stay within four known types, and formations and encounter
 * groups point at loaded monsters and formations. The constructor loads characters and monsters
 * before each test, and the world map's private formation and encounter tables are read by
 * reflection through Field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LootGrinder.Logic;
using LootGrinder.Logic.Battles.Actions.MonsterActions;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.World;
using Xunit;

namespace LootGrinder.Tests
{
    /// <summary>
    /// Every data file loads through the game's own loaders, and every name one file gives another resolves.
    /// </summary>
    [Collection("Game")]
    public class DataTests
    {
        public DataTests(GameFixture game)
        {
            LogicCore.Instance.LoadCharacters();
            LogicCore.Instance.LoadMonsters();
        }

        [Fact]
        public void DataLoadsAndEveryCrossReferenceResolves()
        {
            // item names are unique across weapons, armor and consumables (saves store names), and the code's look-ups exist
            List<string> names = ItemTypes.Weapons.Keys.Where(k => k != "")
                .Concat(ItemTypes.Armor.Keys).Concat(ItemTypes.Consumables.Keys).ToList();
            // A name that appears in two of the three tables makes Distinct shorter than the
            // concatenated list, and the assertion fails.
            Assert.Equal(names.Count, names.Distinct().Count());
            foreach (string name in new[] { "empty", "staff", "gladius", "shiv", "rod", "cloak", "small potion" })
                Assert.NotNull(ItemTypes.GetItem(name));
            Assert.Contains(SpellBook.Spells.Keys, n => n.StartsWith("cure"));

            // monsters: their items, spells and specialties, and all four AI kinds between them
            HashSet<Type> kinds = new HashSet<Type>();
            foreach (Monster monster in Beastiary.Monsters.Values)
            {
                Assert.NotNull(monster.SpecialtyName);
                Assert.NotEmpty(monster.AIActions);
                kinds.UnionWith(monster.AIActions.Select(a => a.GetType()));
                // A null or empty slot means the monster has no item there, so only slots that
                // hold a name have to resolve.
                foreach (string item in new[] { monster.DropAlways, monster.DropRare, monster.StealCommon, monster.StealRare })
                    Assert.True(string.IsNullOrEmpty(item) || ItemTypes.GetItem(item) != null, monster.Name + ": " + item);
                foreach (string spell in monster.Spells)
                    Assert.NotNull(SpellBook.GetSpell(spell));
            }
            // Superset(expected, actual) fails only if a monster uses a kind outside these four;
            // it does not require each of the four to appear.
            Assert.Superset(new HashSet<Type> { typeof(FightAction), typeof(SpecialtyAction), typeof(SpellAction), typeof(GoblinPunchAction) }, kinds);

            // formations name loaded monsters; each of the eight worlds has encounter groups whose formations exist
            Dictionary<short, Formation> formations = Field<Dictionary<short, Formation>>("formations");
            Dictionary<WorldTypes, List<EncounterGroup>> encounters = Field<Dictionary<WorldTypes, List<EncounterGroup>>>("encounters");
            foreach (Formation formation in formations.Values)
                foreach (MonsterPositioning position in formation.Monsters)
                    Assert.True(Beastiary.Monsters.ContainsKey(position.Name), formation.FormationID + ": " + position.Name);
            // Worlds 1 through 8 are reached by casting the loop index to WorldTypes, and each
            // must have at least one encounter group.
            for (int i = 1; i <= 8; i++)
            {
                Assert.NotEmpty(encounters[(WorldTypes)i]);
                foreach (EncounterGroup group in encounters[(WorldTypes)i])
                    Assert.All(group.FormationChance, chance => Assert.True(formations.ContainsKey((short)chance.X), (WorldTypes)i + ": " + chance.X));
            }
        }

        private static T Field<T>(string name)
        {
            // Reads a private instance field of WorldMap.Instance by name; if the name does not
            // match a field, GetField returns null and the GetValue call throws.
            return (T)typeof(WorldMap).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(WorldMap.Instance);
        }
    }
}
