/*
 * Runs the game's logic each frame and saves and loads its state. One instance is built when the
 * type is first used, and its constructor subscribes HandleEvents to the pause, unpause, exit and
 * killswitch events, which then set the paused and KillSwitch flags. Initialize starts the
 * managers, and LoadCharacters and LoadMonsters each load their data once. Update drives input,
 * events and sound on every frame, but tasklets and battles only while not paused.
 * SerializePersistent writes six files into the "Loot Grinder Save" container, and the two
 * deserialize methods read them back in the same field order, deleting save files if reading
 * throws.
 */
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Audio;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Events;
using LootGrinder.Logic.Input;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Tasklets.Tasks;
using LootGrinder.Logic.World;
using Microsoft.Xna.Framework;
using EasyStorage;
using System.IO;
using LootGrinder.Graphics.UI;
using System;
using LootGrinder.Graphics.UI.Screens;

namespace LootGrinder.Logic
{
    // controls the logic of the game
    public sealed class LogicCore
    {
        #region LogicCore Fields (singleton)

        /// <summary>
        /// Created eagerly by the static initializer, so the constructor and its event
        /// subscriptions run the first time the type is touched, before any call to Initialize.
        /// </summary>
        private static LogicCore instance = new LogicCore();

        public static LogicCore Instance
        {
            get { return instance; }
        }

        #endregion

        /// <summary>
        /// Written as an Int32 into version.dat on every save so that a later load can compare it
        /// with ExistingSaveVersion.
        /// </summary>
        public const int SAVE_VERSION = 2;

        /// <summary>
        /// Set to true by the KILLSWITCH event; nothing in this class sets it back to false, so
        /// only an outside caller using the setter can clear it.
        /// </summary>
        public bool KillSwitch { get { return killSwitch; } set { killSwitch = value; } }
        private bool killSwitch = false;

        /// <summary>
        /// Read by Update to freeze tasklets and battles; pause events, SerializeTransient and
        /// DeserializeTransient all write it.
        /// </summary>
        public bool Paused { get { return paused; } }
        private bool paused = false;

        /// <summary>
        /// Guard flags that let LoadCharacters and LoadMonsters run their loading only once per
        /// instance.
        /// </summary>
        private bool loadedCharacters = false;
        private bool loadedMonsters = false;

        public int ExistingSaveVersion { get { return existingSaveVersion; } }
        /// <summary>
        /// Stays 0 until a deserialize method runs; after that it is 1 if version.dat is missing or
        /// empty, otherwise the last Int32 read from it.
        /// </summary>
        int existingSaveVersion = 0;

        // logic core constructor
        public LogicCore()
        {
            // One delegate serves all four subscribed event types; HandleEvents switches on the
            // type and throws for any other type that reaches it.
            EventListener eventListenerDelegate = new EventListener(HandleEvents);
            EventManager.Instance.AddListener(eventListenerDelegate, EventType.GAME_STATE_PAUSE);
            EventManager.Instance.AddListener(eventListenerDelegate, EventType.GAME_STATE_UNPAUSE);
            EventManager.Instance.AddListener(eventListenerDelegate, EventType.GAME_STATE_EXIT);
            EventManager.Instance.AddListener(eventListenerDelegate, EventType.KILLSWITCH);
        }

        // initialize
        public void Initialize()
        {
            // initialize and load game resources
            InputManager.Instance.Initialize();
            EventManager.Instance.Initialize();
            ActorFactory.Instance.Initialize();
            SoundManager.Instance.Initialize();
            StorageDeviceManager.Instance.Initialize();
            TaskletManager.Instance.Initialize();
            BattleManager.Instance.Initialize();
            Player.Instance.Initialize();
        }

        public void LoadCharacters()
        {
            if (loadedCharacters)
                return;

            // The flag is set only after both loads return, so if either throws the flag stays
            // false and a later call tries again.
            ItemTypes.Initialize();
            SpellBook.Initialize();

            loadedCharacters = true;
        }

