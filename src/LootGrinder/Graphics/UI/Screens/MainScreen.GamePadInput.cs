/*
 * Turns one gamepad snapshot into navigation and actions for the hub menu. It dispatches on
 * currentSubScreen and, inside the shop, party, hero info and save screens, on
 * currentSubSubScreen. All branches share the screen's fields: cursorIndex points into
 * cursorLocations or into a list, selectedItem, selectedHero and selectedCategory hold the current
 * choice, and currentItems and currentSpells hold the list being browsed. Nothing is read while
 * timer is positive, and most accepted actions set inputTimer to INPUT_TIMER_INTERVAL, which keeps
 * later snapshots out until it is back to zero or below. Sub-screens hand off through
 * ChangeSubScreen, other screens are opened through UIManager.ChangeScreen, and purchases, item
 * and spell use, equipment and job changes are written straight to the Player singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

using LootGrinder.Graphics.Effects;
using LootGrinder.Logic;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Audio;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Battles.Formulas;
using LootGrinder.Logic.Events;
using LootGrinder.Logic.Input;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Jobs;
using LootGrinder.Logic.Jobs.Abilities;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.World;
using LootGrinder.Utility;

namespace LootGrinder.Graphics.UI.Screens
{
    public partial class MainScreen : Screen
    {
        /// <summary>
        /// Only one sub-screen block runs per call. Inside a block several checks run one after
        /// another, so a direction and a face button seen in the same snapshot can both take effect
        /// unless the checks are chained with else. Many branches end in an early return, which
        /// skips every check below them for that call.
        /// </summary>
        public override void OnGamePadEvent(GamePadState gamepadstate)
        {
            // While timer is positive the whole handler is skipped, including the trial poll
            // below, so no input of any kind is buffered during that time.
            if (timer > 0)
                return;

            // Whenever trialTimer has run out while the game is in trial mode, trialTimer is
            // rearmed and TrialMode is refreshed from Guide.IsTrialMode. A purchase made elsewhere
            // can therefore switch trial mode off. The poll sits before the inputTimer check, so
            // input throttling does not hold it back.
            if (DeviceManager.Instance.TrialMode && trialTimer <= 0)
            {
                trialTimer = TRIAL_CHECK_TIMER;
                DeviceManager.Instance.TrialMode = Guide.IsTrialMode;
            }


            // Branches that set inputTimer and then return early still use up the interval. A
            // rejected move, such as trying to scroll past the end of a list, therefore also waits
            // a full interval before the next attempt is read.
            if (inputTimer <= 0)
            {
                // Back is handled with B by each sub-screen below
                #region menus


                if (currentSubScreen == SubScreen.MAIN)
                {
                    #region move cursor

                    // Left and right only count at full stick deflection, with X exactly -1 or 1,
                    // or on the D-pad. Vertical checks below accept any Y beyond ±0.2.
                    if (gamepadstate.DPad.Left == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == -1.0f)
                    {
                        // Horizontal moves hand the index step to CursorUpIndex and
                        // CursorDownIndex. Vertical moves below change cursorIndex directly by a
                        // row width.
                        inputTimer = INPUT_TIMER_INTERVAL;
                        CursorUpIndex();
                    }
                    else if (gamepadstate.DPad.Right == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == 1.0f)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;
                        CursorDownIndex();
                    }

                    // This is a separate if from the horizontal check, so a diagonal can move the
                    // cursor both ways in one call. Up subtracts 3, one row of a three-wide grid,
                    // and wraps to the bottom. With six locations, index 1 becomes -2, and 6 +
                    // (-2) = 4, the same column in the lower row.
                    if (gamepadstate.DPad.Up == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y > 0.2f)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;

                        cursorIndex -= 3;
                        if (cursorIndex < 0)
                        {
                            cursorIndex = cursorLocations.Count + cursorIndex;
                        }

                        SoundManager.Instance.PlaySound("select");
                    }
                    else if (gamepadstate.DPad.Down == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y < -0.2f)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;

                        // Past the last row the index keeps only its column. With six locations, 4
                        // + 3 = 7 is out of range, and 7 % 3 = 1, the top of the same column.
                        cursorIndex += 3;
                        if (cursorIndex >= cursorLocations.Count)
                        {
                            cursorIndex %= 3;
                        }

                        SoundManager.Instance.PlaySound("select");
                    }
                    else if (gamepadstate.Buttons.A == ButtonState.Pressed)
                    {
                        // A belongs to the same else-if chain as Up and Down, so it is ignored in
                        // any call where a vertical direction was also seen. Each tile stores its
                        // own index in lastMainScreenIndex before it switches sub-screen.
                        inputTimer = INPUT_TIMER_INTERVAL;
                        SoundManager.Instance.PlaySound("select");
                        if (cursorIndex == 0)
                        {
                            lastMainScreenIndex = 0;
                            ChangeSubScreen(SubScreen.GRIND);
                        }
                        else if (cursorIndex == 1)
                        {
                            lastMainScreenIndex = 1;
                            ChangeSubScreen(SubScreen.INN);
                        }
                        else if (cursorIndex == 2)
                        {
                            // The shop always opens in buying mode, scrolled to the top, with
                            // nothing selected and the hero animations cleared.
                            lastMainScreenIndex = 2;
                            buying = true;
                            itemsPositioner = 0;
                            itemPositionDelta = 0;
                            selectedItem = -1;
                            ClearHeroAnimations();
                            ChangeSubScreen(SubScreen.SHOP);
                        }
                        else if (cursorIndex == 3)
                        {
                            lastMainScreenIndex = 3;
                            // The item list opens scrolled to the top. Its selection is set on the
                            // next handled call from the cursor position.
                            itemsPositioner = 0;
                            itemPositionDelta = 0;
                            ChangeSubScreen(SubScreen.ITEMS);
                        }
                        else if (cursorIndex == 4)
                        {
                            lastMainScreenIndex = 4;
                            ChangeSubScreen(SubScreen.PARTY);

                            // Six cursor positions are appended after the switch. Indices 0–3 are
                            // the hero panels and 4–5 the formation buttons, which are the cases
                            // the PARTY handler tests. INFO's Back appends the same six positions
                            // when it returns to PARTY.
                            cursorLocations.Add(new Vector2(355, 160));
                            cursorLocations.Add(new Vector2(745, 160));
                            cursorLocations.Add(new Vector2(355, 360));
                            cursorLocations.Add(new Vector2(745, 360));
                            cursorLocations.Add(new Vector2(615, 445));
                            cursorLocations.Add(new Vector2(695, 445));

                        }
                        else if (cursorIndex == 5)
                        {
                            lastMainScreenIndex = 5;
                            // In trial mode this tile opens the purchase prompt instead of the
                            // save menu.
                            if (DeviceManager.Instance.TrialMode)
                            {
                                ChangeSubScreen(SubScreen.TRIAL);
                            }
                            else
                            {
                                ChangeSubScreen(SubScreen.SAVE);
                                // The result of DeserializePersistentBasic decides whether
                                // temporary heroes are cleaned up on entry. Every way out of SAVE
                                // below also calls CleanUpTempHeroes, whichever option is taken.
                                if (!LogicCore.Instance.DeserializePersistentBasic())
                                {
                                    CleanUpTempHeroes();
                                }
                            }
                        }
                    }

                    #endregion
                    
                    #region back button

                    else if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
                    {
                        // Back or B on the hub opens the quit prompt. This branch leaves
                        // inputTimer as it is.
                        ChangeSubScreen(SubScreen.QUIT);
                        SoundManager.Instance.PlaySound("select");
                    }
                    #endregion

                }
                else if (currentSubScreen == SubScreen.GRIND)
                {
                    #region move cursor

                    // Left and right step through the world tiles one index at a time.
                    if (gamepadstate.DPad.Left == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == -1.0f)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;
                        CursorUpIndex();
                    }
                    else if (gamepadstate.DPad.Right == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == 1.0f)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;
                        CursorDownIndex();
                    }

                    // The world grid is four wide. Up subtracts 4 and wraps into the bottom row:
                    // with eight locations, index 2 becomes -2, and 8 - 2 = 6, the same column
                    // below.
                    if (gamepadstate.DPad.Up == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y > 0.2f)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;

                        cursorIndex -= 4;
                        if (cursorIndex < 0)
                        {
                            cursorIndex = cursorLocations.Count + cursorIndex;
                        }

                        SoundManager.Instance.PlaySound("select");
                    }
                    else if (gamepadstate.DPad.Down == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y < -0.2f)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;

                        cursorIndex += 4;
                        // Going past the bottom keeps only the column: 6 + 4 = 10 is at least 8,
                        // and 10 % 4 = 2.
                        if (cursorIndex >= cursorLocations.Count)
                        {
                            cursorIndex %= 4;
                        }

                        SoundManager.Instance.PlaySound("select");
                    }
                    #endregion

                    // A is a separate if, so it can act in the same call as a move and reads the
                    // index that move just produced. Indices 0–3 open their worlds directly.
                    // Indices 4–7 are gated by progress in one of the first four worlds.
                    if (gamepadstate.Buttons.A == ButtonState.Pressed)
                    {
                        if (cursorIndex == 0) // field
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;
                            SoundManager.Instance.PlaySound("select");
                            // Every departure to battle sets shopSeed to -1 and stores the chosen
                            // world in lastGrindCursor. UIManager then switches to the BATTLE
                            // screen with the matching WorldTypes value.
                            shopSeed = -1;
                            lastGrindCursor = CursorIDGrind.FIELD;
                            UIManager.Instance.ChangeScreen(ScreenType.BATTLE, WorldTypes.FIELD);
                        }
                        else if (cursorIndex == 1) // mountain
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;
                            SoundManager.Instance.PlaySound("select");
                            shopSeed = -1;
                            lastGrindCursor = CursorIDGrind.MOUNTAIN;
                            UIManager.Instance.ChangeScreen(ScreenType.BATTLE, WorldTypes.MOUNTAIN);
                        }
                        else if (cursorIndex == 2) // forest
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;
                            SoundManager.Instance.PlaySound("select");
                            shopSeed = -1;
                            lastGrindCursor = CursorIDGrind.FOREST;
                            UIManager.Instance.ChangeScreen(ScreenType.BATTLE, WorldTypes.FOREST);
                        }
                        else if (cursorIndex == 3) // desert
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;
                            SoundManager.Instance.PlaySound("select");
                            shopSeed = -1;
                            lastGrindCursor = CursorIDGrind.DESERT;
                            UIManager.Instance.ChangeScreen(ScreenType.BATTLE, WorldTypes.DESERT);
                        }
                        else if (cursorIndex == 4) // dungeon
                        {
                            // The dungeon unlocks once FieldCounter reaches 10 + 5 × FieldLevel.
                            // At FieldLevel 2 the threshold is 20: a counter of 17 leaves 3 and
                            // the press does nothing, with no sound and no throttle. A counter of
                            // 20 or more leaves 0 or less and starts the battle.
                            int remaining = (10 + Player.Instance.FieldLevel * 5) - 
                                Player.Instance.FieldCounter;

                            if (remaining <= 0)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;
                                SoundManager.Instance.PlaySound("select");
                                shopSeed = -1;
                                lastGrindCursor = CursorIDGrind.DUNGEON;
                                UIManager.Instance.ChangeScreen(ScreenType.BATTLE, WorldTypes.DUNGEON);
                            }
                        }
                        else if (cursorIndex == 5) // cave
                        {
                            // The cave uses the same threshold formula, applied to MountainLevel
                            // and MountainCounter.
                            int remaining = (10 + Player.Instance.MountainLevel * 5) -
                                Player.Instance.MountainCounter;

                            if (remaining <= 0)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;
                                SoundManager.Instance.PlaySound("select");
                                shopSeed = -1;
                                lastGrindCursor = CursorIDGrind.CAVE;
                                UIManager.Instance.ChangeScreen(ScreenType.BATTLE, WorldTypes.CAVE);
                            }
                        }
                        else if (cursorIndex == 6) // tower
                        {
                            // The tower uses the same threshold formula, applied to ForestLevel
                            // and ForestCounter.
                            int remaining = (10 + Player.Instance.ForestLevel * 5) -
                                Player.Instance.ForestCounter;

                            if (remaining <= 0)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;
                                SoundManager.Instance.PlaySound("select");
                                shopSeed = -1;
                                lastGrindCursor = CursorIDGrind.TOWER;
                                UIManager.Instance.ChangeScreen(ScreenType.BATTLE, WorldTypes.TOWER);
                            }
                        }
                        else if (cursorIndex == 7) // tomb
                        {
                            // The tomb uses the same threshold formula, applied to DesertLevel and
                            // DesertCounter.
                            int remaining = (10 + Player.Instance.DesertLevel * 5) -
                               Player.Instance.DesertCounter;

                            if ( remaining <= 0)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;
                                SoundManager.Instance.PlaySound("select");
                                shopSeed = -1;
                                lastGrindCursor = CursorIDGrind.TOMB;
                                UIManager.Instance.ChangeScreen(ScreenType.BATTLE, WorldTypes.TOMB);
                            }
                        }
                    }
                    
                    #region back button

                    else if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
                    {
                        // Back is chained to the A check, so it only counts in a call where A is
                        // not pressed.
                        ChangeSubScreen(SubScreen.MAIN);
                        SoundManager.Instance.PlaySound("select");
                    }

                    #endregion
                }
                else if (currentSubScreen == SubScreen.INN)
                {
                    #region commit purchase

                    if (gamepadstate.Buttons.A == ButtonState.Pressed)
                    {
                        // The value from InnCost decides both whether resting is offered at all
                        // and how much gold the party must hold.
                        int cost = WorldMap.InnCost();

                        // a rested party (cost 0: "No need to rest", Yes greyed) pays nothing; else the charge is 100..700
                        if (cost > 0 && Player.Instance.Gold >= Math.Min(700, Math.Max(100, cost)))
                        {
                            // Worked example: a cost of 40 needs at least 100 gold, and a cost of
                            // 950 needs only 700. No gold is deducted in this handler; UseInn is
                            // called once the check passes. If the check fails, nothing happens,
                            // with no sound and no throttle.
                            inputTimer = INPUT_TIMER_INTERVAL;

                            WorldMap.UseInn();

                            // After resting, the menu moves to BLANK rather than back to MAIN. The
                            // inn song is started before the main song.
                            ChangeSubScreen(SubScreen.BLANK);

                            SoundManager.Instance.PlaySong("inn", false, true);
                            SoundManager.Instance.PlaySong("main", true);
                        }
                    }

                    #endregion

                    #region back button

                    else if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;
                        ChangeSubScreen(SubScreen.MAIN);
                        SoundManager.Instance.PlaySound("select");
                    }

                    #endregion
                }

                else if (currentSubScreen == SubScreen.SHOP)
                {


                    // NONE is the shop-type picker. Any other sub-sub-screen is one of the four
                    // weapon, armor, item or magic lists.
                    if (currentSubSubScreen == SubSubScreen.NONE)
                    {
                        


                        #region move cursor

                        // Shop types sit in a two-wide grid, and left and right step through them
                        // in index order.
                        if (gamepadstate.DPad.Left == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == -1.0f)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;
                            CursorUpIndex();
                        }
                        else if (gamepadstate.DPad.Right == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == 1.0f)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;
                            CursorDownIndex();
                        }

                        if (gamepadstate.DPad.Up == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y > 0.2f)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            // Up subtracts 2 and wraps: with four locations, index 1 becomes -1,
                            // and 4 - 1 = 3.
                            cursorIndex -= 2;
                            if (cursorIndex < 0)
                            {
                                cursorIndex = cursorLocations.Count + cursorIndex;
                            }

                            SoundManager.Instance.PlaySound("select");
                        }
                        else if (gamepadstate.DPad.Down == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y < -0.2f)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            cursorIndex += 2;
                            if (cursorIndex >= cursorLocations.Count)
                            {
                                // Past the bottom only the column survives: 3 + 2 = 5 is at least
                                // 4, and 5 % 2 = 1.
                                cursorIndex %= 2;
                            }

                            SoundManager.Instance.PlaySound("select");
                        }
                        #endregion

                        #region change shop type

                        // Opening any list resets scroll, selection and purchaseCount to 1, and
                        // always starts in buying mode with the cursor on 0, the Buy tab.
                        // lastShopIndex records the tile so that Back from the list can put the
                        // cursor back on it.
                        if (gamepadstate.Buttons.A == ButtonState.Pressed)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;
                            itemsPositioner = 0;
                            itemPositionDelta = 0;
                            selectedItem = -1;
                            purchaseCount = 1;

                            SoundManager.Instance.PlaySound("select");

                            if (cursorIndex == 0)
                            {
                                buying = true;
                                currentSubSubScreen = SubSubScreen.SHOP_WEAPONS;
                                cursorIndex = 0;
                                lastShopIndex = 0;
                            }
                            else if (cursorIndex == 1)
                            {
                                buying = true;
                                currentSubSubScreen = SubSubScreen.SHOP_ARMOR;
                                cursorIndex = 0;
                                lastShopIndex = 1;
                            }
                            else if (cursorIndex == 2)
                            {
                                buying = true;
                                currentSubSubScreen = SubSubScreen.SHOP_ITEMS;
                                cursorIndex = 0;
                                lastShopIndex = 2;
                            }
                            else if (cursorIndex == 3)
                            {
                                buying = true;
                                currentSubSubScreen = SubSubScreen.SHOP_MAGIC;
                                cursorIndex = 0;
                                lastShopIndex = 3;
                            }
                        }
                        #endregion

                        #region back button

                        else if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
                        {
                            // currentItems is set to null when the shop is left, whereas the ITEMS
                            // screen's Back empties the list in place. Particles are ended before
                            // returning to MAIN.
                            currentItems = null;
                            ParticleManager.Instance.TerminateAll();
                            ClearHeroAnimations();
                            ChangeSubScreen(SubScreen.MAIN);
                            SoundManager.Instance.PlaySound("select");
                        }

                        #endregion
                    }
                    else
                    {


                        // In a list, showItemInformation means the buy or sell panel for
                        // selectedItem is open; otherwise the list itself has focus. On the list,
                        // cursor 0 and 1 are the Buy and Sell tabs and rows start at 2, so row n
                        // shows entry n − 2.
                        if (showItemInformation)
                        {
                            #region perform purchase/sale

                            // The panel has three positions that wrap within 0..2: 0 raises the
                            // count, 1 lowers it and 2 commits. When buying spells this step is
                            // skipped and the cursor stays on 2, where the panel opens, so spells
                            // are bought one at a time.
                            if (currentSubSubScreen != SubSubScreen.SHOP_MAGIC ||
                                    !buying)
                            {
                                if (gamepadstate.DPad.Left == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == -1.0f)
                                {
                                    inputTimer = INPUT_TIMER_INTERVAL;
                                    cursorIndex--;
                                    if (cursorIndex < 0)
                                    {
                                        cursorIndex = 2;
                                    }

                                    SoundManager.Instance.PlaySound("select");
                                }
                                else if (gamepadstate.DPad.Right == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == 1.0f)
                                {
                                    inputTimer = INPUT_TIMER_INTERVAL;
                                    cursorIndex++;
                                    if (cursorIndex > 2)
                                    {
                                        cursorIndex = 0;
                                    }

                                    SoundManager.Instance.PlaySound("select");
                                }
                            }

                            // Back closes the panel and puts the cursor back on the entry's row at
                            // selectedItem + 2. selectedItem is kept.
                            if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;

                                SoundManager.Instance.PlaySound("select");
                                cursorIndex = selectedItem + 2;
                                showItemInformation = false;

                                ClearHeroAnimations();
                            }
                            else if (gamepadstate.Buttons.A == ButtonState.Pressed)
                            {
                                // The three A actions below are tested in turn on the same
                                // cursorIndex. Their early returns keep a count change from
                                // falling through into the commit step.
                                inputTimer = INPUT_TIMER_INTERVAL;
                                if (selectedItem > -1 && (currentSubSubScreen != SubSubScreen.SHOP_MAGIC ||
                                    !buying))
                                {
                                    // Lowering stops at 1. From 3 it goes to 2 and returns. From 1
                                    // it drops to 0, is reset to 1 and falls through, but
                                    // cursorIndex is still 1, so neither of the next two blocks
                                    // acts.
                                    if (cursorIndex == 1)
                                    {
                                        SoundManager.Instance.PlaySound("select");
                                        purchaseCount--;

                                        if (purchaseCount < 1)
                                        {
                                            purchaseCount = 1;
                                        }
                                        else
                                        {
                                            return;
                                        }
                                    }
                                }

                                if (selectedItem > -1 && (currentSubSubScreen != SubSubScreen.SHOP_MAGIC ||
                                    !buying))
                                {
                                    // Raising caps at 99, then at what can be afforded or owned.
                                    // Buying an item priced 40 with 100 gold: going from 2 to 3
                                    // would cost 120, so the count is put back to 2. Selling from
                                    // a stack of 5: going from 5 to 6 is clamped back to 5.
                                    if (cursorIndex == 0)
                                    {
                                        SoundManager.Instance.PlaySound("select");
                                        purchaseCount++;
                                        if (purchaseCount > 99)
                                        {
                                            purchaseCount = 99;
                                        }

                                        Item item = currentItems[selectedItem];

                                        if (buying)
                                        {
                                            if (purchaseCount * item.BuyPrice > Player.Instance.Gold)
                                            {
                                                purchaseCount--;
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            int amount = Player.Instance.Inventory.Items[item];
                                            if (purchaseCount > amount)
                                            {
                                                purchaseCount = (short)amount;
                                                return;
                                            }
                                        }
                                    }
                                }

                                // Commit. A spell already in Inventory.Spells plays the error
                                // sound and nothing is charged.
                                if (selectedItem > -1 && cursorIndex == 2)
                                {
                                    if (buying)
                                    {
                                        int buyPrice = 0;

                                        if (currentSubSubScreen == SubSubScreen.SHOP_MAGIC)
                                        {
                                            buyPrice = currentSpells[selectedItem].BuyPrice;

                                            if (Player.Instance.Inventory.Spells.Contains(currentSpells[selectedItem]))
                                            {
                                                SoundManager.Instance.PlaySound("error");
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            buyPrice = currentItems[selectedItem].BuyPrice;
                                        }

                                        // The total is buyPrice × purchaseCount. If it exceeds
                                        // Player.Gold, nothing is bought and the panel stays open.
                                        int gold = buyPrice * purchaseCount;
                                        if (gold <= Player.Instance.Gold)
                                        {
                                            Player.Instance.ChangeGold(-gold);
                                            if (currentSubSubScreen == SubSubScreen.SHOP_MAGIC)
                                            {
                                                Player.Instance.Inventory.AddSpell(currentSpells[selectedItem]);

                                                // After a spell is bought, the selection is moved by
                                                // currentSpells.Count. With 5 spells and entry 4
                                                // selected, it becomes 3 with cursor 5. With one
                                                // spell it becomes -1 and the cursor goes to the Buy
                                                // tab. Entries before the last keep their index.
                                                if (selectedItem >= currentSpells.Count - 1)
                                                {
                                                    selectedItem = currentSpells.Count - 2;                                                    
                                                }
                                                if (selectedItem == -1)
                                                {
                                                    cursorIndex = 0;
                                                }
                                                else
                                                {
                                                    cursorIndex = selectedItem + 2;
                                                }
                                            }
                                            else
                                            {
                                                // AddItem receives purchaseCount along with the
                                                // item, and the cursor returns to the bought row.
                                                Player.Instance.Inventory.AddItem(currentItems[selectedItem], purchaseCount);
                                                cursorIndex = selectedItem + 2;
                                            }
                                            ClearHeroAnimations();
                                            showItemInformation = false;
                                            SoundManager.Instance.PlaySound("coin");
                                        }
                                    }
                                    else
                                    {
                                        // Selling pays SellPrice × purchaseCount and passes the
                                        // same count to RemoveItem. The cursor returns to the row,
                                        // clamped to the last row of Inventory.Items: with three
                                        // items left, the highest row is 3 + 1 = 4.
                                        Item item = currentItems[selectedItem];
                                        int gold = item.SellPrice * purchaseCount;

                                        Player.Instance.ChangeGold(gold);
                                        Player.Instance.Inventory.RemoveItem(item, purchaseCount);
                                        ClearHeroAnimations();
                                        showItemInformation = false;
                                        cursorIndex = selectedItem + 2;

                                        if (cursorIndex >= Player.Instance.Inventory.Items.Count + 2)
                                        {
                                            cursorIndex = Player.Instance.Inventory.Items.Count + 1;
                                        }
                                        selectedItem = -1;
                                        SoundManager.Instance.PlaySound("coin");
                                    }
                                }
                            }
                            #endregion
                        }
                        else
                        {
                            #region move cursor

                            // On the list, left and right switch between the two tabs. The D-pad
                            // acts on any index, but the stick only while a tab has focus. Any
                            // index above 1 wraps to 0 on Right, so D-pad Right from a row jumps
                            // to the Buy tab.
                            if (gamepadstate.DPad.Left == ButtonState.Pressed || (gamepadstate.ThumbSticks.Left.X == -1.0f && (cursorIndex == 0 || cursorIndex == 1)))
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;
                                cursorIndex--;
                                if (cursorIndex < 0)
                                {
                                    cursorIndex = 1;
                                }

                                SoundManager.Instance.PlaySound("select");
                            }
                            else if (gamepadstate.DPad.Right == ButtonState.Pressed || (gamepadstate.ThumbSticks.Left.X == 1.0f && (cursorIndex == 0 || cursorIndex == 1)))
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;
                                cursorIndex++;
                                if (cursorIndex > 1)
                                {
                                    cursorIndex = 0;
                                }

                                SoundManager.Instance.PlaySound("select");
                            }

                            else if (gamepadstate.DPad.Up == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y > 0.2f)
                            {
                               // Up does nothing on the tabs. From the first row (2) the index
                               // drops to 1 and is bumped to 0, so Up from the list always lands
                               // on the Buy tab.
                               inputTimer = INPUT_TIMER_INTERVAL;

                               if (cursorIndex == 0 || cursorIndex == 1)
                               {
                                   return;
                               }
                               
                                ClearHeroAnimations();
                                selectedItem = -1;
                                cursorIndex--;

                                if (cursorIndex == 1)
                                {
                                    cursorIndex = 0;
                                }

                                SoundManager.Instance.PlaySound("select");

                                // The view scrolls only while the cursor is on a row, more than
                                // six entries lie from it to the end, and the list holds more than
                                // six entries. The test adds 2 because rows start at 2. With 10
                                // items, moving up to 8 leaves 10 + 2 − 8 = 4, so there is no
                                // scroll; moving up to 5 leaves 7, so itemPositionDelta grows by
                                // ITEM_SPACING.
                                if ((currentSubSubScreen == SubSubScreen.SHOP_MAGIC && buying &&
                                    currentSpells.Count + 2 - cursorIndex <= 6) || 
                                    (( currentSubSubScreen != SubSubScreen.SHOP_MAGIC || !buying) &&
                                    currentItems.Count + 2 - cursorIndex <= 6
                                    ) ||
                                        cursorIndex <= 1)
                                {
                                    return;
                                }

                                if((currentSubSubScreen == SubSubScreen.SHOP_MAGIC && buying &&
                                    currentSpells.Count > 6) ||
                                    ((currentSubSubScreen != SubSubScreen.SHOP_MAGIC || !buying) &&
                                    currentItems.Count > 6)
                                    )
                                {
                                    itemPositionDelta += ITEM_SPACING;
                                }

                            }
                            else if (gamepadstate.DPad.Down == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y < -0.2f)
                            {
                                // Down from the Buy tab is first moved to the Sell tab index, so
                                // the step below lands on the first row (2) from either tab. Down
                                // stops at the last row, index count + 1.
                                inputTimer = INPUT_TIMER_INTERVAL;
                                if (cursorIndex == 0)
                                {
                                    cursorIndex = 1;
                                }
                                
                                if ((currentSubSubScreen == SubSubScreen.SHOP_MAGIC && buying &&
                                    cursorIndex + 1 >= currentSpells.Count + 2) ||
                                    ((currentSubSubScreen != SubSubScreen.SHOP_MAGIC || !buying) &&
                                    cursorIndex + 1 >= currentItems.Count + 2))
                                {
                                    return;
                                }

                                ClearHeroAnimations();
                                selectedItem = -1;
                                cursorIndex++;

                                SoundManager.Instance.PlaySound("select");

                                // Down scrolls when the new row is past the first one and more
                                // than five entries remain from it. With 10 items, row 3 leaves 9
                                // and shifts the view by −ITEM_SPACING; row 8 leaves 4 and does
                                // not.
                                if ((currentSubSubScreen == SubSubScreen.SHOP_MAGIC && buying &&
                                    currentSpells.Count + 2 - cursorIndex <= 5) ||
                                    ((currentSubSubScreen != SubSubScreen.SHOP_MAGIC || !buying) &&
                                    currentItems.Count + 2 - cursorIndex <= 5) ||
                                        cursorIndex <= 2)
                                {
                                    return;
                                }

                                if ((currentSubSubScreen == SubSubScreen.SHOP_MAGIC && buying &&
                                    currentSpells.Count > 6) ||
                                    ((currentSubSubScreen != SubSubScreen.SHOP_MAGIC || !buying) &&
                                    currentItems.Count > 6)
                                    )
                                {
                                    itemPositionDelta -= ITEM_SPACING;
                                }
                            }
                            #endregion

                            // On each handled call, selectedItem follows the row under the cursor
                            // as cursorIndex − 2. On the tabs it keeps its value, which Up and
                            // Down have already set to -1.
                            if (cursorIndex >= 2)
                            {
                                if ((currentSubSubScreen == SubSubScreen.SHOP_MAGIC && buying &&
                                    currentSpells.Count > selectedItem - 2) ||
                                    ((currentSubSubScreen != SubSubScreen.SHOP_MAGIC || !buying) &&
                                    currentItems.Count > selectedItem -2
                                    ))
                                {
                                    selectedItem = cursorIndex - 2;
                                }
                            }

                            #region back button

                            // Back also ends particles and hero animations. Buying mode and scroll
                            // are left as they are until a list is opened again, which resets
                            // them.
                            if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;

                                SoundManager.Instance.PlaySound("select");
                                currentSubSubScreen = SubSubScreen.NONE;
                                selectedItem = -1;
                                ParticleManager.Instance.TerminateAll();
                                ClearHeroAnimations();
                                cursorIndex = lastShopIndex;
                            }
                            #endregion

                            else if (gamepadstate.Buttons.A == ButtonState.Pressed)
                            { 
                                inputTimer = INPUT_TIMER_INTERVAL;


                                #region switch to buying

                                // A on the Buy tab acts only while selling, and A on the Sell tab
                                // only while buying. Both switches reset scroll and selection, but
                                // only the switch to buying resets purchaseCount.
                                if (cursorIndex == 0 && !buying)
                                {
                                    SoundManager.Instance.PlaySound("switch");
                                    buying = true;
                                    itemsPositioner = 0;
                                    itemPositionDelta = 0;
                                    selectedItem = -1;
                                    purchaseCount = 1;
                                    ClearHeroAnimations();
                                }
                                #endregion

                                #region switch to selling
                                else if (cursorIndex == 1 && buying)
                                {
                                    SoundManager.Instance.PlaySound("switch");
                                    buying = false;
                                    itemsPositioner = 0;
                                    itemPositionDelta = 0;
                                    selectedItem = -1;
                                    ClearHeroAnimations();
                                }
                                #endregion


                                #region change purchase amount

                                else if (selectedItem > -1)
                                {
                                    // A on a row resets the scroll offset and opens the panel with
                                    // the cursor on commit (2). Buying starts the count at 1.
                                    // Selling starts it at the whole owned stack, so a sale
                                    // defaults to everything held.
                                    int count = 0;
                                    if (currentSubSubScreen == SubSubScreen.SHOP_MAGIC && buying) //spells
                                    {
                                        count = currentSpells.Count;
                                    }
                                    else
                                    {
                                        count = currentItems.Count;
                                    }


                                    itemPositionDelta = 0;

                                    if (buying)
                                    {
                                        purchaseCount = 1;
                                    }
                                    else
                                    {
                                        purchaseCount = Player.Instance.Inventory.Items[currentItems[selectedItem]];
                                    }
                                    showItemInformation = true;
                                    cursorIndex = 2;
                                }

                                #endregion
                            }
                        }
                    }
                }
                else if (currentSubScreen == SubScreen.ITEMS)
                {
                    // The ITEMS list is a single column with no tabs, so row n is entry n.
                    // showItemInformation marks the use prompt for the selected consumable.
                    if (showItemInformation)
                    {
                        if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            SoundManager.Instance.PlaySound("select");
                            // Back puts the cursor back on the item's row.
                            cursorIndex = selectedItem;
                            showItemInformation = false;
                        }
                        else if(gamepadstate.Buttons.A == ButtonState.Pressed)
                        {
                            // A on the prompt only goes on for a Consumable whose UsableInUI is
                            // set; any other press is ignored, with no sound or throttle. It then
                            // opens PARTY in PARTY_USE mode with the item held in usedObject.
                            Item item = currentItems[selectedItem];
                            if (item is Consumable)
                            {
                                if ( ((Consumable)item).UsableInUI)
                                {
                                    inputTimer = INPUT_TIMER_INTERVAL;
                                    SoundManager.Instance.PlaySound("select");

                                    usedObject = item;
                                    showItemInformation = false;

                                    ChangeSubScreen(SubScreen.PARTY);
                                    currentSubSubScreen = SubSubScreen.PARTY_USE;

                                    // Four positions are added, one per hero slot, in the order
                                    // PARTY_USE maps cursor 0–3 to Heroes[0..3].
                                    cursorLocations.Add(new Vector2(355, 150));
                                    cursorLocations.Add(new Vector2(745, 150));
                                    cursorLocations.Add(new Vector2(355, 300));
                                    cursorLocations.Add(new Vector2(745, 300));
                                }
                            }
                        }
                        
                    }
                    else
                    {

                        #region move cursor

                        // Up stops at the first row. The view scrolls by ITEM_SPACING only while
                        // more than six items lie from the new row to the end. With 9 items,
                        // reaching row 2 leaves 7 and scrolls; reaching row 3 leaves 6 and does
                        // not.
                        if (gamepadstate.DPad.Up == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y > 0.2f)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;
                            if (cursorIndex - 1 < 0)
                            {
                                return;
                            }

                            SoundManager.Instance.PlaySound("select");
                            ClearHeroAnimations();


                            selectedItem = -1;
                            cursorIndex--;

                            if (currentItems.Count - cursorIndex <= 6)
                            {
                                return;
                            }

                            if (currentItems.Count > 6)
                                itemPositionDelta += ITEM_SPACING;
                        }
                        else if (gamepadstate.DPad.Down == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y < -0.2f)
                        {
                            // Down stops at the last row. With 9 items, reaching row 3 leaves 6,
                            // more than 5, and scrolls by −ITEM_SPACING; reaching row 4 leaves 5
                            // and does not.
                            inputTimer = INPUT_TIMER_INTERVAL;
                            if (cursorIndex + 1 >= currentItems.Count)
                            {
                                return;
                            }

                            ClearHeroAnimations();
                            selectedItem = -1;
                            cursorIndex++;

                            SoundManager.Instance.PlaySound("select");

                            if (currentItems.Count - cursorIndex <= 5)
                            {
                                return;
                            }

                            if (currentItems.Count > 6)
                                itemPositionDelta -= ITEM_SPACING;
                        }
                        #endregion

                        // select item
                        if (currentItems.Count > cursorIndex)
                        {
                            // selectedItem follows the cursor whenever it is inside the list, so
                            // the -1 set by Up or Down is replaced within the same call.
                            selectedItem = cursorIndex;
                        }


                        #region back button

                        // Back resets selection and scroll and empties currentItems before
                        // returning to MAIN.
                        if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            SoundManager.Instance.PlaySound("select");
                            selectedItem = -1;
                            itemsPositioner = 0;
                            itemPositionDelta = 0;

                            currentItems.Clear();

                            ChangeSubScreen(SubScreen.MAIN);
                        }
                        #endregion

                        else if (gamepadstate.Buttons.A == ButtonState.Pressed)
                        {
                            // A opens the use prompt only for consumables usable outside battle.
                            // Other items just spend the throttle interval.
                            if (selectedItem > -1)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;
                                Item item = currentItems[selectedItem];
                                if (item is Consumable && ((Consumable)item).UsableInUI)
                                {
                                    itemPositionDelta = 0;
                                    showItemInformation = true;
                                }
                            }
                        }
                    }
                }
                else if (currentSubScreen == SubScreen.PARTY)
                {
                    

                    #region move cursor

                    // Cursor movement runs before the mode check, so it also applies while a
                    // target is being chosen in PARTY_USE. Left and right step one index.
                    if (gamepadstate.DPad.Left == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == -1.0f)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;

                        CursorUpIndex();
                    }
                    else if (gamepadstate.DPad.Right == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == 1.0f)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;

                        CursorDownIndex();
                    }

                    if (gamepadstate.DPad.Up == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y > 0.2f)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;

                        // The positions form two columns. Up subtracts 2 and wraps: with six
                        // locations, index 1 becomes -1 and then 5; with the four target
                        // positions, index 0 becomes -2 and then 2.
                        cursorIndex -= 2;
                        if (cursorIndex < 0)
                        {
                            cursorIndex = cursorLocations.Count + cursorIndex;
                        }

                        SoundManager.Instance.PlaySound("select");
                    }
                    else if (gamepadstate.DPad.Down == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y < -0.2f)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;

                        cursorIndex += 2;
                        // Past the bottom only the column is kept: 5 + 2 = 7 is at least 6, and 7
                        // % 2 = 1.
                        if (cursorIndex >= cursorLocations.Count)
                        {
                            cursorIndex %= 2;
                        }

                        SoundManager.Instance.PlaySound("select");
                    }
                    #endregion

                    #region sub screens

                    if (currentSubSubScreen == SubSubScreen.NONE)
                    {
                        #region back button

                        if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            SoundManager.Instance.PlaySound("select");
                            // Back clears selectedHero before leaving, so no hero stays chosen.
                            selectedHero = -1;

                            ChangeSubScreen(SubScreen.MAIN);
                        }
                        #endregion

                        else if (gamepadstate.Buttons.A == ButtonState.Pressed)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;
                            #region switch formation

                            // Index 4 only switches FRONT to BACK, and index 5 only switches BACK
                            // to FRONT. Pressing either in the other state changes nothing and
                            // plays no sound.
                            if (cursorIndex == 4) //front
                            {
                                if (Player.Instance.Formation == FormationPositions.FRONT)
                                {
                                    Player.Instance.Formation = FormationPositions.BACK;
                                    SoundManager.Instance.PlaySound("switch");
                                }
                            }
                            else if (cursorIndex == 5) //back
                            {
                                if (Player.Instance.Formation == FormationPositions.BACK)
                                {
                                    Player.Instance.Formation = FormationPositions.FRONT;
                                    SoundManager.Instance.PlaySound("switch");
                                }
                            }
                            #endregion

                            #region select hero
                            else if (cursorIndex == 0) //lito
                            {
                                // Indices 0–3 choose Heroes[0..3] by slot and open that hero's
                                // INFO page with no sub-page selected.
                                currentSubSubScreen = SubSubScreen.NONE;
                                selectedHero = 0;
                                SoundManager.Instance.PlaySound("select");
                                ChangeSubScreen(SubScreen.INFO);
                            }
                            else if (cursorIndex == 1) //mia
                            {
                                currentSubSubScreen = SubSubScreen.NONE;
                                selectedHero = 1;
                                SoundManager.Instance.PlaySound("select");
                                ChangeSubScreen(SubScreen.INFO);
                            }
                            else if (cursorIndex == 2) //may
                            {
                                currentSubSubScreen = SubSubScreen.NONE;
                                selectedHero = 2;
                                SoundManager.Instance.PlaySound("select");
                                ChangeSubScreen(SubScreen.INFO);
                            }
                            else if (cursorIndex == 3) //guy
                            {
                                currentSubSubScreen = SubSubScreen.NONE;
                                selectedHero = 3;
                                SoundManager.Instance.PlaySound("select");
                                ChangeSubScreen(SubScreen.INFO);
                            }
                            #endregion
                        }

                    }
                    else if (currentSubSubScreen == SubSubScreen.PARTY_USE && usedObject != null)
                    {
                        // usedObject is a Spell when it comes from INFO_MAGIC and a Consumable
                        // when it comes from ITEMS, so for those sources only one of spell and
                        // item is non-null.
                        Spell spell = usedObject as Spell;
                        Consumable item = usedObject as Consumable;
                        HeroActor selectee = null;

                        #region back button

                        if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            SoundManager.Instance.PlaySound("select");

                            // Back cancels the use and returns to where the object was chosen:
                            // spells to the magic page, items to the ITEMS list, and anything else
                            // to MAIN.
                            usedObject = null;
                            ParticleManager.Instance.TerminateAll();

                            if (spell != null)
                            {
                                ChangeSubScreen(SubScreen.INFO);

                                cursorIndex = selectedItem;
                                currentSubSubScreen = SubSubScreen.INFO_MAGIC;

                                cursorIndex = 0;
                                cursorLocations.Clear();

                                // The magic page's cursor list is rebuilt in the same layout INFO
                                // uses when it opens it: two category entries, then one per owned
                                // spell in two columns 320 apart with rows 35 apart. Spell i = 3
                                // sits at x = 420 + 320 = 740 and y = 196 + 35 = 231.
                                cursorLocations.Add(new Vector2(155, 207));
                                cursorLocations.Add(new Vector2(155, 282));

                                List<Spell> spells = Player.Instance.Inventory.Spells;
                                for(int i = 0; i < spells.Count; i++)
                                {
                                    int x = 420 + (i % 2) * 320;
                                    int y = 196 + (i / 2) * 35;

                                    cursorLocations.Add(new Vector2(x, y));
                                
                                }

                            }

                            else if (item != null)
                            {
                                // selectedHero is cleared on the way back to items, since in
                                // PARTY_USE only spells read it.
                                selectedHero = -1;
                                ChangeSubScreen(SubScreen.ITEMS);
                                // cursorIndex takes selectedItem before selectedItem is reset to
                                // -1 below, so these two steps must stay in this order.
                                cursorIndex = selectedItem;
                            }
                            else
                            {
                                ChangeSubScreen(SubScreen.MAIN);
                            }
                            selectedItem = -1;
                        }
                        #endregion

                        else if (gamepadstate.Buttons.A == ButtonState.Pressed)
                        {
                            // A picks Heroes[cursorIndex] as the target. With any other index,
                            // selectee stays null and nothing happens.
                            inputTimer = INPUT_TIMER_INTERVAL;

                            #region choose target

                            if (cursorIndex == 0)
                            {
                                selectee = Player.Instance.Heroes[0];
                            }
                            else if (cursorIndex == 1)
                            {
                                selectee = Player.Instance.Heroes[1];
                            }
                            else if (cursorIndex == 2)
                            {
                                selectee = Player.Instance.Heroes[2];
                            }
                            else if (cursorIndex == 3)
                            {
                                selectee = Player.Instance.Heroes[3];
                            }
                            #endregion

                            if (selectee != null)
                            {
                                // For items, the target also acts as the user. For spells, the
                                // caster is Heroes[selectedHero], the hero whose magic page the
                                // spell came from.
                                short formula = 0;

                                Actor user = selectee;

                                if (spell != null)
                                {
                                    // Every check runs before any cost is paid, so a rejected
                                    // target costs neither MP nor an item. The target's dead state
                                    // must match DeadTargetable. Names starting with "cure" also
                                    // reject a hero at full HP, and names starting with "antidote"
                                    // reject one without poison.
                                    if (spell.DeadTargetable && !selectee.GetAttributeHero().IsDead ||
                                        !spell.DeadTargetable && selectee.GetAttributeHero().IsDead)
                                    {
                                        SoundManager.Instance.PlaySound("error");
                                        return;
                                    }

                                    if (spell.Name.ToLower().StartsWith("cure") &&
                                        selectee.GetAttributeHero().CurrentHitPoints == selectee.GetAttributeHero().EffectiveMaxHitPoints)
                                    {
                                        SoundManager.Instance.PlaySound("error");
                                        return;
                                    }

                                    if (spell.Name.ToLower().StartsWith("antidote") &&
                                        !selectee.GetStatus().HasPoison)
                                    {
                                        SoundManager.Instance.PlaySound("error");
                                        return;
                                    }

                                    // MP is taken from the caster only if enough remains. With 5
                                    // MP, a cost of 6 fails with the error sound, while a cost of
                                    // 5 leaves 0 and succeeds.
                                    formula = spell.DamageFormula;
                                    user = Player.Instance.Heroes[selectedHero];

                                    if (user.GetAttributeHero().CurrentMagicPoints - spell.MPCost >= 0)
                                    {
                                        user.GetAttributeHero().ChangeMagicPoints((short)(-spell.MPCost));
                                    }
                                    else
                                    {
                                        SoundManager.Instance.PlaySound("error");
                                        return;
                                    }
                                }
                                else if (item != null)
                                {
                                    // Item checks match the name against the target. Names ending
                                    // in "potion" need missing HP and "tonic" missing MP. Names
                                    // starting with "pearl dust" need a dead hero, "antidote"
                                    // poison and "mouth wash" silence.
                                    if (item.DeadTargetable && !selectee.GetAttributeHero().IsDead ||
                                        !item.DeadTargetable && selectee.GetAttributeHero().IsDead)
                                    {
                                        SoundManager.Instance.PlaySound("error");
                                        return;
                                    }

                                    if (item.Name.ToLower().EndsWith("potion") &&
                                        selectee.GetAttributeHero().CurrentHitPoints == selectee.GetAttributeHero().EffectiveMaxHitPoints)
                                    {
                                        SoundManager.Instance.PlaySound("error");
                                        return;
                                    }

                                    if (item.Name.ToLower().EndsWith("tonic") &&
                                        selectee.GetAttributeHero().CurrentMagicPoints == selectee.GetAttributeHero().EffectiveMaxMagicPoints)
                                    {
                                        SoundManager.Instance.PlaySound("error");
                                        return;
                                    }

                                    if (item.Name.ToLower().StartsWith("pearl dust") &&
                                        !selectee.GetAttributeHero().IsDead)
                                    {
                                        SoundManager.Instance.PlaySound("error");
                                        return;
                                    }

                                    if (item.Name.ToLower().StartsWith("antidote") &&
                                        !selectee.GetStatus().HasPoison)
                                    {
                                        SoundManager.Instance.PlaySound("error");
                                        return;
                                    }

                                    if (item.Name.ToLower().StartsWith("mouth wash") &&
                                        !selectee.GetStatus().HasSilence)
                                    {
                                        SoundManager.Instance.PlaySound("error");
                                        return;
                                    }

                                    formula = item.DamageFormula;
                                    // One unit is taken from the inventory before the effect is
                                    // applied.
                                    Player.Instance.Inventory.RemoveItem(item, 1);
                                }
          

                                // A randomly numbered bottle sound plays for spells and items
                                // alike.
                                SoundManager.Instance.PlaySound("bottle" + UtilityMath.RandomInt(1, 4));

                                // inform the consumable
                                List<object> options = new List<object>(2);
                                // The option list passed to GenerateFormula holds the used object
                                // followed by the value 1. The formula is chosen by the object's
                                // DamageFormula value.
                                options.Add(usedObject);
                                options.Add(1);

                                // return a damage formula
                                DamageFormula formulaEffect= DamageFormulator.GenerateFormula(formula, options);
                                // Perform applies the effect from user to selectee. The two differ
                                // only for spells.
                                formulaEffect.Perform(user, selectee);

                                // Once the last unit is used, the item has no inventory key any
                                // more, so the screen returns to ITEMS at its row. Otherwise it
                                // stays in PARTY_USE so another target can be picked.
                                if ((item != null) && 
                                    !Player.Instance.Inventory.Items.ContainsKey(item))
                                {
                                    inputTimer = INPUT_TIMER_INTERVAL;

                                    usedObject = null;
                                    selectedHero = -1;

                                    ChangeSubScreen(SubScreen.ITEMS);
                                    cursorIndex = selectedItem;
                                    selectedItem = -1;
                                }
                            }
                        }
                    }

                    #endregion

                }
                else if (currentSubScreen == SubScreen.INFO)
                {
                    #region subsub screen

                    // NONE is the hero's menu of four pages, moved through vertically: 0 job, 1
                    // abilities, 2 equipment and 3 magic.
                    if (currentSubSubScreen == SubSubScreen.NONE)
                    {
                        #region move cursor
                        if (gamepadstate.DPad.Up == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y > 0.2f)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            CursorUpIndex();
                        }
                        else if (gamepadstate.DPad.Down == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y < -0.2f)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            CursorDownIndex();
                        }
                        #endregion

                        #region back button

                        // Back returns to PARTY and appends the same six positions that MAIN adds
                        // when it opens PARTY.
                        if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            currentSubSubScreen = SubSubScreen.NONE;
                            selectedHero = -1;

                            SoundManager.Instance.PlaySound("select");
                            ChangeSubScreen(SubScreen.PARTY);

                            cursorLocations.Add(new Vector2(355, 160));
                            cursorLocations.Add(new Vector2(745, 160));
                            cursorLocations.Add(new Vector2(355, 360));
                            cursorLocations.Add(new Vector2(745, 360));
                            cursorLocations.Add(new Vector2(615, 445));
                            cursorLocations.Add(new Vector2(695, 445));
                        }
                        #endregion

                        #region select
                        else if (gamepadstate.Buttons.A == ButtonState.Pressed)
                        {
                            // A dead hero cannot open any page, and the press is ignored entirely,
                            // including the throttle.
                            HeroActor hero = Player.Instance.Heroes[selectedHero];
                            if (!hero.GetAttributeHero().IsDead)
                            {
                                if (cursorIndex == 0)
                                {
                                    inputTimer = INPUT_TIMER_INTERVAL;
                                    SoundManager.Instance.PlaySound("select");
                                    currentSubSubScreen = SubSubScreen.INFO_JOB;
                                    ClearHeroAnimations();

                                    // There are Jobs.Count + 1 icons: index 0 is the no-job entry
                                    // and index i is Jobs[i − 1]. Icons are 101 pixels apart, the
                                    // first at JOB_STARTIN_X + 66 and the next at + 167. The
                                    // cursor is already 0 here, so the page opens on the no-job
                                    // entry.
                                    cursorLocations.Clear();

                                    //generate a new list of job icons
                                    for (int i = 0; i < Player.Instance.Inventory.Jobs.Count + 1; i++)
                                    {
                                        cursorLocations.Add(new Vector2(JOB_STARTIN_X + (66 * (i + 1)) + (i * 35), 248));
                                    }
                                }
                                else if (cursorIndex == 1)
                                {
                                    inputTimer = INPUT_TIMER_INTERVAL;
                                    SoundManager.Instance.PlaySound("select");
                                    currentSubSubScreen = SubSubScreen.INFO_ABILITY;
                                    ClearHeroAnimations();

                                    cursorLocations.Clear();

                                    // cursorIndex becomes -1 when the hero has no unlocked
                                    // abilities, which turns off movement and A on that page.
                                    // Positions form two columns 410 apart with rows 32 apart.
                                    List<JobAbility> jabs = Player.Instance.Heroes[selectedHero].GetUnlockedAbilities();
                                    cursorIndex = -1;
                                    if (jabs.Count > 0)
                                    {
                                        cursorIndex = 0;
                                    }

                                    for (int i = 0; i < jabs.Count; i++)
                                    {
                                        int x = 310 + ((i % 2) * 410);
                                        int y = 196 + ((i / 2) * 32);
                                        cursorLocations.Add(new Vector2(x, y));
                                    }
                                }
                                else if (cursorIndex == 2)
                                {
                                    inputTimer = INPUT_TIMER_INTERVAL;
                                    SoundManager.Instance.PlaySound("select");
                                    // The equipment page opens on cursor 1 with an empty position
                                    // list. It moves by index alone, with 0 for auto-equip and 1–5
                                    // for the slot categories.
                                    currentSubSubScreen = SubSubScreen.INFO_EQUIP;
                                    itemsPositioner = 0;
                                    itemPositionDelta = 0;

                                    ClearHeroAnimations();
                                    cursorLocations.Clear();

                                    cursorIndex = 1;

                                }
                                else if (cursorIndex == 3)
                                {
                                    inputTimer = INPUT_TIMER_INTERVAL;
                                    SoundManager.Instance.PlaySound("select");
                                    currentSubSubScreen = SubSubScreen.INFO_MAGIC;
                                    // The magic page opens on category 0, the white spells, with
                                    // the cursor on that tab.
                                    selectedCategory = 0;
                                    cursorIndex = 0;

                                    cursorLocations.Clear();

                                    cursorLocations.Add(new Vector2(155, 207));
                                    cursorLocations.Add(new Vector2(155, 282));


                                    List<Spell> spells = Player.Instance.Inventory.Spells;
                                    for (int i = 0; i < spells.Count; i++)
                                    {
                                        int x = 420 + (i % 2) * 320;
                                        int y = 196 + (i / 2) * 35;

                                        cursorLocations.Add(new Vector2(x, y));

                                    }

                                }
                            }
                        }
                        #endregion

                    }
                    else if (currentSubSubScreen == SubSubScreen.INFO_JOB)
                    {
                        #region move cursor

                        // Job icons form a single row, and left and right step through them.
                        if (gamepadstate.DPad.Left == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == -1.0f)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            CursorUpIndex();
                        }
                        else if (gamepadstate.DPad.Right == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == 1.0f)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            CursorDownIndex();
                        }
                        #endregion

                        #region back button

                        // Back returns to the hero's page menu, ends particles and clears
                        // selectedItem.
                        if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            SoundManager.Instance.PlaySound("select");
                            currentSubSubScreen = SubSubScreen.NONE;
                            ParticleManager.Instance.TerminateAll();

                            selectedItem = -1;
                            ChangeSubScreen(SubScreen.INFO);
                        }
                        #endregion


                        else if (gamepadstate.Buttons.A == ButtonState.Pressed)
                        {
                            // A applies the job under the cursor at once and stays on the page.
                            // Index 0 clears the job with JobType.NONE, and index 2, for example,
                            // applies Jobs[1]. Both calls pass true.
                            if (cursorIndex == 0)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;

                                Player.Instance.Heroes[selectedHero].ChangeJob(JobType.NONE, true);
                                SoundManager.Instance.PlaySound("equip");
                            }
                            else
                            {

                                inputTimer = INPUT_TIMER_INTERVAL;
                                JobType job = Player.Instance.Inventory.Jobs[cursorIndex - 1];
                                Player.Instance.Heroes[selectedHero].ChangeJob(job, true);
                                SoundManager.Instance.PlaySound("equip");
                            }
                        }
                    }
                    else if (currentSubSubScreen == SubSubScreen.INFO_ABILITY)
                    {
                        #region move cursor

                        // Movement is skipped when there are no abilities, which leaves
                        // cursorIndex at -1.
                        if (cursorLocations.Count > 0)
                        {
                            if (gamepadstate.DPad.Up == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y > 0.2f)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;

                                // Up moves a row in the two-column layout and wraps, with a second
                                // clamp for short lists. With one ability, 0 − 2 = −2, then 1 +
                                // (−2) = −1, which is clamped to 0.
                                cursorIndex -= 2;
                                if (cursorIndex < 0)
                                {
                                    cursorIndex = cursorLocations.Count + cursorIndex;
                                }
                                if (cursorIndex < 0)
                                {
                                    cursorIndex = 0;
                                }

                                SoundManager.Instance.PlaySound("select");
                            }
                            else if (gamepadstate.DPad.Down == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y < -0.2f)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;

                                // Down keeps the column when it wraps: with five abilities, 4 + 2
                                // = 6 is at least 5, and 6 % 2 = 0.
                                cursorIndex += 2;
                                if (cursorIndex >= cursorLocations.Count)
                                {
                                    cursorIndex %= 2;
                                }

                                SoundManager.Instance.PlaySound("select");
                            }

                            if (gamepadstate.DPad.Left == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == -1.0f)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;

                                CursorUpIndex();
                            }
                            else if (gamepadstate.DPad.Right == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == 1.0f)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;

                                CursorDownIndex();
                            }
                        }
                        #endregion

                        #region back button

                        if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            SoundManager.Instance.PlaySound("select");
                            currentSubSubScreen = SubSubScreen.NONE;
                            ParticleManager.Instance.TerminateAll();
                            selectedItem = -1;

                            ChangeSubScreen(SubScreen.INFO);
                        }
                        #endregion

                        #region equip the ability

                        else if (gamepadstate.Buttons.A == ButtonState.Pressed && selectedHero != -1 && cursorIndex != -1)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;
                            SoundManager.Instance.PlaySound("switch");
                            // The unlocked abilities are fetched again here, so cursorIndex
                            // indexes this new list. It only points at the right ability if the
                            // order matches the one used when the positions were built. Equipping
                            // keeps the page open.
                            List<JobAbility> jabs = Player.Instance.Heroes[selectedHero].GetUnlockedAbilities();
                            JobAbility jab = jabs[cursorIndex];

                            Player.Instance.Heroes[selectedHero].EquipAbility(jab);
                        }
                        #endregion
                    }
                    else if (currentSubSubScreen == SubSubScreen.INFO_EQUIP)
                    {

                        #region move cursor

                        // Three levels share this page. showItemInformation off is the category
                        // list, on is the item list for one slot, and showEquipInformation marks
                        // an equip confirmation during which Up and Down do nothing.
                        if (gamepadstate.DPad.Up == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y > 0.2f)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            // In the item list, index 0 is the Remove button and rows start at 1,
                            // so Up stops at row 1 when drawRemoveButton is off. Three rows are in
                            // view. With 6 items, moving up to 3 leaves 6 − 2 = 4, more than 3,
                            // and scrolls by ITEM_SPACING; moving up to 4 leaves 3 and does not.
                            if (showItemInformation && !showEquipInformation)
                            {
                                if (cursorIndex - 1 < 0)
                                {
                                    return;
                                }
                                if (!drawRemoveButton && cursorIndex - 1 <= 0)
                                {
                                    return;
                                }
                                
                                SoundManager.Instance.PlaySound("select");
                                selectedItem = -1;
                                cursorIndex--;

                                if (cursorIndex == 0)
                                {
                                    return;
                                }

                                if (currentItems.Count - (cursorIndex - 1) <= 3)
                                {
                                    return;
                                }

                                if (currentItems.Count > 3)
                                    itemPositionDelta += ITEM_SPACING;

                                   
                            }
                            else if (!showEquipInformation)
                            {
                                // On the category list, Up wraps through 0..5. Each category index
                                // reloads that slot's items with SetItemList and resets the
                                // scroll, while index 0, auto-equip, sets selectedCategory to -1.
                                // From 0, Up goes to 5, which is category 4.
                                SoundManager.Instance.PlaySound("select");

                                cursorIndex--;

                                if (cursorIndex < 0)
                                {
                                    cursorIndex = 5;
                                }
                                if (cursorIndex != 0)
                                {
                                    selectedCategory = cursorIndex - 1;
                                    itemPositionDelta = 0;
                                    itemsPositioner = 0;
                                    SetItemList();
                                }
                                else
                                {
                                    selectedCategory = -1;
                                }
                            }
                        }
                        else if (gamepadstate.DPad.Down == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y < -0.2f)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            if (showItemInformation && !showEquipInformation)
                            {
                                // Down stops on the last row, whose index equals the item count.
                                // From the Remove button it lands on row 1 without scrolling.
                                // Otherwise it scrolls by −ITEM_SPACING while more than two items
                                // remain from the new row: with 6 items, row 4 leaves 3 and
                                // scrolls, and row 5 leaves 2 and does not.
                                if (cursorIndex >= currentItems.Count)
                                {
                                    return;
                                }

                                SoundManager.Instance.PlaySound("select");
                                ClearHeroAnimations();
                                selectedItem = -1;
                                cursorIndex++;
                                if (cursorIndex == 1)
                                {
                                    return;
                                }
                                if (currentItems.Count - (cursorIndex - 1) <= 2)
                                {
                                    return;
                                }

                                if (currentItems.Count > 3)
                                    itemPositionDelta -= ITEM_SPACING;

                            }
                            else if (!showEquipInformation)
                            {
                                // On the category list, Down wraps from 5 to 0 and reloads the
                                // category the same way Up does.
                                SoundManager.Instance.PlaySound("select");
                                cursorIndex++;

                                if (cursorIndex > 5)
                                {
                                    cursorIndex = 0;
                                }

                                if (cursorIndex != 0)
                                {
                                    selectedCategory = cursorIndex - 1;
                                    itemPositionDelta = 0;
                                    itemsPositioner = 0;
                                    SetItemList();
                                }
                                else
                                {
                                    selectedCategory = -1;
                                }
                            }
                        }
                        #endregion

                        // selectedItem mirrors the row under the cursor, with row 1 as item 0. On
                        // the Remove button this gives -1. It is recomputed on every handled call.
                        if (currentItems.Count > selectedItem)
                        {
                            selectedItem = cursorIndex - 1;
                        }

                        #region back button

                        if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
                        {
                            // Back undoes one level at a time. From the category list it leaves
                            // for the hero menu and empties currentItems. From the confirmation it
                            // returns to the item list. From the item list it returns to the
                            // categories with the cursor on selectedCategory + 1.
                            if (!showItemInformation)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;

                                SoundManager.Instance.PlaySound("select");
                                currentSubSubScreen = SubSubScreen.NONE;
                                selectedItem = -1;
                                selectedCategory = -1;
                                itemsPositioner = 0;
                                itemPositionDelta = 0;
                                ParticleManager.Instance.TerminateAll();

                                currentItems.Clear();
                                ChangeSubScreen(SubScreen.INFO);
                            }
                            else if (showEquipInformation)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;

                                SoundManager.Instance.PlaySound("select");

                                showEquipInformation = false;
                            }
                            else
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;

                                SoundManager.Instance.PlaySound("select");

                                showItemInformation = false;
                                itemsPositioner = 0;
                                itemPositionDelta = 0;

                                cursorIndex = selectedCategory + 1;
                            }
                        }
                        #endregion

                        else if (gamepadstate.Buttons.A == ButtonState.Pressed)
                        {
                            if (!showItemInformation && !showEquipInformation)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;

                                // On the category list, index 0 auto-equips the hero and refreshes
                                // the item list. Any other index opens that slot's item list.
                                if (cursorIndex == 0)
                                {   
                                    SoundManager.Instance.PlaySound("equip");
                                    Player.Instance.Heroes[selectedHero].GetEquipment().AutoEquip();

                                    SetItemList();
                                }
                                else
                                {
                                    SoundManager.Instance.PlaySound("select");

                                    showItemInformation = true;
                                    SetItemList();
                                    

                                    // filled tells whether the slot holds something: hand slots
                                    // must be non-null and not named "Empty", the others only
                                    // non-null. With nothing to equip, a filled slot puts the
                                    // cursor on Remove (0) and an empty slot closes the list
                                    // again. Otherwise the cursor starts on row 1.
                                    bool filled = false;
                                    HeroActor hero = Player.Instance.Heroes[selectedHero];
                                    switch (selectedCategory)
                                    {
                                        case 0:
                                            if (hero.GetEquipment().RightHand != null && hero.GetEquipment().RightHand.Name != "Empty")
                                                filled = true;
                                            break;
                                        case 1:
                                            if (hero.GetEquipment().LeftHand != null && hero.GetEquipment().LeftHand.Name != "Empty")
                                                filled = true;
                                            break;
                                        case 2:
                                            if (hero.GetEquipment().HeadGear != null)
                                                filled = true;
                                            break;
                                        case 3:
                                            if (hero.GetEquipment().Body != null)
                                                filled = true;
                                            break;
                                        case 4:
                                            if (hero.GetEquipment().Accessory != null)
                                                filled = true;
                                            break;
                                    }
                                    if (filled && currentItems.Count == 0)
                                    {
                                        cursorIndex = 0;
                                    }
                                    else if (currentItems.Count == 0)
                                    {
                                        showItemInformation = false;
                                    }
                                    else
                                    {
                                        cursorIndex = 1;
                                    }
                                }
                            }
                            else if (showItemInformation && !showEquipInformation)
                            {
                                // Remove takes the gear off the current slot, then the item list
                                // is rebuilt. If the list is now empty, the page falls back to the
                                // category list on that slot.
                                if (cursorIndex == 0 && drawRemoveButton)
                                {
                                    inputTimer = INPUT_TIMER_INTERVAL;

                                    SoundManager.Instance.PlaySound("equip");
                                    HeroActor hero = Player.Instance.Heroes[selectedHero];

                                    Item emptyItem = ItemTypes.GetItem("empty");

                                    switch (selectedCategory)
                                    {
                                        case 0:
                                            {
                                                hero.GetEquipment().UnEquipHand(true);
                                            } break;
                                        case 1:
                                            {
                                                hero.GetEquipment().UnEquipHand(false);
                                            } break;
                                        case 2:
                                            {
                                                hero.GetEquipment().UnEquipHead();
                                            } break;
                                        case 3:
                                            {
                                                hero.GetEquipment().UnEquipBody();
                                            } break;
                                        case 4:
                                            {
                                                hero.GetEquipment().UnEquipAccessory();
                                            } break;
                                    }

                                    SetItemList();

                                    if (currentItems.Count > 0)
                                    {
                                        cursorIndex = 1;
                                    }
                                    else
                                    {
                                        cursorIndex = selectedCategory + 1;
                                        showItemInformation = false;
                                        itemsPositioner = 0;
                                        itemPositionDelta = 0;
                                    }
                                }
                                else
                                {
                                    // A on a row, or on index 0 when there is no Remove button,
                                    // opens the confirmation.
                                    inputTimer = INPUT_TIMER_INTERVAL;
                                    showEquipInformation = true;
                                }
                            }
                            else if (selectedItem > -1)
                            {
                                // A on the confirmation equips selectedItem on selectedHero and
                                // closes both panels.
                                inputTimer = INPUT_TIMER_INTERVAL;

                                SoundManager.Instance.PlaySound("equip");
                                showEquipInformation = false;
                                showItemInformation = false;
                                itemsPositioner = 0;
                                itemPositionDelta = 0;

                                HeroActor hero = Player.Instance.Heroes[selectedHero];
                                Item item = currentItems[selectedItem];

                                // Weapons and shields go through EquipHand, with left true only
                                // for category 0. Before that, when left is true, a weapon in
                                // LeftHand other than "Empty" is removed with UnEquipHand(false);
                                // otherwise a weapon in RightHand is removed with
                                // UnEquipHand(true). Shields do the same for any Armor held. Other
                                // armor goes to EquipArmor.
                                if (item is Weapon || 
                                    (item is Armor && ((Armor)item).ArmorCat == Armor.ArmorType.SHIELD))
                                {
                                    bool left = (selectedCategory == 0);
                                    if (item is Weapon)
                                    {
                                        if (left &&
                                          hero.GetEquipment().LeftHand is Weapon &&
                                        hero.GetEquipment().LeftHand.Name != "Empty")
                                        {
                                            hero.GetEquipment().UnEquipHand(false);
                                        }

                                        else if (!left && 
                                            hero.GetEquipment().RightHand is Weapon &&
                                            hero.GetEquipment().RightHand.Name != "Empty")
                                        {
                                            hero.GetEquipment().UnEquipHand(true);
                                        }
                                    }
                                    else if (item is Armor)
                                    {
                                        if (left && 
                                          hero.GetEquipment().LeftHand is Armor)
                                        {
                                            hero.GetEquipment().UnEquipHand(false);
                                        }

                                        else if (!left &&
                                            hero.GetEquipment().RightHand is Armor)
                                        {
                                            hero.GetEquipment().UnEquipHand(true);
                                        }
                                    }
                                    hero.GetEquipment().EquipHand(item, left);
                                }
                                
                                else if (item is Armor)
                                {
                                    hero.GetEquipment().EquipArmor((Armor)item);
                                }
                                // The equipped item is then removed from the inventory and the
                                // slot list is rebuilt. The cursor returns to the category.
                                Player.Instance.Inventory.RemoveItem(item);

                                SetItemList();

                                cursorIndex = selectedCategory + 1;
                            }
                        }
                    }
                    else if (currentSubSubScreen == SubSubScreen.INFO_MAGIC)
                    {
                        #region move cursor

                        // Indices 0 and 1 are the white and black category tabs. Spell positions
                        // begin at 2 in two columns, so selectedItem = cursorIndex − 2 is the
                        // position within the chosen category. Up or Down on a tab switches to the
                        // other tab and hides the spell detail. Up from a spell moves one row up,
                        // but only from the second row onward.
                        if (gamepadstate.DPad.Up == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y > 0.2f)
                        {
                            if (cursorIndex == 0)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;
                                SoundManager.Instance.PlaySound("select");
                                cursorIndex = 1;
                                showItemInformation = false;
                            }
                            else if (cursorIndex == 1)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;
                                SoundManager.Instance.PlaySound("select");
                                cursorIndex = 0;
                                showItemInformation = false;
                            }
                            else if (cursorIndex >= 4)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;

                                SoundManager.Instance.PlaySound("select");
                                cursorIndex -= 2;
                                selectedItem = cursorIndex - 2;
                            }
                        }
                        else if (gamepadstate.DPad.Down == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.Y < -0.2f)
                        {
                            // number counts the owned spells of the current category.
                            // selectedCategory 0 means white and 1 means black; any other value
                            // matches UNKNOWN.
                            Weapon.AttackCategory atkCat = Weapon.AttackCategory.UNKNOWN;
                            if (selectedCategory == 0)
                            {
                                atkCat = Weapon.AttackCategory.WHITE;
                            }
                            else if (selectedCategory == 1)
                            {
                                atkCat = Weapon.AttackCategory.BLACK;
                            }

                            int number = 0;


                            List<Spell> spells = Player.Instance.Inventory.Spells;
                            for (int i = 0; i < spells.Count; i++)
                            {
                                if (spells[i].CastType == atkCat)
                                {
                                    number++;
                                }
                            }

                            if (cursorIndex == 0)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;
                                SoundManager.Instance.PlaySound("select");
                                cursorIndex = 1;
                                showItemInformation = false;
                            }
                            else if (cursorIndex == 1)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;
                                SoundManager.Instance.PlaySound("select");
                                cursorIndex = 0;
                                showItemInformation = false;
                            }
                            else if(cursorIndex + 2 < cursorLocations.Count && 
                                cursorIndex < number)
                            {
                                // Down moves one row only while the target index stays inside
                                // cursorLocations and cursorIndex is below number.
                                inputTimer = INPUT_TIMER_INTERVAL;

                                SoundManager.Instance.PlaySound("select");
                                cursorIndex += 2;
                                selectedItem = cursorIndex - 2;
                            }
                        }
                        #endregion

                        #region move cursor

                        if (gamepadstate.DPad.Left == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == -1.0f)
                        {
                            if (cursorIndex != 0 && cursorIndex != 1)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;

                                SoundManager.Instance.PlaySound("select");

                                // Left from the left column (even index) goes to the white tab and
                                // hides the detail. From the right column it moves to the left
                                // neighbour.
                                if (cursorIndex % 2 == 0)
                                {
                                    cursorIndex = 0;
                                    selectedItem = -1;
                                    showItemInformation = false;
                                }
                                else
                                {
                                    cursorIndex--;
                                    selectedItem = cursorIndex - 2;
                                }

                            }
                        }
                        else if (gamepadstate.DPad.Right == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == 1.0f)
                        {
                            Weapon.AttackCategory atkCat = Weapon.AttackCategory.UNKNOWN;
                            if (selectedCategory == 0)
                            {
                                atkCat = Weapon.AttackCategory.WHITE;
                            }
                            else if (selectedCategory == 1)
                            {
                                atkCat = Weapon.AttackCategory.BLACK;
                            }

                            int number = 0;


                            List<Spell> spells = Player.Instance.Inventory.Spells;
                            for (int i = 0; i < spells.Count; i++)
                            {
                                if (spells[i].CastType == atkCat)
                                {
                                    number++;
                                }
                            }

                            // Right from the left column moves to the right neighbour only if that
                            // spell exists. With 3 spells, index 2 (spell 0) moves, since 2 + 1 −
                            // 2 = 1 < 3, but index 4 (spell 2) stays, since 3 is not below 3. From
                            // a tab, Right jumps to the first spell when any spell position
                            // exists.
                            if (cursorIndex != 0 && cursorIndex != 1 &&
                                cursorIndex % 2 == 0  && cursorIndex + 1 - 2< number)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;

                                SoundManager.Instance.PlaySound("select");

                                cursorIndex++;
                                selectedItem = cursorIndex - 2;
                            }
                            else if (cursorLocations.Count > 2)
                            {
                                if (cursorIndex == 0 || cursorIndex == 1)
                                {
                                    inputTimer = INPUT_TIMER_INTERVAL;

                                    SoundManager.Instance.PlaySound("select");

                                    cursorIndex = 2;
                                    selectedItem = cursorIndex - 2;
                                }
                            }
                        }
                        #endregion

                        // The selected spell is found by counting only spells of the current
                        // category, in inventory order. With spells black, white, white, black and
                        // category 0, selectedItem 1 is the second white spell, at inventory index
                        // 2. A match also turns on the spell detail.
                        Spell selectSpell = null;

                        if (selectedItem >= 0)
                        {
                            if (selectedCategory == 0)
                            {
                                int counter = -1;
                                for (int i = 0; i < Player.Instance.Inventory.Spells.Count; i++)
                                {
                                    Spell spell = Player.Instance.Inventory.Spells[i];
                                    if (spell.CastType == Weapon.AttackCategory.WHITE)
                                    {
                                        counter++;
                                        if (counter == selectedItem)
                                        {
                                            selectSpell = spell;
                                            showItemInformation = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                int counter = -1;
                                for (int i = 0; i < Player.Instance.Inventory.Spells.Count; i++)
                                {
                                    Spell spell = Player.Instance.Inventory.Spells[i];
                                    if (spell.CastType == Weapon.AttackCategory.BLACK)
                                    {
                                        counter++;
                                        if (counter == selectedItem)
                                        {
                                            selectSpell = spell;
                                            showItemInformation = true;
                                            break;
                                        }
                                    }
                                }

                            }
                        }

                        #region back button

                        // Back leaves for the hero menu and resets the category to -1 along with
                        // selection and detail.
                        if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            SoundManager.Instance.PlaySound("select");
                            currentSubSubScreen = SubSubScreen.NONE;
                            selectedItem = -1;
                            selectedCategory = -1;
                            showItemInformation = false;
                            ParticleManager.Instance.TerminateAll();

                            ChangeSubScreen(SubScreen.INFO);
                        }
                        #endregion

                        #region perform action

                        else if (gamepadstate.Buttons.A == ButtonState.Pressed && selectedHero != -1)
                        {
                            // A on a tab switches category only when it differs from the current
                            // one, and clears the selection.
                            if (cursorIndex == 0 && selectedCategory != 0)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;
                                selectedCategory = 0;
                                selectedItem = -1;
                                SoundManager.Instance.PlaySound("switch");
                            }
                            else if (cursorIndex == 1 && selectedCategory != 1)
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;
                                selectedCategory = 1;
                                selectedItem = -1;
                                SoundManager.Instance.PlaySound("switch");
                            }
                            else if (selectedItem >= 0)
                            {
                                // A spell goes on to target selection only if UsableInUI is set
                                // and the hero has at least its MP cost right now. The cost is
                                // checked again and paid in PARTY_USE. The four target positions
                                // are appended after switching to PARTY.
                                HeroActor hero = Player.Instance.Heroes[selectedHero];

                                if (selectSpell != null &&
                                    selectSpell.UsableInUI &&
                                    selectSpell.MPCost <= hero.GetAttributeHero().CurrentMagicPoints)
                                {
                                    inputTimer = INPUT_TIMER_INTERVAL;

                                    SoundManager.Instance.PlaySound("select");

                                    usedObject = selectSpell;

                                    ChangeSubScreen(SubScreen.PARTY);
                                    currentSubSubScreen = SubSubScreen.PARTY_USE;

                                    cursorLocations.Add(new Vector2(355, 150));
                                    cursorLocations.Add(new Vector2(745, 150));
                                    cursorLocations.Add(new Vector2(355, 300));
                                    cursorLocations.Add(new Vector2(745, 300));
                                }
                            }
                        }
                        #endregion
                    }
                    #endregion
                }
                else if (currentSubScreen == SubScreen.SAVE)
                {
                    #region in confirm

                    // SAVE_CONFIRM is a two-choice prompt: 0 saves and 1 declines. Both clean up
                    // temporary heroes and go back to MAIN.
                    if (currentSubSubScreen == SubSubScreen.SAVE_CONFIRM)
                    {
                        #region move cursor

                        if (gamepadstate.DPad.Left == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == -1.0f)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            CursorUpIndex();
                        }
                        else if (gamepadstate.DPad.Right == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == 1.0f)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            CursorDownIndex();
                        }
                        #endregion

                        #region process save screen

                        if (gamepadstate.Buttons.A == ButtonState.Pressed)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;
                            
                            if (cursorIndex == 0)
                            {
                                CleanUpTempHeroes();

                                SoundManager.Instance.PlaySound("save");
                                StorageDeviceManager.Instance.SaveGame ();

                                ChangeSubScreen(SubScreen.MAIN);
                            }
                            else if (cursorIndex == 1)
                            {
                                SoundManager.Instance.PlaySound("select");
                                CleanUpTempHeroes();

                                ChangeSubScreen(SubScreen.MAIN);
                            }
                        }
                        #endregion
                    }

                    #endregion
                    #region not in selector

                    else
                    {
                        #region move cursor

                        if (gamepadstate.DPad.Left == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == -1.0f)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            CursorUpIndex();
                        }
                        else if (gamepadstate.DPad.Right == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == 1.0f)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            CursorDownIndex();
                        }
                        #endregion

                        if (gamepadstate.Buttons.A == ButtonState.Pressed)
                        {
                            SoundManager.Instance.PlaySound("select");
                            inputTimer = INPUT_TIMER_INTERVAL;

                            // The save menu has three entries. Index 0 builds the two prompt
                            // positions and opens SAVE_CONFIRM on the first.
                            if (cursorIndex == 0)
                            {
                                cursorIndex = 0;
                                cursorLocations.Clear();
                                cursorLocations.Add(new Vector2(330, 333));
                                cursorLocations.Add(new Vector2(530, 333));

                                currentSubSubScreen = SubSubScreen.SAVE_CONFIRM;
                            }
                            else if (cursorIndex == 1)
                            {
                                // Index 1 opens the CODE screen only outside trial mode. In trial
                                // mode the press plays the sound and does nothing more.
                                if (!DeviceManager.Instance.TrialMode)
                                {
                                    CleanUpTempHeroes();
                                    // Returning right after ChangeScreen keeps the Back check
                                    // below from running in this call.
                                    UIManager.Instance.ChangeScreen(ScreenType.CODE);
                                    return;
                                }
                            }
                            else if (cursorIndex == 2)
                            {
                                CleanUpTempHeroes();
                                // Index 2 opens the STRETCH screen and sets ReturnToMain on the
                                // new CurrentScreen.
                                UIManager.Instance.ChangeScreen(ScreenType.STRETCH);

                                (UIManager.Instance.CurrentScreen as StretchScreen).ReturnToMain = true;
                                return;
                            }
                        }
                    }

                    #endregion

                    #region back button

                    // This Back check comes after both branches, so Back in the confirmation also
                    // leaves SAVE for MAIN rather than returning to the save menu.
                    if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;

                        SoundManager.Instance.PlaySound("select");
                        CleanUpTempHeroes();

                        ChangeSubScreen(SubScreen.MAIN);
                    }
                    #endregion

                }
                else if (currentSubScreen == SubScreen.QUIT)
                {
                    #region move cursor

                    if (gamepadstate.DPad.Left == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == -1.0f)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;

                        CursorUpIndex();
                    }
                    else if (gamepadstate.DPad.Right == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == 1.0f)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;

                        CursorDownIndex();
                    }
                    #endregion

                    #region process save screen

                    if (gamepadstate.Buttons.A == ButtonState.Pressed)
                    {
                        // Index 0 queues a KillSwitchEvent through EventManager, and index 1
                        // returns to MAIN.
                        if (cursorIndex == 0)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            EventManager.Instance.QueueEvent(new KillSwitchEvent());
                        }
                        else if (cursorIndex == 1)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            SoundManager.Instance.PlaySound("select");
                            ChangeSubScreen(SubScreen.MAIN);
                        }
                    }
                    #endregion

                    #region back button

                    else if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;

                        SoundManager.Instance.PlaySound("select");
                        ChangeSubScreen(SubScreen.MAIN);
                    }

                    #endregion
                }
                else if (currentSubScreen == SubScreen.TRIAL)
                {
                    #region move cursor

                    if (gamepadstate.DPad.Left == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == -1.0f)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;

                        CursorUpIndex();
                    }
                    else if (gamepadstate.DPad.Right == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == 1.0f)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;

                        CursorDownIndex();
                    }
                    #endregion

                    #region purchase the game

                    if (gamepadstate.Buttons.A == ButtonState.Pressed)
                    {
                        if (cursorIndex == 0)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;
                            // TrialMode is read again at press time, since the poll at the top of
                            // the handler may have cleared it. When it is off, A on index 0 only
                            // spends the throttle interval.
                            if (DeviceManager.Instance.TrialMode)
                            {
                                // purchase it
                                try
                                {
                                    Guide.ShowMarketplace(InputManager.Instance.ControllingPlayer);
                                }
                                catch (GamerPrivilegeException)
                                {
                                    // gamer does not have access to marketplace
                                    // go to sign in screen
                                    Guide.ShowSignIn(1, true);
                                }
                            }
                            
                        }
                        else if (cursorIndex == 1)
                        {
                            inputTimer = INPUT_TIMER_INTERVAL;

                            SoundManager.Instance.PlaySound("select");
                            ChangeSubScreen(SubScreen.MAIN);
                        }
                    }
                    #endregion

                    #region back button

                    else if (gamepadstate.Buttons.Back == ButtonState.Pressed || gamepadstate.Buttons.B == ButtonState.Pressed)
                    {
                        inputTimer = INPUT_TIMER_INTERVAL;

                        SoundManager.Instance.PlaySound("select");
                        ChangeSubScreen(SubScreen.MAIN);
                    }

                    #endregion
                }

                #endregion
            }
        }

       
    }
}
