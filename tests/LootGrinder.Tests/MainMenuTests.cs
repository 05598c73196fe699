using System;
using System.Collections.Generic;
using System.Reflection;
using LootGrinder.Graphics.UI;
using LootGrinder.Graphics.UI.Screens;
using LootGrinder.Logic;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Jobs;
using LootGrinder.Logic.Jobs.Abilities;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Spells;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using SubScreen = LootGrinder.Graphics.UI.Screens.MainScreen.SubScreen;
using SubSubScreen = LootGrinder.Graphics.UI.Screens.MainScreen.SubSubScreen;

namespace LootGrinder.Tests
{
    /// <summary>
    /// The MAIN screen's menus, driven through the gamepad's stand-in from a new game.
    /// </summary>
    [Collection("Game")]
    public class MainMenuTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly GameFixture game;

        public MainMenuTests(GameFixture game)
        {
            this.game = game;
        }

        #region helpers

        /// <summary>
        /// The cast fails if the current screen is not the MAIN screen.
        /// </summary>
        private static MainScreen Main => (MainScreen)UIManager.Instance.CurrentScreen;

        private static T Field<T>(string name)
        {
            // GetField with NonPublic | Instance does not return private fields declared on a base
            // class, so fields such as the timers are looked up on Screen when MainScreen has none
            // of that name.
            FieldInfo f = typeof(MainScreen).GetField(name, Private) ?? typeof(Screen).GetField(name, Private);
            return (T)f.GetValue(Main);
        }

        private static SubScreen Sub => Field<SubScreen>("currentSubScreen");
        private static SubSubScreen SubSub => Field<SubSubScreen>("currentSubSubScreen");
        private static int Cursor => Field<int>("cursorIndex");
        private static Player P => Player.Instance;
        private static HeroActor Hero(int i) => Player.Instance.Heroes[i];

        /// <summary>A new game, as Title -> PLAY starts one, up to the MAIN menu with its tiles.</summary>
        private void StartMain()
        {
            LogicCore.Instance.LoadCharacters();
            LogicCore.Instance.LoadMonsters();
            game.NewGame();
            // Every test counts its presses from here: MAIN, with the cursor on tile 0.
            Assert.Equal(SubScreen.MAIN, Sub);
            Assert.Equal(0, Cursor);
        }