        public void LoadMonsters()
        {
            if (loadedMonsters)
                return;

            // Same once-only pattern as LoadCharacters: if either initializer throws,
            // loadedMonsters stays false and the next call repeats both.
            Beastiary.Initialize();
            WorldMap.Instance.Initialize();

            loadedMonsters = true;
        }

        // all updates for all managers
        public void Update(GameTime gameTime)
        {
            // Input, events and sound keep updating while paused, so an unpause event can still be
            // dispatched and clear the flag.
            InputManager.Instance.Update(gameTime);
            EventManager.Instance.Update(gameTime);
            SoundManager.Instance.Update(gameTime);

            if (!paused)
            {
                // Tasklets and battles are frozen only while paused is set.
                TaskletManager.Instance.Update(gameTime);
                BattleManager.Instance.Update(gameTime);
            }
        }

        // serialization on pause
        public void SerializeTransient()
        {
            // Only raises the paused flag; nothing is written to storage.
            paused = true;
        }

        // deserialization on unpause
        public bool DeserializeTransient()
        {
            paused = false;

            // Clears the flag and always reports success.
            return true;
        }

        // serialize all gameobjects
        public void SerializePersistent()
        {
            // Each file is deleted if it exists and then written whole. If any step throws, the
            // files after it are not written while the earlier ones keep their new contents, and
            // the exception is swallowed in favour of an error sound and dialog.
            try
            {
                //// save version
                if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "version.dat"))
                    StorageDeviceManager.Instance.SaveDevice.Delete("Loot Grinder Save", "version.dat");
                StorageDeviceManager.Instance.SaveDevice.Save("Loot Grinder Save", "version.dat", stream =>
                {
                    using (BinaryWriter writer = new BinaryWriter(stream))
                    {
                        // A single four-byte Int32; the loader reads until the end, so the last
                        // Int32 in the file wins.
                        writer.Write(SAVE_VERSION);
                    }
                });

