/*
 * Serves as the base for UI screens. Each screen owns one content manager for UI assets and
 * another for audio, so both can be released together or the audio alone. It also tracks a load
 * percentage for progress display and keeps a cursor index into a list of arrow positions, which
 * subclasses fill and move with the wrap-around helpers. Subclasses supply loading, updating,
 * drawing, gamepad handling and audio loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using LootGrinder.Logic;
using LootGrinder.Logic.Audio;

namespace LootGrinder.Graphics.UI.Screens
{
    public abstract class Screen
    {
        #region Member Variables

        protected ContentManager content;
        protected ContentManager audioContent;

        protected int loadPercentage;

        /// <summary>
        /// -1 means no cursor is shown; any other value indexes cursorLocations.
        /// </summary>
        protected int cursorIndex = -1;
        protected List<Vector2> cursorLocations = new List<Vector2>();

        #endregion Member Variables

        #region Construction

        public Screen()
        {
            // Both managers share the device's service provider but have separate roots, which
            // lets UnloadAudio drop the audio assets while the UI textures stay loaded.
            content = 
                new ContentManager(DeviceManager.Instance.Content.ServiceProvider, "Content\\UI\\");
            audioContent = 
                new ContentManager(DeviceManager.Instance.Content.ServiceProvider, "Content\\Audio\\");
        }

        #endregion Construction

        #region Methods

        public virtual void Initialize()
        {
        }

        public virtual void Uninitialize()
        {
            // Any failure while stopping or unloading the previous song is written to the console
            // and swallowed, so teardown goes on.
            try
            {
                SoundManager.Instance.StopUnloadedSong();
                UIManager.Instance.LastScreenSongContent.Unload();
            }
            catch(Exception ex)
            {
                Console.Write(ex);
            }
        }

        public void Unload()
        {
            // Playing sounds are stopped before the content managers release their assets.
            if (SoundManager.Instance.IsSoundActive)
            {
                SoundManager.Instance.StopSounds();
            }

            content.Unload();
            audioContent.Unload();
        }

        public void UnloadAudio()
        {
            if (SoundManager.Instance.IsSoundActive)
            {
                SoundManager.Instance.StopSounds();
            }

            audioContent.Unload();
        }

        public void ChangeLoadPercent(int percent)
        {
            loadPercentage = percent;
        }

        public int GetLoadPercentage()
        {
            return loadPercentage;
        }

        public abstract void Load();
        public abstract void Update(GameTime gameTime);
        public abstract void Draw(GameTime gameTime, SpriteBatch spriteBatch, float masterAlpha);
        public abstract void OnGamePadEvent(GamePadState gamepadstate);

        protected void DrawCursorArrow(SpriteBatch spriteBatch, Color color)
        {
            // Nothing is drawn while no entry is selected.
            if (cursorIndex != -1)
            {
                UIManager.Instance.DrawArrow(spriteBatch, cursorLocations[cursorIndex], color);
            }
        }

        /// <summary>Draws a line of text centred across the 800 px frame.</summary>
        protected void DrawCentered(SpriteBatch spriteBatch, string text, float y, FontType font, Color color)
        {
            // x is 400 minus half the measured width, so text 120 px wide starts at x = 340.
            Vector2 size = UIManager.Instance.GetFont(font).MeasureString(text);
            UIManager.Instance.DrawTextWithShadow(spriteBatch, text, new Vector2(400 - size.X / 2f, y), font, color);
        }

        protected void SetCursorIndex(int index)
        {
            cursorIndex = index;
        }

        protected void CursorDownIndex()
        {
            // Steps forward and wraps: with three locations, index 2 becomes 3 and then 0, and a
            // starting index of -1 becomes 0.
            this.cursorIndex++;
            if (cursorIndex >= cursorLocations.Count)
            {
                cursorIndex = 0;
            }

            // An empty list forces -1, and the select sound plays only when a real entry ends up
            // selected.
            if (cursorLocations.Count == 0)
            {
                cursorIndex = -1;
            }

            if (cursorIndex >= 0)
            {
                SoundManager.Instance.PlaySound("select");
            }
        }

        protected void CursorUpIndex()
        {
            // Steps back and wraps: index 0 with three locations becomes -1 and then 2; with an
            // empty list the wrap gives -1 anyway.
            cursorIndex--;
            if (cursorIndex < 0)
            {
                cursorIndex = cursorLocations.Count - 1;
            }

            if (cursorLocations.Count == 0)
            {
                cursorIndex = -1;
            }

            if (cursorIndex >= 0)
            {
                SoundManager.Instance.PlaySound("select");
            }
        }

        protected abstract void LoadAudio();

        #endregion Methods
    }
}
