using System;
using System.IO;
using LootGrinder.Graphics.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LootGrinder.Tests
{
    /// <summary>
    /// One running game per test process (its singletons are static), stepped frame by frame.
    /// The gamepad's stand-in is the call InputManager makes for a pad: UIManager.OnGamePadEvent.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public Base Game { get; private set; }
        public string SaveFolder { get; private set; }

        public GameFixture()
        {
            SaveFolder = Path.Combine(Path.GetTempPath(), "lootgrinder-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveFolder);
            Game = new Base();
            Game.RunOneFrame();
        }

        /// <summary>Runs n frames of the real game loop (33 ms of game time each).</summary>
        public void Frames(int n)
        {
            for (int i = 0; i < n; i++)
                Game.RunOneFrame();
        }

        /// <summary>Lets the screen's input timer run out, presses the buttons once, then runs a few frames.</summary>
        public void Press(params Buttons[] buttons)
        {
            Frames(25);
            Buttons all = 0;
            foreach (Buttons b in buttons)
                all |= b;
            UIManager.Instance.OnGamePadEvent(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, all));
            Frames(3);
        }

        /// <summary>Runs frames until the condition holds; false if it never does within max frames.</summary>
        public bool RunUntil(Func<bool> condition, int max)
        {
            for (int i = 0; i < max; i++)
            {
                if (condition())
                    return true;
                Game.RunOneFrame();
            }
            return condition();
        }

        public void Dispose()
        {
            Game.Dispose();
            if (Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
