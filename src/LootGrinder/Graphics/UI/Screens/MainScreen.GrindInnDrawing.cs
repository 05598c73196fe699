/*
 * Draws two sub-screens of the main screen, a grind view and an inn view, both faded by the shared
 * alpha color passed in by reference but never changed here. The grind view shows, for each of
 * four areas, a count derived from the player's level and counter for that area, darkening that
 * area's panel while the count is above zero, then a selection cursor and icons for jobs the
 * player does not own. The inn view shows fixed help text, a cost from the world map clamped to a
 * range, the player's gold and a yes button that is greyed out when resting is unneeded or
 * unaffordable. Both methods only read player state and draw.
 */
#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using LootGrinder.Graphics.UI.Widgets;
#endregion

namespace LootGrinder.Graphics.UI.Screens
{
    public partial class MainScreen : Screen
    {
        public void DrawGrind(GameTime gameTime, SpriteBatch spriteBatch, ref Color alpha)
        {
            spriteBatch.Draw(grind, new Vector2(0.0f, 0.0f), null, alpha, 0.0f, new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 1.0f);
            SpriteFont font48 = UIManager.Instance.GetFont(FontType.FONT_48);

            // Blank out the background
            Color backGroundColor = new Color(0, 0, 0, (int)alpha.A);

            // The dimming overlay follows the fade alpha but is capped at 128, so a fully visible
            // screen still gets a half-dark panel; alpha.A 255 gives 128, while alpha.A 60 stays
            // 60.
            if (backGroundColor.A > 128)
                backGroundColor.A = 128;

            // Count is 10 plus five per level minus the counter, clamped at zero; FieldLevel 2
            // with FieldCounter 7 gives 10 + 10 - 7 = 13. At zero neither the dark panel nor the
            // number is drawn.
            int cost = 10 + Logic.Player.Instance.FieldLevel * 5 - Logic.Player.Instance.FieldCounter;
            if (cost < 0)
                cost = 0;

            if (cost != 0)
            {
                string text = cost.ToString();
                Vector2 costSize = font48.MeasureString(text);
                spriteBatch.Draw(UIManager.Instance.BlankTexture, new Rectangle(24, 212, 175, 182), backGroundColor);

                // The number is centered on x 117 by subtracting half its measured width, so a
                // 40-pixel-wide string starts at x 97.
                UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(117.0f - costSize.X / 2.0f, 255), FontType.FONT_48, alpha);
            }

            // Same count rule as the field panel, using the mountain level and counter and the
            // second column.
            cost = 10 + Logic.Player.Instance.MountainLevel * 5 - Logic.Player.Instance.MountainCounter;
            if (cost < 0)
                cost = 0;

            if (cost != 0)
            {
                string text = cost.ToString();
                Vector2 costSize = font48.MeasureString(text);
                spriteBatch.Draw(UIManager.Instance.BlankTexture, new Rectangle(221, 212, 165, 182), backGroundColor);

                UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(314.0f - costSize.X / 2.0f, 255), FontType.FONT_48, alpha);
            }

            // Same rule for the forest values in the third column.
            cost = 10 + Logic.Player.Instance.ForestLevel * 5 - Logic.Player.Instance.ForestCounter;
            if (cost < 0)
                cost = 0;

