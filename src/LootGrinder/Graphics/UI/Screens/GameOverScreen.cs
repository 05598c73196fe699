/*
 * Shows a game-over screen that plays a game-over song, draws a centered "Game Over" heading and,
 * after a delay, fades in one randomly picked hero who then plays a wounded animation. Update
 * counts down three millisecond timers that Draw and OnGamePadEvent read. After 1500 ms the die
 * timer starts. The hero appears 2000 ms later, and the wounded animation is forced once that
 * timer goes negative. Face, Start or Back buttons return to the title screen once the input timer
 * runs out.
 */
using LootGrinder.Logic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using LootGrinder.Logic.Actors;
using LootGrinder.Utility;
using Microsoft.Xna.Framework.Input;
using LootGrinder.Logic.Audio;
using LootGrinder.Graphics.Animations;


namespace LootGrinder.Graphics.UI.Screens
{
    public class GameOverScreen : Screen
    {
        private const int DELAY = 1500;
        private const int DIE_DELAY = 4000;
        private HeroActor hero;

        private int delayTimer;
        private int dieTimer;
        private int inputTimer;

        public GameOverScreen()
        {
            // The value from RandomInt(0, 3) indexes Player.Instance.Heroes to pick the hero
            // shown.
            int random = UtilityMath.RandomInt(0, 3);
            hero = Player.Instance.Heroes[random];
            hero.GetSprite().ClearAnimation();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Until this reaches zero, gamepad presses are ignored, so no button skips the screen
            // in its first 1200 ms.
            inputTimer = 1200;
            delayTimer = DELAY;
            dieTimer = DIE_DELAY;
        }

        public override void Load()
        {
            LoadAudio();

            // after we have finished loading all the data, we are done!
            ChangeLoadPercent(100);

            SoundManager.Instance.PlaySong("gameover");
        }

        public override void Update(GameTime gameTime)
        {
            if (inputTimer > 0)
            {
                inputTimer -= gameTime.ElapsedGameTime.Milliseconds;
            }

            delayTimer -= gameTime.ElapsedGameTime.Milliseconds;
            if (delayTimer < 0)
            {
                // The die countdown only begins after delayTimer has dropped below zero, so it
                // starts roughly 1500 ms into the screen.
                dieTimer -= gameTime.ElapsedGameTime.Milliseconds;
                if (dieTimer < 0)
                {
                    // The animation is forced only when it is not already WOUNDED, so it is not
                    // restarted every frame.
                    if (hero.GetSprite().CurrentAnimation == null || hero.GetSprite().CurrentAnimation.AnimType != AnimationType.WOUNDED)
                    {
                        Animation.AnimationHelper helper = new Animation.AnimationHelper();
                        hero.GetSprite().ForceAnimation(new Animation(AnimationType.WOUNDED, helper));
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, float masterAlpha)
        {
            spriteBatch.Begin();

            // The same masterAlpha goes into all four channels, so the heading fades with the
            // screen.
            Color color = new Color(masterAlpha, masterAlpha, masterAlpha, masterAlpha);

            SpriteFont font = UIManager.Instance.GetFont(FontType.FONT_20);
            Vector2 size = font.MeasureString("Game Over");

            UIManager.Instance.DrawTextWithShadow(spriteBatch, "Game Over", new Vector2(DeviceManager.Instance.ScreenWidth / 2f - size.X / 2f, 120), FontType.FONT_20, color);


            if (dieTimer < 2000)
            {
                // Brightness is (4000 - dieTimer) / 4000. At dieTimer 2000 that gives 0.5, and it
                // rises to 1 as dieTimer reaches 0.
                Color heroColor = new Color((DIE_DELAY - dieTimer) / 4000f, (DIE_DELAY - dieTimer) / 4000f, (DIE_DELAY - dieTimer) / 4000f, (DIE_DELAY - dieTimer) / 4000f);
                // The position is reset to (400, 300) on every draw before the hero is drawn at
                // half scale.
                hero.GetPosition().Position = new Vector2(400, 300);
                hero.Draw(gameTime, spriteBatch, hero.GetPosition().Position, heroColor, 0.5f);
            }

            spriteBatch.End();
        }

        public override void OnGamePadEvent(GamePadState gamepadstate)
        {
            if (inputTimer <= 0)
            {
                if (gamepadstate.Buttons.A == ButtonState.Pressed ||
                    gamepadstate.Buttons.B == ButtonState.Pressed ||
                    gamepadstate.Buttons.X == ButtonState.Pressed ||
                    gamepadstate.Buttons.Y == ButtonState.Pressed ||
                    gamepadstate.Buttons.Start == ButtonState.Pressed ||
                    gamepadstate.Buttons.Back == ButtonState.Pressed)
                {
                    UIManager.Instance.ChangeScreen(ScreenType.TITLE);
                }
            }
        }

        protected override void LoadAudio()
        {
            SoundManager.Instance.LoadSong("gameover", "Music/gameover", UIManager.Instance.CurrentScreenSongContent);
        }

    }
}
