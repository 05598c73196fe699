/*
 * Holds the single party-wide game state: four heroes, the shared inventory and gold, formation, a
 * loot counter, and per-area counters and levels. The static field builds Player.Instance eagerly.
 * Initialize must then run to create the content manager and heroes, and FirstTimer equips a
 * starting kit, which needs ItemTypes.Initialize done first. ItemTypes reads Heroes and Inventory
 * to stock stores and changes LootChance when it generates loot.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Events;
using LootGrinder.Utility;
using LootGrinder.Logic.Jobs;
using LootGrinder.Logic.Audio;

namespace LootGrinder.Logic
{
    public sealed class Player
    {
        /// <summary>
        /// The upper bound that ChangeGold clamps to.
        /// </summary>
        public const int MAX_GOLD = 999999999;

        /// <summary>
        /// Created when the class is first used. The private constructor keeps it the only
        /// instance.
        /// </summary>
        private static readonly Player instance = new Player();

        private ContentManager content;
        private int gold; //Gold Shared Party Wide
        private Inventory inventory = new Inventory();
        private List<HeroActor> heroes = new List<HeroActor>(4);

        public static Player Instance { get { return instance; } }
        public ContentManager Content { get { return content; } }

        public FormationPositions Formation { get; set; }

        /// <summary>
        /// Read-only from outside: gold changes only through ChangeGold, which keeps it between 0
        /// and MAX_GOLD.
        /// </summary>
        public int Gold { get { return gold; } }

        public short FieldCounter { get; set; }
        public short FieldLevel { get; set; }
        public short MountainCounter { get; set; }
        public short MountainLevel { get; set; }
        public short ForestCounter { get; set; }
        public short ForestLevel { get; set; }
        public short DesertCounter { get; set; }
        public short DesertLevel { get; set; }

        /// <summary>
        /// ItemTypes.GenerateLoot raises this by one per call and resets it to 0 when that call
        /// drops an item.
        /// </summary>
        public int LootChance { get; set; }
        /// <summary>
        /// Passes straight through to SoundManager.Instance.Enabled, and Player keeps no copy.
        /// </summary>
        public bool Sound { get { return SoundManager.Instance.Enabled; } set { SoundManager.Instance.Enabled = value; } }

        public Inventory Inventory { get { return inventory; } }
        public List<HeroActor> Heroes { get { return heroes; } }

        private Player()
        {
            EventListener listener = new EventListener(HandleEvents);
        }

        //Until a native content manager service is added
        public void Initialize()
        {
            // A separate ContentManager that shares the device manager's service provider and is
            // rooted at "Content".
            this.content = new ContentManager(DeviceManager.Instance.Content.ServiceProvider);
            this.content.RootDirectory = "Content";

            // Adds heroes 0 to 3. FirstTimer indexes all four, and store pricing divides level
            // sums by 4. Calling Initialize again would append four more.
            this.heroes.Add(ActorFactory.Instance.CreateHero(Vector2.Zero, 0, "P1"));
            this.heroes.Add(ActorFactory.Instance.CreateHero(Vector2.Zero, 1, "P2"));
            this.heroes.Add(ActorFactory.Instance.CreateHero(Vector2.Zero, 2, "P3"));
            this.heroes.Add(ActorFactory.Instance.CreateHero(Vector2.Zero, 3, "P4"));
        }

        /// <summary>
        /// Needs Initialize and ItemTypes.Initialize first, since it indexes heroes 0 to 3 and
        /// looks up items by name. Each "as Armor" cast gives null if the name resolves to an item
        /// that is not armor. The party starts with 5 small potions.
        /// </summary>
        public void FirstTimer()
        {
            Formation = FormationPositions.BACK;

            this.heroes[0].GetEquipment().EquipHand(ItemTypes.GetItem("staff"), true);
            this.heroes[0].GetEquipment().EquipArmor(ItemTypes.GetItem("cloak") as Armor);

            this.heroes[1].GetEquipment().EquipHand(ItemTypes.GetItem("gladius"), false);
            this.heroes[1].GetEquipment().EquipArmor(ItemTypes.GetItem("cloak") as Armor);

            
            this.heroes[2].GetEquipment().EquipHand(ItemTypes.GetItem("shiv"), true);
            this.heroes[2].GetEquipment().EquipArmor(ItemTypes.GetItem("cloak") as Armor);

            this.heroes[3].GetEquipment().EquipHand(ItemTypes.GetItem("rod"), true);
            this.heroes[3].GetEquipment().EquipArmor(ItemTypes.GetItem("cloak") as Armor);

            this.inventory.AddItem(ItemTypes.GetConsumable("small potion"), 5);
        }

        /// <summary>
        /// Clamps the result: gold 999999990 plus 20 gives 999999999, and gold 50 minus 80 gives 0.
        /// </summary>
        public void ChangeGold(int delta)
        {
            if(this.gold+delta > Player.MAX_GOLD)
            {
                this.gold = Player.MAX_GOLD;
            }
            else
            if (this.gold + delta < 0)
            {
                this.gold = 0;
            }
            else
            {
                this.gold += delta;
            }
        }

        private void HandleEvents(Event evt)
        {
            throw new NotImplementedException("Player cannot handle this event: " + evt.EventType);
        }
    }
}
