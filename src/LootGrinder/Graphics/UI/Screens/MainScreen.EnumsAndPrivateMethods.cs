/*
 * Holds the cursor and screen enums for MainScreen's menus and the private helpers its other parts
 * call: picking a random hero animation, drawing an item icon from
 * UIManager.Instance.GeneralTexture, rebuilding the equippable item list and disposing temporary
 * heroes. The helpers share the fields selectedHero, selectedCategory, selectedItem, currentItems
 * and loadedHeroes, so SetItemList depends on selectedHero and selectedCategory being set first.
 * Icons are 33 by 33 cells, with weapons on the row at y 421 and armor on the row at y 454.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LootGrinder.Logic;
using LootGrinder.Graphics.Animations;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Items;
using static LootGrinder.Logic.Items.Inventory;
using LootGrinder.Utility;
using LootGrinder.Logic.Jobs;
using LootGrinder.Graphics.Animations.Effects;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Tasklets.Tasks;

namespace LootGrinder.Graphics.UI.Screens
{
    public partial class MainScreen : Screen
    {
        /// <summary>
        /// Main menu entries in order 0 to 5; UNKNOWN (-1) lies outside that range.
        /// </summary>
        private enum CursorIDMain : int
        {
            UNKNOWN = -1,
            GRIND = 0,
            INN = 1,
            SHOP = 2,
            ITEMS = 3,
            PARTY = 4,
            SAVE = 5
        }

        /// <summary>
        /// Positions 0 to 3 are the four character entries, and 4 and 5 are the two formation
        /// entries.
        /// </summary>
        private enum CursorIDParty : int
        {
            UNKNOWN = -1,
            CHAR_1 = 0,
            CHAR_2 = 1,
            CHAR_3 = 2,
            CHAR_4 = 3,
            FORMATION_A = 4,
            FORMATION_B = 5
        }

        private enum CursorIDInfo : int
        {
            UNKNOWN = -1,
            CLASS = 0,
            ABILITY = 1,
            EQUIP = 2,
            MAGIC = 3
        }

        private enum CursorIDGrind : int
        {
            UNKNOWN = -1,
            FIELD = 0,
            MOUNTAIN = 1,
            FOREST = 2,
            DESERT = 3,
            DUNGEON = 4,
            CAVE = 5,
            TOWER = 6,
            TOMB=7
        }

        private enum CursorIDShop : int
        {
            UNKNOWN = -1,
            WEAPONS = 0, 
            ARMOR = 1,
            ITEMS = 2,
            MAGIC = 3
        }

        /// <summary>
        /// NONE is -1 here, while SubSubScreen uses 0 for NONE, so raw values of the two enums do
        /// not line up.
        /// </summary>
        public enum SubScreen : int
        {
            NONE = -1,
            BLANK=0,
            MAIN = 1,
            GRIND = 2,
            INN = 3,
            SHOP = 4,
            ITEMS = 5,
            PARTY = 6,
            INFO = 7,
            SAVE = 8,
            QUIT = 9,
            TRIAL=10
        }

        public enum SubSubScreen : int 
        {
            NONE = 0,
            SHOP_WEAPONS = 1,
            SHOP_ARMOR = 2,
            SHOP_ITEMS = 3,
            SHOP_MAGIC = 4,
            PARTY_USE = 5,
            INFO_ABILITY = 6,
            INFO_EQUIP = 7,
            INFO_JOB = 8,
            INFO_MAGIC = 9,
            SAVE_CONFIRM = 10
        }

        #region Private Methods
        /// <summary>
        /// UtilityMath.RandomInt(0, 10) picks the case: 0 to 3 map to specific animations and any
        /// other value falls through to NORMAL.
        /// </summary>
        private Animation GetRandomHeroAnimation()
        {
            Animation anim;
            int rand = UtilityMath.RandomInt(0, 10);
            Animation.AnimationHelper helper = new Animation.AnimationHelper();

            switch (rand)
            {
                case 0: anim = new Animation(AnimationType.READY, helper); break;
                case 1: anim = new Animation(AnimationType.MAGIC_READY, helper); break;
                // Repeater is set on the helper before it is passed to the Animation constructor,
                // and only for VICTORY and MOVE_FORWARD.
                case 2: helper.Repeater = true;
                    anim = new Animation(AnimationType.VICTORY, helper); break;
                case 3: helper.Repeater = true;
                    anim = new Animation(AnimationType.MOVE_FORWARD, helper); break;
                default: anim = new Animation(AnimationType.NORMAL, helper); break;
            }

            return anim;
        }

        private void DrawItemTexture(ref SpriteBatch spriteBatch, Item item,
            Vector2 position, Color alpha)
        {
            Rectangle textureRect;
            // Nothing is drawn for a null item or for one named "empty" in any letter case.
            if (item == null || item.Name.ToLower() == "empty")
                return;

            // A weapon or armor category with no icon yields Rectangle.Empty, and the method
            // returns without drawing.
            if (item is Weapon)
            {
                Weapon.WeaponType wt = ((Weapon)item).WeaponCat;
                textureRect = GetWeaponItemTexture(wt);
                if (textureRect == Rectangle.Empty)
                    return;
            }
            else if (item is Armor)
            {
                Armor.ArmorType type = ((Armor)item).ArmorCat;
                textureRect = GetArmorItemTexture(type);
                if (textureRect == Rectangle.Empty)
                    return;
            }
            else
            {
                // Every item that is neither weapon nor armor uses this one cell at x 132 on the
                // weapon row.
                textureRect = new Rectangle(132, 421, 33, 33);
            }

            // alpha is the tint color, so its alpha channel fades the icon.
            spriteBatch.Draw(UIManager.Instance.GeneralTexture, position, textureRect, alpha);
        }

        /// <summary>
        /// SWORD is at x 0, DAGGER at 33, STAFF at 66 and ROD at 99 on the y 421 row; any other
        /// type returns Rectangle.Empty.
        /// </summary>
        private Rectangle GetWeaponItemTexture(Weapon.WeaponType weaponType)
        {
            switch (weaponType)
            {
                case Weapon.WeaponType.DAGGER:
                    return new Rectangle(33, 421, 33, 33);
                case Weapon.WeaponType.ROD:
                    return new Rectangle(99, 421, 33, 33);
                case Weapon.WeaponType.STAFF:
                    return new Rectangle(66, 421, 33, 33);
                case Weapon.WeaponType.SWORD:
                    return new Rectangle(0, 421, 33, 33);
            }

            return Rectangle.Empty;
        }

        /// <summary>
        /// Armor cells step by 33 along the y 454 row, from LIGHT_BODY at x 0 to ACCESSORY at x
        /// 231; any other type returns Rectangle.Empty.
        /// </summary>
        private Rectangle GetArmorItemTexture(Armor.ArmorType armorType)
        {
            switch (armorType)
            {
                case Armor.ArmorType.ACCESSORY:
                    return new Rectangle(231, 454, 33, 33);
                case Armor.ArmorType.LIGHT_BODY:
                    return new Rectangle(0, 454, 33, 33);
                case Armor.ArmorType.MEDIUM_BODY:
                    return new Rectangle(33, 454, 33, 33);
                case Armor.ArmorType.HEAVY_BODY:
                    return new Rectangle(66, 454, 33, 33);
                case Armor.ArmorType.LIGHT_HEADGEAR:
                    return new Rectangle(99, 454, 33, 33);
                case Armor.ArmorType.MEDIUM_HEADGEAR:
                    return new Rectangle(132, 454, 33, 33);
                case Armor.ArmorType.HEAVY_HEADGEAR:
                    return new Rectangle(165, 454, 33, 33);
                case Armor.ArmorType.SHIELD:
                    return new Rectangle(198, 454, 33, 33);
            }

            return Rectangle.Empty;
        }

        /// <summary>
        /// With no hero selected (-1), it returns before touching selectedItem or currentItems.
        /// </summary>
        private void SetItemList()
        {
            if (selectedHero == -1)
                return;
            // This is reset first so an old index cannot point into the rebuilt list.
            selectedItem = -1;

            HeroActor hero = Player.Instance.Heroes[selectedHero];

            string category = "";
            // Categories 0 to 4 map to righthand, lefthand, headgear, body and accessory; for
            // example, selectedCategory 2 asks the inventory for headgear.
            switch (selectedCategory)
            {
                case 0: category = "righthand"; break;
                case 1: category = "lefthand"; break;
                case 2: category = "headgear"; break;
                case 3: category = "body"; break;
                case 4: category = "accessory"; break;
            }

            currentItems = Player.Instance.Inventory.GetEquippableItems(hero, category);

            currentItems.Sort(new ItemTypes.PriceHighToLowComparer());
        }

        private void CleanUpTempHeroes()
        {
            // Each hero is disposed through ActorFactory, then the list is cleared so a second
            // call disposes nothing.
            foreach (var h in loadedHeroes)
            {
                ActorFactory.Instance.DisposeActor(h);
            }
            loadedHeroes.Clear();
        }

        private void ShowAdvert()
        {
        }

        private void HideAdvert()
        {
        }

        #endregion
    }
}
