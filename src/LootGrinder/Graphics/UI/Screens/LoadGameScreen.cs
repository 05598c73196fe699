/*
 * Shows the saved heroes beside two buttons, load game and new game, and acts on gamepad input.
 * Update and Draw do nothing until loading reports 100 percent; after that, Update counts down a
 * delay that gates input. Pressing A on load sets loadTriggered, which Draw reads to show pressed
 * button frames and to count frames. On the third such frame it calls LoadGame, which opens the
 * main screen on success and the new game screen with an error dialog on failure. Draw and
 * Uninitialize both read Heroes with no null check.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LootGrinder.Graphics.Animations;
using LootGrinder.Graphics.UI.Widgets;
using LootGrinder.Logic;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Audio;
using LootGrinder.Logic.Jobs;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Tasklets.Tasks;

namespace LootGrinder.Graphics.UI.Screens
{
    public class LoadGameScreen : Screen
    {
        /// <summary>
        /// Sprite sheet loaded in Load that supplies the normal and pressed button frames drawn in
        /// Draw.
        /// </summary>
        private Texture2D shop;

        /// <summary>
        /// Values must match the order of cursorLocations added in Initialize: index 0 (x 350) is
        /// load and index 1 (x 535) is new game, because OnGamePadEvent casts cursorIndex to this
        /// enum.
        /// </summary>
        private enum CursorID
        {
            UNKNOWN = -1,
            LOADGAME = 0,
            NEWGAME = 1,
        }

        public List<HeroActor> Heroes { get; set; }

        /// <summary>
        /// Button rectangles are 124x58, the same size as the source frames cut from shop in Draw.
        /// </summary>
        private TouchSpot loadGameButton = new TouchSpot(new Rectangle(240, 400, 124, 58), 10);
        private TouchSpot newGameButton = new TouchSpot(new Rectangle(425, 400, 124, 58), 10);

        /// <summary>
        /// Milliseconds that must pass after an accepted gamepad action before the next one is
        /// taken.
        /// </summary>
        private const int INPUT_TIMER_INTERVAL = 210;
        /// <summary>
        /// Number of Draw calls after choosing load before LoadGame runs, so the pressed button
        /// frames are drawn first.
        /// </summary>
        private const int LOAD_FRAMES_TRIGGER = 3;

        /// <summary>
        /// Milliseconds left before input is accepted; it can go below zero because Update
        /// subtracts the whole elapsed time.
        /// </summary>
        private int inputTimer;
        /// <summary>
        /// Set by pressing A on load; Draw clears it once LoadGame has run.
        /// </summary>
        private bool loadTriggered;
        /// <summary>
        /// Counts Draw calls while loadTriggered is set; only ever incremented.
        /// </summary>
        private int loadFrames;

        public LoadGameScreen()
          : base()
        {
        }

        public override void Initialize()
        {
            // make it so fake user holding dpad won't cause screen not to start right away
            inputTimer = 500;

            // The cursor starts on the load button.
            cursorIndex = (int)CursorID.LOADGAME;
            cursorLocations.Add(new Vector2(350.0f, 430.0f));
            cursorLocations.Add(new Vector2(535.0f, 430.0f));
            base.Initialize();
            SoundManager.Instance.CancelFade(FadeCancelOptions.Source);
        }

        public override void Load()
        {
            // Load path used for the button sprite sheet.
            shop = content.Load<Texture2D>(@"Main\shop");
            LoadAudio();
            // Update and Draw return early while loadPercentage is below 100, so this call enables
            // both.
            ChangeLoadPercent(100);
        }

        public override void Update(GameTime gameTime)
        {
            if(loadPercentage < 100)
            {
                return;
            }

            if(inputTimer > 0)
            {
                // ElapsedGameTime.Milliseconds is only the millisecond part of the TimeSpan (0 to
                // 999), which equals the total for frames under one second; at about 16 ms a
                // frame, the initial 500 lasts roughly 32 frames.
                inputTimer -= gameTime.ElapsedGameTime.Milliseconds;
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, float masterAlpha)
        {
            if(loadPercentage < 100)
            {
                return;
            }

            spriteBatch.Begin();

            // Scaling every channel by masterAlpha fades all sprites and text by the same amount.
            Color color = new Color(masterAlpha, masterAlpha, masterAlpha, masterAlpha);

            // Each panel uses a 600x350 region with origin (300,170) scaled by 0.55 and 0.5, so it
            // is about 330x175 and placed around (200,100); the next three calls repeat this at
            // (200,300), (590,100) and (590,300).
            spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(200, 100), new Rectangle(0, 67, 600, 350), color, 0.0f, new Vector2(300.0f, 170.0f), new Vector2(0.55f, 0.5f), SpriteEffects.None, 0.0f);
            spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(200, 300), new Rectangle(0, 67, 600, 350), color, 0.0f, new Vector2(300.0f, 170.0f), new Vector2(0.55f, 0.5f), SpriteEffects.None, 0.0f);

            spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(590, 100), new Rectangle(0, 67, 600, 350), color, 0.0f, new Vector2(300.0f, 170.0f), new Vector2(0.55f, 0.5f), SpriteEffects.None, 0.0f);
            spriteBatch.Draw(UIManager.Instance.GeneralTexture, new Vector2(590, 300), new Rectangle(0, 67, 600, 350), color, 0.0f, new Vector2(300.0f, 170.0f), new Vector2(0.55f, 0.5f), SpriteEffects.None, 0.0f);

            Rectangle loadGameRect = new Rectangle(125, 639, 124, 58);
            Rectangle newGameRect = new Rectangle(0, 639, 124, 58);

            // Pressed frames sit one row lower on the sheet (y 697 instead of 639).
            if(loadTriggered)
            {
                loadGameRect = new Rectangle(126, 697, 124, 58);
                newGameRect = new Rectangle(0, 697, 124, 58);
            }

            spriteBatch.Draw(shop, loadGameButton.Position, loadGameRect, color, 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 1.0f);
            spriteBatch.Draw(shop, newGameButton.Position, newGameRect, color, 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 1.0f);

            for(int i = 0; i < Heroes.Count; ++i)
            {
                HeroActor hero = Heroes[i];

                // Lays heroes out in two columns: i % 2 picks x 90 or 480 and i / 2 picks the row,
                // so i = 3 lands at (480, 340).
                Vector2 pos = new Vector2(90 + ((i % 2) * 390), 140 + ((i / 2) * 200));

                DrawHero(hero, gameTime, spriteBatch, pos, color);

                // Text positions are offsets from the hero's slot: the name goes below it, and
                // level, HP, MP and CP are stacked 25 pixels apart above and to the right.
                Vector2 textPos = new Vector2(-30.0f, 15.0f) + pos;
                UIManager.Instance.DrawTextWithShadow(spriteBatch, hero.Name, textPos, FontType.DEFAULT, color);

                textPos = new Vector2(50.0f, -115.0f) + pos;
                string text = "Lv. " + hero.Level;
                UIManager.Instance.DrawTextWithShadow(spriteBatch, text, textPos, FontType.DEFAULT, color);

                textPos = new Vector2(50.0f, -90.0f) + pos;
                text = "HP " + hero.GetAttributeHero().CurrentHitPoints + " / " + hero.GetAttributeHero().EffectiveMaxHitPoints;
                UIManager.Instance.DrawTextWithShadow(spriteBatch, text, textPos, FontType.DEFAULT, color);

                textPos = new Vector2(50.0f, -65.0f) + pos;
                text = "MP " + hero.GetAttributeHero().CurrentMagicPoints + " / " + hero.GetAttributeHero().EffectiveMaxMagicPoints;
                UIManager.Instance.DrawTextWithShadow(spriteBatch, text, textPos, FontType.DEFAULT, color);

                // The CP line appears only for heroes with a job; it shows the job's experience
                // against the threshold for its current level.
                if(hero.CurrentJobType != JobType.NONE)
                {
                    Job job = hero.CurrentJob;

                    textPos = new Vector2(50.0f, -40.0f) + pos;
                    text = "CP " + job.CurrentExperience + " / " + ExperienceCalculator.ThresholdXPForJobLevel(job, job.CurrentLevel);
                    UIManager.Instance.DrawTextWithShadow(spriteBatch, text, textPos, FontType.DEFAULT, color);
                }
            }

            // The cursor is hidden once a load has been chosen.
            if(!loadTriggered)
            {
                DrawCursorArrow(spriteBatch, color);
            }

            spriteBatch.End();

            // Counting runs after End, so the batch is closed before LoadGame switches screens.
            // Trace: A is pressed, the next Draw sets the count to 1, then 2, and on the third
            // Draw the count is 3 and LoadGame runs.
            if(loadTriggered)
            {
                loadFrames++;

                if(loadFrames >= LOAD_FRAMES_TRIGGER)
                {
                    LoadGame();
                    loadTriggered = false;
                }
            }
        }

        /// <summary>
        /// Input is ignored until inputTimer runs out; left, right, Back and A are checked in that
        /// order, and the first match returns, so each event triggers at most one action. A
        /// thumbstick counts only at full deflection, because X is compared with exactly -1 or 1.
        /// </summary>
        public override void OnGamePadEvent(GamePadState gamepadstate)
        {
            if(inputTimer <= 0)
            {
                if(gamepadstate.DPad.Left == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == -1.0f)
                {
                    inputTimer = INPUT_TIMER_INTERVAL;
                    CursorUpIndex();
                    return;
                }
                if(gamepadstate.DPad.Right == ButtonState.Pressed || gamepadstate.ThumbSticks.Left.X == 1.0f)
                {
                    inputTimer = INPUT_TIMER_INTERVAL;
                    CursorDownIndex();
                    return;
                }
                if(gamepadstate.Buttons.Back == ButtonState.Pressed)
                {
                    inputTimer = INPUT_TIMER_INTERVAL;
                    SoundManager.Instance.PlaySound("select");
                    UIManager.Instance.ChangeScreen(ScreenType.TITLE);
                    return;
                }
                if(gamepadstate.Buttons.A == ButtonState.Pressed)
                {
                    // Any cursorIndex other than 0 or 1 matches no case, so A does nothing.
                    switch((CursorID)cursorIndex)
                    {
                        case(CursorID.NEWGAME):
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;
                                SoundManager.Instance.PlaySound("select");
                                UIManager.Instance.ChangeScreen(ScreenType.NEWGAME);
                                break;
                            }
                        case(CursorID.LOADGAME):
                            {
                                inputTimer = INPUT_TIMER_INTERVAL;
                                SoundManager.Instance.PlaySound("select");
                                loadTriggered = true;
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Each hero is handed back to the actor factory before base cleanup runs.
        /// </summary>
        public override void Uninitialize()
        {
            foreach(HeroActor hero in Heroes)
            {
                ActorFactory.Instance.DisposeActor(hero);
            }

            base.Uninitialize();
        }

        /// <summary>
        /// Left empty, so the call in Load adds no audio.
        /// </summary>
        protected override void LoadAudio()
        {
        }

        protected void LoadGame()
        {
            // Monsters are loaded before the save is read, whether or not that read succeeds.
            LogicCore.Instance.LoadMonsters();

            if(StorageDeviceManager.Instance.LoadGame())
            {
                DeviceManager.Instance.HasSaveData = true;
                UIManager.Instance.ChangeScreen(ScreenType.MAIN);
            }
            else
            {
                // On a failed load, an error dialog 200 pixels down is queued and the player is
                // sent to the new game screen.
                TaskletDialog dialog = new TaskletDialog("An error occurred while loading the previous save!");
                dialog.YOffset = 200;
                TaskletManager.Instance.AddTasklet(dialog);
                UIManager.Instance.ChangeScreen(ScreenType.NEWGAME);
            }
        }

        /// <summary>
        /// Picks the animation from the hero's state on every draw. Wounded is checked before dead,
        /// so a hero flagged as both shows the wounded animation. An animation is replaced only
        /// when none is set or the current one is of another type.
        /// </summary>
        private void DrawHero(HeroActor hero, GameTime gameTime, SpriteBatch spriteBatch, Vector2 pos, Color color)
        {
            if(hero.GetAttributeHero().IsWounded)
            {
                if(hero.GetSprite().CurrentAnimation == null || hero.GetSprite().CurrentAnimation.AnimType != AnimationType.WOUNDED)
                {
                    Animation.AnimationHelper animHelper = new Animation.AnimationHelper();
                    hero.GetSprite().ForceAnimation(new Animation(AnimationType.WOUNDED, animHelper));
                }
            }
            else if(hero.GetAttributeHero().IsDead)
            {
                if(hero.GetSprite().CurrentAnimation == null || hero.GetSprite().CurrentAnimation.AnimType != AnimationType.DEAD)
                {
                    Animation.AnimationHelper animHelper = new Animation.AnimationHelper();
                    // The dead pose is the sprite turned a quarter turn (PiOver2 radians) and
                    // shifted by (-48, -33).
                    animHelper.Rotation = MathHelper.PiOver2;
                    animHelper.Translation = new Vector2(-48, -33);
                    hero.GetSprite().ForceAnimation(new Animation(AnimationType.DEAD, animHelper));
                }
            }
            else
            {
                // In this branch IsWounded and IsDead are both false, so the test reduces to this:
                // with no animation, or a WOUNDED or DEAD one, switch back to NORMAL.
                if((!hero.GetAttributeHero().IsWounded
                    && (hero.GetSprite().CurrentAnimation == null || hero.GetSprite().CurrentAnimation.AnimType == AnimationType.WOUNDED))
                   || (!hero.GetAttributeHero().IsDead
                       && (hero.GetSprite().CurrentAnimation == null || hero.GetSprite().CurrentAnimation.AnimType == AnimationType.DEAD)))
                {
                    Animation.AnimationHelper animHelper = new Animation.AnimationHelper();
                    hero.GetSprite().ForceAnimation(new Animation(AnimationType.NORMAL, animHelper));
                }
            }

            // The hero's stored position is overwritten with its grid slot before drawing.
            hero.GetPosition().Position = pos;
            hero.Draw(gameTime, spriteBatch, hero.GetPosition().Position, color, 0.5f);
        }
    }
}
