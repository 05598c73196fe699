using EasyStorage;

namespace LootGrinder.Logic
{
    /// <summary>
    /// Holds the save device and saves or loads the whole game on it.
    /// <para>
    /// Access in the project should be done via the Instance property:
    /// StorageDeviceManager.Instance.XXXX (Method call)
    /// </para>
    /// </summary>
    public sealed class StorageDeviceManager
    {
        private SharedSaveDevice sharedSaveDevice;
        private SaveDevice saveDevice;

        /// <summary>
        /// The device the player chose (TitleScreen sets it when the shared device is selected); null until then.
        /// </summary>
        public SaveDevice SaveDevice
        {
            get { return saveDevice; }
            set { saveDevice = value; }
        }

        /// <summary>
        /// The device that prompts for a choice and announces it.
        /// </summary>
        public SharedSaveDevice SharedSaveDevice
        {
            get { return sharedSaveDevice; }
        }

        /// <summary>
        /// Creates the shared save device and adds it to the game's components; no device is chosen yet.
        /// </summary>
        public void Initialize()
        {
            saveDevice = null;
            sharedSaveDevice = new SharedSaveDevice();
            DeviceManager.Instance.AddGameComponent(sharedSaveDevice);
        }

        /// <summary>
        /// Saves the whole game on the chosen device.
        /// </summary>
        public void SaveGame()
        {
            LogicCore.Instance.SerializePersistent();
        }

        /// <summary>
        /// Loads the whole game from the chosen device; false if the save could not be read.
        /// </summary>
        public bool LoadGame()
        {
            return LogicCore.Instance.DeserializePersistent();
        }

        #region Instance
        private static readonly StorageDeviceManager instance = new StorageDeviceManager();

        public static StorageDeviceManager Instance { get { return instance; } }
        #endregion
    }
}
