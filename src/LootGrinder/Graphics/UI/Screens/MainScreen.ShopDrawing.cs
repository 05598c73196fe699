/*
 * Draws the shop screen each frame, choosing the layout from currentSubSubScreen and the buying
 * flag. With no sub-screen it shows the four category buttons, the cursor highlight and the
 * player's gold. In a category it lists spells or items with right-aligned prices, then restarts
 * the sprite batch and draws the party, a header bar, the gold and the Buy/Sell tabs over the
 * list. It places the pointer arrow from cursorIndex and, when showItemInformation is set, a
 * detail panel for the row at selectedItem. Stock is rebuilt every call from the shared shopSeed,
 * so the same value lists the same stock until shopSeed is changed elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LootGrinder.Utility;
using LootGrinder.Graphics.Effects;
using LootGrinder.Graphics.UI.Widgets;
using LootGrinder.Logic;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Spells;


namespace LootGrinder.Graphics.UI.Screens
{
    public partial class MainScreen : Screen
    {
        /// <summary>
        /// alpha is taken by reference only so it can be passed on to DrawSlider, which takes it
        /// the same way; the colours drawn here copy its value and keep its A channel so fades
        /// apply to every element.
        /// </summary>
        public void DrawShop(GameTime gameTime, SpriteBatch spriteBatch, ref Color alpha)
        {
            // NONE is the category menu; any other sub-screen is a buy or sell list for one
            // category.
            if (currentSubSubScreen == SubSubScreen.NONE)
            {
                // cursorIndex -1 means nothing is highlighted, and indexing cursorLocations with
                // it would throw.
                if (cursorIndex != -1)
                {
                    // The highlight region is 230x206 and its origin is its centre (115,103), so
                    // each entry in cursorLocations is the centre of a button, not its corner.
                    spriteBatch.Draw(shop, cursorLocations[cursorIndex], new Rectangle(267, 760, 230, 206), alpha, 0, new Vector2(115, 103), 1.0f, SpriteEffects.None, 0.0f);
                }   
                spriteBatch.Draw(shop, shopWeaponsButton.Position, new Rectangle(0, 0, 231, 182), alpha, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 1.0f);
                spriteBatch.Draw(shop, shopArmorButton.Position, new Rectangle(232, 0, 193, 182), alpha, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 1.0f);
                spriteBatch.Draw(shop, shopItemsButton.Position, new Rectangle(0, 183, 193, 182), alpha, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 1.0f);
                spriteBatch.Draw(shop, shopMagicButton.Position, new Rectangle(194, 183, 193, 182), alpha, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 1.0f);
                // Gold panel; the amount is drawn at (520,423), inside this 154x63 sprite placed
                // at (346,406).
                spriteBatch.Draw(misc, new Vector2(346, 406), new Rectangle(0, 105, 154, 63), alpha);
                // "N0" under the invariant culture adds comma grouping and drops decimals, e.g.
                // 12345 becomes "12,345".
                string priceText = string.Format(CultureInfo.InvariantCulture, "{0:N0}", Player.Instance.Gold);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, priceText, new Vector2(520, 423), FontType.DEFAULT, alpha);
            }
            else
            {
                // Only buying magic lists spells; selling from the magic tab falls to the item
                // branch below and lists the inventory items instead.
                if (currentSubSubScreen == SubSubScreen.SHOP_MAGIC && this.buying)
                {
                    // -1 marks that no stock has been rolled yet; once set, the same seed is
                    // passed to the store on every later frame.
                    if (shopSeed == -1)
                        shopSeed = UtilityMath.Random.NextDouble();
                    currentSpells = SpellBook.CalculateStoreSpells(shopSeed);
                    int i = 0;
                    foreach (Spell spell in currentSpells)
                    {
                        // Rows start at y 100 and step by ITEM_SPACING; itemsPositioner moves the
                        // whole list, so rows can land above or below the visible area.
                        int itemPositionY = 100 + itemsPositioner + (i * ITEM_SPACING);
                        Color spellAlpha = alpha;
                        // Owned spells are greyed but keep the fade alpha, so they still fade in
                        // and out with the rest of the screen.
                        if (Player.Instance.Inventory.Spells.Contains(spell))
                        {
                            spellAlpha = Color.Gray;
                            spellAlpha.A = alpha.A;
                        }
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, spell.Name, new Vector2(40, itemPositionY), FontType.FONT_20, spellAlpha);
                        SpriteFont font = UIManager.Instance.GetFont(FontType.FONT_20);
                        // Under the custom "#,#" pattern 1500 prints "1,500 GP", while 0 prints no
                        // digits, only " GP".
                        string priceText = spell.BuyPrice.ToString("#,# GP", CultureInfo.InvariantCulture);
                        Vector2 textSize = font.MeasureString(priceText);
                        // Prices are right-aligned so they end at x 580, but never start left of
                        // 280; e.g. a 120 px wide price starts at 460, while a 350 px one is
                        // clamped to 280.
                        int x = Math.Max(280, 580 - (int)textSize.X);
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, priceText, new Vector2(x, 100 + itemsPositioner + (i * ITEM_SPACING)), FontType.FONT_20, spellAlpha);
                        ++i;
                    }

                    DrawSlider(gameTime, spriteBatch, 630, 100, ref alpha);

                    // Ending the batch submits the list drawn so far, so everything drawn after
                    // the new Begin lands on top of it. The new Begin takes no arguments and
                    // therefore uses default settings, not whatever the caller began with.
                    spriteBatch.End();
                    spriteBatch.Begin();

                    ParticleManager.Instance.DrawBaseLayer(gameTime);
                    for (int index = 0; index < Player.Instance.Heroes.Count; ++index)
                    {
                        HeroActor hero = Player.Instance.Heroes[index];
                        // Heroes are stacked down the right side, 86 px apart starting at y 95.
                        DrawHero(hero, gameTime, spriteBatch, new Vector2(715, 95 + index * 86), alpha);
                    }

                    Vector2 origin = new Vector2(400, 33);
                    // Header bar drawn over the top of the list: the 800x66 region scaled by 0.84
                    // by 1.4 is about 672x92, centred at (338,46), so it covers roughly y 0 to 92
                    // and hides rows scrolled above. It uses Color.White, so it stays opaque while
                    // the rest fades.
                    spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(338, 46), new Rectangle(0, 0, 800, 66), Color.White, 0, origin, new Vector2(0.84f, 1.4f), SpriteEffects.None, 0f);

                    spriteBatch.Draw(misc, new Vector2(405, 15), new Rectangle(0, 105, 154, 63), alpha);
                    string goldText = string.Format(CultureInfo.InvariantCulture, "{0:N0}", Player.Instance.Gold);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, goldText, new Vector2(485, 60), FontType.DEFAULT, alpha);

                    //draw the tabs
                    origin = new Vector2(79, 35);
                    // The tab origin is the sprite centre (79,35) and is added back to the
                    // position, so scaling about the centre keeps each tab in place. In this
                    // branch Buy is always full size and Sell 0.8, since it is reached only while
                    // buying.
                    spriteBatch.Draw(shop, buyButton.Position + origin + new Vector2(0, -5), new Rectangle(159, 366, 158, 70), alpha, 0, origin, 1.0f, SpriteEffects.None, 1.0f);
                    spriteBatch.Draw(shop, sellButton.Position + origin + new Vector2(0, -5), new Rectangle(0, 366, 158, 70), alpha, 0, origin, 0.8f, SpriteEffects.None, 1.0f);

                    // Zero doubles as a "no arrow" marker, checked before DrawArrow at the end of
                    // this branch.
                    Vector2 pointerPos = Vector2.Zero;

                    // Cursor 0 and 1 are the Buy and Sell tabs; larger indices are list rows,
                    // offset by those two.
                    if (cursorIndex == 0)
                        pointerPos = new Vector2(255, 47);
                    else if (cursorIndex == 1)
                        pointerPos = new Vector2(395, 47);
                    else
                    {
                        // rowsToEnd counts how far the cursor is from the last row, and lists
                        // shorter than six are padded as if they had six. Example: 3 spells and
                        // cursorIndex 2 gives 3 + 2 - 2 = 3, plus 3 padding is 6, which falls to
                        // the last case (y 117, the top slot). With 10 spells, cursorIndex 11
                        // gives 1, the bottom slot at y 367.
                        int rowsToEnd = ((currentSpells.Count + 2) - cursorIndex);
                        if (currentSpells.Count < 6)
                            rowsToEnd += (6 - currentSpells.Count);

                        // Five fixed slots from y 167 to 367, 50 px apart, are for the last five
                        // rows; any row further from the end shares the top slot at y 117.
                        if (rowsToEnd == 5)
                            pointerPos = new Vector2(565, 167);
                        else if (rowsToEnd == 4)
                            pointerPos = new Vector2(565, 217);
                        else if (rowsToEnd == 3)
                            pointerPos = new Vector2(565, 267);
                        else if (rowsToEnd == 2)
                            pointerPos = new Vector2(565, 317);
                        else if (rowsToEnd == 1)
                            pointerPos = new Vector2(565, 367);
                        else
                            pointerPos = new Vector2(565, 117);
                    }

                    if (selectedItem > -1)
                    {
                        DrawEquipmentIndicators(spriteBatch, alpha);
                    }

                    if (showItemInformation == true)
                    {
                        // selectedItem must index into currentSpells whenever the panel is shown;
                        // it is not range-checked here.
                        Spell spell = currentSpells[selectedItem];
                        int price = spell.BuyPrice;

                        // The panel is centred 58 px below the row's text line; at 66 x 1.8 it is
                        // about 119 px tall, so its top is about 1 px above the row and it covers
                        // that row and the next ones.
                        Vector2 pos = new Vector2(338, 158 + itemsPositioner + (selectedItem * ITEM_SPACING));
                        origin = new Vector2(400, 33);
                        spriteBatch.Draw(UIManager.Instance.GeneralTexture, pos, new Rectangle(0, 0, 800, 66), alpha, 0, origin, new Vector2(0.84f, 1.8f), SpriteEffects.None, 0f);

                        Color spellAlpha = alpha;
                        if (Player.Instance.Inventory.Spells.Contains(spell))
                        {
                            spellAlpha = Color.Gray;
                            spellAlpha.A = alpha.A;
                        }
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, spell.Name, new Vector2(30, pos.Y - 47), FontType.DEFAULT, spellAlpha);

                        // Only BLACK and WHITE cast types get a label; any other type shows none.
                        if (spell.CastType == Weapon.AttackCategory.BLACK)
                            UIManager.Instance.DrawTextWithShadow(spriteBatch, "DIAMOND", new Vector2(550, pos.Y - 47), FontType.DEFAULT, spellAlpha);
                        else if (spell.CastType == Weapon.AttackCategory.WHITE)
                            UIManager.Instance.DrawTextWithShadow(spriteBatch, "PEARL", new Vector2(570, pos.Y - 47), FontType.DEFAULT, spellAlpha);

                        Vector2 length = UIManager.Instance.GetFont(FontType.DEFAULT).MeasureString(spell.Description);
                        int offsetter = 10;
                        // Descriptions up to 370 px wide are indented to x 40; wider ones start at
                        // x 10 to leave more room.
                        if (length.X <= 370)
                            offsetter = 40;
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, spell.Description, new Vector2(offsetter, pos.Y - 17), FontType.DEFAULT, spellAlpha);

                        if (Player.Instance.Inventory.Spells.Contains(spell))
                        {
                            UIManager.Instance.DrawTextWithShadow(spriteBatch, "You already have this spell", new Vector2(90, pos.Y + 20), FontType.DEFAULT, alpha);
                        }
                        else
                        {
                            string priceText = price.ToString("#,# GP", CultureInfo.InvariantCulture);

                            UIManager.Instance.DrawTextWithShadow(spriteBatch, "Buy the spell for " + priceText, new Vector2(90, pos.Y + 20), FontType.DEFAULT, alpha);
                        }
                        purchaseAcceptButton.Position = new Vector2(540, pos.Y + 50);
                        Color acceptAlpha = alpha;
                        // && binds before ||, so this greys the accept button when the price is
                        // more than the gold or when the spell is already owned, whatever the
                        // gold.
                        if (buying && price > Player.Instance.Gold || Player.Instance.Inventory.Spells.Contains(spell))
                            acceptAlpha = new Color(100, 100, 100, (int)alpha.A);
                        spriteBatch.Draw(shop, purchaseAcceptButton.Position, new Rectangle(388, 183, 119, 45), acceptAlpha, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 1.0f);

                        // While the panel is open the same cursor indices point into it: 0 and 1
                        // sit on the purchase line and anything else on the accept button at (654,
                        // panel + 74).
                        if (cursorIndex == 0)
                            pointerPos = new Vector2(180, pos.Y + 34);
                        else if (cursorIndex == 1)
                            pointerPos = new Vector2(273 + length.X - 18, pos.Y + 32);
                        else
                            pointerPos = new Vector2(654, pos.Y + 74);
                    }
                    if (pointerPos != Vector2.Zero)
                        UIManager.Instance.DrawArrow(spriteBatch, pointerPos, alpha);

                    // Returns so nothing below is drawn over the spell layout.
                    return;
                }
                else
                {
                    // When buying, the stock for the current category comes from the shared seed.
                    // If the sub-screen is none of the three item categories, currentItems keeps
                    // its previous list.
                    if (buying)
                    {
                        if (shopSeed == -1)
                            shopSeed = UtilityMath.Random.NextDouble();

                        if (currentSubSubScreen == SubSubScreen.SHOP_WEAPONS)
                        {
                            currentItems = ItemTypes.CalculateStoreItems("weapons", shopSeed, false);
                        }
                        else if (currentSubSubScreen == SubSubScreen.SHOP_ARMOR)
                        {
                            currentItems = ItemTypes.CalculateStoreItems("armor", shopSeed, false);
                        }
                        else if (currentSubSubScreen == SubSubScreen.SHOP_ITEMS)
                        {
                            currentItems = ItemTypes.CalculateStoreItems("items", shopSeed, false);
                        }
                    }
                    else
                    {
                        // Selling lists every kind of item the player holds, one row per key of
                        // the Items dictionary, in whatever category tab is open.
                        currentItems = new List<Item>(Player.Instance.Inventory.Items.Keys);
                    }

                    int i = 0;
                    foreach (Item item in this.currentItems)
                    {
                        int itemPositionY = 100 + itemsPositioner + (i * ITEM_SPACING);

                        DrawItemTexture(ref spriteBatch, item, new Vector2(40, itemPositionY - 6), alpha);
                        // Item names and prices use plain white, so unlike the spell list they do
                        // not follow the fade alpha.
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, item.Name, new Vector2(75, itemPositionY), FontType.FONT_20, Color.White);

                        if (buying == true)
                        {
                            SpriteFont font = UIManager.Instance.GetFont(FontType.FONT_20);
                            string priceText = item.BuyPrice.ToString("#,# GP", CultureInfo.InvariantCulture);
                            Vector2 textSize = font.MeasureString(priceText);
                            int x = Math.Max(280, 580 - (int)textSize.X);
                            UIManager.Instance.DrawTextWithShadow(spriteBatch, priceText, new Vector2(x, 100 + itemsPositioner + (i * ITEM_SPACING)), FontType.FONT_20, Color.White);
                        }
                        else
                        {
                            SpriteFont font = UIManager.Instance.GetFont(FontType.FONT_20);
                            string priceText = item.SellPrice.ToString("#,# GP", CultureInfo.InvariantCulture);
                            Vector2 textSize = font.MeasureString(priceText);
                            int x = Math.Max(280, 580 - (int)textSize.X);
                            UIManager.Instance.DrawTextWithShadow(spriteBatch, priceText, new Vector2(x, 100 + itemsPositioner + (i * ITEM_SPACING)), FontType.FONT_20, Color.White);
                        }
                        ++i;
                    }

                    // From here the drawing matches the spell branch: slider, batch restart,
                    // heroes, header bar, gold, tabs and pointer.
                    DrawSlider(gameTime, spriteBatch, 630, 100, ref alpha);

                    spriteBatch.End();
                    spriteBatch.Begin();

                    ParticleManager.Instance.DrawBaseLayer(gameTime);
                    for (int index = 0; index < Player.Instance.Heroes.Count; ++index)
                    {
                        HeroActor hero = Player.Instance.Heroes[index];
                        DrawHero(hero, gameTime, spriteBatch, new Vector2(715, 95 + index * 86), alpha);
                    }

                    Vector2 origin = new Vector2(400, 33);
                    spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(338, 46), new Rectangle(0, 0, 800, 66), Color.White, 0, origin, new Vector2(0.84f, 1.4f), SpriteEffects.None, 0f);
                    spriteBatch.Draw(misc, new Vector2(405, 15), new Rectangle(0, 105, 154, 63), alpha);
                    string goldText = string.Format(CultureInfo.InvariantCulture, "{0:N0}", Player.Instance.Gold);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, goldText, new Vector2(485, 60), FontType.DEFAULT, alpha);

                    origin = new Vector2(79, 35);
                    // The active tab is drawn at full size and the other at 0.8, which marks
                    // whether the list is for buying or selling.
                    if (buying == true)
                    {
                        spriteBatch.Draw(shop, buyButton.Position + origin + new Vector2(0, -5), new Rectangle(159, 366, 158, 70), alpha, 0, origin, 1.0f, SpriteEffects.None, 1.0f);
                        spriteBatch.Draw(shop, sellButton.Position + origin + new Vector2(0, -5), new Rectangle(0, 366, 158, 70), alpha, 0, origin, 0.8f, SpriteEffects.None, 1.0f);
                    }
                    else
                    {
                        spriteBatch.Draw(shop, buyButton.Position + origin + new Vector2(0, -5), new Rectangle(159, 366, 158, 70), alpha, 0, origin, 0.8f, SpriteEffects.None, 1.0f);
                        spriteBatch.Draw(shop, sellButton.Position + origin + new Vector2(0, -5), new Rectangle(0, 366, 158, 70), alpha, 0, origin, 1.0f, SpriteEffects.None, 1.0f);                    
                    }
                    Vector2 pointerPos = Vector2.Zero;

                    if (cursorIndex == 0)
                        pointerPos = new Vector2(255, 47);
                    else if (cursorIndex == 1)
                        pointerPos = new Vector2(395, 47);
                    else
                    {
                        // Same cursor-to-slot mapping as the spell list, counted over
                        // currentItems.
                        int rowsToEnd = ((currentItems.Count + 2) - cursorIndex);
                        if (currentItems.Count < 6)
                            rowsToEnd += (6 - currentItems.Count);


                        if (rowsToEnd == 5)
                            pointerPos = new Vector2(565, 167);
                        else if (rowsToEnd == 4)
                            pointerPos = new Vector2(565, 217);
                        else if (rowsToEnd == 3)
                            pointerPos = new Vector2(565, 267);
                        else if (rowsToEnd == 2)
                            pointerPos = new Vector2(565, 317);
                        else if (rowsToEnd == 1)
                            pointerPos = new Vector2(565, 367);
                        else
                            pointerPos = new Vector2(565, 117);
                    }

                    if (selectedItem > -1)
                    {
                        DrawEquipmentIndicators(spriteBatch, alpha);
                    }

                    if (showItemInformation == true)
                    {
                        // selectedItem must index into currentItems while the panel is open.
                        Item item = currentItems[selectedItem];
                        string Action = "";
                        int price = 0;
                        int xOffset = 90;
                        if (buying == true)
                        {
                            Action = "Buy";
                            price = item.BuyPrice;
                        }
                        else
                        {
                            Action = "Sell";
                            price = item.SellPrice;
                            // "Sell" is drawn 15 px further left than "Buy", at x 75 instead of
                            // 90.
                            xOffset = 75;
                        }
                        Vector2 pos = new Vector2(338, 158 + itemsPositioner + (selectedItem * ITEM_SPACING));
                        origin = new Vector2(400, 33);
                        spriteBatch.Draw(UIManager.Instance.GeneralTexture, pos, new Rectangle(0, 0, 800, 66), alpha, 0, origin, new Vector2(0.84f, 1.8f), SpriteEffects.None, 0f);
                        DrawItemTexture(ref spriteBatch, item, new Vector2(30, pos.Y - 47 - 9), alpha);
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, item.Name, new Vector2(65, pos.Y - 47), FontType.DEFAULT, alpha);

                        Vector2 length = UIManager.Instance.GetFont(FontType.DEFAULT).MeasureString(item.Description);
                        int offsetter = 10;
                        if (length.X <= 370)
                            offsetter = 40;
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, item.Description, new Vector2(offsetter, pos.Y - 17), FontType.DEFAULT, alpha);

                        // purchaseCount is the quantity being bought or sold; the total shown and
                        // checked is quantity times unit price.
                        int totalAmount = this.purchaseCount * price;
                        Color arrowAlpha = alpha;
                        // The up arrow greys when one more unit would cost more than the gold, or
                        // when selling already the whole held stack. Example: price 150, gold 500,
                        // count 3 gives 450 + 150 = 600 > 500, so it greys. The dictionary is read
                        // only when selling, because the && short-circuits while buying, when the
                        // item may not be held at all.
                        if ((buying == true && totalAmount + price > Player.Instance.Gold) || (buying == false && Player.Instance.Inventory.Items[item] == this.purchaseCount))
                            arrowAlpha = new Color(100, 100, 100, (int)alpha.A);

                        purchaseUpButton.Position = new Vector2(160, pos.Y + 17);
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, Action, new Vector2(xOffset, pos.Y + 20), FontType.DEFAULT, alpha);
                        spriteBatch.Draw(UIManager.Instance.GeneralTexture, purchaseUpButton.Position, new Rectangle(988, 0, 37, 31), arrowAlpha);
                        string purchaseCountText = purchaseCount.ToString();

                        length = UIManager.Instance.GetFont(FontType.DEFAULT).MeasureString(purchaseCountText);
                        // The count is shifted left by a quarter of its width, so longer counts
                        // stay roughly in place.
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, purchaseCountText, new Vector2(220 - (length.X / 4), pos.Y + 20), FontType.DEFAULT, alpha);

                        arrowAlpha = alpha;
                        // A count of 1 greys the down arrow as the lowest quantity.
                        if (purchaseCount == 1)
                            arrowAlpha = new Color(100, 100, 100, (int)alpha.A);
                        // The down arrow and everything after it move right with the count's
                        // width, so "for" and the total never overlap a longer number.
                        purchaseDownButton.Position = new Vector2(250 + length.X - 18, pos.Y + 28);
                        // Same arrow sprite as the up button, flipped horizontally about its
                        // centre (18,15); the +18 makes up for the origin shift.
                        spriteBatch.Draw(UIManager.Instance.GeneralTexture, purchaseDownButton.Position + new Vector2(18, 0), new Rectangle(988, 0, 37, 31), arrowAlpha, 0.0f, new Vector2(18, 15), 1.0f, SpriteEffects.FlipHorizontally, 0.0f);

                        UIManager.Instance.DrawTextWithShadow(spriteBatch, "for", new Vector2(300 + length.X, pos.Y + 20), FontType.DEFAULT, alpha);

                        string totalAmountText = totalAmount.ToString("#,# GP", CultureInfo.InvariantCulture);

                        UIManager.Instance.DrawTextWithShadow(spriteBatch, totalAmountText, new Vector2(370 + length.X, pos.Y + 20), FontType.DEFAULT, alpha);

                        purchaseAcceptButton.Position = new Vector2(540, pos.Y + 50);
                        Color acceptAlpha = alpha;
                        // Accept greys when the total cost is more than the gold while buying, or
                        // when the count is more than the player holds while selling. In the
                        // earlier example (450 against 500 gold) it stays active. Again the
                        // dictionary is read only on the selling side.
                        if (buying && totalAmount > Player.Instance.Gold || !buying && this.purchaseCount > Player.Instance.Inventory.Items[item])
                            acceptAlpha = new Color(100, 100, 100, (int)alpha.A);
                        spriteBatch.Draw(shop, purchaseAcceptButton.Position, new Rectangle(388, 183, 119, 45), acceptAlpha, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 1.0f);

                        // Cursor 1 points at the down arrow, whose x grows with the count text
                        // width, just like purchaseDownButton.
                        if (cursorIndex == 0)
                            pointerPos = new Vector2(180, pos.Y + 34);
                        else if (cursorIndex == 1)
                            pointerPos = new Vector2(273 + length.X - 18, pos.Y + 32);
                        else
                            pointerPos = new Vector2(654, pos.Y + 74);
                    }

                    if (pointerPos != Vector2.Zero)
                        UIManager.Instance.DrawArrow(spriteBatch, pointerPos, alpha);
                }
            }
        }
    }
}
