/*
 * Loads spells from three XML files into the shared static Spells dictionary, keyed by lowercase
 * name, and picks a spell shop selection from that dictionary. Initialize has to run before
 * GetSpell or CalculateStoreSpells, because both only read the dictionary it fills.
 * CalculateStoreSpells shuffles all loaded spells using a seed, filters them against the player's
 * heroes and inventory, then sorts them with PriceLowToHighComparer and keeps the first ten.
 */
using System.Collections.Generic;
using LootGrinder.Logic.Actors;
using LootGrinder.Utility;

namespace LootGrinder.Logic.Spells
{
    public static class SpellBook
    {
        #region Attributes
        /// <summary>
        /// All loaded spells. (name, spell).
        /// </summary>
        public static Dictionary<string, Spell> Spells = new Dictionary<string, Spell>();
        public const int COST_REDUCTION_RATIO = 10;
        #endregion Attributes

        #region Initialization
        /// <summary>
        /// Loads the spells from xml into memory.
        /// </summary>
        public static void Initialize()
        {
            Spell[] spells = UtilityPhone.DeserializeFromXML<Spell[]>("Items/diamond.xml");

            for (int i = 0; i < spells.Length; i++)
            {
                string name = spells[i].Name.ToLower();

                // Keys are lowercased, so names that differ only in case count as duplicates. A
                // duplicate throws instead of overwriting, and any spells added before it stay in
                // the dictionary.
                if (Spells.ContainsKey(name))
                {
                    throw new System.Exception("There is a spell already that contains that Name (" + name + "),  from diamond.");
                }

                // Integer division takes a tenth off the price, rounded down: a price of 250 loses
                // 25 and becomes 225. Prices from 0 to 9 lose nothing.
                spells[i].BuyPrice -= spells[i].BuyPrice / COST_REDUCTION_RATIO;
                Spells.Add(name, spells[i]);
            }

            spells = UtilityPhone.DeserializeFromXML<Spell[]>("Items/pearl.xml");

            for (int i = 0; i < spells.Length; i++)
            {
                string name = spells[i].Name.ToLower();

                if (Spells.ContainsKey(name))
                {
                    throw new System.Exception("There is a spell already that contains that Name (" + name + "), from pearl.");
                }

                spells[i].BuyPrice -= spells[i].BuyPrice / COST_REDUCTION_RATIO;
                Spells.Add(name, spells[i]);
            }

            spells = UtilityPhone.DeserializeFromXML<Spell[]>("Items/othermagic.xml");

            for (int i = 0; i < spells.Length; i++)
            {
                string name = spells[i].Name.ToLower();

                if (Spells.ContainsKey(name))
                {
                    throw new System.Exception("There is a spell already that contains that Name (" + name + "), from othermagic.");
                }

                spells[i].BuyPrice -= spells[i].BuyPrice / COST_REDUCTION_RATIO;
                Spells.Add(name, spells[i]);
            }
        }

        public static Spell GetSpell(string name)
        {
            // Lowercased to match how Initialize stores its keys. An unknown name returns null
            // instead of throwing.
            name = name.ToLower();

            if (Spells.ContainsKey(name))
                return Spells[name];

            return null;
        }
        #endregion Initialization

        #region StoreSpells
        public static List<Spell> CalculateStoreSpells(double randomSeed)
        {
            List<Spell> spells = new List<Spell>();

            int averageLevel = 0;

            foreach (HeroActor hero in Player.Instance.Heroes)
            {
                averageLevel += hero.Level;
            }

            // The sum is always divided by 4, whatever the number of heroes. Integer division
            // truncates: levels 3, 4, 4 and 5 sum to 16, giving 4.
            averageLevel /= 4;
            // Highest buy price among spells the player already owns. It stays 0 when the
            // inventory has no spells.
            int expensiveSpell = 0;

            foreach (Spell spell in Player.Instance.Inventory.Spells)
            {
                if (spell.BuyPrice > expensiveSpell)
                {
                    expensiveSpell = spell.BuyPrice;
                }
            }

            int length = 0;
            // The shuffle order depends on randomSeed, so the 20-spell cap below decides which
            // spells become candidates.
            List<Spell> suffledSpells = UtilityCollection.ShuffleList<Spell>(randomSeed, SpellBook.Spells.Values);

            foreach (Spell spell in suffledSpells)
            {
                if (spell != null)
                {
                    // Spells with a price of zero or less are never offered.
                    if (spell.BuyPrice > 0)
                    {
                        if (!Player.Instance.Inventory.Spells.Contains(spell))
                        {
                            // A spell qualifies if it costs no more than the priciest owned spell,
                            // or no more than averageLevel * 2700. For example, an average level
                            // of 4 allows prices up to 10800.
                            if (spell.BuyPrice <= expensiveSpell)
                            {
                                spells.Add(spell);
                                length++;
                            }
                            else if (spell.BuyPrice <= (averageLevel * 2700))
                            {
                                spells.Add(spell);
                                length++;
                            }
                        }
                    }

                    // The loop stops once 20 candidates have been collected, even if later spells
                    // would qualify.
                    if (length >= 20)
                    {
                        break;
                    }
                }
            }

            spells.Sort(new PriceLowToHighComparer());

            // Because the list was sorted cheapest first, trimming it keeps the ten cheapest
            // candidates.
            if (spells.Count > 10)
            {
                spells.RemoveRange(10, spells.Count - 10);
            }

            return spells;
        }

        /// <summary>
        /// Orders spells by BuyPrice in ascending order. Spells with equal prices compare as 0.
        /// </summary>
        public class PriceLowToHighComparer : IComparer<Spell>
        {
            public int Compare(Spell a, Spell b)
            {
                if (a.BuyPrice > b.BuyPrice)
                {
                    return 1;
                }
                else
                {
                    if (a.BuyPrice < b.BuyPrice)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the reverse of PriceLowToHighComparer and puts the most expensive spells first.
        /// </summary>
        public class PriceHighToLowComparer : IComparer<Spell>
        {
            public int Compare(Spell a, Spell b)
            {
                if (a.BuyPrice > b.BuyPrice)
                {
                    return -1;
                }
                else
                {
                    if (a.BuyPrice < b.BuyPrice)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        #endregion
    }
}
