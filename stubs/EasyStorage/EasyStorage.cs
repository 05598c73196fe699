// Stand-in for EasyStorage, the XNA save library the game was built with; no registry serves it.
// Written from the game's calls only. There is one storage device: this machine's disk. Each container is
// a folder under the user's data folder (Environment.SpecialFolder.LocalApplicationData: $XDG_DATA_HOME,
// else ~/.local/share), and each file of a container is a plain file in that folder.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    /// <summary>
    /// Reads from or writes to the stream of one saved file.
    /// </summary>
    public delegate void FileAction(Stream stream);

    /// <summary>
    /// Saved files on this machine's disk, one folder per container.
    /// </summary>
    public class SaveDevice
    {
        private readonly string rootPath;

        public SaveDevice()
        {
            this.rootPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
        }

        /// <summary>
        /// Whether the container holds the file.
        /// </summary>
        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(GetPath(containerName, fileName));
        }

        /// <summary>
        /// Removes the file from the container.
        /// </summary>
        public void Delete(string containerName, string fileName)
        {
            File.Delete(GetPath(containerName, fileName));
        }

        /// <summary>
        /// Creates (or empties) the file and lets the action write it.
        /// </summary>
        public void Save(string containerName, string fileName, FileAction saveAction)
        {
            Directory.CreateDirectory(Path.Combine(this.rootPath, containerName));
            using (FileStream stream = File.Create(GetPath(containerName, fileName)))
            {
                saveAction(stream);
            }
        }

        /// <summary>
        /// Opens the file and lets the action read it.
        /// </summary>
        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            using (FileStream stream = File.OpenRead(GetPath(containerName, fileName)))
            {
                loadAction(stream);
            }
        }

        private string GetPath(string containerName, string fileName)
        {
            return Path.Combine(this.rootPath, containerName, fileName);
        }
    }

    /// <summary>
    /// The save device the game shares, added to the game's components. The disk is the only device, so a
    /// prompt chooses it without asking; DeviceSelected is raised on the next update, so a handler added just
    /// after PromptForDevice still hears it. Once chosen, it stays chosen and a new prompt does nothing.
    /// </summary>
    public class SharedSaveDevice : SaveDevice, IGameComponent, IUpdateable
    {
        private bool promptPending;
        private bool selected;

        /// <summary>
        /// Raised on the update after a prompt; the sender is this device.
        /// </summary>
        public event EventHandler DeviceSelected;

        public bool Enabled { get { return true; } }
        public int UpdateOrder { get { return 0; } }

        public event EventHandler<EventArgs> EnabledChanged { add { } remove { } }
        public event EventHandler<EventArgs> UpdateOrderChanged { add { } remove { } }

        /// <summary>
        /// Asks for a device to be chosen, unless one is chosen already.
        /// </summary>
        public void PromptForDevice()
        {
            if (!this.selected)
                this.promptPending = true;
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Announces the device chosen by a pending prompt.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (!this.promptPending)
                return;

            this.promptPending = false;
            this.selected = true;
            if (DeviceSelected != null)
                DeviceSelected(this, EventArgs.Empty);
        }
    }
}
