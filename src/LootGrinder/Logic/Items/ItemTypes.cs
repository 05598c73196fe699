/*
 * Builds the game's item catalogue from XML files at start-up and answers item lookups, store
 * stock and random loot from it. Initialize fills three dictionaries keyed by lower-cased name
 * (weapons, armor, consumables), so it must run before GetItem, the Get* helpers,
 * CalculateStoreItems or GenerateLoot. CalculateStoreItems reads the party's hero levels and owned
 * gear from Player.Instance to pick and cap a stock list. GenerateLoot calls it in loot mode and
 * uses Player.Instance.LootChance as a counter that gives more drop attempts after each miss. The
 * nested comparers order items by BuyPrice, and InventoryUIComparer also groups them by item kind.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Tasklets.Tasks;
using LootGrinder.Logic.Spells;
using LootGrinder.Utility;
using LootGrinder.Logic;

namespace LootGrinder.Logic.Items
{
    public static class ItemTypes
    {
        /// <summary>
        /// Most prices are cut by their own tenth during Initialize with value -= value / 10 in
        /// integer division, so a BuyPrice of 105 becomes 105 - 10 = 95 and a price of 9 stays 9.
        /// </summary>
        public const int COST_REDUCTION_RATIO = 10; //1/x is the ratio

        /// <summary>
        /// Keys are lower-cased item names. Weapons also holds a null entry under the empty key,
        /// and the weapon branch of CalculateStoreItems skips it.
        /// </summary>
        public static Dictionary<String, Weapon> Weapons = new Dictionary<string, Weapon>();
        public static Dictionary<String, Armor> Armor = new Dictionary<string, Armor>();
        public static Dictionary<String, Consumable> Consumables = new Dictionary<string, Consumable>();

        /// <summary>
        /// Loaded in Initialize from the "Items/weapons" content asset.
        /// </summary>
        public static Texture2D WeaponTexture;

        /// <summary>
        /// Must run once before any lookup. A second call throws from Dictionary.Add on the
        /// repeated empty key. Any name that repeats within the same dictionary, ignoring case,
        /// stops loading with an exception that names the source file.
        /// </summary>
        public static void Initialize()
        {
            //This is the default "empty" item.
            Weapons.Add("", null);

            WeaponTexture = DeviceManager.Instance.Content.Load<Texture2D>("Items/weapons");

            //## Weapons ##///////////////////////////////////////////////////////////////////////////////////////////////
            Weapon[] weapons = UtilityPhone.DeserializeFromXML<Weapon[]>("Items/swords.xml");
            // The sword, dagger, staff and rod files all follow the same steps: reject a duplicate
            // lower-cased name, discount both prices by a tenth, then store the entry under the
            // lower-cased name.
            for(int i = 0; i < weapons.Length; i++)
            {
                // The check uses the lower-cased name, so "Gladius" in one file and "gladius" in
                // another collide and throw.
                if (Weapons.ContainsKey(weapons[i].Name.ToLower()))
                {
                    throw new Exception("There is an item already that contains the Name (" + weapons[i].Name.ToLower() + "), from swords.");
                }

                // Integer division: a BuyPrice of 250 loses 25 and becomes 225.
                weapons[i].BuyPrice -= weapons[i].BuyPrice / COST_REDUCTION_RATIO;
                weapons[i].SellPrice -= weapons[i].SellPrice / COST_REDUCTION_RATIO;
                
                Weapons.Add(weapons[i].Name.ToLower(), weapons[i]);
            }

            weapons = UtilityPhone.DeserializeFromXML<Weapon[]>("Items/daggers.xml");
            for (int i = 0; i < weapons.Length; i++)
            {
                if (Weapons.ContainsKey(weapons[i].Name.ToLower()))
                {
                    throw new Exception("There is an item already that contains that Name (" + weapons[i].Name.ToLower() + "), from daggers.");
                }

                weapons[i].BuyPrice -= weapons[i].BuyPrice / COST_REDUCTION_RATIO;
                weapons[i].SellPrice -= weapons[i].SellPrice / COST_REDUCTION_RATIO;

                Weapons.Add(weapons[i].Name.ToLower(), weapons[i]);
            }

            weapons = UtilityPhone.DeserializeFromXML<Weapon[]>("Items/staves.xml");
            for (int i = 0; i < weapons.Length; i++)
            {
                if (Weapons.ContainsKey(weapons[i].Name.ToLower()))
                {
                    throw new Exception("There is an item already that contains that Name (" + weapons[i].Name.ToLower() + "), from staves.");
                }

                weapons[i].BuyPrice -= weapons[i].BuyPrice / COST_REDUCTION_RATIO;
                weapons[i].SellPrice -= weapons[i].SellPrice / COST_REDUCTION_RATIO;

                Weapons.Add(weapons[i].Name.ToLower(), weapons[i]);
            }

            weapons = UtilityPhone.DeserializeFromXML<Weapon[]>("Items/rods.xml");
            for (int i = 0; i < weapons.Length; i++)
            {
                if (Weapons.ContainsKey(weapons[i].Name.ToLower()))
                {
                    throw new Exception("There is an item already that contains that Name (" + weapons[i].Name.ToLower() + "), from rods.");
                }

                weapons[i].BuyPrice -= weapons[i].BuyPrice / COST_REDUCTION_RATIO;
                weapons[i].SellPrice -= weapons[i].SellPrice / COST_REDUCTION_RATIO;

                Weapons.Add(weapons[i].Name.ToLower(), weapons[i]);
            }

            // Entries from other.xml are stored without the tenth discount and keep the prices
            // given in the file.
            weapons = UtilityPhone.DeserializeFromXML<Weapon[]>("Items/other.xml");
            for (int i = 0; i < weapons.Length; i++)
            {
                if (Weapons.ContainsKey(weapons[i].Name.ToLower()))
                {
                    throw new Exception("There is an item already that contains that Name (" + weapons[i].Name.ToLower() + "), from other.");
                }

                Weapons.Add(weapons[i].Name.ToLower(), weapons[i]);
            }

            //## Armor ##///////////////////////////////////////////////////////////////////////////////////////////////
            Armor[] armors = UtilityPhone.DeserializeFromXML<Armor[]>("Items/shields.xml");
            // Shields, accessories, headgear and bodygear all go into the one Armor dictionary, so
            // names must be unique across those four files.
            for (int i = 0; i < armors.Length; i++)
            {
                if (Armor.ContainsKey(armors[i].Name.ToLower()))
                {
                    throw new Exception("There is an item already that contains that Name (" + armors[i].Name.ToLower() + "), from shields.");
                }

                armors[i].BuyPrice -= armors[i].BuyPrice / COST_REDUCTION_RATIO;
                armors[i].SellPrice -= armors[i].SellPrice / COST_REDUCTION_RATIO;

                Armor.Add(armors[i].Name.ToLower(), armors[i]);
            }

            armors = UtilityPhone.DeserializeFromXML<Armor[]>("Items/accessories.xml");
            for (int i = 0; i < armors.Length; i++)
            {
                if (Armor.ContainsKey(armors[i].Name.ToLower()))
                {
                    throw new Exception("There is an item already that contains that Name (" + armors[i].Name.ToLower() + "), from accessories.");
                }

                armors[i].BuyPrice -= armors[i].BuyPrice / COST_REDUCTION_RATIO;
                armors[i].SellPrice -= armors[i].SellPrice / COST_REDUCTION_RATIO;

                Armor.Add(armors[i].Name.ToLower(), armors[i]);
            }

            armors = UtilityPhone.DeserializeFromXML<Armor[]>("Items/headgear.xml");
            for (int i = 0; i < armors.Length; i++)
            {
                if (Armor.ContainsKey(armors[i].Name.ToLower()))
                {
                    throw new Exception("There is an item already that contains that Name (" + armors[i].Name.ToLower() + "), from headgear.");
                }

                armors[i].BuyPrice -= armors[i].BuyPrice / COST_REDUCTION_RATIO;
                armors[i].SellPrice -= armors[i].SellPrice / COST_REDUCTION_RATIO;

                Armor.Add(armors[i].Name.ToLower(), armors[i]);
            }

            armors = UtilityPhone.DeserializeFromXML<Armor[]>("Items/bodygear.xml");
            for (int i = 0; i < armors.Length; i++)
            {
                if (Armor.ContainsKey(armors[i].Name.ToLower()))
                {
                    throw new Exception("There is an item already that contains that Name (" + armors[i].Name.ToLower() + "), from bodygear.");
                }

                armors[i].BuyPrice -= armors[i].BuyPrice / COST_REDUCTION_RATIO;
                armors[i].SellPrice -= armors[i].SellPrice / COST_REDUCTION_RATIO;

                Armor.Add(armors[i].Name.ToLower(), armors[i]);
            }

            //## Consumables ##/////////////////////////////////////////////////////////////////////////////////////////
            Consumable[] consumables = UtilityPhone.DeserializeFromXML<Consumable[]>("Items/consumables.xml");
            // Consumables get the same duplicate check and price discount as weapons and armor.
            for (int i = 0; i < consumables.Length; i++)
            {
                if (Consumables.ContainsKey(consumables[i].Name.ToLower()))
                {
                    throw new Exception("There is an item already that contains that Name (" + consumables[i].Name.ToLower() + "), from consumables.");
                }

                consumables[i].BuyPrice -= consumables[i].BuyPrice / COST_REDUCTION_RATIO;
                consumables[i].SellPrice -= consumables[i].SellPrice / COST_REDUCTION_RATIO;

                Consumables.Add(consumables[i].Name.ToLower(), consumables[i]);
            }
        }

        /// <summary>
        /// Looks in Weapons, then Armor, then Consumables and returns the first match, so a name
        /// present in two dictionaries yields the weapon. A null or empty name returns null before
        /// any lookup, and an unknown name also returns null.
        /// </summary>
        public static Item GetItem(string name)
        {
            if(String.IsNullOrEmpty(name))
            {
                return null;
            }

            name = name.ToLower();

            Item item = null;
            if(Weapons.ContainsKey(name))
            {
                item = Weapons[name.ToLower()];
            }
            else if (Armor.ContainsKey(name))
            {
                item = Armor[name.ToLower()];
            }
            else if (Consumables.ContainsKey(name))
            {
                item = Consumables[name.ToLower()];
            }

            return item;
        }

        /// <summary>
        /// Lower-cases the name and returns null when it is not a known weapon. GetArmor and
        /// GetConsumable work the same way on their own dictionaries.
        /// </summary>
        public static Weapon GetWeapon(string name) 
        { 
            name = name.ToLower(); 
            Weapon item = null;
            if (Weapons.ContainsKey(name))
            {
                item = Weapons[name];
            }
            return item;
        }

        public static Armor GetArmor(string name) 
        {
            name = name.ToLower();
            Armor item = null;
            if (Armor.ContainsKey(name))
            {
                item = Armor[name];
            }
            return item;
        }

        public static Consumable GetConsumable(string name)
        {
            name = name.ToLower();
            Consumable item = null;
            if (Consumables.ContainsKey(name))
            {
                item = Consumables[name];
            }
            return item;
        }

        /// <summary>
        /// Each call raises LootChance by one before rolling, so the number of drop attempts grows
        /// with every call that drops nothing. Example: after three dry calls LootChance is 4 on
        /// the next call, which gives four draws, each succeeding when RandomInt(0, 255) returns 25
        /// or less.
        /// </summary>
        public static Item GenerateLoot() 
        { 
            Player.Instance.LootChance += 1;

            String type = String.Empty;
            // A result of 0 chooses weapons, 1 chooses armor, and any other value chooses
            // consumables.
            int seed = UtilityMath.RandomInt(0, 6);
            if(seed == 0)
            {
                type = "weapons";
            }
            else if(seed == 1)
            {
                type = "armor";
            }
            else
            {
                type = "items";
            }

            // Loot mode leaves the weapon and armor lists unsorted and shuffles consumables, so
            // the first entry is a shuffled pick rather than the cheapest.
            List<Item> possibleItems = ItemTypes.CalculateStoreItems(type, UtilityMath.Random.NextDouble(), true);

            // With no candidate there is no drop, and LootChance keeps the increment made above.
            if (possibleItems.Count == 0)
                return null;

            // On the first draw that hits, the counter resets to 0 and the first candidate is
            // returned. If no draw hits, the counter stays raised for the next call.
            for (int i = 0; i < Player.Instance.LootChance; i++)
            {
                seed = UtilityMath.RandomInt(0, 255);
                if (seed <= 25)
                {
                    Player.Instance.LootChance = 0;
                    return possibleItems[0];
                }
            }

            return null; 
        }

        /// <summary>
        /// Sorts by BuyPrice ascending, with equal prices comparing as 0. Store lists are ordered
        /// with it.
        /// </summary>
        public class PriceLowToHighComparer : IComparer<Item>
        {
            public int Compare(Item a, Item b)
            {
                if (a.BuyPrice > b.BuyPrice)
                {
                    return 1;
                }
                else if (a.BuyPrice < b.BuyPrice)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Reverses PriceLowToHighComparer, putting the highest BuyPrice first.
        /// </summary>
        public class PriceHighToLowComparer : IComparer<Item>
        {
            public int Compare(Item a, Item b)
            {
                if (a.BuyPrice > b.BuyPrice)
                {
                    return -1;
                }
                else if (a.BuyPrice < b.BuyPrice)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Orders consumables first, then weapons, then armor, and by BuyPrice ascending inside
        /// each group. A weapon compared with an item that is neither a consumable nor armor also
        /// falls through to the price test.
        /// </summary>
        public class InventoryUIComparer : IComparer<Item>
        {
            public int Compare(Item a, Item b)
            {
                if (a is Consumable)
                {
                    if (b is Consumable)
                    {
                        if (a.BuyPrice > b.BuyPrice)
                        {
                            return 1;
                        }
                        else if (a.BuyPrice < b.BuyPrice)
                        {
                            return -1;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        return -1;
                    }
                }
                else if (a is Weapon)
                {
                    if (b is Consumable)
                    {
                        return 1;
                    }
                    else if (b is Armor)
                    {
                        return -1;
                    }
                    else
                    {
                        if (a.BuyPrice > b.BuyPrice)
                        {
                            return 1;
                        }
                        else if (a.BuyPrice < b.BuyPrice)
                        {
                            return -1;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }
                else if (a is Armor)
                {
                    if (b is Armor)
                    {
                        if (a.BuyPrice > b.BuyPrice)
                        {
                            return 1;
                        }
                        else if (a.BuyPrice < b.BuyPrice)
                        {
                            return -1;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    // An item of none of the three kinds on the left compares equal to anything.
                    return 0;
                }
            }
        }

        /// <summary>
        /// Generates a list of items a merchant will sell. Sorted by lowest price.
        /// </summary>
        /// <param name="store">Weapons, Armor, or Items</param>
        /// <returns>
        /// When requesting Weapons or Armor, the merchant will have a set group of items it will always have and a selection
        /// of random items in that store.
        /// </returns>
        public static List<Item> CalculateStoreItems(string store, double randomSeed, bool lootGenerator)
        {
            // randomSeed feeds UtilityCollection.ShuffleList. lootGenerator selects loot mode,
            // which uses lower price caps and skips sorting, so the caller gets the shuffled
            // order.
            List<Item> storeItems = new List<Item>();

            int averageLevel = 0;
            foreach (HeroActor hero in Player.Instance.Heroes)
            {
                averageLevel += hero.Level;
            }
            // The sum of hero levels is divided by 4, the party size Player.Initialize creates.
            // Levels 10, 12, 8 and 10 give 40 / 4 = 10.
            averageLevel /= 4;

            if (store == "weapons")
            {
                // The level cap is averageLevel * costMod. At average level 10 a store accepts
                // weapons priced up to 6500 and loot up to 2160.
                int costMod = (lootGenerator) ? 216 : 650;
                int maxCost = 0;
                int totalCost = 0;
                int numWeapons = 0;

                // Scans owned weapons for their highest BuyPrice and their total. totalCost is
                // turned into the average below.
                foreach (Item item in Player.Instance.Inventory.Items.Keys)
                {
                    if (item is Weapon)
                    {
                        totalCost += item.BuyPrice;
                        ++numWeapons;

                        if (item.BuyPrice > maxCost)
                        {
                            maxCost = item.BuyPrice;
                        }
                    }
                }

                if (numWeapons > 0)
                {
                    // Float division, then truncation: owned weapons at 100 and 301 average 200.5,
                    // which is stored as 200.
                    totalCost = (int)((float)totalCost / (float)numWeapons);
                }

                // True when the average owned weapon is worth more than half the dearest one.
                // Example: owned weapons at 100 and 300 give 150 < 200, so every weapon up to 300
                // qualifies even above the level cap. With no weapons owned both values are 0, and
                // only the level cap applies.
                bool checkAverage = (((maxCost / 2) < totalCost));

                int count = 0;
                List<Weapon> cache = UtilityCollection.ShuffleList<Weapon>(randomSeed, Weapons.Values);

                foreach (Weapon weapon in cache)
                {
                    // Skips the null entry stored under the empty key and any weapon named
                    // "Empty".
                    if (weapon != null && weapon.Name != "Empty")
                    {
                        // A weapon that fails the owned-gear test can still pass on the level cap.
                        if (checkAverage && weapon.BuyPrice <= maxCost)
                        {
                            storeItems.Add(weapon);
                            ++count;
                        }
                        else if (weapon.BuyPrice <= (averageLevel * costMod))
                        {
                            storeItems.Add(weapon);
                            ++count;
                        }

                        // At most 30 picks are taken from the shuffled order, before any sorting.
                        if (count >= 30)
                        {
                            break;
                        }
                    }
                }

                if (!lootGenerator)
                    storeItems.Sort(new PriceLowToHighComparer());

                // Keeps 15 items: for a store, the 15 cheapest of the picks; for loot, the first
                // 15 in shuffled order.
                if (storeItems.Count > 15)
                {
                    storeItems.RemoveRange(15, storeItems.Count - 15);
                }
            }
            else if (store == "armor")
            {
                // Armor follows the weapon branch with its own multipliers: at average level 10
                // the cap is 5880 for a store and 1960 for loot.
                int costMod = (lootGenerator) ? 196 : 588;
                int maxCost = 0;
                int totalCost = 0;
                int numArmor = 0;

                foreach (Item item in Player.Instance.Inventory.Items.Keys)
                {
                    if (item is Armor)
                    {
                        totalCost += item.BuyPrice;
                        ++numArmor;

                        if (item.BuyPrice > maxCost)
                        {
                            maxCost = item.BuyPrice;
                        }
                    }
                }

                if (numArmor > 0)
                {
                    totalCost = (int)((float)totalCost / (float)numArmor);
                }

                bool checkAverage = (((maxCost / 2) < totalCost));

                int count = 0;
                List<Armor> cache = UtilityCollection.ShuffleList<Armor>(randomSeed, Armor.Values);

                foreach (Armor armor in cache)
                {
                    // Armor gets only the null check, with no "Empty" name test.
                    if (armor != null)
                    {
                        if (checkAverage && armor.BuyPrice <= maxCost)
                        {
                            storeItems.Add(armor);
                            ++count;
                        }
                        else if (armor.BuyPrice <= (averageLevel * costMod))
                        {
                            storeItems.Add(armor);
                            ++count;
                        }

                        if (count >= 30)
                        {
                            break;
                        }

                    }
                }

                if (!lootGenerator)
                    storeItems.Sort(new PriceLowToHighComparer());

                if (storeItems.Count > 15)
                {
                    storeItems.RemoveRange(15, storeItems.Count - 15);
                }
            }
            else if (store == "items")
            {
                // Consumables ignore hero levels and owned items, so every one is offered.
                foreach (Consumable consumable in Consumables.Values)
                {
                    storeItems.Add(consumable);
                }

                // A store lists consumables cheapest first, while loot shuffles them with
                // randomSeed.
                if (!lootGenerator)
                    storeItems.Sort(new PriceLowToHighComparer());
                else
                    storeItems = UtilityCollection.ShuffleList<Item>(randomSeed, storeItems);
            }

            // The store comparison is case-sensitive. Any string other than "weapons", "armor" or
            // "items" yields an empty list, which GenerateLoot treats as no drop.
            return storeItems;
        }

    }
}
