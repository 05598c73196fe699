/*
 * Draws two tabs of the main screen menu. One is a scrolling inventory list with stack counts, a
 * header, a slider, a cursor arrow and a detail popup for consumables usable from the menu. The
 * other is the party view: four hero panels with level, HP, MP and job points plus a formation
 * toggle, or, while a spell or item is being applied, a layout for choosing its target. Both
 * methods read screen state held elsewhere in the class, such as currentItems, itemsPositioner,
 * cursorIndex, selectedItem, showItemInformation, currentSubScreen, currentSubSubScreen and
 * usedObject. DrawItems rebuilds currentItems and moves useButton each frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LootGrinder.Logic;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Items;
using static LootGrinder.Logic.Items.ItemTypes;
using LootGrinder.Logic.Jobs;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Spells;
using LootGrinder.Graphics.Effects;
using LootGrinder.Graphics.UI.Widgets;


namespace LootGrinder.Graphics.UI.Screens
{
    public partial class MainScreen : Screen
    {
        /// <summary>
        /// Draws the rows first, then the header box over them, then the slider, the arrow and the
        /// popup. Rows scrolled up under the header are covered by it. currentItems is rebuilt only
        /// while ITEMS is the active sub-screen; otherwise the list from an earlier frame is drawn
        /// as it stands.
        /// </summary>
        public void DrawItems(GameTime gameTime, SpriteBatch spriteBatch, ref Color alpha)
        {
            HideAdvert();

            // Items
            if (currentSubScreen == SubScreen.ITEMS)
            {
                // Copies the inventory keys into a new list each frame, so sorting never touches
                // the inventory itself. Stack counts are looked up again by key below.
                currentItems = new List<Item>(Player.Instance.Inventory.Items.Keys);
                currentItems.Sort(new InventoryUIComparer());
            }

            int i = 0;
            int yPos;
            foreach (var currentItem in currentItems)
            {
                // Row offset grows with the row index, shifted by the scroll value. For example,
                // with itemsPositioner at -120 and a spacing of 50, row 4 gets yPos 80 and its
                // text is drawn at y 180.
                yPos = this.itemsPositioner + (i * ITEM_SPACING);
                // Skips drawing rows whose text y (100 + yPos) falls outside 0 to 600. The index i
                // still advances, so later rows keep their place.
                if (yPos >= -100 && yPos <= 500) // Rendering optimization
                {
                    // Rows default to grey, keeping the alpha channel of the fade colour. Only
                    // consumables flagged UsableInUI are drawn in the full fade colour, marking
                    // them as usable from here.
                    Color c = Color.Gray;
                    c.A = alpha.A;
                    if (currentItem is Consumable && ((Consumable)currentItem).UsableInUI)
                    {
                        c = alpha;
                    }

                    // The icon is drawn 6 pixels above the name's y and left of it, at x 40.
                    this.DrawItemTexture(
                        ref spriteBatch, currentItem,
                        new Vector2(40, 100 + yPos - 6), alpha
                    );
                    UIManager.Instance.DrawTextWithShadow(
                        spriteBatch,
                        currentItem.Name,
                        new Vector2(75, (100 + yPos)),
                        FontType.FONT_20,
                        c
                    );
                    SpriteFont font = UIManager.Instance.GetFont(FontType.FONT_20);
                    string stackText = Player.Instance.Inventory.Items[currentItem].ToString();
                    Vector2 dimens = font.MeasureString(stackText);
                    // Right-aligns the stack count so its right edge sits at x 580, but never
                    // starts it left of x 280. For example, a 30 px wide count starts at 550,
                    // while a 400 px one would start at 180 and is clamped to 280.
                    int starting = Math.Max(280, 580 - (int)dimens.X);
                    UIManager.Instance.DrawTextWithShadow(
                        spriteBatch,
                        stackText,
                        new Vector2(starting, 100 + yPos),
                        FontType.FONT_20,
                        c
                    );
                }
                ++i;
            }

            Vector2 originBox400x33 = new Vector2(400, 33);
            // The 800x66 source region is centred on its origin (400,33) and scaled 0.84 by 1.4.
            // This gives a header of about 672x92 pixels centred at (338,46).
            spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(338, 46),
                new Rectangle(0, 0, 800, 66), // Box400x33
                alpha,
                0, originBox400x33,
                new Vector2(0.84f, 1.4f), // Box400x33
                SpriteEffects.None,
                0
            );
            UIManager.Instance.DrawTextWithShadow(
                spriteBatch,
                "Items",
                new Vector2(20, 34),
                FontType.FONT_20,
                alpha
            );

            // Slider
            DrawSlider(gameTime, spriteBatch, 630, 100, ref alpha);

            // Cursor arrow
            Vector2 arrowPosition = Vector2.Zero;
            {
                // Counts the cursor's slot from the end of the list. For example, 10 items with
                // cursorIndex 7 give position 3, which maps to y 267.
                int position = this.currentItems.Count - this.cursorIndex;
                // A negative cursorIndex leaves arrowPosition at zero, so no arrow is drawn later.
                if (this.cursorIndex >= 0)
                {
                    // Not enough items if this is true; cursorIndex is 5 even though there's only 4 items
                    if (this.currentItems.Count < 6) { position += (6 - this.currentItems.Count); }

                    // Six slots from top to bottom sit at y 117, 167, 217, 267, 317 and 367.
                    // Position 5 is the second slot, and any value outside 1 to 5 falls to the top
                    // slot at 117.
                    if (position == 5)
                    {
                        arrowPosition = new Vector2(585, (100 + 67));
                    }
                    else if (position == 4)
                    {
                        arrowPosition = new Vector2(585, 217);
                    }
                    else if (position == 3)
                    {
                        arrowPosition = new Vector2(585, 267);
                    }
                    else if (position == 2)
                    {
                        arrowPosition = new Vector2(585, 317);
                    }
                    else if (position == 1)
                    {
                        arrowPosition = new Vector2(585, 367);
                    }
                    else
                    {
                        arrowPosition = new Vector2(585, 117);
                    }
                }
            }

            // Info popup
            if (showItemInformation)
            {
                // selectedItem is an index into currentItems and must be in range while the popup
                // is shown. The popup is drawn only for consumables usable from the menu; for any
                // other item nothing is drawn here.
                Item selectedItem = currentItems[this.selectedItem];
                if (selectedItem is Consumable && ((Consumable)selectedItem).UsableInUI)
                {
                    // Centres the popup 45 pixels below the selected row's text y (100 + yPos), so
                    // it opens just under that row and scrolls with the list.
                    Vector2 popupPosition = new Vector2(
                       338, 145 + this.itemsPositioner + (this.selectedItem * ITEM_SPACING));
                    spriteBatch.Draw(
                        UIManager.Instance.GeneralTexture, popupPosition,
                        new Rectangle(0, 0, 800, 66), // Box400x33
                        alpha,
                        0, new Vector2(400, 33),
                        new Vector2(0.84f, 1.5f), // Box400x33
                        SpriteEffects.None,
                        0
                    );
                    // The icon and name sit 47 pixels above the popup centre, with the icon a
                    // further 9 pixels higher, like the row layout.
                    this.DrawItemTexture(
                        ref spriteBatch, selectedItem,
                        new Vector2(97 - 67, popupPosition.Y - 47 - 9), alpha
                    );
                    UIManager.Instance.DrawTextWithShadow(
                        spriteBatch, selectedItem.Name,
                        new Vector2(65, popupPosition.Y - 47),
                        FontType.DEFAULT,
                        alpha
                    );
                    SpriteFont font = UIManager.Instance.GetFont(FontType.DEFAULT);
                    Vector2 dimens = font.MeasureString(selectedItem.Description);
                    int dim = 10;
                    // A description up to 370 px wide is indented to x 40. A wider one starts at x
                    // 10 to give it more room.
                    if(dimens.X <= 370) {dim = 40;}
                    UIManager.Instance.DrawTextWithShadow(
                        spriteBatch,
                        selectedItem.Description,
                        new Vector2(dim, popupPosition.Y - 17),
                        FontType.DEFAULT,
                        alpha
                    );
                    // Moves the use button's stored position with the popup each frame, so it
                    // follows the list as it scrolls.
                    this.useButton.Position = new Vector2(
                        520, popupPosition.Y + 20
                    );
                    // Draws the use button from a 124x58 region of the shop sheet at its new
                    // position.
                    spriteBatch.Draw(this.shop, this.useButton.Position, new Rectangle(388, 229, 124, 58),
                        alpha, 0, new Vector2(0f, 0f), 1f,
                        SpriteEffects.None, 1f);

                    // While the popup shows, the arrow points at the use button instead of a list
                    // slot.
                    arrowPosition = new Vector2(632, popupPosition.Y + 50);
                }
            }

            // Every arrow position set above has x 585 or 632, so Vector2.Zero only means none was
            // chosen. The arrow also needs the ITEMS sub-screen and at least one item.
            if (arrowPosition != Vector2.Zero && this.currentSubScreen == SubScreen.ITEMS && currentItems.Count > 0)
            {
                UIManager.Instance.DrawArrow(spriteBatch, arrowPosition, alpha);
            }
        }

        /// <summary>
        /// Chooses a layout by currentSubSubScreen: NONE for the party overview, PARTY_USE for
        /// target selection. Any other value draws nothing.
        /// </summary>
        public void DrawParty(GameTime gameTime, SpriteBatch spriteBatch, ref Color alpha)
        {
            // Each panel uses the 600x350 source region, centred and scaled 0.55 by 0.5, about
            // 330x175 pixels. The four centres, at x 200 or 590 and y 100 or 300, form a
            // two-by-two grid.
            if(this.currentSubSubScreen == SubSubScreen.NONE)
            {
                // Box600x340
                spriteBatch.Draw(
                    UIManager.Instance.GeneralTexture,
                    new Vector2(200, 100),
                    new Rectangle(0, 67, 600, 350),
                    alpha, 0, new Vector2(300, 170), new Vector2(0.55f, 0.5f),
                    SpriteEffects.None, 0
                );
                // Box600x340
                spriteBatch.Draw(
                    UIManager.Instance.GeneralTexture,
                    new Vector2(200, 300),
                    new Rectangle(0, 67, 600, 350),
                    alpha, 0, new Vector2(300, 170), new Vector2(0.55f, 0.5f),
                    SpriteEffects.None, 0
                );
                // Box600x340
                spriteBatch.Draw(
                    UIManager.Instance.GeneralTexture,
                    new Vector2(590, 100),
                    new Rectangle(0, 67, 600, 350),
                    alpha, 0, new Vector2(300, 170), new Vector2(0.55f, 0.5f),
                    SpriteEffects.None, 0
                );
                // Box600x340
                spriteBatch.Draw(
                    UIManager.Instance.GeneralTexture,
                    new Vector2(590, 300),
                    new Rectangle(0, 67, 600, 350),
                    alpha, 0, new Vector2(300, 170), new Vector2(0.55f, 0.5f),
                    SpriteEffects.None, 0
                );

                // Buttons
                spriteBatch.Draw(
                    this.shop, this.info1Button.Position, new Rectangle(388, 288, 124, 58),
                    alpha, 0, new Vector2(0f, 0f), 1f,
                    SpriteEffects.None, 1f);
                // All four info buttons share one shop-sheet region; only their stored positions
                // differ.
                spriteBatch.Draw(
                    this.shop, this.info2Button.Position, new Rectangle(388, 288, 124, 58),
                    alpha, 0, new Vector2(0f, 0f), 1f,
                    SpriteEffects.None, 1f);
                spriteBatch.Draw(
                    this.shop, this.info3Button.Position, new Rectangle(388, 288, 124, 58),
                    alpha, 0, new Vector2(0f, 0f), 1f,
                    SpriteEffects.None, 1f);
                spriteBatch.Draw(
                    this.shop, this.info4Button.Position, new Rectangle(388, 288, 124, 58),
                    alpha, 0, new Vector2(0f, 0f), 1f,
                    SpriteEffects.None, 1f);
                // The label sits above the two formation buttons drawn next.
                UIManager.Instance.DrawTextWithShadow(
                        spriteBatch, "Formation", new Vector2(420, 440),
                        FontType.DEFAULT,
                        alpha
                );
                // Formation things
                if (Player.Instance.Formation == FormationPositions.BACK)
                {
                    // The active formation's button is drawn at full size. The other is scaled to
                    // 0.8 around origin (24,20), with its position shifted by the same offset, so
                    // it shrinks toward that point inside the button rather than toward its
                    // corner.
                    spriteBatch.Draw(
                        this.shop, this.formationAButton.Position, new Rectangle(452, 0, 60, 50),
                        alpha, 0, new Vector2(0f, 0f), 1f,
                        SpriteEffects.None, 1f);
                    spriteBatch.Draw(
                        this.shop, this.formationBButton.Position + new Vector2(24, 20), new Rectangle(452, 51, 60, 50),
                        alpha, 0, new Vector2(24f, 20f), 0.8f,
                        SpriteEffects.None, 1f);
                }
                else
                {
                    spriteBatch.Draw(
                        this.shop, this.formationAButton.Position + new Vector2(24, 20), new Rectangle(452, 0, 60, 50),
                        alpha, 0, new Vector2(24f, 20f), 0.8f,
                        SpriteEffects.None, 1f);
                    spriteBatch.Draw(
                        this.shop, this.formationBButton.Position, new Rectangle(452, 51, 60, 50),
                        alpha, 0, new Vector2(0f, 0f), 1f,
                        SpriteEffects.None, 1f);
                }

                // Particles
                spriteBatch.End();
                // Ending and restarting the batch flushes the panels and buttons, so the particle
                // base layer and heroes are drawn over them. The new Begin takes default settings,
                // not whatever the caller passed.
                spriteBatch.Begin();
                ParticleManager.Instance.DrawBaseLayer(gameTime);

                for (int i = 0; i < Player.Instance.Heroes.Count; ++i)
                {
                    HeroActor hero = Player.Instance.Heroes[i];
                    // i % 2 picks the column and i / 2 the row. For example, hero 3 is drawn at
                    // (90 + 390, 140 + 200) = (480, 340), inside the lower right panel.
                    Vector2 position = new Vector2(90 + (i % 2 * 390), 140 + (i / 2 * 200));
                    this.DrawHero(hero, gameTime, spriteBatch, position, alpha);

                    Vector2 tempPosition;

                    // The name goes below and left of the hero. Level, HP, MP and CP lines are
                    // stacked to the right, 25 pixels apart, going downward from 115 above the
                    // hero.
                    tempPosition = new Vector2(-30, 15) + position;
                    UIManager.Instance.DrawTextWithShadow(
                        spriteBatch, hero.Name, tempPosition, FontType.DEFAULT, alpha
                    );
                    tempPosition = new Vector2(50, -115) + position;
                    string txt = "Lv. " + hero.Level;
                    UIManager.Instance.DrawTextWithShadow(
                        spriteBatch,
                        txt,
                        tempPosition,
                        FontType.DEFAULT,
                        alpha
                    );
                    tempPosition = new Vector2(50, -90) + position;
                    txt = "HP " + hero.GetAttributeHero().CurrentHitPoints + " / " + hero.GetAttributeHero().EffectiveMaxHitPoints;
                    UIManager.Instance.DrawTextWithShadow(
                        spriteBatch, txt,
                        tempPosition,
                        FontType.DEFAULT,
                        alpha
                    );
                    tempPosition = new Vector2(50, -65) + position;
                    txt = "MP " + hero.GetAttributeHero().CurrentMagicPoints + " / " + hero.GetAttributeHero().EffectiveMaxMagicPoints;
                    UIManager.Instance.DrawTextWithShadow(
                        spriteBatch, txt,
                        tempPosition,
                        FontType.DEFAULT,
                        alpha
                    );

                    // The CP line shows only for a hero with a job. It pairs the job's current
                    // experience with the threshold ExperienceCalculator returns for the job's
                    // current level.
                    if (hero.CurrentJobType != JobType.NONE)
                    {
                        Job job = hero.CurrentJob;
                        tempPosition = new Vector2(50, -40) + position;
                        txt = "CP " + job.CurrentExperience + " / " +
                            ExperienceCalculator.ThresholdXPForJobLevel(job, job.CurrentLevel);
                        UIManager.Instance.DrawTextWithShadow(
                            spriteBatch, txt,
                            tempPosition,
                            FontType.DEFAULT,
                            alpha
                        );
                    }
                }

                // The cursor arrow is drawn only while PARTY is the active sub-screen.
                if (this.currentSubScreen == SubScreen.PARTY)
                {
                    this.DrawCursorArrow(spriteBatch, alpha);
                }
            }
            else if(this.currentSubSubScreen == SubSubScreen.PARTY_USE)
            {
                // With nothing chosen to use, the target layout returns before drawing anything.
                if (this.usedObject == null) { return; }

                // A Spell is described as cast; anything else is described as used.
                Spell activeSpell = this.usedObject as Spell; // Is null when not a spell
                string action = "use";
                if (activeSpell != null)
                {
                    action = "cast";
                }
                // Descriptor title box
                spriteBatch.Draw(UIManager.Instance.GeneralTexture, Vector2.Zero, 
                    new Rectangle(0, 0, 800, 66), // Box400x33
                    alpha, 0, Vector2.Zero, new Vector2(1f, 1f), SpriteEffects.None, 0
                );
                UIManager.Instance.DrawTextWithShadow(
                    spriteBatch, "Select the character to "+action+" that on", new Vector2(115, 20),
                    FontType.DEFAULT,
                    alpha
                );

                // These panels are flatter (0.4 vertical scale) and centred at y 150 and 300, so
                // they fit under the full-width title box at the top.
                spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(200, 150),
                    new Rectangle(0, 67, 600, 350), // Box600x340
                    alpha, 0, new Vector2(300, 170), new Vector2(0.55f, 0.4f),
                    SpriteEffects.None, 0
                );
                spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(200, 300),
                    new Rectangle(0, 67, 600, 350), // Box600x340
                    alpha, 0, new Vector2(300, 170), new Vector2(0.55f, 0.4f),
                    SpriteEffects.None, 0
                );
                spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(590, 150),
                    new Rectangle(0, 67, 600, 350), // Box600x340
                    alpha, 0, new Vector2(300, 170), new Vector2(0.55f, 0.4f),
                    SpriteEffects.None, 0
                );
                spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(590, 300),
                    new Rectangle(0, 67, 600, 350), // Box600x340
                    alpha, 0, new Vector2(300, 170), new Vector2(0.55f, 0.4f),
                    SpriteEffects.None, 0
                );

                // Particles
                spriteBatch.End();
                // Restarts the batch so the particle base layer and heroes are drawn over the
                // panels, as in the overview layout.
                spriteBatch.Begin();
                ParticleManager.Instance.DrawBaseLayer(gameTime);

                for (int i = 0; i < Player.Instance.Heroes.Count; ++i)
                {
                    HeroActor hero = Player.Instance.Heroes[i];
                    // Heroes go in a two-column grid starting at (100,200) with 140 pixels between
                    // rows.
                    this.DrawHero(hero, gameTime, spriteBatch,
                        new Vector2(100 + (i % 2 * 390), 200 + (i / 2 * 140)), alpha);

                    Vector2 temp_pos;

                    // Labels are placed from the hero's stored position, not from the grid vector
                    // passed to DrawHero. Name, HP and MP are stacked 25 pixels apart, starting 80
                    // pixels above and 50 to the right.
                    temp_pos = new Vector2(50, -80) + hero.GetPosition().Position;
                    UIManager.Instance.DrawTextWithShadow(
                        spriteBatch, hero.Name, temp_pos, FontType.DEFAULT, alpha
                    );
                    temp_pos = new Vector2(50, -55) + hero.GetPosition().Position;
                    string txt = "HP " + hero.GetAttributeHero().CurrentHitPoints + " / " + hero.GetAttributeHero().EffectiveMaxHitPoints;
                    UIManager.Instance.DrawTextWithShadow(
                        spriteBatch, txt,
                        temp_pos, FontType.DEFAULT, alpha
                    );
                    temp_pos = new Vector2(50, -30) + hero.GetPosition().Position;
                    txt = "MP "+hero.GetAttributeHero().CurrentMagicPoints + " / " + hero.GetAttributeHero().EffectiveMaxMagicPoints;
                    UIManager.Instance.DrawTextWithShadow(
                        spriteBatch, txt,
                        temp_pos, FontType.DEFAULT, alpha
                    );
                }

                // As in the overview, the cursor arrow appears only while PARTY is the active
                // sub-screen.
                if (this.currentSubScreen == SubScreen.PARTY)
                {
                    this.DrawCursorArrow(spriteBatch, alpha);
                }
            }
        }
    }
}
