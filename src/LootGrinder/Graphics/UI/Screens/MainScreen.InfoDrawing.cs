/*
 * Draws the hero information screen and its four sub-pages, choosing which one to draw from
 * `currentSubSubScreen`. When no sub-page is open (`NONE`), it shows the selected hero's stats
 * panel and four menu buttons. The job, ability and magic pages share a header with the hero
 * sprite, job level, CP and equippable-gear icons, then draw a job grid, an ability list or a
 * filtered spell list. The equip page draws a scrollable inventory list, the five equipment slots,
 * a stat preview from `CalculateStatChange` and a pointer arrow. All pages read and write screen
 * state kept in the partial class, such as `selectedHero`, `selectedCategory`, `selectedItem`,
 * `cursorIndex`, `currentItems`, the button positions and `drawRemoveButton`. Each page ends and
 * restarts the sprite batch before drawing the particle base layer and the hero, so that page's
 * background sits beneath them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LootGrinder.Graphics.Effects;
using LootGrinder.Logic;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Jobs;
using LootGrinder.Logic.Jobs.Abilities;
using LootGrinder.Logic.Spells;
using ArmorType = LootGrinder.Logic.Items.Armor.ArmorType;
using WeaponType = LootGrinder.Logic.Items.Weapon.WeaponType;
using AttackCategory = LootGrinder.Logic.Items.Weapon.AttackCategory;

namespace LootGrinder.Graphics.UI.Screens
{
    public partial class MainScreen : Screen
    {
        #region Draw Info
        /// <summary>
        /// Called with a sprite batch that has already begun, and leaves it begun. `alpha` is the
        /// fade tint used for labels and textures; it is passed by reference only so it can be
        /// handed on to `DrawSlider`.
        /// </summary>
        public void DrawInfo(GameTime gameTime, SpriteBatch spriteBatch, ref Color alpha)
        {
            //hide all the heroes
            foreach (HeroActor h in Player.Instance.Heroes)
                h.GetPosition().Position = new Vector2(-200, -200);

            //Drawing hero selection
            if (currentSubSubScreen == SubSubScreen.NONE)
            {
                //Drawing background
                spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(40, 40), new Rectangle(0, 67, 600, 350), alpha);

                // A value of -1 means no hero is selected. In that case only the background panel
                // and the optional cursor are drawn.
                if (selectedHero != -1)
                {
                    // This block repeats in every page: `h_job` stays null when the hero's job
                    // type is `NONE`, and every job-dependent line below is guarded by that null
                    // check.
                    HeroActor hero = Player.Instance.Heroes[selectedHero];
                    Job h_job = null;
                    if (hero.CurrentJobType != JobType.NONE)
                        h_job = hero.CurrentJob;

                    // The default font is fetched once here and reused below to measure every
                    // right-aligned number.
                    SpriteFont defFont = UIManager.Instance.GetFont(FontType.DEFAULT);
                    Vector2 position = new Vector2(60, 55);
                    // Hero name at the top left and "Lv. n" near the top right of the 600x350
                    // background drawn at (40,40).
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, hero.Name, position,FontType.DEFAULT, alpha);

                    position = new Vector2(520, 55);
                    string level = "Lv. " + hero.Level;
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, level, position,FontType.DEFAULT, alpha);

                    // Job name and job level are drawn only when the hero has a job; otherwise the
                    // area under the name stays empty.
                    if (h_job != null)
                    {
                        position = new Vector2(170, 100);
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, h_job.Name, position, FontType.DEFAULT, alpha);

                        position = new Vector2(170, 125);
                        level = "Lv. " + h_job.CurrentLevel;
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, level, position, FontType.DEFAULT, alpha);
                    }

                    // Ending the batch submits the background and header text queued so far.
                    // `Begin()` with no arguments then restarts it with default settings, so the
                    // particle base layer and the hero sprite are drawn over that background.
                    spriteBatch.End();
                    spriteBatch.Begin();

                    ParticleManager.Instance.DrawBaseLayer(gameTime);

                    position = new Vector2(100, 180);
                    // The hero sprite goes at (100,180), left of the HP/MP/CP column.
                    DrawHero(hero, gameTime, spriteBatch, position, alpha);

                    position = new Vector2(50, 200);
                    // HP shows current over effective maximum, for example "HP 45 / 120". The same
                    // pattern is used for MP on the next pair of lines.
                    level = "HP " + hero.GetAttributeHero().CurrentHitPoints + " / " + hero.GetAttributeHero().EffectiveMaxHitPoints;
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, level, position, FontType.DEFAULT, alpha);

                    position = new Vector2(50, 225);
                    level = "MP " + hero.GetAttributeHero().CurrentMagicPoints + " / " + hero.GetAttributeHero().EffectiveMaxMagicPoints;
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, level, position, FontType.DEFAULT, alpha);

                    if (h_job != null)
                    {
                        position = new Vector2(50, 250);
                        // CP shows the job's accumulated experience against the threshold
                        // `ExperienceCalculator` gives for the job's current level. It is skipped
                        // without a job, leaving a gap at y 250.
                        level = "CP " + h_job.CurrentExperience + " / " + ExperienceCalculator.ThresholdXPForJobLevel(h_job, h_job.CurrentLevel);
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, level, position, FontType.DEFAULT, alpha);
                    }

                    position = new Vector2(50, 285);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, "EXP", position, FontType.DEFAULT, alpha);

                    position = new Vector2(120, 310);
                    // The EXP and Next labels sit on one row and their values are drawn 25 px
                    // lower and 70 px to the right.
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, "" + hero.CurrentXP, position, FontType.DEFAULT, alpha);

                    position = new Vector2(50, 335);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, "Next ", position, FontType.DEFAULT, alpha);

                    position = new Vector2(120, 360);
                    // "Next" prints the threshold for the hero's current level as returned by
                    // `ExperienceCalculator`, not the amount still missing.
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, "" + ExperienceCalculator.ThresholdXPForLevel(hero.Level), position, FontType.DEFAULT, alpha);

                    position = new Vector2(400, 100);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, "Strength", position, FontType.DEFAULT, alpha);

                    // Each stat value is right-aligned so its right edge lands at x 620, but it
                    // never starts left of x 580. For example, a 24 px wide "15" starts at 596,
                    // while a 50 px wide number would give 570 and is clamped to 580.
                    level = "" + hero.GetAttributeHero().EffectiveStrength;
                    Vector2 textLength = defFont.MeasureString(level);
                    int level_x = Math.Max(580, 600 + 20 - (int)textLength.X);
                    position = new Vector2(level_x, 100);
                    // The stat values use plain `Color.White` rather than `alpha`, so only the
                    // labels follow the fade tint.
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, level, position, FontType.DEFAULT, Color.White);

                    position = new Vector2(400, 125);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, "Agility", position, FontType.DEFAULT, alpha);
                    level = "" + hero.GetAttributeHero().EffectiveAgility;

                    textLength = defFont.MeasureString(level);
                    level_x = Math.Max(580, 600 + 20 - (int)textLength.X);
                    position = new Vector2(level_x, 125);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, level, position, FontType.DEFAULT, Color.White);

                    position = new Vector2(400, 150);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, "Magic", position, FontType.DEFAULT, alpha);
                    level = "" + hero.GetAttributeHero().EffectiveMagic;

                    textLength = defFont.MeasureString(level);
                    level_x = Math.Max(580, 600 + 20 - (int)textLength.X);
                    position = new Vector2(level_x, 150);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, level, position, FontType.DEFAULT, Color.White);

                    position = new Vector2(400, 175);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, "Vitality", position, FontType.DEFAULT, alpha);
                    level = "" + hero.GetAttributeHero().EffectiveVitality;

                    textLength = defFont.MeasureString(level);
                    level_x = Math.Max(580, 600 + 20 - (int)textLength.X);
                    position = new Vector2(level_x, 175);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, level, position, FontType.DEFAULT, Color.White);


                    position = new Vector2(330, 235);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, "Attack", position, FontType.DEFAULT, alpha);

                    // Each hand contributes its `Attack` only when it holds a `Weapon`. A shield,
                    // another item or an empty hand counts as 0.
                    int attack_1 = 0;
                    if (hero.GetEquipment().RightHand is Weapon)
                        attack_1 = ((Weapon)hero.GetEquipment().RightHand).Attack;
                    int attack_2 = 0;
                    if (hero.GetEquipment().LeftHand is Weapon)
                        attack_2 = ((Weapon)hero.GetEquipment().LeftHand).Attack;

                    // The displayed attack is the larger of the two hands' values. For example, 30
                    // in the right and 12 in the left shows 30, and no weapons shows 0.
                    level = "" + Math.Max(attack_1, attack_2);

                    textLength = defFont.MeasureString(level);
                    level_x = Math.Max(580, 600 + 20 - (int)textLength.X);
                    position = new Vector2(level_x, 235);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, level, position, FontType.DEFAULT, Color.White);

                    position = new Vector2(330, 260);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, "Defense", position, FontType.DEFAULT, alpha);
                    // Defense, magic defense, evade, magic evade and weight all come straight from
                    // the hero's equipment object and use the same right alignment as the stats
                    // above.
                    level = "" + hero.GetEquipment().GetDefense();

                    textLength = defFont.MeasureString(level);
                    level_x = Math.Max(580, 600 + 20 - (int)textLength.X);
                    position = new Vector2(level_x, 260);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, level, position, FontType.DEFAULT, Color.White);


                    position = new Vector2(330, 285);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, "Magic Defense", position, FontType.DEFAULT, alpha);
                    level = "" + hero.GetEquipment().GetMagicDefense();

                    textLength = defFont.MeasureString(level);
                    level_x = Math.Max(580, 600 + 20 - (int)textLength.X);
                    position = new Vector2(level_x, 285);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, level, position, FontType.DEFAULT, Color.White);


                    position = new Vector2(330, 310);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, "Evade", position, FontType.DEFAULT, alpha);
                    level = "" + hero.GetEquipment().GetToEvade();

                    textLength = defFont.MeasureString(level);
                    level_x = Math.Max(580, 600 + 20 - (int)textLength.X);
                    position = new Vector2(level_x, 310);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, level, position, FontType.DEFAULT, Color.White);


                    position = new Vector2(330, 335);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, "Magic Evade", position, FontType.DEFAULT, alpha);
                    level = "" + hero.GetEquipment().GetToMagicEvade();

                    textLength = defFont.MeasureString(level);
                    level_x = Math.Max(580, 600 + 20 - (int)textLength.X);
                    position = new Vector2(level_x, 335);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, level, position, FontType.DEFAULT, Color.White);


                    position = new Vector2(330, 360);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, "Eqpmnt Weight", position, FontType.DEFAULT, alpha);
                    level = "" + hero.GetEquipment().TotalWeight;

                    textLength = defFont.MeasureString(level);
                    level_x = Math.Max(580, 600 + 20 - (int)textLength.X);
                    position = new Vector2(level_x, 360);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, level, position, FontType.DEFAULT, Color.White);

                    //Drawing main screen buttons
                    Color buttonAlpha = alpha;
                    // A dead hero's four buttons are tinted gray. The alpha channel is copied back
                    // from `alpha`, so the gray buttons still fade in and out with the rest of the
                    // screen.
                    if (hero.GetAttributeHero().IsDead)
                    {
                        buttonAlpha = Color.Gray;
                        buttonAlpha.A = alpha.A;
                    }
                    // The job, ability, equipment and magic buttons are each a 158x70 region of
                    // the `shop` sheet, drawn unscaled at the position stored in the matching
                    // button object with layer depth 1.0.
                    spriteBatch.Draw(shop, jobButton.Position, new Rectangle(0, 437, 158, 70), buttonAlpha, 0.0f,
                        new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 1.0f);
                    spriteBatch.Draw(shop, abilityButton.Position, new Rectangle(318, 437, 158, 70), buttonAlpha, 0.0f,
                        new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 1.0f);
                    spriteBatch.Draw(shop, equipmentButton.Position, new Rectangle(318, 366, 158, 70), buttonAlpha, 0.0f,
                        new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 1.0f);
                    spriteBatch.Draw(shop, magicButton.Position, new Rectangle(159, 437, 158, 70), buttonAlpha, 0.0f,
                        new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 1.0f);

                }

                // The pointer is drawn only on the INFO sub-screen while `cursorIndex` is
                // non-negative, and that index selects an entry of `cursorLocations`. It is
                // mirrored horizontally, and the 28 px origin offset centers the 68 px tall sprite
                // roughly on that point.
                if (currentSubScreen == SubScreen.INFO && cursorIndex > -1)
                    spriteBatch.Draw(UIManager.Instance.GeneralTexture, cursorLocations[cursorIndex], new Rectangle(354, 434, 50, 68), alpha, 0.0f,
                        new Vector2(0, 28), 1.0f, SpriteEffects.FlipHorizontally, 0.0f);

                // The hero-stats page is complete, so none of the sub-page branches below run.
                return;
            }

            //Drawing information to choose a class, ability or magic
            if (currentSubSubScreen == SubSubScreen.INFO_JOB
                || currentSubSubScreen == SubSubScreen.INFO_ABILITY
                || currentSubSubScreen == SubSubScreen.INFO_MAGIC)
            {
                // Unlike the stats page, this branch does not check `selectedHero` for -1, so it
                // must hold a valid hero index whenever one of these sub-pages is open.
                HeroActor hero = Player.Instance.Heroes[selectedHero];
                Job h_job = null;
                if (hero.CurrentJobType != JobType.NONE)
                    h_job = hero.CurrentJob;

                SpriteFont defFont = UIManager.Instance.GetFont(FontType.DEFAULT);

                // `position` is used here as the sprite origin, (400,33), which is the center of
                // the 800x66 strip. Drawn at (400,55) with a vertical scale of 1.6, the strip is
                // about 106 px tall and spans roughly y 2 to 108 across the full width.
                Vector2 position = new Vector2(400, 33);
                spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(400, 55), new Rectangle(0, 0, 800, 66), alpha, 0.0f,
                    position, new Vector2(1.0f, 1.6f), SpriteEffects.None, 0.0f);

                // The same flush and restart as on the stats page: the header strip is submitted
                // before the particles and the hero are drawn over it.
                spriteBatch.End();
                spriteBatch.Begin();

                ParticleManager.Instance.DrawBaseLayer(gameTime);

                position = new Vector2(80, 102);
                // On the sub-pages the hero is drawn smaller in the corner at (80,102), with name
                // and level to its right at x 90.
                DrawHero(hero, gameTime, spriteBatch, position, alpha);

                position = new Vector2(90, 25);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, hero.Name, position, FontType.DEFAULT, alpha);
                position = new Vector2(90, 65);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, "Lv. " + hero.Level, position, FontType.DEFAULT, alpha);

                if (h_job != null)
                {
                    // A null job name is replaced by an empty string, so measuring and drawing it
                    // cannot receive null.
                    string txt = h_job.Name != null ? h_job.Name : "";
                    position = defFont.MeasureString(txt);
                    // The job name is right-aligned to x 350 but never starts left of x 280. For
                    // example, a 100 px name starts at 280 (350-100 = 250, clamped), while a 40 px
                    // name starts at 310.
                    int level_x = Math.Max(280, 350 - (int)position.X);
                    position = new Vector2(level_x, 25);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, txt, position, FontType.DEFAULT, alpha);

                    // The magic page draws its own "C Lv." line lower down at y 37, so it is left
                    // out here for that page.
                    if (currentSubSubScreen != SubSubScreen.INFO_MAGIC)
                    {
                        txt = "C Lv. " + h_job.CurrentLevel;
                        position = defFont.MeasureString(txt);
                        // Right-aligned to 10 px inside the screen's right edge, but never left of
                        // x 600. On an 800 px wide screen, a 90 px string starts at 700.
                        level_x = Math.Max(600, DeviceManager.Instance.ScreenWidth - 10 - (int)position.X);
                        position = new Vector2(level_x, 25);
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, txt, position, FontType.DEFAULT, alpha);
                    }


                    // CP goes on the second header row (y 65). The `level_x` computed for it is
                    // reused below to center the gear-icon row.
                    txt = "CP " + h_job.CurrentExperience + " / " + ExperienceCalculator.ThresholdXPForJobLevel(h_job, h_job.CurrentLevel);
                    position = defFont.MeasureString(txt);
                    level_x = Math.Max(600, DeviceManager.Instance.ScreenWidth - 10 - (int)position.X);
                    position = new Vector2(level_x, 65);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, txt, position, FontType.DEFAULT, alpha);

                    int equipCount = 0;
                    // Abilities of type `JobAbilityEquippable` add weapon and armor types the hero
                    // may use. Their counts are included in the width estimate for the icon row.
                    if (hero.Ability1 is JobAbilityEquippable)
                        equipCount = ((JobAbilityEquippable)hero.Ability1).EquippableWeapons.Count + ((JobAbilityEquippable)hero.Ability1).EquippableArmor.Count;

                    int equipCount2 = 0;
                    if (hero.Ability2 is JobAbilityEquippable)
                        equipCount2 = ((JobAbilityEquippable)hero.Ability2).EquippableWeapons.Count + ((JobAbilityEquippable)hero.Ability2).EquippableArmor.Count;

                    // The row width is estimated at 33 px per listed type. `icon_offset` centers
                    // that width between x 120 and the left edge of the CP text. For example, 5
                    // types give 165 px; with CP starting at 670 the offset is (670-120-165)/2 =
                    // 192, so the row starts at x 312.
                    int total = (h_job.EquipableWeapons.Count + h_job.EquipableArmor.Count + equipCount+equipCount2) * 33;
                    int icon_offset = (level_x - 120 - total) / 2;

                    position = new Vector2(120 + icon_offset, 58);

                    // Weapon icons are drawn first, in order: the job's own types, then those from
                    // `Ability1`, then those from `Ability2`. Armor icons follow in the same
                    // order.
                    foreach (WeaponType wt in h_job.EquipableWeapons)
                    {
                        // A weapon type with no icon region gets `Rectangle.Empty` and is skipped
                        // without moving the pen.
                        Rectangle texture = this.GetWeaponItemTexture(wt);
                        if (texture == Rectangle.Empty)
                            continue;
                        // The pen advances by the icon's width before drawing, so the first icon
                        // already sits one icon width to the right of the computed start.
                        position.X += texture.Width;
                        spriteBatch.Draw(UIManager.Instance.GeneralTexture, position, texture, alpha);
                    }

                    if (hero.Ability1 is JobAbilityEquippable)
                    {
                        foreach (WeaponType wt in ((JobAbilityEquippable)hero.Ability1).EquippableWeapons)
                        {
                            Rectangle texture = this.GetWeaponItemTexture(wt);
                            if (texture == Rectangle.Empty)
                                continue;
                            position.X += texture.Width;
                            spriteBatch.Draw(UIManager.Instance.GeneralTexture, position, texture, alpha);
                        }
                    }

                    if (hero.Ability2 is JobAbilityEquippable)
                    {
                        foreach (WeaponType wt in ((JobAbilityEquippable)hero.Ability2).EquippableWeapons)
                        {
                            Rectangle texture = this.GetWeaponItemTexture(wt);
                            if (texture == Rectangle.Empty)
                                continue;
                            position.X += texture.Width;
                            spriteBatch.Draw(UIManager.Instance.GeneralTexture, position, texture, alpha);
                        }
                    }

                    // Armor icons continue from where the weapon icons ended, using the same skip
                    // and advance rule.
                    foreach (ArmorType wt in h_job.EquipableArmor)
                    {
                        Rectangle texture = this.GetArmorItemTexture(wt);
                        if (texture == Rectangle.Empty)
                            continue;
                        position.X += texture.Width;
                        spriteBatch.Draw(UIManager.Instance.GeneralTexture, position, texture, alpha);
                    }

                    if (hero.Ability1 is JobAbilityEquippable)
                    {
                        foreach (ArmorType wt in ((JobAbilityEquippable)hero.Ability1).EquippableArmor)
                        {
                            Rectangle texture = this.GetArmorItemTexture(wt);
                            if (texture == Rectangle.Empty)
                                continue;
                            position.X += texture.Width;
                            spriteBatch.Draw(UIManager.Instance.GeneralTexture, position, texture, alpha);
                        }
                    }

                    if (hero.Ability2 is JobAbilityEquippable)
                    {
                        foreach (ArmorType wt in ((JobAbilityEquippable)hero.Ability2).EquippableArmor)
                        {
                            Rectangle texture = this.GetArmorItemTexture(wt);
                            if (texture == Rectangle.Empty)
                                continue;
                            position.X += texture.Width;
                            spriteBatch.Draw(UIManager.Instance.GeneralTexture, position, texture, alpha);
                        }
                    }
                }
                else
                {
                    // Without a job, every icon is drawn right to left from x 670: armor values 9
                    // down to 2, then weapon values 13 down to 2. Enum values 0 and 1 are never
                    // drawn.
                    position = new Vector2(670, 58);

                    for (int i = 9; i > 1; i--)
                    {
                        Rectangle texture = this.GetArmorItemTexture((ArmorType)i);
                        if (texture == Rectangle.Empty)
                            continue;

                        // Subtracting the width before drawing makes each icon end exactly where
                        // the previous one began.
                        position.X -= texture.Width;
                        spriteBatch.Draw(UIManager.Instance.GeneralTexture, position, texture, alpha);
                    }

                    for (int i = 13; i > 1; i--)
                    {
                        Rectangle texture = this.GetWeaponItemTexture((WeaponType)i);
                        if (texture == Rectangle.Empty)
                            continue;

                        // The weapon icons continue leftward from where the last armor icon
                        // started.
                        position.X -= texture.Width;
                        spriteBatch.Draw(UIManager.Instance.GeneralTexture, position, texture, alpha);
                    }
                }

                if (currentSubSubScreen == SubSubScreen.INFO_JOB)
                {
                    // The job page shows the hero's job-less frame at (180,200) as the first cell
                    // of a grid of available jobs.
                    position = new Vector2(180, 200);
                    Rectangle sourceRect = hero.GetSprite().GetFrame(JobType.NONE);
                    spriteBatch.Draw(hero.GetSprite().Texture, position, sourceRect, alpha);

                    // With no jobs in the inventory, a banner and a hint line are drawn instead,
                    // and the loop below draws nothing.
                    if (Player.Instance.Inventory.Jobs.Count == 0)
                    {
                        position = new Vector2(400, 33);
                        // This banner is the same 800x66 strip at scale 1, centered on (400,130),
                        // so it covers about y 97 to 163.
                        spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(400, 130), new Rectangle(0, 0, 800, 66), alpha, 0.0f,
                            position, new Vector2(1.0f, 1.0f), SpriteEffects.None, 0.0f);

                        UIManager.Instance.DrawTextWithShadow(spriteBatch, "Gain new classes by fighting strong monsters!", new Vector2(45, 120), FontType.DEFAULT, alpha);

                    }

                    for (int i = 0; i < Player.Instance.Inventory.Jobs.Count; i++)
                    {
                        // Each job cell is 101 px right of the previous one. Once X passes 699 it
                        // wraps to x 213 on a row 106 px lower. From 180, the first row holds x
                        // 281, 382, 483, 584 and 685. The next job wraps to (213,306), and later
                        // rows hold 213, 314, 415, 516 and 617.
                        position.X += 101;
                        if (position.X > 699)
                        {
                            position.X = 213;
                            position.Y += 106;
                        }

                        JobType jobType = Player.Instance.Inventory.Jobs[i];
                        // Each cell shows the hero's own sprite frame for that job type, drawn
                        // from the hero's sprite texture rather than the UI sheet.
                        sourceRect = hero.GetSprite().GetFrame(jobType);
                        spriteBatch.Draw(hero.GetSprite().Texture, position, sourceRect, alpha);
                    }

                    // The arrow is drawn only while `cursorIndex` is non-negative;
                    // `DrawCursorArrow` works out where to place it.
                    if (cursorIndex > -1)
                        this.DrawCursorArrow(spriteBatch, alpha);
                }
                else if (currentSubSubScreen == SubSubScreen.INFO_ABILITY)
                {
                    // Unlocked abilities are laid out in two columns.
                    List<JobAbility> jobAbilities = hero.GetUnlockedAbilities();
                    for (int i = 0; i < jobAbilities.Count; i++)
                    {
                        JobAbility jobAbility = jobAbilities[i];
                        // Columns sit at x 40 and 450, and rows are 32 px apart from y 180. For
                        // example, index 3 lands at (450,212) and index 4 at (40,244).
                        int pos_x = 40 + (i % 2) * 410;
                        int pos_y = 180 + (i / 2) * 32;
                        if (hero.Ability2 != null)
                        {
                            // Abilities are matched to the equipped `Ability2` by comparing their
                            // `ToString()` text, so any two abilities with equal text are both
                            // highlighted.
                            if (jobAbility.ToString() == hero.Ability2.ToString())
                            {
                                // The highlight is the 108x70 frame stretched to about 362x32 px,
                                // drawn 8 px left of and 5 px above the ability's text.
                                spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(pos_x - 8, pos_y - 5), new Rectangle(717, 71, 108, 70), alpha, 0.0f,
                                        Vector2.Zero, new Vector2(3.35f, 0.46f), SpriteEffects.None, 0.0f);
                            }
                        }

                        UIManager.Instance.DrawTextWithShadow(spriteBatch, jobAbility.ToString(), new Vector2(pos_x, pos_y), FontType.DEFAULT, alpha);

                        if (cursorIndex > -1)
                            this.DrawCursorArrow(spriteBatch, alpha);
                    }

                    // The description banner is drawn after the list and sits above it (about y 97
                    // to 163), so the two do not overlap.
                    position = new Vector2(400, 33);
                    spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(400, 130), new Rectangle(0, 0, 800, 66), alpha, 0.0f,
                        position, new Vector2(1.0f, 1.0f), SpriteEffects.None, 0.0f);

                    // When `Ability2` is set, its name and description fill the banner, and the
                    // early return skips the hint text.
                    if (hero.Ability2 != null)
                    {
                        int add_x = 20;
                        // A description narrower than 760 px is indented 40 px; a wider one starts
                        // at 20 px to fit more of it on screen. The name uses the same indent.
                        Vector2 textLength = defFont.MeasureString(hero.Ability2.Description());
                        if(textLength.X < 760)
                        {
                            add_x = 40;
                        }
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, hero.Ability2.ToString(), new Vector2(add_x, 105), FontType.DEFAULT, alpha);
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, hero.Ability2.Description(), new Vector2(add_x, 135), FontType.DEFAULT, alpha);
                        return;
                    }

                    // Without an assigned ability, the hint depends only on whether any abilities
                    // are unlocked. Both branches return.
                    if (jobAbilities.Count == 0)
                    {
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, "Gain abilities by leveling up a hero's class", new Vector2(40, 120), FontType.DEFAULT, alpha);
                        return;
                    }
                    else
                    {
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, "Select an Ability to assign to this character", new Vector2(40, 120), FontType.DEFAULT, alpha);
                        return;
                    }
                }
                else if (currentSubSubScreen == SubSubScreen.INFO_MAGIC)
                {
                    // `selectedCategory` 0 lists `WHITE` spells and 1 lists `BLACK` spells. Any
                    // other value leaves the filter at `UNKNOWN`, so only spells of that cast type
                    // would be listed.
                    AttackCategory att_cat = AttackCategory.UNKNOWN;
                    //Draw the Buttons
                    if (selectedCategory == 0)
                    {
                        att_cat = AttackCategory.WHITE;
                        // The selected category's button is drawn at full size, 30 px right of its
                        // stored position.
                        spriteBatch.Draw(shop, pearlButton.Position + new Vector2(30, 0), new Rectangle(159, 567, 158, 70), alpha, 0.0f,
                            new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 1.0f);

                        // The unselected button is drawn at 0.85 scale around its center (origin
                        // 79,35, half of 158x70), so it shrinks in place beside the selected one.
                        spriteBatch.Draw(shop, diamondButton.Position + new Vector2(107, 40), new Rectangle(0, 567, 158, 70), alpha, 0.0f,
                            new Vector2(79, 35), new Vector2(0.85f, 0.85f), SpriteEffects.None, 1.0f);
                    }
                    else if (selectedCategory == 1)
                    {
                        att_cat = AttackCategory.BLACK;
                        spriteBatch.Draw(shop, pearlButton.Position + new Vector2(107, 35), new Rectangle(159, 567, 158, 70), alpha, 0.0f,
                            new Vector2(79, 35), new Vector2(0.85f, 0.85f), SpriteEffects.None, 1.0f);

                        spriteBatch.Draw(shop, diamondButton.Position + new Vector2(30, 0), new Rectangle(0, 567, 158, 70), alpha, 0.0f,
                            new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 1.0f);
                    }

                    // On this page MP takes the top-right slot at y 10, right-aligned with the
                    // same rule as the header CP line, with "C Lv." below it at y 37.
                    string txt = "MP " + hero.GetAttributeHero().CurrentMagicPoints + " / " + hero.GetAttributeHero().EffectiveMaxMagicPoints;
                    position = defFont.MeasureString(txt);
                    int level_x = Math.Max(600, DeviceManager.Instance.ScreenWidth - 10 - (int)position.X);
                    position = new Vector2(level_x, 10);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, txt, position, FontType.DEFAULT, alpha);

                    if (h_job != null)
                    {
                        txt = "C Lv. " + h_job.CurrentLevel;
                        position = defFont.MeasureString(txt);
                        level_x = Math.Max(600, DeviceManager.Instance.ScreenWidth - 10 - (int)position.X);
                        position = new Vector2(level_x, 37);
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, txt, position, FontType.DEFAULT, alpha);
                    }

                    // The description banner is drawn before the list, covering about y 97 to 163,
                    // and the selected spell's description is drawn onto it.
                    position = new Vector2(400, 33);
                    spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(400, 130), new Rectangle(0, 0, 800, 66), alpha, 0.0f,
                        position, new Vector2(1.0f, 1.0f), SpriteEffects.None, 0.0f);

                    // `count` numbers only the spells that pass the category filter.
                    // `selectedItem` and the grid layout both use this filtered index, not the
                    // position in the inventory list.
                    int count = 0;
                    List<Spell> spells = Player.Instance.Inventory.Spells;
                    for (int i = 0; i < spells.Count; i++)
                    {
                        Spell spell = spells[i];
                        if (spell.CastType != att_cat)
                            continue;
                        // Spells form two columns at x 190 and 510, with rows 35 px apart from y
                        // 180. For example, filtered index 3 is at (510,215).
                        int pos_x = 190 + (count % 2) * 320;
                        int pos_y = 180 + (count / 2) * 35;

                        if (selectedItem == count)
                        {
                            int add = 20;
                            // The description indent follows the same rule as abilities: 40 px
                            // when narrower than 760 px, otherwise 20 px.
                            Vector2 textLength = defFont.MeasureString(spell.Description);
                            if (textLength.X < 760)
                            {
                                add = 40;
                            }
                            // The highlight is the 108x70 frame stretched to about 324x32 px,
                            // slightly narrower than on the ability page.
                            spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(pos_x - 8, pos_y - 5), new Rectangle(717, 71, 108, 70), alpha, 0.0f,
                                        Vector2.Zero, new Vector2(3.0f, 0.46f), SpriteEffects.None, 0.0f);

                            UIManager.Instance.DrawTextWithShadow(spriteBatch, spell.Description, new Vector2(add, 120), FontType.DEFAULT, alpha);
                            // `castButton`'s stored position is updated every frame to follow the
                            // selected spell: 180 px right of its name and 10 px above it.
                            castButton.Position = new Vector2(pos_x + 180, pos_y-10);
                        }

                        // `count` is incremented before the name is drawn, which is why the
                        // cast-button check below compares against `count - 1`.
                        count++;

                        Color txt_alpha = alpha;
                        // Spells that cannot be used from the menu are grayed out, both name and
                        // cost, and never get a cast button.
                        if (!spell.UsableInUI)
                            txt_alpha = Color.Gray;

                        position = defFont.MeasureString(spell.Name);
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, spell.Name, new Vector2(pos_x, pos_y), FontType.DEFAULT, txt_alpha);

                        txt = spell.MPCost + " MP";
                        position = defFont.MeasureString(txt);
                        // The MP cost is right-aligned to 220 px past the spell's column start but
                        // never closer than 185 px. For example, a 30 px "8 MP" starts at column +
                        // 190.
                        pos_x = Math.Max(pos_x+185, pos_x+220 - (int)position.X);
                        position = new Vector2(pos_x, pos_y);
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, txt, position, FontType.DEFAULT, txt_alpha);


                        // The cast button appears only on the selected, menu-usable spell.
                        if (selectedItem == count - 1 && spell.UsableInUI)
                        {
                            Color buttonAlpha = Color.White;
                            // The button is grayed when the cost exceeds the hero's current MP. It
                            // uses opaque white or gray, not `alpha`.
                            if (spell.MPCost > hero.GetAttributeHero().CurrentMagicPoints)
                            {
                                buttonAlpha = Color.Gray;
                            }
                            spriteBatch.Draw(shop, castButton.Position, new Rectangle(318, 579, 121, 45), buttonAlpha, 0.0f,
                                new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 1.0f);
                        }
                    }

                    // On this page the arrow is drawn every frame, without the `cursorIndex` check
                    // used on the job page.
                    this.DrawCursorArrow(spriteBatch, alpha);
                    // With no spell selected, the banner shows a hint. The check is on the whole
                    // spell inventory, not on the filtered list, so an empty category alone still
                    // shows "Select a spell to cast".
                    if (selectedItem < 0)
                    {
                        if (Player.Instance.Inventory.Spells.Count == 0)
                            UIManager.Instance.DrawTextWithShadow(spriteBatch, "Purchase new spells at the shop", new Vector2(40, 120), FontType.DEFAULT, alpha);
                        else
                            UIManager.Instance.DrawTextWithShadow(spriteBatch, "Select a spell to cast", new Vector2(40, 120), FontType.DEFAULT, alpha);
                    }

                }


                // Ends the job, ability and magic pages, so the equip branch is not reached from
                // them.
                return;
            }

            //Drawing Equip/Unequip screen
            if (currentSubSubScreen == SubSubScreen.INFO_EQUIP)
            {
                // As on the other sub-pages, `selectedHero` must be a valid index here.
                HeroActor hero = Player.Instance.Heroes[selectedHero];
                Job h_job = null;
                if (hero.CurrentJobType != JobType.NONE)
                    h_job = hero.CurrentJob;

                SpriteFont defFont = UIManager.Instance.GetFont(FontType.DEFAULT);

                //Drawing Backgrounds
                spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(0, 0), new Rectangle(0, 0, 800, 66), alpha, 0.0f,
                        Vector2.Zero, new Vector2(0.725f, 1.6f), SpriteEffects.None, 0.0f);


                // Flushes the header before the particle layer and hero, as on the other pages.
                spriteBatch.End();
                spriteBatch.Begin();

                ParticleManager.Instance.DrawBaseLayer(gameTime);

                Vector2 position = new Vector2(80, 102);
                DrawHero(hero, gameTime, spriteBatch, position, alpha);

                UIManager.Instance.DrawTextWithShadow(spriteBatch, hero.Name, new Vector2(90, 25), FontType.DEFAULT, alpha);

                if (h_job != null)
                {
                    // Here the gear-icon row is not centered; it runs left to right from x 62,
                    // with each icon advancing the pen by its width before drawing.
                    position = new Vector2(62, 58);

                    foreach (WeaponType wt in h_job.EquipableWeapons)
                    {
                        Rectangle texture = this.GetWeaponItemTexture(wt);
                        if (texture == Rectangle.Empty)
                            continue;
                        position.X += texture.Width;
                        spriteBatch.Draw(UIManager.Instance.GeneralTexture, position, texture, alpha);
                    }

                    if (hero.Ability1 is JobAbilityEquippable)
                    {
                        foreach (WeaponType wt in ((JobAbilityEquippable)hero.Ability1).EquippableWeapons)
                        {
                            Rectangle texture = this.GetWeaponItemTexture(wt);
                            if (texture == Rectangle.Empty)
                                continue;
                            position.X += texture.Width;
                            spriteBatch.Draw(UIManager.Instance.GeneralTexture, position, texture, alpha);
                        }
                    }

                    if (hero.Ability2 is JobAbilityEquippable)
                    {
                        foreach (WeaponType wt in ((JobAbilityEquippable)hero.Ability2).EquippableWeapons)
                        {
                            Rectangle texture = this.GetWeaponItemTexture(wt);
                            if (texture == Rectangle.Empty)
                                continue;
                            position.X += texture.Width;
                            spriteBatch.Draw(UIManager.Instance.GeneralTexture, position, texture, alpha);
                        }
                    }

                    foreach (ArmorType wt in h_job.EquipableArmor)
                    {
                        Rectangle texture = this.GetArmorItemTexture(wt);
                        if (texture == Rectangle.Empty)
                            continue;
                        position.X += texture.Width;
                        spriteBatch.Draw(UIManager.Instance.GeneralTexture, position, texture, alpha);
                    }

                    if (hero.Ability1 is JobAbilityEquippable)
                    {
                        foreach (ArmorType wt in ((JobAbilityEquippable)hero.Ability1).EquippableArmor)
                        {
                            Rectangle texture = this.GetArmorItemTexture(wt);
                            if (texture == Rectangle.Empty)
                                continue;
                            position.X += texture.Width;
                            spriteBatch.Draw(UIManager.Instance.GeneralTexture, position, texture, alpha);
                        }
                    }

                    if (hero.Ability2 is JobAbilityEquippable)
                    {
                        foreach (ArmorType wt in ((JobAbilityEquippable)hero.Ability2).EquippableArmor)
                        {
                            Rectangle texture = this.GetArmorItemTexture(wt);
                            if (texture == Rectangle.Empty)
                                continue;
                            position.X += texture.Width;
                            spriteBatch.Draw(UIManager.Instance.GeneralTexture, position, texture, alpha);
                        }
                    }
                }
                else
                {
                    // Without a job, all weapon values 2 to 13 and then armor values 2 to 9 are
                    // drawn left to right from x 62. Weapon icons overlap by 8 px and armor icons
                    // by 6 px.
                    position = new Vector2(62, 58);

                    for (int i = 2; i < 14; i++)
                    {
                        Rectangle texture = this.GetWeaponItemTexture((WeaponType)i);
                        if (texture == Rectangle.Empty)
                            continue;

                        position.X += (texture.Width - 8);
                        spriteBatch.Draw(UIManager.Instance.GeneralTexture, position, texture, alpha);
                    }

                    for (int i = 2; i < 10; i++)
                    {
                        Rectangle texture = this.GetArmorItemTexture((ArmorType)i);
                        if (texture == Rectangle.Empty)
                            continue;

                        position.X += (texture.Width - 6);
                        spriteBatch.Draw(UIManager.Instance.GeneralTexture, position, texture, alpha);
                    }
                }

                // The auto button is drawn unscaled at its stored position, from a 158x70 region
                // of the shop sheet.
                spriteBatch.Draw(shop, autoButton.Position, new Rectangle(318, 508, 158, 70), alpha);

                // A negative category is reset to 0 (the right-hand slot) here, and stays reset
                // because it is a shared field.
                if (selectedCategory < 0)
                    selectedCategory = 0;

                // The item list is filled lazily by `SetItemList` whenever it is null or empty. An
                // empty result means the call repeats on later frames.
                if (currentItems == null || currentItems.Count == 0)
                    this.SetItemList();

                //Draw Item List
                if (showItemInformation)
                {
                    int i = 0;
                    foreach (Item item in currentItems)
                    {
                        // Each row's offset is the shared scroll value `itemsPositioner` plus its
                        // index times `ITEM_SPACING`. Rows whose offset falls outside -50..320 are
                        // not drawn.
                        int b_position = itemsPositioner + i * ITEM_SPACING;

                        if (b_position < -50 || b_position > 320)
                        {
                            // The counter still advances for skipped rows, so `i` always matches
                            // the item's index in `currentItems`.
                            i++;
                            continue;
                        }

                        // Rows are drawn at y 280 plus their offset, with the icon 6 px above the
                        // name text.
                        DrawItemTexture(ref spriteBatch, item, new Vector2(40, 280 + b_position - 6), alpha);
                        UIManager.Instance.DrawTextWithShadow(spriteBatch, item.Name, new Vector2(75, 280 + b_position), FontType.FONT_20, alpha);


                        SpriteFont itemFont = UIManager.Instance.GetFont(FontType.FONT_20);
                        // The quantity is read from the inventory's item table, using the item as
                        // the key.
                        string quantity = Player.Instance.Inventory.Items[item].ToString();
                        Vector2 quantityLength = itemFont.MeasureString(quantity);
                        // The quantity is right-aligned at x 525 but never starts left of x 245.
                        int quantity_x = Math.Max(245, 525 - (int)quantityLength.X);

                        UIManager.Instance.DrawTextWithShadow(spriteBatch, quantity, new Vector2(quantity_x, 280 + b_position), FontType.FONT_20, alpha);


                        i++;
                    }

                    // The scroll slider is drawn at (555,270), only while the item list is shown.
                    DrawSlider(gameTime, spriteBatch, 555, 270, ref alpha);
                }

                // The black band covering y 120–270 is drawn after the list. Rows scrolled up into
                // that band (offsets from -50 up to about -10 put text between y 230 and 270) are
                // hidden behind it, and the slot rows are then drawn on top.
                spriteBatch.Draw(UIManager.Instance.BlankTexture, new Rectangle(0, 120, 800, 150), Color.Black);
                // The right-hand stat panel is the 600x350 background scaled to about 171x397 px
                // at x 582, drawn over anything the list placed there.
                spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(582, 0), new Rectangle(0, 67, 600, 350), alpha, 0.0f,
                    Vector2.Zero, new Vector2(0.285f, 1.14f-0.005f), SpriteEffects.None, 0.0f);

                // The highlight row follows the category, 32 px per slot from y 112. For example,
                // category 2 (head) gives y 176. The frame is stretched to about 583x29 px.
                int cursor_y = 112 + (selectedCategory * 32);
                spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(-3, cursor_y), new Rectangle(717, 71, 108, 70), alpha, 0.0f,
                        Vector2.Zero, new Vector2(5.4f, 0.42f), SpriteEffects.None, 0.0f);

                //Curretn Equipment
                drawRemoveButton = false;
                // `drawRemoveButton` is reset on every call and set again only when the slot
                // matching `selectedCategory` holds an item. Each slot label shows "Empty" when
                // that slot is null.
                string equipment = "Empty";
                if (hero.GetEquipment().RightHand != null)
                {
                    equipment = hero.GetEquipment().RightHand.Name;
                    if (selectedCategory == 0 && equipment != "Empty")
                        drawRemoveButton = true;
                }
                // Each slot's icon is drawn at x 215 and its name at x 245. The rows step about
                // 32–34 px downward from y 107.
                DrawItemTexture(ref spriteBatch, hero.GetEquipment().RightHand, new Vector2(215, 107), alpha);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, "Right Hand: ", new Vector2(40, 115), FontType.DEFAULT, alpha);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, equipment, new Vector2(245, 115), FontType.DEFAULT, alpha);

                equipment = "Empty";
                if (hero.GetEquipment().LeftHand != null)
                {
                    equipment = hero.GetEquipment().LeftHand.Name;
                    if (selectedCategory == 1 && equipment != "Empty")
                        drawRemoveButton = true;
                }
                DrawItemTexture(ref spriteBatch, hero.GetEquipment().LeftHand, new Vector2(215, 141), alpha);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, "Left Hand: ", new Vector2(40, 149), FontType.DEFAULT, alpha);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, equipment, new Vector2(245, 149), FontType.DEFAULT, alpha);

                equipment = "Empty";
                if (hero.GetEquipment().HeadGear != null)
                {
                    equipment = hero.GetEquipment().HeadGear.Name;
                    if (selectedCategory == 2)
                        drawRemoveButton = true;
                }
                DrawItemTexture(ref spriteBatch, hero.GetEquipment().HeadGear, new Vector2(215, 173), alpha);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, "Head: ", new Vector2(40, 181), FontType.DEFAULT, alpha);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, equipment, new Vector2(245, 181), FontType.DEFAULT, alpha);

                equipment = "Empty";
                if (hero.GetEquipment().Body != null)
                {
                    equipment = hero.GetEquipment().Body.Name;
                    if (selectedCategory == 3)
                        drawRemoveButton = true;
                }
                DrawItemTexture(ref spriteBatch, hero.GetEquipment().Body, new Vector2(215, 205), alpha);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, "Body: ", new Vector2(40, 213), FontType.DEFAULT, alpha);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, equipment, new Vector2(245, 213), FontType.DEFAULT, alpha);

                equipment = "Empty";
                if (hero.GetEquipment().Accessory != null)
                {
                    equipment = hero.GetEquipment().Accessory.Name;
                    if (selectedCategory == 4)
                        drawRemoveButton = true;
                }
                DrawItemTexture(ref spriteBatch, hero.GetEquipment().Accessory, new Vector2(215, 237), alpha);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, "Accessory: ", new Vector2(40, 245), FontType.DEFAULT, alpha);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, equipment, new Vector2(245, 245), FontType.DEFAULT, alpha);

                // The remove button moves to the highlighted slot row, 8 px above it, and is shown
                // only while the item list is open.
                if (drawRemoveButton && showItemInformation)
                {
                    removeButton.Position = new Vector2(420, cursor_y-8);
                    spriteBatch.Draw(shop, removeButton.Position, new Rectangle(125, 508, 160, 45), alpha, 0.0f,
                        new Vector2(0.0f,0.0f), 1.0f, SpriteEffects.None, 1.0f);
                }


                // `it` is the inventory item under selection, but only when `selectedItem` is a
                // valid index and the list is shown. Otherwise the stat preview below is computed
                // with `it` left null.
                Item it = null;
                if (selectedItem >= 0 && selectedItem < currentItems.Count && showItemInformation)
                {
                    it = currentItems[selectedItem];
                }


                Item eq = null;
                // Categories 0–4 map to right hand, left hand, head, body and accessory. Any other
                // value leaves `eq` null.
                switch (selectedCategory)
                {
                    case 0: eq = hero.GetEquipment().RightHand; break;
                    case 1: eq = hero.GetEquipment().LeftHand; break;
                    case 2: eq = hero.GetEquipment().HeadGear; break;
                    case 3: eq = hero.GetEquipment().Body; break;
                    case 4: eq = hero.GetEquipment().Accessory; break;
                }

                int str, agi, mag, vit, atk, def, mdef;
                // The seven outputs are the preview values for `it` compared with the item
                // currently in the slot. Each is shown in the panel and compared against the
                // hero's present value.
                CalculateStatChange(hero, it, eq, out str, out agi, out mag, out vit, out atk, out def, out mdef);

                position = new Vector2(587, 10);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, "Strength", position, FontType.DEFAULT, alpha);
                string io_stat = "" + str;
                Vector2 textLength = defFont.MeasureString(io_stat);
                // Preview numbers are right-aligned at x 750 but never start left of x 587. Each
                // value sits 30 px below its label.
                int level_x = Math.Max(587, 750 - (int)textLength.X);
                position = new Vector2(level_x, 40);
                Color stat_alpha = Color.White;
                // Coloring rule used for every preview stat: yellow when the preview is higher
                // than the current value, gray when lower, white when equal. For example, current
                // strength 20 with a preview of 23 shows "23" in yellow.
                if(str > hero.GetAttributeHero().EffectiveStrength)
                {
                    stat_alpha = Color.Yellow;
                }else if(str < hero.GetAttributeHero().EffectiveStrength)
                {
                    stat_alpha = Color.Gray;
                }
                UIManager.Instance.DrawTextWithShadow(spriteBatch, io_stat, position, FontType.DEFAULT, stat_alpha);

                position = new Vector2(587, 65);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, "Agility", position, FontType.DEFAULT, alpha);
                io_stat = "" + agi;

                textLength = defFont.MeasureString(io_stat);
                level_x = Math.Max(587, 750 - (int)textLength.X);
                position = new Vector2(level_x, 95);
                stat_alpha = Color.White;
                if (agi > hero.GetAttributeHero().EffectiveAgility)
                {
                    stat_alpha = Color.Yellow;
                }
                else if (agi < hero.GetAttributeHero().EffectiveAgility)
                {
                    stat_alpha = Color.Gray;
                }
                UIManager.Instance.DrawTextWithShadow(spriteBatch, io_stat, position, FontType.DEFAULT, stat_alpha);

                position = new Vector2(587, 120);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, "Magic", position, FontType.DEFAULT, alpha);
                io_stat = "" + mag;

                textLength = defFont.MeasureString(io_stat);
                level_x = Math.Max(587, 750 - (int)textLength.X);
                position = new Vector2(level_x, 150);
                stat_alpha = Color.White;
                if (mag > hero.GetAttributeHero().EffectiveMagic)
                {
                    stat_alpha = Color.Yellow;
                }
                else if (mag < hero.GetAttributeHero().EffectiveMagic)
                {
                    stat_alpha = Color.Gray;
                }
                UIManager.Instance.DrawTextWithShadow(spriteBatch, io_stat, position, FontType.DEFAULT, stat_alpha);

                position = new Vector2(587, 175);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, "Vitality", position, FontType.DEFAULT, alpha);
                io_stat = "" + vit;

                textLength = defFont.MeasureString(io_stat);
                level_x = Math.Max(587, 750 - (int)textLength.X);
                position = new Vector2(level_x, 205);
                stat_alpha = Color.White;
                if (vit > hero.GetAttributeHero().EffectiveVitality)
                {
                    stat_alpha = Color.Yellow;
                }
                else if (vit < hero.GetAttributeHero().EffectiveVitality)
                {
                    stat_alpha = Color.Gray;
                }
                UIManager.Instance.DrawTextWithShadow(spriteBatch, io_stat, position, FontType.DEFAULT, stat_alpha);

                position = new Vector2(587, 230);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, "Attack", position, FontType.DEFAULT, alpha);

                int attack_1 = 0;
                if (hero.GetEquipment().RightHand is Weapon)
                    attack_1 = ((Weapon)hero.GetEquipment().RightHand).Attack;
                int attack_2 = 0;
                if (hero.GetEquipment().LeftHand is Weapon)
                    attack_2 = ((Weapon)hero.GetEquipment().LeftHand).Attack;

                // The current attack used for the comparison is the larger of the two weapon
                // attacks, the same rule as on the stats page.
                int current_stat = Math.Max(attack_1, attack_2);

                io_stat = "" + atk;

                textLength = defFont.MeasureString(io_stat);
                level_x = Math.Max(587, 750 - (int)textLength.X);
                position = new Vector2(level_x, 260);

                stat_alpha = Color.White;
                if (atk > current_stat)
                {
                    stat_alpha = Color.Yellow;
                }
                else if (atk < current_stat)
                {
                    stat_alpha = Color.Gray;
                }
                UIManager.Instance.DrawTextWithShadow(spriteBatch, io_stat, position, FontType.DEFAULT, stat_alpha);

                position = new Vector2(587, 285);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, "Defense", position, FontType.DEFAULT, alpha);

                current_stat = hero.GetEquipment().GetDefense();

                io_stat = "" + def;

                textLength = defFont.MeasureString(io_stat);
                level_x = Math.Max(587, 750 - (int)textLength.X);
                position = new Vector2(level_x, 315);
                stat_alpha = Color.White;
                // Defense and magic defense are compared against the equipment's present totals.
                if (def > hero.GetEquipment().GetDefense())
                {
                    stat_alpha = Color.Yellow;
                }
                else if (def < hero.GetEquipment().GetDefense())
                {
                    stat_alpha = Color.Gray;
                }
                UIManager.Instance.DrawTextWithShadow(spriteBatch, io_stat, position, FontType.DEFAULT, stat_alpha);

                position = new Vector2(587, 340);
                UIManager.Instance.DrawTextWithShadow(spriteBatch, "M Defense", position, FontType.DEFAULT, alpha);
                current_stat = hero.GetEquipment().GetMagicDefense();

                io_stat = "" + mdef;

                textLength = defFont.MeasureString(io_stat);
                level_x = Math.Max(587, 750 - (int)textLength.X);
                position = new Vector2(level_x, 370);
                stat_alpha = Color.White;
                if (mdef > hero.GetEquipment().GetMagicDefense())
                {
                    stat_alpha = Color.Yellow;
                }
                else if (mdef < hero.GetEquipment().GetMagicDefense())
                {
                    stat_alpha = Color.Gray;
                }
                UIManager.Instance.DrawTextWithShadow(spriteBatch, io_stat, position, FontType.DEFAULT, stat_alpha);

                // The item details popup opens only while `showEquipInformation` is set and a
                // valid item is selected.
                if (it != null && showEquipInformation)
                {
                    // The popup follows the selected row: y = 315 + scroll + index ×
                    // `ITEM_SPACING`. It is the 800x66 strip scaled to 720x99 px and centered on
                    // (338, y).
                    position = new Vector2(338, 315 + itemsPositioner + selectedItem * ITEM_SPACING);

                    spriteBatch.Draw(UIManager.Instance.GeneralTexture, position, new Rectangle(0, 0, 800, 66), alpha, 0.0f,
                        new Vector2(400, 33), new Vector2(0.9f, 1.5f), SpriteEffects.None, 0.0f);

                    // The icon and name are drawn 40 px above the popup's center and the
                    // description 10 px above it. The description uses the same 760 px width rule
                    // for its indent.
                    DrawItemTexture(ref spriteBatch, it, new Vector2(10, position.Y - 40 - 8), alpha);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, it.Name, new Vector2(45, position.Y - 40), FontType.DEFAULT, alpha);
                    int info_indent = 20;
                    Vector2 descLength = defFont.MeasureString(it.Description);
                    if (descLength.X < 760)
                    {
                        info_indent = 40;
                    }
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, it.Description, new Vector2(info_indent, position.Y - 10), FontType.DEFAULT, alpha);

                    // The use button is placed 20 px below the popup's center at x 520. Its stored
                    // position is updated every frame the popup is shown.
                    useButton.Position = new Vector2(520, position.Y + 20);
                    spriteBatch.Draw(shop, useButton.Position, new Rectangle(0, 508, 124, 58), alpha, 0.0f,
                        new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 1.0f);
                }


                // `cursor_vpos` left at `Vector2.Zero` means no arrow is drawn this frame.
                Vector2 cursor_vpos = Vector2.Zero;
                if (!showItemInformation)
                {
                    // With the item list closed, `cursorIndex` 0 points beside the auto button.
                    // Any other index points at the right end of the highlighted slot row, for
                    // example (552,176) for category 1.
                    if (cursorIndex == 0) {
                        cursor_vpos = autoButton.Position + new Vector2(142, 35);
                    } else {
                        cursor_vpos = new Vector2(552, 112 + selectedCategory * 32 + 16);
                    }
                }
                else if (showEquipInformation)
                    cursor_vpos = new Vector2(638, 315 + itemsPositioner + selectedItem * ITEM_SPACING + ITEM_SPACING);
                else{
                    if (cursorIndex == 0){
                        // With the list open and `cursorIndex` 0, the arrow points at the remove
                        // button's right side.
                        cursor_vpos = removeButton.Position + new Vector2(150, 23);
                    }else{
                        // Otherwise the arrow picks one of three fixed heights from how many items
                        // remain at or after `cursorIndex - 1`, padded up to 3 for short lists.
                        // With 5 items and `cursorIndex` 4, 5-3 = 2 gives y 347. With 2 items and
                        // `cursorIndex` 1, 2-0+1 = 3 falls to the default y 297.
                        int equipActualSize = currentItems.Count - (cursorIndex-1);
                        if (currentItems.Count < 3)
                        {
                           equipActualSize += 3 - currentItems.Count;
                        }
                        
                        if (equipActualSize == 2)
                        {
                            cursor_vpos = new Vector2(520, 347);
                        }
                        else if (equipActualSize == 1)
                        {
                            cursor_vpos = new Vector2(520, 397);
                        }
                        else
                        {
                            // Every result other than 1 or 2, including 0 or negative values, uses
                            // the top position, y 297.
                            cursor_vpos = new Vector2(520, 297);
                        }
                    }
                }

                // The arrow is drawn through `UIManager` with the fade tint, and only when one of
                // the cases above set a position.
                if (cursor_vpos != Vector2.Zero)
                    UIManager.Instance.DrawArrow(spriteBatch, cursor_vpos, alpha);
            }
        }
        #endregion
        
    }
}
