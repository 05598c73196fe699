/*
 * Plain data holder for an item's name, description, buy and sell prices and a Rectangle frame,
 * with no behaviour of its own.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Tasklets.Tasks;
using LootGrinder.Logic.Monsters;
using Microsoft.Xna.Framework.GamerServices;
using LootGrinder.Logic;
using LootGrinder.Logic.Spells;

namespace LootGrinder.Logic.Items
{
    public class Item
    {
        public String Name {get; set;}
        public String Description {get; set;}
        public int BuyPrice {get; set;}
        /// <summary>
        /// Unlike BuyPrice, this is virtual, so a subclass can override how the sell price is
        /// stored or derived.
        /// </summary>
        public virtual int SellPrice {get; set;}
        public Rectangle TextureFrame { get; set; }
    }
}
