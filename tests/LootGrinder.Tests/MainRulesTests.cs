/*
 * Checks the game rules behind the MAIN screen directly, without driving the menus: inn pricing
 * and healing, shop stock and prices, and which items each job and ability can equip. Every test
 * first calls NewParty, which reloads character and monster data and starts a new game through the
 * shared GameFixture, so each test begins with a fresh four-hero party. The tests change shared
 * static state (the item dictionaries, hero levels, jobs and the inventory). The theory that adds
 * test goods removes them and resets levels in a finally block so that later tests see the stock
 * as loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LootGrinder.Graphics.UI;
using LootGrinder.Graphics.UI.Screens;
using LootGrinder.Logic;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Jobs;
using LootGrinder.Logic.Jobs.Abilities;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.World;
using Xunit;

namespace LootGrinder.Tests
{
    /// <summary>
    /// Rules the MAIN screen's jobs rest on: inn cost, shop stock and prices, equip rules.
    /// They need the loaded data (LoadCharacters reads content through the running game) and a fresh party.
    /// </summary>
    [Collection("Game")]
    public class MainRulesTests
    {
        /// <summary>
        /// Fixture shared by the "Game" collection; it owns the running game that NewGame restarts.
        /// </summary>
        private readonly GameFixture game;

        public MainRulesTests(GameFixture game)
        {
            this.game = game;
        }

        private static Player P => Player.Instance;
        private static HeroActor Hero(int i) => Player.Instance.Heroes[i];
        private static Item I(string name) => ItemTypes.GetItem(name);
        /// <summary>
        /// Sorts the names before joining them with commas, so two lists compare equal whatever
        /// their order, e.g. {Staff, Rod} gives "Rod,Staff".
        /// </summary>
        private static string Names(IEnumerable<Item> items) => string.Join(",", items.Select(i => i.Name).OrderBy(n => n));

        /// <summary>
        /// Data is loaded before NewGame so the new party is built from freshly read characters.
        /// </summary>
        private void NewParty()
        {
            LogicCore.Instance.LoadCharacters();
            LogicCore.Instance.LoadMonsters();
            game.NewGame();
        }

        [Fact]
        public void InnCostCountsMissingPointsAndStatusesAndTheChargeIsKeptWithin100To700()
        {
            NewParty();
            // A fresh party is at full HP and MP with no statuses, so it owes nothing.
            Assert.Equal(0, WorldMap.InnCost());

            // 4 GP per missing HP; the charge is at least 100
            var a0 = Hero(0).GetAttributeHero();
            // 10 missing HP at 4 GP each gives a cost of 40, but UseInn charges at least 100, so
            // 1000 gold falls to 900.
            a0.CurrentHitPoints -= 10;
            Assert.Equal(40, WorldMap.InnCost());
            P.ChangeGold(1000 - P.Gold);
            WorldMap.UseInn();
            Assert.Equal(900, P.Gold);
            Assert.Equal(a0.EffectiveMaxHitPoints, a0.CurrentHitPoints);

            // 7 GP per missing MP, 230 GP per hero with a lasting bad status (once per hero); all heroes add up
            var a1 = Hero(1).GetAttributeHero();
            a1.CurrentMagicPoints -= 2;
            Hero(2).GetStatus().InflictStatus(StatusType.POISON, 0);
            Hero(3).GetStatus().InflictStatus(StatusType.POISON, 0);
            Hero(3).GetStatus().InflictStatus(StatusType.SILENCE, 0);
            // 2 missing MP at 7 GP is 14; hero 2's poison adds 230; hero 3's poison and silence
            // together add only 230 more; total 474, so 900 falls to 426.
            Assert.Equal(2 * 7 + 230 + 230, WorldMap.InnCost());
            WorldMap.UseInn();
            Assert.Equal(900 - 474, P.Gold);
            Assert.Equal(a1.EffectiveMaxMagicPoints, a1.CurrentMagicPoints);
            Assert.False(Hero(2).GetStatus().HasPoison);
            Assert.False(Hero(3).GetStatus().HasSilence);

            // the charge is at most 700
            foreach (HeroActor h in P.Heroes)
                h.GetAttributeHero().CurrentHitPoints = 1;
            // With every hero at 1 HP the computed cost passes 700, but the charge is capped
            // there, so 1000 falls to 300.
            Assert.True(WorldMap.InnCost() > 700);
            P.ChangeGold(1000 - P.Gold);
            WorldMap.UseInn();
            Assert.Equal(300, P.Gold);
        }

        [Fact]
        public void ShopStockAtLevelOneIsEverythingUpToTheLevelPriceAfterTheTenthOff()
        {
            NewParty();

            // a tenth off buy and sell prices at load (integer division)
            Assert.Equal(45, I("small potion").BuyPrice);
            Assert.Equal(23, I("small potion").SellPrice);
            Assert.Equal(225, I("gladius").BuyPrice);
            Assert.Equal(54, I("cloak").BuyPrice);
            Assert.Equal(360, SpellBook.GetSpell("cure").BuyPrice);

            // At level one every stall lists its whole category; the weapon list leaves out null
            // entries and the "Empty" placeholder.
            List<Item> weapons = ItemTypes.CalculateStoreItems("weapons", 0.3, false);
            List<Item> armor = ItemTypes.CalculateStoreItems("armor", 0.3, false);
            List<Item> items = ItemTypes.CalculateStoreItems("items", 0.3, false);
            Assert.Equal(Names(ItemTypes.Weapons.Values.Where(w => w != null && w.Name != "Empty")), Names(weapons));
            Assert.Equal(Names(ItemTypes.Armor.Values), Names(armor));
            Assert.Equal(Names(ItemTypes.Consumables.Values), Names(items));
            foreach (List<Item> stall in new[] { weapons, armor, items })
                Assert.Equal(stall.Select(i => i.BuyPrice).OrderBy(p => p), stall.Select(i => i.BuyPrice));

            // magic: spells for sale (price > 0) not yet owned, cheapest first
            P.Inventory.AddSpell(SpellBook.GetSpell("cure"));
            List<Spell> spells = SpellBook.CalculateStoreSpells(0.3);
            Assert.Equal(
                string.Join(",", SpellBook.Spells.Values.Where(s => s.BuyPrice > 0 && s.Name != "Cure").Select(s => s.Name).OrderBy(n => n)),
                string.Join(",", spells.Select(s => s.Name).OrderBy(n => n)));
            Assert.Equal(spells.Select(s => s.BuyPrice).OrderBy(p => p), spells.Select(s => s.BuyPrice));
            Assert.DoesNotContain(spells, s => s.Name == "Cure");
        }

        [Theory]
        [InlineData("weapons", 650)]
        [InlineData("armor", 588)]
        public void ShopListsGoodsUpToTheAverageLevelTimesItsRate(string stall, int rate)
        {
            NewParty();
            // Two goods are added per row, one priced exactly at the stall's rate and one a single
            // gold above it, to find the edge of what a level-one party sees.
            Item atRate, aboveRate;
            if (stall == "weapons")
            {
                atRate = new Weapon { Name = "Test At Rate", BuyPrice = rate, WeaponCat = Weapon.WeaponType.SWORD };
                aboveRate = new Weapon { Name = "Test Above Rate", BuyPrice = rate + 1, WeaponCat = Weapon.WeaponType.SWORD };
                ItemTypes.Weapons.Add("test at rate", (Weapon)atRate);
                ItemTypes.Weapons.Add("test above rate", (Weapon)aboveRate);
            }
            else
            {
                atRate = new Armor { Name = "Test At Rate", BuyPrice = rate, ArmorCat = Armor.ArmorType.LIGHT_BODY };
                aboveRate = new Armor { Name = "Test Above Rate", BuyPrice = rate + 1, ArmorCat = Armor.ArmorType.LIGHT_BODY };
                ItemTypes.Armor.Add("test at rate", (Armor)atRate);
                ItemTypes.Armor.Add("test above rate", (Armor)aboveRate);
            }
            try
            {
                List<Item> level1 = ItemTypes.CalculateStoreItems(stall, 0.7, false);
                // The limit is inclusive: the good at the rate is listed, the one above it is not.
                Assert.Contains(atRate, level1);
                Assert.DoesNotContain(aboveRate, level1);

                // the party's average level (sum / 4): levels 1,1,2,2 still average 1; 2,2,2,2 doubles the limit
                Hero(2).Level = Hero(3).Level = 2;
                Assert.DoesNotContain(aboveRate, ItemTypes.CalculateStoreItems(stall, 0.7, false));
                Hero(0).Level = Hero(1).Level = 2;
                Assert.Contains(aboveRate, ItemTypes.CalculateStoreItems(stall, 0.7, false));
            }
            finally
            {
                // All four keys are removed whichever stall the row used, and every hero goes back
                // to level 1.
                ItemTypes.Weapons.Remove("test at rate");
                ItemTypes.Weapons.Remove("test above rate");
                ItemTypes.Armor.Remove("test at rate");
                ItemTypes.Armor.Remove("test above rate");
                foreach (HeroActor h in P.Heroes)
                    h.Level = 1;
            }
        }

        [Theory]
        [InlineData(JobType.NONE, "Broadsword,Buckler,Gladius,Rod,Shiv,Staff", "Iron Helm,Leather Cap", "Cloak,Leather Armor")]
        [InlineData(JobType.WARRIOR, "Broadsword,Buckler,Gladius,Shiv", "Iron Helm,Leather Cap", "Cloak,Leather Armor")]
        [InlineData(JobType.THIEF, "Shiv", "Leather Cap", "Cloak,Leather Armor")]
        [InlineData(JobType.PEARL_WIZARD, "Rod,Staff", "Leather Cap", "Cloak")]
        [InlineData(JobType.DIAMOND_WIZARD, "Shiv,Staff", "Leather Cap", "Cloak")]
        public void EachJobEquipsItsOwnKinds(JobType job, string hands, string head, string body)
        {
            NewParty();
            // The inventory is emptied so the lists reflect only the twelve items added next.
            P.Inventory.Items.Clear();
            foreach (string n in new[] { "gladius", "broadsword", "shiv", "rod", "staff", "buckler",
                                         "leather cap", "iron helm", "cloak", "leather armor", "copper ring", "small potion" })
                P.Inventory.AddItem(I(n));
            HeroActor hero = Hero(0);
            hero.ChangeJob(job, false);

            Assert.Equal(hands, Names(P.Inventory.GetEquippableItems(hero, "righthand")));
            Assert.Equal(hands, Names(P.Inventory.GetEquippableItems(hero, "lefthand")));
            Assert.Equal(head, Names(P.Inventory.GetEquippableItems(hero, "headgear")));
            Assert.Equal(body, Names(P.Inventory.GetEquippableItems(hero, "body")));
            // Only the ring fits the accessory slot for every job, and the potion never appears in
            // any slot's list.
            Assert.Equal("Copper Ring", Names(P.Inventory.GetEquippableItems(hero, "accessory")));
        }

        [Fact]
        public void AbilitiesWidenEquipTwoHandedNeedsAFreeHandAndSlotsRefuseTheWrongKind()
        {
            NewParty();
            P.Inventory.Items.Clear();
            P.Inventory.AddItem(I("gladius"));
            P.Inventory.AddItem(I("buckler"));
            P.Inventory.AddItem(I("broadsword"));

            // a Thief cannot hold a shield until Warrior's "Shields" (Warrior level 3) is its secondary ability,
            // which re-equips at once
            HeroActor thief = Hero(2);
            // The Thief alone cannot put the Buckler in its left hand.
            thief.ChangeJob(JobType.THIEF, true);
            Assert.DoesNotContain(I("buckler"), P.Inventory.GetEquippableItems(thief, "lefthand"));
            // A standalone Warrior at level 3 is built only to take its single equippable ability.
            JobAbility shields = new JobWarrior { CurrentLevel = 3 }.GetUnlockedAbilities().OfType<JobAbilityEquippable>().Single();
            // Equipping the ability re-equips the Thief at once: the Buckler goes to the left hand
            // and the Shiv to the right, while the one Gladius stays in the bag.
            thief.EquipAbility(shields);
            Assert.Same(I("buckler"), thief.GetEquipment().LeftHand);
            Assert.Equal("Shiv", thief.GetEquipment().RightHand.Name);
            Assert.Equal(1, P.Inventory.Items[I("gladius")]);

            // two-handed grip: the ability, a weapon that allows it, and the other hand empty
            HeroActor warrior = Hero(1);
            warrior.ChangeJob(JobType.WARRIOR, false);
            var eq = warrior.GetEquipment();
            // The other hand is emptied first; the Broadsword alone is not a two-handed grip until
            // the ability is equipped.
            eq.UnEquipHand(false);
            eq.EquipHand(I("broadsword"), true);
            Assert.False(eq.IsTwoHanded());
            warrior.EquipAbility(new JobAbilityTwoHanded());
            Assert.True(eq.IsTwoHanded());
            // Filling the other hand with the Gladius breaks the grip.
            eq.EquipHand(I("gladius"), false);
            Assert.False(eq.IsTwoHanded());
            eq.UnEquipHand(false);
            // With the ability equipped and the other hand empty, the Gladius alone still gives no
            // grip.
            eq.EquipHand(I("gladius"), true);
            Assert.False(eq.IsTwoHanded()); // the Gladius does not allow a double grip

            // each hand's weapon names its own command spell
            eq.EquipHand(new Weapon { Name = "Test Rod", WeaponCat = Weapon.WeaponType.ROD, Command = "Fire" }, false);
            Assert.Same(SpellBook.GetSpell("Fire"), eq.GetCommandSpell(false));
            Assert.Null(eq.GetCommandSpell(true));

            // hands take weapons and shields only; armor slots take no shield
            Assert.Throws<NotSupportedException>(() => eq.EquipHand(I("cloak"), true));
            Assert.Throws<NotSupportedException>(() => eq.EquipArmor((Armor)I("buckler")));
        }
    }
}
