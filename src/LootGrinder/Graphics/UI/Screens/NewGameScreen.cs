/*
 * Resets the player's state for a new game and moves on to MAIN without drawing anything or
 * reading input. The work happens on the first Update after Initialize. The started flag stops
 * later updates from repeating it until Initialize clears the flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using LootGrinder.Logic;
using LootGrinder.Logic.Actors;

namespace LootGrinder.Graphics.UI.Screens
{
    /// <summary>
    /// Starts a new game with a fresh party and inventory, then goes to MAIN.
    /// </summary>
    public class NewGameScreen : Screen
    {
        private bool started;

        public NewGameScreen() : base() { }

        public override void Initialize()
        {
            started = false;
            base.Initialize();
        }

        public override void Load()
        {
            LoadAudio();
            ChangeLoadPercent(100);
        }

        public override void Update(GameTime gameTime)
        {
            if (started)
                return;
            started = true;

            LogicCore.Instance.LoadMonsters();

            // Begin from fresh heroes and inventory, not on top of a game played before in this run
            Player player = Player.Instance;
            // Each hero slot is replaced in place: the old actor is disposed, then a new one is
            // made for slot i and named "P" plus i+1, so slot 0 becomes P1.
            for (int i = 0; i < player.Heroes.Count; i++)
            {
                ActorFactory.Instance.DisposeActor(player.Heroes[i]);
                player.Heroes[i] = ActorFactory.Instance.CreateHero(Vector2.Zero, i, "P" + (i + 1));
            }
            player.Inventory.Items.Clear();
            player.Inventory.Spells.Clear();
            player.Inventory.Jobs.Clear();
            // Gold reaches zero through ChangeGold by subtracting the current amount; for example,
            // 250 gold changes by -250.
            player.ChangeGold(-player.Gold);
            player.LootChance = 0;
            player.FieldCounter = player.FieldLevel = 0;
            player.MountainCounter = player.MountainLevel = 0;
            player.ForestCounter = player.ForestLevel = 0;
            player.DesertCounter = player.DesertLevel = 0;

            player.FirstTimer();

            UIManager.Instance.ChangeScreen(ScreenType.MAIN);
        }

        /// <summary>
        /// There is nothing to draw, since the screen leaves on its first update.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, float masterAlpha)
        {
        }

        public override void OnGamePadEvent(GamePadState gamepadstate)
        {
        }

        protected override void LoadAudio()
        {
        }
    }
}