            if (cost != 0)
            {
                string text = cost.ToString();
                Vector2 costSize = font48.MeasureString(text);
                spriteBatch.Draw(UIManager.Instance.BlankTexture, new Rectangle(414, 212, 165, 182), backGroundColor);

                UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(504.0f - costSize.X / 2.0f, 255), FontType.FONT_48, alpha);
            }

            // Same rule for the desert values in the fourth column.
            cost = 10 + Logic.Player.Instance.DesertLevel * 5 - Logic.Player.Instance.DesertCounter;
            if (cost < 0)
                cost = 0;

            if (cost != 0)
            {
                string text = cost.ToString();
                Vector2 costSize = font48.MeasureString(text);

                spriteBatch.Draw(UIManager.Instance.BlankTexture, new Rectangle(610, 212, 165, 182), backGroundColor);

                UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(698.0f - costSize.X / 2.0f, 255), FontType.FONT_48, alpha);
            }

            // An index of -1 means no cursor; any other value must be a valid index into
            // cursorLocations. The origin (115, 103) is half of the 230 by 206 source rectangle,
            // so the sprite is centered on the stored location.
            if (cursorIndex != -1)
            {
                spriteBatch.Draw(shop, cursorLocations[cursorIndex], new Rectangle(267, 760, 230, 206), alpha, 0.0f, new Vector2(115.0f, 103.0f), 1.0f, SpriteEffects.None, 0.0f);
            }

            // Each job icon is drawn only while the matching job is absent from the player's
            // inventory.
            if (!Logic.Player.Instance.Inventory.Jobs.Contains(Logic.Jobs.JobType.PEARL_WIZARD))
                spriteBatch.Draw(misc, new Vector2(92, 210), new Rectangle(0, 221, 35, 35), alpha);
            if (!Logic.Player.Instance.Inventory.Jobs.Contains(Logic.Jobs.JobType.WARRIOR))
                spriteBatch.Draw(misc, new Vector2(290, 210), new Rectangle(0, 184, 34, 37), alpha);
            if (!Logic.Player.Instance.Inventory.Jobs.Contains(Logic.Jobs.JobType.DIAMOND_WIZARD))
                spriteBatch.Draw(misc, new Vector2(485, 210), new Rectangle(37, 221, 27, 35), alpha);
            if (!Logic.Player.Instance.Inventory.Jobs.Contains(Logic.Jobs.JobType.THIEF))
                spriteBatch.Draw(misc, new Vector2(670, 210), new Rectangle(35, 184, 39, 37), alpha);
        }

        public void DrawInn(GameTime gameTime, SpriteBatch spriteBatch, ref Color alpha)
        {
            spriteBatch.Draw(misc, new Vector2(30, 180), new Rectangle(104, 0, 96, 95), alpha);
            spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(150, 40), new Rectangle(0, 67, 600, 350), alpha);

            // 450 is the horizontal middle of the 600-pixel-wide panel drawn at x 150 (150 + 600 /
            // 2); every text line is centered on it.
            int center = 450;

            SpriteFont font = UIManager.Instance.GetFont(FontType.DEFAULT);

            string text = "Stay at the INN to give your party";
            Vector2 size = font.MeasureString(text);
            UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(center - size.X / 2.0f, 65), FontType.DEFAULT, alpha);

            text = " some rest. This will heal all ";
            size = font.MeasureString(text);
            UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(center - size.X / 2.0f, 100), FontType.DEFAULT, alpha);

            text = "hitpoints, magic points, and remove";
            size = font.MeasureString(text);
            UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(center - size.X / 2.0f, 135), FontType.DEFAULT, alpha);

            text = " all status effects.";
            size = font.MeasureString(text);
            UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(center - size.X / 2.0f, 170), FontType.DEFAULT, alpha);

            // A cost of zero is treated as nothing to heal, which shows the fully-healed message
            // instead of a price.
            int cost = Logic.World.WorldMap.InnCost();

            Color yesColor = alpha;

            if (cost == 0)
            {
                text = "No need to rest.";
                size = font.MeasureString(text);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(center - size.X / 2.0f, 230), FontType.DEFAULT, alpha);

                text = "Your party is fully healed!";
                size = font.MeasureString(text);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(center - size.X / 2.0f, 270), FontType.DEFAULT, alpha);

                // The button is greyed only when alpha is above 50, so deep in a fade it keeps the
                // faded color instead of showing the grey at full strength.
                if (alpha.A > 50)
                    yesColor = new Color(50, 50, 50, 50);
            }
            else
            {
                // The price is held between 100 and 700: 40 becomes 100, 950 becomes 700, 300 is
                // unchanged. The gold check below uses this clamped value.
                cost = Math.Min(700, Math.Max(100, cost));

                text = "The cost to do so is :";
                size = font.MeasureString(text);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(center - size.X / 2.0f, 230), FontType.DEFAULT, alpha);

                text = cost + " GP";
                // Outside the INN sub-screen the amount is blanked, while the line above it still
                // shows.
                if (currentSubScreen != SubScreen.INN)
                    text = "";
                size = font.MeasureString(text);

                UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(center - size.X / 2.0f, 270), FontType.DEFAULT, alpha);

                if (Logic.Player.Instance.Gold < cost)
                {
                    if (alpha.A > 50)
                        yesColor = new Color(50, 50, 50, 50);
                }
            }

            spriteBatch.Draw(misc, new Vector2(346, 406), new Rectangle(0, 105, 154, 63), alpha);
            // N0 with the invariant culture adds comma group separators and no decimals, so 12345
            // gold reads "12,345".
            string gold = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:N0}", Logic.Player.Instance.Gold);
            UIManager.Instance.DrawTextWithShadow(spriteBatch, gold, new Vector2(520, 423), FontType.DEFAULT, alpha);
            // yesColor is either the fade alpha or the grey set above when there is no need to
            // rest or gold is short.
            spriteBatch.Draw(UIManager.Instance.GeneralTexture, yesButton.Position, new Rectangle(873, 0, 115, 78), yesColor);

            DrawCursorArrow(spriteBatch, alpha);
        }
    }
}