                //// actor factory
                if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "actors.dat"))
                    StorageDeviceManager.Instance.SaveDevice.Delete("Loot Grinder Save", "actors.dat");
                StorageDeviceManager.Instance.SaveDevice.Save("Loot Grinder Save", "actors.dat", stream =>
                {
                    using (BinaryWriter writer = new BinaryWriter(stream))
                    {
                        // ActorFactory writes its own layout, and loading calls ActorFactory.Read
                        // in a loop until the stream ends.
                        ActorFactory.Instance.Write(writer);
                    }
                });

                //// player
                if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "player.dat"))
                    StorageDeviceManager.Instance.SaveDevice.Delete("Loot Grinder Save", "player.dat");
                StorageDeviceManager.Instance.SaveDevice.Save("Loot Grinder Save", "player.dat", stream =>
                {
                    using (BinaryWriter writer = new BinaryWriter(stream))
                    {
                        // The order here must match the reads in DeserializePersistent: gold, loot
                        // chance, sound flag, formation name, then a counter and level pair for
                        // each of field, mountain, forest and desert. The loader reads each
                        // counter and level with ReadInt16, so each of those eight writes must
                        // emit two bytes for the file to load back in step.
                        writer.Write(Player.Instance.Gold);
                        writer.Write(Player.Instance.LootChance);
                        writer.Write(Player.Instance.Sound);
                        // Stored as the enum member's name in a length-prefixed string. Loading
                        // parses it without regard to case, so renaming a member makes older saves
                        // fail to parse.
                        writer.Write(Player.Instance.Formation.ToString());
                        writer.Write(Player.Instance.FieldCounter);
                        writer.Write(Player.Instance.FieldLevel);
                        writer.Write(Player.Instance.MountainCounter);
                        writer.Write(Player.Instance.MountainLevel);
                        writer.Write(Player.Instance.ForestCounter);
                        writer.Write(Player.Instance.ForestLevel);
                        writer.Write(Player.Instance.DesertCounter);
                        writer.Write(Player.Instance.DesertLevel);
                    }
                });

                //// player.Inventory
                if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "inventory.dat"))
                    StorageDeviceManager.Instance.SaveDevice.Delete("Loot Grinder Save", "inventory.dat");
                StorageDeviceManager.Instance.SaveDevice.Save("Loot Grinder Save", "inventory.dat", stream =>
                {
                    using (BinaryWriter writer = new BinaryWriter(stream))
                    {
                        Player.Instance.Inventory.Write(writer);
                    }
                });

                //// player.Heroes
                if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "heroes.dat"))
                    StorageDeviceManager.Instance.SaveDevice.Delete("Loot Grinder Save", "heroes.dat");
                StorageDeviceManager.Instance.SaveDevice.Save("Loot Grinder Save", "heroes.dat", stream =>
                {
                    using (BinaryWriter writer = new BinaryWriter(stream))
                    {
                        // Writes exactly slots 0 to 3 in order, which needs Heroes to hold at
                        // least four entries; both loaders read the file back in groups of four.
                        for (int i = 0; i < 4; i++)
                        {
                            Player.Instance.Heroes[i].Write(writer);
                        }
                    }
                });

                //// settings
                if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "settings.dat"))
                    StorageDeviceManager.Instance.SaveDevice.Delete("Loot Grinder Save", "settings.dat");
                StorageDeviceManager.Instance.SaveDevice.Save("Loot Grinder Save", "settings.dat", stream =>
                {
                    using (BinaryWriter writer = new BinaryWriter(stream))
                    {
                        // Four Int32s in the order X, Y, Width, Height, which is the same order as
                        // the Rectangle constructor arguments on load.
                        writer.Write(DeviceManager.Instance.RenderRect.X);
                        writer.Write(DeviceManager.Instance.RenderRect.Y);
                        writer.Write(DeviceManager.Instance.RenderRect.Width);
                        writer.Write(DeviceManager.Instance.RenderRect.Height);
                    }
                });
            }
            catch (Exception)
            {
                // The method returns nothing, so callers cannot tell that the save failed; the
                // user learns of it only through this sound and dialog.
                SoundManager.Instance.PlaySound("error");

                TaskletDialog dialog = new TaskletDialog("Error While Saving");
                dialog.YOffset = 70;
                TaskletManager.Instance.AddTasklet(dialog);
            }
        }

        // deserialize all gameobjects
        public bool DeserializePersistent()
        {
            try
            {
                // The default when there is no version.dat, so a save without that file counts as
                // version 1.
                existingSaveVersion = 1;

                //// save version
                if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "version.dat"))
                    StorageDeviceManager.Instance.SaveDevice.Load("Loot Grinder Save", "version.dat", stream =>
                    {
                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            // With the single Int32 that SerializePersistent writes, the loop body
                            // runs once; an empty file leaves the version at 1.
                            while (reader.BaseStream.Position < reader.BaseStream.Length)
                            {
                                existingSaveVersion = reader.ReadInt32();
                            }
                        }
                    });

                // actor factory
                if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "actors.dat"))
                    StorageDeviceManager.Instance.SaveDevice.Load("Loot Grinder Save", "actors.dat", stream =>
                    {
                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            while (reader.BaseStream.Position < reader.BaseStream.Length)
                            {
                                // Called repeatedly until the stream is used up, so each call must
                                // read exactly one complete record or the next call starts out of
                                // step.
                                ActorFactory.Instance.Read(reader);
                            }
                        }
                    });

                //// player
                if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "player.dat"))
                    StorageDeviceManager.Instance.SaveDevice.Load("Loot Grinder Save", "player.dat", stream =>
                    {
                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            while (reader.BaseStream.Position < reader.BaseStream.Length)
                            {
                                // Gold is restored by passing the difference to ChangeGold: with
                                // 50 held and 120 saved it calls ChangeGold(70), which leaves 120.
                                Player.Instance.ChangeGold(reader.ReadInt32() - Player.Instance.Gold);
                                Player.Instance.LootChance = reader.ReadInt32();
                                Player.Instance.Sound = reader.ReadBoolean();
                                // An unknown name makes Enum.Parse throw; the catch below then
                                // deletes the save files and the method returns false.
                                Player.Instance.Formation = (FormationPositions)Enum.Parse(typeof(FormationPositions), reader.ReadString(), true);
                                Player.Instance.FieldCounter = reader.ReadInt16();
                                Player.Instance.FieldLevel = reader.ReadInt16();
                                Player.Instance.MountainCounter = reader.ReadInt16();
                                Player.Instance.MountainLevel = reader.ReadInt16();
                                Player.Instance.ForestCounter = reader.ReadInt16();
                                Player.Instance.ForestLevel = reader.ReadInt16();
                                Player.Instance.DesertCounter = reader.ReadInt16();
                                Player.Instance.DesertLevel = reader.ReadInt16();
                            }
                        }
                    });

                //// player.Inventory
                if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "inventory.dat"))
                    StorageDeviceManager.Instance.SaveDevice.Load("Loot Grinder Save", "inventory.dat", stream =>
                    {
                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            // The three lists are cleared first so that the saved entries replace
                            // the current ones instead of adding to them; an empty file leaves all
                            // three lists empty.
                            Player.Instance.Inventory.Items.Clear();
                            Player.Instance.Inventory.Spells.Clear();
                            Player.Instance.Inventory.Jobs.Clear();
                            while (reader.BaseStream.Position < reader.BaseStream.Length)
                            {
                                Player.Instance.Inventory.Read(reader);
                            }
                        }
                    });

                //// player.Heroes
                if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "heroes.dat"))
                    StorageDeviceManager.Instance.SaveDevice.Load("Loot Grinder Save", "heroes.dat", stream =>
                    {
                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            // Each pass of the outer loop reads all four heroes again over the
                            // same objects; a file that ends partway through a group throws
                            // EndOfStreamException and sends control to the catch.
                            while (reader.BaseStream.Position < reader.BaseStream.Length)
                            {
                                for (int i = 0; i < 4; i++)
                                {
                                    Player.Instance.Heroes[i].Read(reader);
                                }
                            }
                        }
                    });

                //// settings
                if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "settings.dat"))
                    StorageDeviceManager.Instance.SaveDevice.Load("Loot Grinder Save", "settings.dat", stream =>
                    {
                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            while (reader.BaseStream.Position < reader.BaseStream.Length)
                            {
                                // C# evaluates arguments left to right, so the four reads fill X,
                                // Y, Width and Height in the order they were written.
                                DeviceManager.Instance.RenderRect = new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
                            }
                        }
                    });

                // Reached when every file that exists has loaded; a missing file is skipped and
                // the values it would have restored are left as they were.
                return true;
            }
            catch (Exception)
            {

                // On any read failure, the version, actors, player, inventory and heroes files are
                // deleted, so the next launch starts without them.
                if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "version.dat"))
                    StorageDeviceManager.Instance.SaveDevice.Delete("Loot Grinder Save", "version.dat");
                if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "actors.dat"))
                    StorageDeviceManager.Instance.SaveDevice.Delete("Loot Grinder Save", "actors.dat");
                if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "player.dat"))
                    StorageDeviceManager.Instance.SaveDevice.Delete("Loot Grinder Save", "player.dat");
                if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "inventory.dat"))
                    StorageDeviceManager.Instance.SaveDevice.Delete("Loot Grinder Save", "inventory.dat");
                if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "heroes.dat"))
                    StorageDeviceManager.Instance.SaveDevice.Delete("Loot Grinder Save", "heroes.dat");
            }
            // Reached only after the catch block has run.
            return false;
        }

        // deserialize the saved heroes and settings
        public bool DeserializePersistentBasic()
        {
            // Without heroes.dat nothing is loaded and the method returns false, leaving
            // existingSaveVersion as it was.
            if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "heroes.dat"))
            {
                try
                {
                    existingSaveVersion = 1;

                    //// save version
                    if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "version.dat"))
                        StorageDeviceManager.Instance.SaveDevice.Load("Loot Grinder Save", "version.dat", stream =>
                        {
                            using (BinaryReader reader = new BinaryReader(stream))
                            {
                                while (reader.BaseStream.Position < reader.BaseStream.Length)
                                {
                                    existingSaveVersion = reader.ReadInt32();
                                }
                            }
                        });

                    //// player.Heroes
                    StorageDeviceManager.Instance.SaveDevice.Load("Loot Grinder Save", "heroes.dat", stream =>
                    {
                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            while (reader.BaseStream.Position < reader.BaseStream.Length)
                            {
                                for (int i = 0; i < 4; i++)
                                {
                                    // Each slot index i is passed to CreateHero, and the hero's
                                    // saved state is then read over the new actor.
                                    HeroActor hero = ActorFactory.Instance.CreateHero(Vector2.Zero, i, "");
                                    hero.Read(reader);

                                    // The heroes go into the LoadedHeroes list of the current
                                    // screen only when it is a MainScreen or a TitleScreen; on any
                                    // other screen they are read and then dropped.
                                    if (UIManager.Instance.CurrentScreen is MainScreen)
                                        (UIManager.Instance.CurrentScreen as MainScreen).LoadedHeroes.Add(hero);
                                    else if (UIManager.Instance.CurrentScreen is TitleScreen)
                                        (UIManager.Instance.CurrentScreen as TitleScreen).LoadedHeroes.Add(hero);
                                }
                            }
                        }
                    });

                    //// settings
                    if (DeviceManager.Instance.RenderRect == Rectangle.Empty && StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "settings.dat"))
                        StorageDeviceManager.Instance.SaveDevice.Load("Loot Grinder Save", "settings.dat", stream =>
                        {
                            using (BinaryReader reader = new BinaryReader(stream))
                            {
                                while (reader.BaseStream.Position < reader.BaseStream.Length)
                                {
                                    DeviceManager.Instance.RenderRect = new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
                                }
                            }
                        });

                    // Returns true once the heroes have been read, even if version.dat or
                    // settings.dat was skipped.
                    return true;
                }
                catch (Exception)
                {
                    // Deletes the same files as the full load's failure path, so a save that
                    // breaks here is also gone for DeserializePersistent.
                    if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "version.dat"))
                        StorageDeviceManager.Instance.SaveDevice.Delete("Loot Grinder Save", "version.dat");
                    if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "actors.dat"))
                        StorageDeviceManager.Instance.SaveDevice.Delete("Loot Grinder Save", "actors.dat");
                    if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "player.dat"))
                        StorageDeviceManager.Instance.SaveDevice.Delete("Loot Grinder Save", "player.dat");
                    if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "inventory.dat"))
                        StorageDeviceManager.Instance.SaveDevice.Delete("Loot Grinder Save", "inventory.dat");
                    if (StorageDeviceManager.Instance.SaveDevice.FileExists("Loot Grinder Save", "heroes.dat"))
                        StorageDeviceManager.Instance.SaveDevice.Delete("Loot Grinder Save", "heroes.dat");
                }
            }

            // Returned both when heroes.dat is missing and after a read failure.
            return false;
        }

        // handle events
        private void HandleEvents(Event evt)
        {
            switch (evt.EventType)
            {
                case EventType.KILLSWITCH:
                    // Set through the property; it stays set after this handler returns.
                    KillSwitch = true;
                    break;

                case EventType.GAME_STATE_PAUSE:
                    // These two cases share the paused flag with SerializeTransient and
                    // DeserializeTransient, so whichever writes last decides whether tasklets and
                    // battles run.
                    paused = true;
                    break;
                case EventType.GAME_STATE_UNPAUSE:
                    paused = false;
                    break;
                case EventType.GAME_STATE_EXIT:
                    HandleExit();
                    break;

                default:
                    // Only the four event types registered in the constructor are expected here;
                    // any other type that is routed to this listener throws.
                    throw new NotImplementedException("LogicCore cannot handle this event: " + evt.EventType);
            }
        }

        // handle exit
        private void HandleExit()
        {

        }
    }
}