        /// <summary>
        /// Waits until MAIN takes input again (sub-screen transition and input timer run out), presses once,
        /// runs two frames, then draws the screen once outside UIManager.Draw (which swallows exceptions).
        /// </summary>
        private void Pad(Buttons b)
        {
            // Input is taken only once both the sub-screen transition timer and the input timer
            // have run out; waiting up to 150 frames keeps a stuck screen from hanging the test.
            Assert.True(game.RunUntil(() => Field<int>("timer") <= 0 && Field<int>("inputTimer") <= 0, 150),
                "MAIN never took input");
            UIManager.Instance.OnGamePadEvent(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, b));
            game.Frames(2);
            Main.Draw(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(33)), UIManager.Instance.SpriteBatch, 1f);
        }

        private void Pad(params Buttons[] seq)
        {
            foreach (Buttons b in seq)
                Pad(b);
        }

        private static short Count(string item)
        {
            Item it = ItemTypes.GetItem(item);
            // An item not present in the inventory counts as 0.
            return P.Inventory.Items.TryGetValue(it, out short n) ? n : (short)0;
        }

        #endregion

        /// <summary>The six tiles, moving between them, B -> QUIT (No returns, Yes ends the program).</summary>
        [Fact]
        public void MainTilesOpenAndQuitAsks()
        {
            StartMain();

            // Up/Down jump a row of three, Left/Right step and wrap
            Pad(Buttons.DPadDown);
            // The six tiles are two rows of three, numbered 0 to 5; Left from 0 wraps to 5 and
            // Right from 5 back to 0.
            Assert.Equal(3, Cursor);
            Pad(Buttons.DPadRight);
            Assert.Equal(4, Cursor);
            Pad(Buttons.DPadUp);
            Assert.Equal(1, Cursor);
            Pad(Buttons.DPadLeft, Buttons.DPadLeft);
            Assert.Equal(5, Cursor);
            Pad(Buttons.DPadRight);
            Assert.Equal(0, Cursor);

            // each tile opens its sub-screen; B returns to MAIN on the same tile
            SubScreen[] tiles = { SubScreen.GRIND, SubScreen.INN, SubScreen.SHOP, SubScreen.ITEMS, SubScreen.PARTY };
            for (int i = 0; i < 6; i++)
            {
                Pad(Buttons.A);
                SubScreen expected = i < 5 ? tiles[i]
                    : (DeviceManager.Instance.TrialMode ? SubScreen.TRIAL : SubScreen.SAVE);
                Assert.Equal(expected, Sub);
                // B and Back alternate so that both ways out of each sub-screen are covered.
                Pad(i % 2 == 0 ? Buttons.B : Buttons.Back);
                Assert.True(Sub == SubScreen.MAIN, "tile " + i + " back went to " + Sub);
                Assert.Equal(i, Cursor);
                // After tile 5 this Right wraps the cursor back to tile 0.
                Pad(Buttons.DPadRight);
            }

            // B -> QUIT, cursor on No; A on No returns, and so does Back
            Pad(Buttons.B);
            Assert.Equal(SubScreen.QUIT, Sub);
            // QUIT opens with the cursor on No (1); Yes is 0.
            Assert.Equal(1, Cursor);
            Pad(Buttons.A);
            Assert.Equal(SubScreen.MAIN, Sub);
            Pad(Buttons.Back);
            Assert.Equal(SubScreen.QUIT, Sub);
            Pad(Buttons.Back);
            Assert.Equal(SubScreen.MAIN, Sub);
            Assert.False(LogicCore.Instance.KillSwitch);

            // Yes ends the program
            Pad(Buttons.B);
            Pad(Buttons.DPadLeft);
            Assert.Equal(0, Cursor);
            Assert.True(game.RunUntil(() => Field<int>("timer") <= 0 && Field<int>("inputTimer") <= 0, 150));
            // A is sent without Pad, so no extra frames or draw follow the press, and the loop
            // below polls KillSwitch for at most 10 frames.
            UIManager.Instance.OnGamePadEvent(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.A));
            bool quit = game.RunUntil(() => LogicCore.Instance.KillSwitch, 10);
            // KillSwitch is cleared before the assert so that a later test in the shared "Game"
            // collection never starts with the program marked to end.
            LogicCore.Instance.KillSwitch = false;
            Assert.True(quit);
        }

        /// <summary>INN shows the cost; A pays and heals HP, MP and statuses when the gold suffices, else nothing.</summary>
        [Fact]
        public void InnHealsForItsCostOnlyWithEnoughGold()
        {
            StartMain();
            var a0 = Hero(0).GetAttributeHero();
            var a2 = Hero(2).GetAttributeHero();
            a0.CurrentHitPoints = (short)(a0.EffectiveMaxHitPoints - 20);
            a2.CurrentMagicPoints = (short)(a2.EffectiveMaxMagicPoints - 3);
            Hero(2).GetStatus().InflictStatus(StatusType.POISON, 0);
            // 20 missing HP at 4 each, 3 missing MP at 7 each, plus 230 with poison inflicted: 80
            // + 21 + 230 = 331 gold.
            int cost = 20 * 4 + 3 * 7 + 230;
            Assert.Equal(cost, LootGrinder.Logic.World.WorldMap.InnCost());
            // ChangeGold adds a delta, so this leaves cost - 1 only from the zero gold a new game
            // holds, which the check after paying relies on.
            P.ChangeGold(cost - 1);

            Pad(Buttons.DPadRight, Buttons.A);
            Assert.Equal(SubScreen.INN, Sub);

            // one gold short: refused
            Pad(Buttons.A);
            Assert.Equal(SubScreen.INN, Sub);
            Assert.Equal(cost - 1, P.Gold);
            Assert.True(a0.CurrentHitPoints < a0.EffectiveMaxHitPoints);

            P.ChangeGold(1);
            Pad(Buttons.A);
            Assert.Equal(0, P.Gold);
            Assert.Equal(a0.EffectiveMaxHitPoints, a0.CurrentHitPoints);
            Assert.Equal(a2.EffectiveMaxMagicPoints, a2.CurrentMagicPoints);
            Assert.False(Hero(2).GetStatus().HasPoison);
            // After a paid rest the INN goes back to MAIN by itself.
            Assert.True(game.RunUntil(() => Sub == SubScreen.MAIN, 150));

            // a rested party pays nothing; B leaves the INN
            P.ChangeGold(500);
            // The first A reopens the INN from tile 1; the second asks a cost of 0 from a rested
            // party.
            Pad(Buttons.A, Buttons.A);
            Assert.Equal(SubScreen.INN, Sub);
            Assert.Equal(500, P.Gold);
            Pad(Buttons.B);
            Assert.Equal(SubScreen.MAIN, Sub);
        }

        /// <summary>SHOP's four stalls; buy with +1/-1/Accept (gold falls, item arrives), sell (gold rises), too dear refused.</summary>
        [Fact]
        public void ShopBuysSellsAndRefusesWithoutGold()
        {
            StartMain();
            P.ChangeGold(500);
            Item potion = ItemTypes.GetItem("small potion");
            Item tonic = ItemTypes.GetItem("tonic");

            Pad(Buttons.DPadRight, Buttons.DPadRight, Buttons.A);
            Assert.Equal(SubScreen.SHOP, Sub);

            // Magic first in this visit: A on the first spell, A again buys it
            Pad(Buttons.DPadRight, Buttons.DPadDown, Buttons.A);
            Assert.Equal(SubSubScreen.SHOP_MAGIC, SubSub);
            Spell spell = Field<List<Spell>>("currentSpells")[0];
            Pad(Buttons.DPadDown, Buttons.A);
            Pad(Buttons.A);
            Assert.Contains(spell, P.Inventory.Spells);
            Assert.Equal(500 - spell.BuyPrice, P.Gold);

            // Sell from the Magic list: the SELL tab lists the inventory; the popup starts at all you hold; -1 then Accept sells all but one
            Pad(Buttons.DPadUp, Buttons.DPadRight, Buttons.A);
            Assert.False(Field<bool>("buying"));
            Pad(Buttons.DPadDown, Buttons.A);
            // The sell popup starts at the whole stack held, here the five potions of a new game.
            Assert.Equal(5, Field<short>("purchaseCount"));
            Pad(Buttons.DPadLeft, Buttons.A, Buttons.DPadRight, Buttons.A);
            Assert.Equal(1, Count("small potion"));
            // Four potions sold: 500 minus the spell's price plus 4 times the potion's sell price.
            Assert.Equal(500 - spell.BuyPrice + 4 * potion.SellPrice, P.Gold);

            // Armor and Weapons stalls list their goods
            Pad(Buttons.B, Buttons.DPadUp, Buttons.A);
            Assert.Equal(SubSubScreen.SHOP_ARMOR, SubSub);
            var goods = Field<List<Item>>("currentItems");
            Assert.NotEmpty(goods);
            Assert.All(goods, g => Assert.IsType<Armor>(g));
            Pad(Buttons.B, Buttons.DPadLeft, Buttons.A);
            Assert.Equal(SubSubScreen.SHOP_WEAPONS, SubSub);
            goods = Field<List<Item>>("currentItems");
            Assert.NotEmpty(goods);
            Assert.All(goods, g => Assert.IsType<Weapon>(g));

            // Items: first is the Small Potion; +1, +1, -1, Accept buys two
            P.ChangeGold(100 - P.Gold);
            Pad(Buttons.B, Buttons.DPadDown, Buttons.A);
            Assert.Equal(SubSubScreen.SHOP_ITEMS, SubSub);
            Pad(Buttons.DPadDown, Buttons.A);
            // The popup's three buttons form a ring: Right goes Accept, +1, -1 and back to Accept,
            // and Left runs the other way, as the presses below and in the sell step use.
            Assert.Equal(2, Cursor); // popup opens on Accept
            // The third potion would bring the total to 135, so each costs 45 and the count stops
            // at 2.
            Pad(Buttons.DPadRight, Buttons.A, Buttons.A); // +1 twice: the third would cost 135 > 100
            Assert.Equal(2, Field<short>("purchaseCount"));
            Pad(Buttons.DPadRight, Buttons.A, Buttons.A); // -1 twice stops at 1
            Assert.Equal(1, Field<short>("purchaseCount"));
            Pad(Buttons.DPadLeft, Buttons.A, Buttons.DPadLeft, Buttons.A); // +1, Accept
            Assert.Equal(1 + 2, Count("small potion"));
            Assert.Equal(100 - 2 * potion.BuyPrice, P.Gold);

            // the Tonic costs more than is left: refused
            int gold = P.Gold;
            Pad(Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            // Checks that the Tonic is the selected entry, so the refusal below comes from its
            // price rather than from the cursor.
            Assert.Same(tonic, Field<List<Item>>("currentItems")[Field<int>("selectedItem")]);
            Pad(Buttons.A);
            Assert.Equal(gold, P.Gold);
            Assert.Equal(0, Count("tonic"));

            // B closes the popup; B, B back to MAIN
            Pad(Buttons.B, Buttons.B, Buttons.B);
            Assert.Equal(SubScreen.MAIN, Sub);
        }

        /// <summary>A potion used on a hurt hero outside battle heals and is spent; on a hero at full HP it is refused.</summary>
        [Fact]
        public void ItemsPotionHealsHurtHeroAndIsRefusedAtFullHp()
        {
            StartMain();
            var a0 = Hero(0).GetAttributeHero();
            var a1 = Hero(1).GetAttributeHero();
            a1.CurrentHitPoints = (short)(a1.EffectiveMaxHitPoints / 2);
            short hurt = a1.CurrentHitPoints;

            Pad(Buttons.DPadDown, Buttons.A);
            Assert.Equal(SubScreen.ITEMS, Sub);
            Pad(Buttons.A); // Small Potion, the only item: its information
            Assert.True(Field<bool>("showItemInformation"));
            Pad(Buttons.A); // use: choose the hero
            Assert.Equal(SubScreen.PARTY, Sub);
            Assert.Equal(SubSubScreen.PARTY_USE, SubSub);

            Pad(Buttons.A); // hero 0 is at full HP: refused
            // Still the five potions of a new game, since the refused use spent none.
            Assert.Equal(5, Count("small potion"));
            Assert.Equal(a0.EffectiveMaxHitPoints, a0.CurrentHitPoints);

            Pad(Buttons.DPadRight, Buttons.A); // hero 1
            Assert.Equal(4, Count("small potion"));
            Assert.True(a1.CurrentHitPoints > hurt, "HP " + hurt + " -> " + a1.CurrentHitPoints);
            Assert.True(a1.CurrentHitPoints <= a1.EffectiveMaxHitPoints);

            Pad(Buttons.B);
            Assert.Equal(SubScreen.ITEMS, Sub);

            // the last potions spent: ITEMS lists nothing, and A picks nothing
            P.Inventory.RemoveItem(ItemTypes.GetItem("small potion"), 4);
            // B goes back to MAIN, where the cursor is still on ITEMS, and A reopens it with the
            // empty list.
            Pad(Buttons.B, Buttons.A);
            Assert.Equal(SubScreen.ITEMS, Sub);
            Pad(Buttons.A);
            Assert.Equal(SubScreen.ITEMS, Sub);
            // -1 means no item is selected.
            Assert.Equal(-1, Field<int>("selectedItem"));
        }

        /// <summary>PARTY switches the formation front/back and opens a hero's INFO.</summary>
        [Fact]
        public void PartySwitchesFormationAndOpensHeroInfo()
        {
            StartMain();
            Assert.Equal(FormationPositions.BACK, P.Formation);

            Pad(Buttons.DPadDown, Buttons.DPadRight, Buttons.A);
            Assert.Equal(SubScreen.PARTY, Sub);
            Pad(Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadRight, Buttons.A);
            // Cursor 5 is the FRONT formation button.
            Assert.Equal(5, Cursor);
            Assert.Equal(FormationPositions.FRONT, P.Formation);
            Pad(Buttons.DPadLeft, Buttons.A);
            Assert.Equal(FormationPositions.BACK, P.Formation);

            Pad(Buttons.DPadUp, Buttons.A); // the hero above the formation buttons: hero 2
            Assert.Equal(SubScreen.INFO, Sub);
            Assert.Equal(2, Field<int>("selectedHero"));
            Pad(Buttons.B);
            Assert.Equal(SubScreen.PARTY, Sub);
        }

        /// <summary>INFO changes class among unlocked jobs, sets the secondary ability, equips per slot and Auto, casts Cure.</summary>
        [Fact]
        public void InfoChangesClassAbilityEquipmentAndCastsCure()
        {
            StartMain();
            HeroActor hero = Hero(0);
            var eq = hero.GetEquipment();
            P.Inventory.AddJob(JobType.WARRIOR);
            P.Inventory.AddJob(JobType.PEARL_WIZARD);
            // The job is taken only to set its level to 1, then dropped, so the hero starts
            // classless while Warrior already offers Taunt.
            hero.ChangeJob(JobType.WARRIOR, false);
            hero.CurrentJob.CurrentLevel = 1; // Warrior level 1 unlocks Taunt
            hero.ChangeJob(JobType.NONE, false);

            Pad(Buttons.DPadDown, Buttons.DPadRight, Buttons.A, Buttons.A);
            Assert.Equal(SubScreen.INFO, Sub);
            Assert.Equal(0, Field<int>("selectedHero"));

            // class: none + the two unlocked jobs; Warrior cannot hold the staff, which goes back to the bag
            Pad(Buttons.A);
            Assert.Equal(SubSubScreen.INFO_JOB, SubSub);
            // Three choices: no job plus the two jobs added above.
            Assert.Equal(3, Field<List<Vector2>>("cursorLocations").Count);
            Pad(Buttons.DPadRight, Buttons.A);
            Assert.Equal(JobType.WARRIOR, hero.CurrentJobType);
            Assert.Equal("Empty", eq.RightHand.Name);
            Assert.Equal(1, Count("staff"));
            Assert.Equal("Cloak", eq.Body.Name);
            Pad(Buttons.B);
            Assert.Equal(SubScreen.INFO, Sub);

            // secondary ability
            Pad(Buttons.DPadDown, Buttons.A);
            Assert.Equal(SubSubScreen.INFO_ABILITY, SubSub);
            Pad(Buttons.A);
            Assert.Equal(JobAbilityTypes.TAUNT, hero.Ability2.JobAbilityType);
            Pad(Buttons.B);

            // equipment: right hand, then head, each from the bag; then Auto takes the best weapon
            P.Inventory.AddItem(ItemTypes.GetItem("gladius"));
            P.Inventory.AddItem(ItemTypes.GetItem("leather cap"));
            Pad(Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            Assert.Equal(SubSubScreen.INFO_EQUIP, SubSub);
            Pad(Buttons.A, Buttons.A, Buttons.A);
            Assert.Equal("Gladius", eq.RightHand.Name);
            Assert.Equal(0, Count("gladius"));
            Pad(Buttons.DPadDown, Buttons.DPadDown, Buttons.A, Buttons.A, Buttons.A);
            Assert.Equal("Leather Cap", eq.HeadGear?.Name);
            Assert.Equal(0, Count("leather cap"));
            P.Inventory.AddItem(ItemTypes.GetItem("broadsword"));
            Pad(Buttons.DPadUp, Buttons.DPadUp, Buttons.DPadUp, Buttons.A);
            Assert.Equal("Broadsword", eq.RightHand.Name);
            // Auto swaps in the Broadsword and returns the Gladius to the bag; the cap stays on.
            Assert.Equal(1, Count("gladius"));
            Assert.Equal("Leather Cap", eq.HeadGear?.Name);
            Pad(Buttons.B);
            Assert.Equal(SubScreen.INFO, Sub);

            // magic: Cure from hero 0 on hurt hero 1 (hero 0 at full HP is refused)
            P.Inventory.AddSpell(SpellBook.GetSpell("cure"));
            var caster = hero.GetAttributeHero();
            var a1 = Hero(1).GetAttributeHero();
            a1.CurrentHitPoints = (short)(a1.EffectiveMaxHitPoints / 2);
            short hurt = a1.CurrentHitPoints;
            short mp = caster.CurrentMagicPoints;
            // Cure costs 4 MP, as the drop checked below shows, so the caster needs at least that
            // much.
            Assert.True(mp >= 4, "caster MP " + mp);
            Pad(Buttons.DPadUp, Buttons.A);
            Assert.Equal(SubSubScreen.INFO_MAGIC, SubSub);
            Pad(Buttons.DPadRight, Buttons.A);
            Assert.Equal(SubSubScreen.PARTY_USE, SubSub);
            Pad(Buttons.A);
            // Casting on hero 0, who is at full HP, is refused and costs no MP.
            Assert.Equal(mp, caster.CurrentMagicPoints);
            Pad(Buttons.DPadRight, Buttons.A);
            Assert.Equal(mp - 4, caster.CurrentMagicPoints);
            Assert.True(a1.CurrentHitPoints > hurt, "HP " + hurt + " -> " + a1.CurrentHitPoints);
            Pad(Buttons.B);
            Assert.Equal(SubScreen.INFO, Sub);
            // Leaving the target choice returns to INFO with the magic list still open.
            Assert.Equal(SubSubScreen.INFO_MAGIC, SubSub);
        }
    }
}
