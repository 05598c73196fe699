/*
 * Draws three MainScreen overlays: the save sub-screen with its hero summary grid, a quit
 * confirmation and a trial-mode purchase prompt. Each method draws a panel from the shared UI
 * texture, writes shadowed text through UIManager and places sprites at the positions of the
 * screen's button fields, so drawing lines up with wherever those buttons sit. All three share the
 * confirmYesButton and confirmNoButton sprites and end by drawing the cursor arrow. Every draw
 * call uses the caller's alpha tint, so the whole overlay fades together.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EasyStorage;
using LootGrinder.Logic;
using LootGrinder.Graphics.UI.Screens;
using LootGrinder.Graphics.UI.Widgets;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Jobs;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace LootGrinder.Graphics.UI.Screens
{
	public partial class MainScreen : Screen
	{
		/// <summary>
		/// Draws the save, code and reset-view buttons, and only while the SAVE sub-screen is
		/// active adds either a hint banner or the grid of loaded heroes, plus the replace-save
		/// dialog when that confirmation is open.
		/// </summary>
		public void DrawSave(GameTime gameTime, SpriteBatch spriteBatch, ref Color alpha)
		{
			// These three buttons are drawn whatever the sub-screen is, so they stay visible
			// beside other sub-screens' content.
			spriteBatch.Draw(shop, saveGameButton.Position, new Rectangle(250, 639, 124, 58), alpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
			spriteBatch.Draw(shop, codeButton.Position, new Rectangle(250, 697, 124, 58), alpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
			spriteBatch.Draw(shop, resetViewButton.Position, new Rectangle(377, 638, 124, 58), alpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
			
			if (currentSubScreen == SubScreen.SAVE)
			{
				
				// The hint banner needs both an empty hero list and this screen being current;
				// with no heroes while another screen is current, the else branch runs, drawing
				// the four empty panels while the loop draws nothing.
				if (loadedHeroes.Count == 0 && UIManager.Instance.CurrentScreen == this)
				{
					spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(0, 220), new Rectangle(0, 0, 800, 66), Color.White);
					UIManager.Instance.DrawTextWithShadow(spriteBatch, "Save your game to record your progress.", new Vector2(85, 245), FontType.DEFAULT, Color.White);
				}
				else
				{
					// The origin (300, 170) sits near the middle of the 600x350 source region, so
					// each position is roughly the panel's centre; scaling by 0.55 and 0.50
					// shrinks it to about 330x175.
					spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(200, 100), new Rectangle(0, 67, 600, 350), alpha, 0.00f, new Vector2(300, 170), new Vector2(0.55f, 0.50f), SpriteEffects.None, 0f);
					spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(200, 300), new Rectangle(0, 67, 600, 350), alpha, 0.00f, new Vector2(300, 170), new Vector2(0.55f, 0.50f), SpriteEffects.None, 0f);
					spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(590, 100), new Rectangle(0, 67, 600, 350), alpha, 0.00f, new Vector2(300, 170), new Vector2(0.55f, 0.50f), SpriteEffects.None, 0f);
					spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(590, 300), new Rectangle(0, 67, 600, 350), alpha, 0.00f, new Vector2(300, 170), new Vector2(0.55f, 0.50f), SpriteEffects.None, 0f);
				
					for (int i = 0; i < loadedHeroes.Count; i++)
					{
						HeroActor hero = loadedHeroes[i];
						
						// Heroes fill a two-column grid matching the panel centres 390 apart
						// horizontally and 200 apart vertically: i=0 gives (90, 140), i=1 (480,
						// 140), i=2 (90, 340), i=3 (480, 340).
						Vector2 position = new Vector2(90 + (i % 2) * 390, 140 + (i / 2) * 200);
						DrawHero(hero, gameTime, spriteBatch, position, alpha);
				
						// Every text offset is relative to the hero's position, so the name lands
						// below the hero and the stats stack upward to its right in 25-pixel
						// steps.
						Vector2 drawPosition = new Vector2(-30, 15) + position;
						UIManager.Instance.DrawTextWithShadow(spriteBatch, hero.Name, drawPosition, FontType.DEFAULT, alpha);
				
						drawPosition = new Vector2(50, -115) + position;
						UIManager.Instance.DrawTextWithShadow(spriteBatch, "Lv. " + hero.Level, drawPosition, FontType.DEFAULT, alpha);
				
						drawPosition = new Vector2(50, -90) + position;
						UIManager.Instance.DrawTextWithShadow(spriteBatch, "HP " + hero.GetAttributeHero().CurrentHitPoints + " / " + hero.GetAttributeHero().EffectiveMaxHitPoints, drawPosition, FontType.DEFAULT, alpha);
						
						drawPosition = new Vector2(50, -65) + position;
						UIManager.Instance.DrawTextWithShadow(spriteBatch, "MP " + hero.GetAttributeHero().CurrentMagicPoints + " / " + hero.GetAttributeHero().EffectiveMaxMagicPoints, drawPosition, FontType.DEFAULT, alpha);
						
						// The CP line appears only for a hero with a job, showing progress toward
						// that job's threshold for its current level.
						if (hero.CurrentJobType != JobType.NONE)
						{
							Job job = hero.CurrentJob;
							
							drawPosition = new Vector2(50, -40) + position;
						
							int experienceNeeded = ExperienceCalculator.ThresholdXPForJobLevel(job, job.CurrentLevel);
							UIManager.Instance.DrawTextWithShadow(spriteBatch, "CP " + job.CurrentExperience + " / " + experienceNeeded, drawPosition, FontType.DEFAULT, alpha);
						}
					}
				}
				
				// The confirmation panel is drawn after the hero grid, inside the SAVE branch, so
				// it can only appear while the save sub-screen is active.
				if (currentSubSubScreen == SubSubScreen.SAVE_CONFIRM)
				{
					spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(100, 40), new Rectangle(0, 67, 600, 350), alpha);
				
					int x = 400;
					SpriteFont font = UIManager.Instance.GetFont(FontType.DEFAULT);
					string text;
					Vector2 measurement;
				
					// Each line is centred on x = 400 by subtracting half its measured width; a
					// 200-pixel-wide line starts at x = 300.
					text = "You may only have one saved";
					measurement = font.MeasureString(text);
					UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(x - measurement.X / 2, 100), FontType.DEFAULT, alpha);
					text = "game at a time.";
					measurement = font.MeasureString(text);
					UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(x - measurement.X / 2, 135), FontType.DEFAULT, alpha);
				
					text = "Are you sure you want to";
					measurement = font.MeasureString(text);
					UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(x - measurement.X / 2, 195), FontType.DEFAULT, alpha);
					text = "replace your current save?";
					measurement = font.MeasureString(text);
					UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(x - measurement.X / 2, 230), FontType.DEFAULT, alpha);
					
					// The yes and no sprites follow the button fields' positions, so moving a
					// button moves its image with it.
					spriteBatch.Draw(UIManager.Instance.GeneralTexture, confirmYesButton.Position, new Rectangle(870 + 3, 0, 115, 78), alpha);
					spriteBatch.Draw(UIManager.Instance.GeneralTexture, confirmNoButton.Position, new Rectangle(600 + 1, 67, 115, 78), alpha);
				}
				
				// The cursor arrow is drawn last in this method, after any confirmation dialog.
				DrawCursorArrow(spriteBatch, alpha);
			}
		}

		/// <summary>
		/// Draws the quit confirmation with the same panel, centred text layout and yes/no buttons
		/// as the save confirmation, warning that unsaved progress is lost.
		/// </summary>
		public void DrawQuit(GameTime gameTime, SpriteBatch spriteBatch, ref Color alpha)
		{
			spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(100, 40), new Rectangle(0, 67, 600, 350), alpha);
			
			int x = 400;
			SpriteFont font = UIManager.Instance.GetFont(FontType.DEFAULT);
			string text;
			Vector2 measurement;
			
			text = "All unsaved progress";
			measurement = font.MeasureString(text);
			UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(x - measurement.X / 2, 100), FontType.DEFAULT, alpha);
			text = "will be lost.";
			measurement = font.MeasureString(text);
			UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(x - measurement.X / 2, 135), FontType.DEFAULT, alpha);
			
			text = "Are you sure you want to";
			measurement = font.MeasureString(text);
			UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(x - measurement.X / 2, 195), FontType.DEFAULT, alpha);
			text = "quit the game?";
			measurement = font.MeasureString(text);
			UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(x - measurement.X / 2, 230), FontType.DEFAULT, alpha);
			
			spriteBatch.Draw(UIManager.Instance.GeneralTexture, confirmYesButton.Position, new Rectangle(870 + 3, 0, 115, 78), alpha);
			spriteBatch.Draw(UIManager.Instance.GeneralTexture, confirmNoButton.Position, new Rectangle(600 + 1, 67, 115, 78), alpha);
			
			DrawCursorArrow(spriteBatch, alpha);
		}
		
		/// <summary>
		/// Draws the trial-mode prompt: a single heading line at y = 100, leaving the second line
		/// slot empty, then a two-line purchase question and the shared yes/no buttons.
		/// </summary>
		public void DrawTrial(GameTime gameTime, SpriteBatch spriteBatch, ref Color alpha)
		{
			spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(100, 40), new Rectangle(0, 67, 600, 350), alpha);
			
			int x = 400;
			SpriteFont font = UIManager.Instance.GetFont(FontType.DEFAULT);
			string text;
			Vector2 measurement;
			
			text = "Saving Disabled in Trail Mode.";
			measurement = font.MeasureString(text);
			UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(x - measurement.X / 2, 100), FontType.DEFAULT, alpha);
			
			text = "Would you like to purchase";
			measurement = font.MeasureString(text);
			UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(x - measurement.X / 2, 195), FontType.DEFAULT, alpha);
			text = "Loot Grinder?";
			measurement = font.MeasureString(text);
			UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(x - measurement.X / 2, 230), FontType.DEFAULT, alpha);
			
			spriteBatch.Draw(UIManager.Instance.GeneralTexture, confirmYesButton.Position, new Rectangle(870 + 3, 0, 115, 78), alpha);
			spriteBatch.Draw(UIManager.Instance.GeneralTexture, confirmNoButton.Position, new Rectangle(600 + 1, 67, 115, 78), alpha);
			
			DrawCursorArrow(spriteBatch, alpha);
		}
	}
}
