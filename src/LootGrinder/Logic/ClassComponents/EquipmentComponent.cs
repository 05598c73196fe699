/*
 * Keeps what an actor has in five slots (right hand, left hand, headgear, body, accessory), a
 * running total of armor weight, and the equipment stat bonuses it pushes onto the owner's hero
 * attributes. Equip methods first call the matching unequip method, which sends the old item to
 * the player's inventory, subtracts its armor weight and removes its starting status. They then
 * store the new item, add its weight and call CalculateStatBonuses. AutoEquip empties every slot
 * and refills each from inventory with the highest-scoring candidate. Write and Read store the
 * weight and five item names in one fixed order, and the query methods combine defense, evasion
 * and elemental traits across all slots.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Jobs;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.Jobs.Abilities;
using Microsoft.Xna.Framework;

namespace LootGrinder.Logic.ClassComponents
{
    public class EquipmentComponent : ClassComponent
    {
        /// <summary>
        /// Sum of the Weight of equipped Armor only; weapons put in a hand add nothing. Write saves
        /// it and Read restores it as stored, without recomputing it from the slots.
        /// </summary>
        private int totalWeight;
        /// <summary>
        /// A hand holds either a Weapon or an Armor (a shield). The constructor and UnEquipHand
        /// fill it with the item named "empty" rather than null, but Read leaves it null when
        /// "none" was stored.
        /// </summary>
        private Item rightHand;
        private Item leftHand;
        /// <summary>
        /// For headGear, body and accessory, null means the slot is empty.
        /// </summary>
        private Armor headGear;
        private Armor body;
        private Armor accessory;
        
        #region Properties
        /// <summary>
        /// Tag the component system uses to identify this component as the equipment one.
        /// </summary>
        public override ComponentType ComponentType
        {
            get
            {
                return ComponentType.EQUIPMENT;
            }
        }

        public int TotalWeight
        {
            get { return totalWeight; }
        }

        public Item RightHand
        {
            get { return rightHand; }
        }

        public Item LeftHand
        {
            get { return leftHand; }
        }

        public Item HeadGear
        {
            get { return headGear; }
        }

        public Item Body
        {
            get { return body; }
        }

        public Item Accessory
        {
            get { return accessory; }
        }

        /// <summary>
        /// Set from outside this class and added only in GetToEvade, before the 100 cap. Write does
        /// not save it.
        /// </summary>
        public short EvadeAbilityBonus
        {
            get;
            set;
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Hands start holding the "empty" item, while the three armor slots start null.
        /// </summary>
        public EquipmentComponent(Actor owner)
            : base(owner)
        {
            this.leftHand = ItemTypes.GetItem("empty");
            this.rightHand = ItemTypes.GetItem("empty");
        }
        #endregion

        #region Update
        // Method that is called each game tick
        public override void Update(GameTime gameTime)
        {
        }
        #endregion

        #region Read/Write
        /// <summary>
        /// Layout is an Int32 weight followed by five strings in the order right hand, left hand,
        /// headgear, body, accessory; Read must consume them in that same order. A null slot is
        /// written as "none". A hand holding the "empty" item is not null, so that item's own name
        /// is written and looked up again on load.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(this.totalWeight);
            if(this.rightHand != null)
            {
                writer.Write(this.rightHand.Name);
            }
            else
            {
                writer.Write("none");
            }
            if (this.leftHand != null)
            {
                writer.Write(this.leftHand.Name);
            }
            else
            {
                writer.Write("none");
            }
            if (this.headGear != null)
            {
                writer.Write(this.headGear.Name);
            }
            else
            {
                writer.Write("none");
            }
            if (this.body != null)
            {
                writer.Write(this.body.Name);
            }
            else
            {
                writer.Write("none");
            }
            if (this.accessory != null)
            {
                writer.Write(this.accessory.Name);
            }
            else
            {
                writer.Write("none");
            }
        }

        /// <summary>
        /// All slots are cleared first so a slot whose stored name is "none" ends up null instead
        /// of keeping its old item. Neither stat bonuses nor starting statuses are recalculated
        /// here.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            totalWeight = reader.ReadInt32();
            this.rightHand = this.leftHand = null;
            this.headGear = this.body = this.accessory = null;

            String toRead = reader.ReadString();
            if (toRead != "none" )
            {
                this.rightHand = ItemTypes.GetItem(toRead);
            }
            toRead = reader.ReadString();
            if (toRead != "none")
            {
                this.leftHand = ItemTypes.GetItem(toRead);
            }
            toRead = reader.ReadString();
            if (toRead != "none")
            {
                // The "as Armor" cast leaves the slot null when the stored name resolves to an
                // item that is not Armor; body and accessory below behave the same way.
                this.headGear = ItemTypes.GetItem(toRead) as Armor;
            }
            toRead = reader.ReadString();
            if (toRead != "none")
            {
                this.body = ItemTypes.GetItem(toRead) as Armor;
            }
            toRead = reader.ReadString();
            if (toRead != "none")
            {
                this.accessory = ItemTypes.GetItem(toRead) as Armor;
            }
        }
        #endregion

        #region Equipping
        /// <summary>
        /// Accepts any non-null item except Armor whose category is not SHIELD, so weapons and
        /// shields are the only things allowed in a hand. The item is not taken out of the
        /// inventory here; AutoEquip removes it after calling this, and other callers must do the
        /// same.
        /// </summary>
        public void EquipHand(Item item, bool rightHanded)
        {
            if (item == null || (item is Armor && ((Armor)item).ArmorCat != Armor.ArmorType.SHIELD))
            {
                throw new NotSupportedException("Cannot Equip as Weapon " + (item == null ? "NULL" : item.Name ?? ""));
            }
            if (rightHanded)
            {
                // Unequipping first returns the current item to inventory and subtracts its
                // weight, so adding the new item's weight below does not double count.
                this.UnEquipHand(true);
                if (item is Armor && ((Armor)item).ArmorCat == Armor.ArmorType.EMPTY)
                {
                    rightHand = ItemTypes.GetItem("empty");
                }
                else
                {
                    this.rightHand = item;

                    // Only a shield adds weight; a weapon leaves totalWeight unchanged.
                    if (item is Armor)
                        totalWeight += ((Armor)item).Weight;
                }
            }
            else
            {
                this.UnEquipHand(false);
                if (item is Armor && ((Armor)item).ArmorCat == Armor.ArmorType.EMPTY)
                {
                    leftHand = ItemTypes.GetItem("empty");
                }
                else
                {
                    this.leftHand = item;

                    if (item is Armor)
                        totalWeight += ((Armor)item).Weight;
                }
            }
            // Unlike EquipArmor, starting statuses are not applied here, only the stat bonuses are
            // recomputed.
            this.CalculateStatBonuses();
        }
        /// <summary>
        /// Picks the slot from the armor category: the three headgear categories, the three body
        /// categories, or ACCESSORY. A shield must go through EquipHand, and any other category
        /// throws NotImplementedException after the old slot is left untouched. As with EquipHand,
        /// the caller removes the item from inventory.
        /// </summary>
        public void EquipArmor(Armor armor)
        {
            if (armor == null || armor.ArmorCat == Armor.ArmorType.SHIELD)
            {
                throw new NotSupportedException("Cannot Equip Shield as Armor use EquipHand " + (armor == null ? "NULL" : armor.Name ?? ""));
            }
            if (armor.ArmorCat == Armor.ArmorType.LIGHT_HEADGEAR
                || armor.ArmorCat == Armor.ArmorType.MEDIUM_HEADGEAR
                || armor.ArmorCat == Armor.ArmorType.HEAVY_HEADGEAR)
            {
                // Old headgear goes back to inventory and loses its weight and starting status
                // before the new piece is stored.
                this.UnEquipHead();
                if (armor.ArmorCat == Armor.ArmorType.EMPTY)
                {
                    this.headGear = null;
                }
                else
                {
                    this.headGear = armor;
                    totalWeight += armor.Weight;
                }
            }
            else if (armor.ArmorCat == Armor.ArmorType.LIGHT_BODY
                || armor.ArmorCat == Armor.ArmorType.MEDIUM_BODY
                || armor.ArmorCat == Armor.ArmorType.HEAVY_BODY)
            {
                this.UnEquipBody();
                if (armor.ArmorCat == Armor.ArmorType.EMPTY)
                {
                    this.body = null;
                }
                else
                {
                    this.body = armor;
                    totalWeight += armor.Weight;
                }
            }
            else if (armor.ArmorCat == Armor.ArmorType.ACCESSORY)
            {
                this.UnEquipAccessory();
                if (armor.ArmorCat == Armor.ArmorType.EMPTY)
                {
                    this.accessory = null;
                }
                else
                {
                    this.accessory = armor;
                    totalWeight += armor.Weight;
                }
            }
            else
            {
                throw new NotImplementedException("Don't know how to handle in EquipArmor " + armor.Name);
            }
            this.CalculateStatBonuses();
            // Reapplies the starting status of every equipped armor piece, not only the new one,
            // after the stat bonuses are refreshed.
            this.InflictStartingStatuses();
        }

        /// <summary>
        /// Stats are not recalculated here; EquipHand, EquipArmor and AutoEquip do that after
        /// calling the unequip methods. Returned items always go to the single Player.Instance
        /// inventory, whatever actor owns this component.
        /// </summary>
        public void UnEquipHand(bool rightHanded)
        {
            if (rightHanded)
            {
                if (this.rightHand != null)
                {
                    // A weapon goes back to inventory unless its category is EMPTY, which keeps
                    // the "empty" placeholder out of the inventory.
                    if (this.rightHand is Weapon && ((Weapon)this.rightHand).WeaponCat != Weapon.WeaponType.EMPTY)
                    {
                        Player.Instance.Inventory.AddItem(this.rightHand);
                    }
                    // A shield is returned, its weight subtracted and its starting status removed
                    // from the owner, mirroring what equipping added.
                    if (this.rightHand is Armor && ((Armor)this.rightHand).ArmorCat != Armor.ArmorType.EMPTY)
                    {
                        this.totalWeight -= ((Armor)this.rightHand).Weight;
                        Player.Instance.Inventory.AddItem(this.rightHand);

                        if ((this.rightHand as Armor).InitialStatus != StatusType.NONE)
                        {
                            this.owner.GetStatus().RemoveStatus((this.rightHand as Armor).InitialStatus);
                        }
                    }
                }
                // The hand is reset to the "empty" item even when it was null, so after this call
                // a hand is never null.
                this.rightHand = ItemTypes.GetItem("empty");
            }
            else
            {
                if (this.leftHand != null)
                {
                    if (this.leftHand is Weapon && ((Weapon)this.leftHand).WeaponCat != Weapon.WeaponType.EMPTY)
                    {
                        Player.Instance.Inventory.AddItem(this.leftHand);
                    }
                    if (this.leftHand is Armor && ((Armor)this.leftHand).ArmorCat != Armor.ArmorType.EMPTY)
                    {
                        this.totalWeight -= ((Armor)this.leftHand).Weight;
                        Player.Instance.Inventory.AddItem(this.leftHand);

                        if ((this.leftHand as Armor).InitialStatus != StatusType.NONE)
                        {
                            this.owner.GetStatus().RemoveStatus((this.leftHand as Armor).InitialStatus);
                        }
                    }
                }
                this.leftHand = ItemTypes.GetItem("empty");
            }
        }

        /// <summary>
        /// Returns the headgear to inventory, subtracts its weight and removes its starting status;
        /// an already null slot just stays null.
        /// </summary>
        public void UnEquipHead()
        {
            if (this.headGear != null)
            {
                Player.Instance.Inventory.AddItem(this.headGear);
                this.totalWeight -= this.headGear.Weight;

                if (this.headGear.InitialStatus != StatusType.NONE)
                {
                    this.owner.GetStatus().RemoveStatus(this.headGear.InitialStatus);
                }
            }
            this.headGear = null;
        }

        /// <summary>
        /// Same steps as UnEquipHead for the body slot.
        /// </summary>
        public void UnEquipBody()
        {
            if (this.body != null)
            {
                Player.Instance.Inventory.AddItem(this.body);
                this.totalWeight -= this.body.Weight;

                if (this.body.InitialStatus != StatusType.NONE)
                {
                    this.owner.GetStatus().RemoveStatus(this.body.InitialStatus);
                }
            }
            this.body = null;
        }

        /// <summary>
        /// Same steps as UnEquipHead for the accessory slot.
        /// </summary>
        public void UnEquipAccessory()
        {
            if (this.accessory != null)
            {
                Player.Instance.Inventory.AddItem(this.accessory);
                this.totalWeight -= this.accessory.Weight;

                if (this.accessory.InitialStatus != StatusType.NONE)
                {
                    this.owner.GetStatus().RemoveStatus(this.accessory.InitialStatus);
                }
            }
            this.accessory = null;
        }

        /// <summary>
        /// Every slot is emptied first so that currently worn items are back in the inventory and
        /// compete with everything else. Each slot is then filled from a fresh GetEquippableItems
        /// query, and each chosen item is removed from inventory after equipping because the equip
        /// methods do not remove it. A later query therefore cannot offer an item already equipped.
        /// </summary>
        public void AutoEquip()
        {
            this.UnEquipHand(true);
            this.UnEquipHand(false);
            this.UnEquipHead();
            this.UnEquipBody();
            this.UnEquipAccessory();
            
            // One "righthand" query supplies both the weapon and the shield candidates.
            List<Item> toEquipList = Player.Instance.Inventory.GetEquippableItems(this.owner as HeroActor, "righthand");
            Weapon bestWeapon = null;
            Armor shield = null;
            foreach (Item candidate in toEquipList)
            {
                if (candidate is Weapon)
                {
                    // Highest Attack wins and the strict comparison keeps the earliest on a tie:
                    // with Attacks 12, 15, 15 the first 15 is chosen.
                    if (bestWeapon == null || ((Weapon)candidate).Attack > bestWeapon.Attack)
                    {
                        bestWeapon = candidate as Weapon;
                    }
                }
                else if (candidate is Armor)
                {
                    // Any Armor in the "righthand" list is treated as the shield, ranked by
                    // Defense; EquipHand throws if its category is not SHIELD.
                    if (shield == null || ((Armor)candidate).Defense > shield.Defense)
                    {
                        shield = candidate as Armor;
                    }
                }
            }
            if (bestWeapon != null)
            {
                // The weapon always goes to the right hand and the shield to the left.
                this.EquipHand(bestWeapon, true);
                Player.Instance.Inventory.RemoveItem(bestWeapon);
            }
            if (shield != null)
            {
                this.EquipHand(shield, false);
                Player.Instance.Inventory.RemoveItem(shield);
            }
            toEquipList = Player.Instance.Inventory.GetEquippableItems(this.owner as HeroActor, "headgear");
            Armor headGear = null;
            foreach (Item candidate in toEquipList)
            {
                if (candidate is Armor)
                {
                    // Headgear, body and accessory are each ranked only by Defense, again keeping
                    // the first on a tie.
                    if (headGear == null || ((Armor)candidate).Defense > headGear.Defense)
                    {
                        headGear = candidate as Armor;
                    }
                }
            }
            if (headGear != null)
            {
                this.EquipArmor(headGear);
                Player.Instance.Inventory.RemoveItem(headGear);
            }

            toEquipList = Player.Instance.Inventory.GetEquippableItems(this.owner as HeroActor, "body");
            Armor body = null;
            foreach (Item candidate in toEquipList)
            {
                if (candidate is Armor)
                {
                    if (body == null || ((Armor)candidate).Defense > body.Defense)
                    {
                        body = candidate as Armor;
                    }
                }
            }
            if (body != null)
            {
                this.EquipArmor(body);
                Player.Instance.Inventory.RemoveItem(body);
            }

            toEquipList = Player.Instance.Inventory.GetEquippableItems(this.owner as HeroActor, "accessory");
            Armor accessory = null;
            foreach (Item candidate in toEquipList)
            {
                if (candidate is Armor)
                {
                    if (accessory == null || ((Armor)candidate).Defense > accessory.Defense)
                    {
                        accessory = candidate as Armor;
                    }
                }
            }
            if (accessory != null)
            {
                this.EquipArmor(accessory);
                Player.Instance.Inventory.RemoveItem(accessory);
            }
        }
        #endregion

        #region Hands
        /// <summary>
        /// Right wins when it holds a weapon of a non-EMPTY category; otherwise left wins when it
        /// does. With no real weapon in either hand the answer defaults to right. Example: a shield
        /// on the right and a sword on the left gives false.
        /// </summary>
        public bool IsRightHandPrimary()
        {
            if (this.rightHand != null && this.rightHand is Weapon && ((Weapon)this.rightHand).WeaponCat != Weapon.WeaponType.EMPTY)
            {
                return true;
            }
            if (this.leftHand != null && this.leftHand is Weapon && ((Weapon)this.leftHand).WeaponCat != Weapon.WeaponType.EMPTY)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Counts hands holding a weapon of a non-EMPTY category and returns true when the count is
        /// 0 or 2, false only when it is exactly 1.
        /// </summary>
        public bool IsDuelWielding()
        {
            int weaponCount = 0;
            if (this.rightHand != null && this.rightHand is Weapon && ((Weapon)this.rightHand).WeaponCat != Weapon.WeaponType.EMPTY)
            {
                weaponCount++;
            }
            if (this.leftHand != null && this.leftHand is Weapon && ((Weapon)this.leftHand).WeaponCat != Weapon.WeaponType.EMPTY)
            {
                weaponCount++;
            }
            return (weaponCount != 1);
        }

        /// <summary>
        /// True only when the owner has the TWO_HANDED ability and one hand holds a weapon with
        /// DoubleGripOk while the other hand is empty by IsHandEmpty. A shield in the other hand
        /// makes it false. The owner is cast to HeroActor here.
        /// </summary>
        public bool IsTwoHanded()
        {
            if ((this.owner as HeroActor).HasAbility(JobAbilityTypes.TWO_HANDED))
            {
                if ((this.rightHand is Weapon && ((Weapon)this.rightHand).DoubleGripOk && this.IsHandEmpty(false)) ||
                    (this.leftHand is Weapon && ((Weapon)this.leftHand).DoubleGripOk && this.IsHandEmpty(true)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only a null slot or a Weapon of the EMPTY category counts as empty; any Armor, such as a
        /// shield, counts as occupied.
        /// </summary>
        public bool IsHandEmpty(bool right)
        {
            if (right)
            {
                if (this.rightHand == null || (this.rightHand is Weapon && ((Weapon)this.rightHand).WeaponCat == Weapon.WeaponType.EMPTY))
                {
                    return true;
                }
                return false;
            }
            if (this.leftHand == null || (this.leftHand is Weapon && ((Weapon)this.leftHand).WeaponCat == Weapon.WeaponType.EMPTY))
            {
                return true;
            }
            return false;
        }
        #endregion

        // Method to get defense statistic for armor
        public short GetDefense()
        {
            // Adds Defense from the three armor slots plus any hand holding Armor; weapons
            // contribute no defense.
            short answer = 0;
            if (this.headGear != null)
            {
                answer += this.headGear.Defense;
            }
            if (this.body != null)
            {
                answer += this.body.Defense;
            }
            if (this.accessory != null)
            {
                answer += this.accessory.Defense;
            }
            if (this.leftHand is Armor)
            {
                answer += ((Armor)this.leftHand).Defense;
            }
            if (this.rightHand is Armor)
            {
                answer += ((Armor)this.rightHand).Defense;
            }
            return answer;
        }

        // Method to get magic defense statistic for armor
        public short GetMagicDefense()
        {
            // Same summing as GetDefense but over MagicDefense.
            short answer = 0;
            if (this.headGear != null)
            {
                answer += this.headGear.MagicDefense;
            }
            if (this.body != null)
            {
                answer += this.body.MagicDefense;
            }
            if (this.accessory != null)
            {
                answer += this.accessory.MagicDefense;
            }
            if (this.leftHand is Armor)
            {
                answer += ((Armor)this.leftHand).MagicDefense;
            }
            if (this.rightHand is Armor)
            {
                answer += ((Armor)this.rightHand).MagicDefense;
            }
            return answer;
        }

        // method to get evade 
        public byte GetToEvade()
        {
            // Sums in int, adds EvadeAbilityBonus, then caps at 100 before narrowing to byte.
            // Example: 30 + 25 + 10 from armor plus a bonus of 40 gives 105, returned as 100.
            int answer = 0;
            if (this.headGear != null)
            {
                answer += this.headGear.ToEvade;
            }
            if (this.body != null)
            {
                answer += this.body.ToEvade;
            }
            if (this.accessory != null)
            {
                answer += this.accessory.ToEvade;
            }
            if (this.leftHand is Armor)
            {
                answer += ((Armor)this.leftHand).ToEvade;
            }
            if (this.rightHand is Armor)
            {
                answer += ((Armor)this.rightHand).ToEvade;
            }
            answer += this.EvadeAbilityBonus;
            return (byte)Math.Min(100, answer);
        }

        // method to get magic evade 
        public byte GetToMagicEvade()
        {
            // Same as GetToEvade over ToMagicEvade, with no ability bonus, capped at 100.
            int answer = 0;
            if (this.headGear != null)
            {
                answer += this.headGear.ToMagicEvade;
            }
            if (this.body != null)
            {
                answer += this.body.ToMagicEvade;
            }
            if (this.accessory != null)
            {
                answer += this.accessory.ToMagicEvade;
            }
            if (this.leftHand is Armor)
            {
                answer += ((Armor)this.leftHand).ToMagicEvade;
            }
            if (this.rightHand is Armor)
            {
                answer += ((Armor)this.rightHand).ToMagicEvade;
            }
            return (byte)Math.Min(100, answer);
        }

        // Method that returns whether the player has an elemental absorb for a certain element type
        public bool HasElementalAbsorbs(ElementType element)
        {
            // Slots are checked in a fixed order and the first match returns; hands count only
            // when they hold Armor, so weapons never grant absorbs.
            if (this.headGear != null && this.headGear.ElementalAbsorb.Contains(element)) { return true; }
            if (this.body != null && this.body.ElementalAbsorb.Contains(element)) { return true; }
            if (this.accessory != null && this.accessory.ElementalAbsorb.Contains(element)) { return true; }
            if (this.leftHand is Armor && ((Armor)this.leftHand).ElementalAbsorb.Contains(element)) { return true; }
            if (this.rightHand is Armor && ((Armor)this.rightHand).ElementalAbsorb.Contains(element)) { return true; }
            return false;
        }

        // Method that returns whether the player has an elemental half for a certain element type
        public bool HasElementalHalf(ElementType element)
        {
            // Same slot order and rules as HasElementalAbsorbs, over each piece's ElementalHalf
            // list.
            if (this.headGear != null && this.headGear.ElementalHalf.Contains(element)) { return true; }
            if (this.body != null && this.body.ElementalHalf.Contains(element)) { return true; }
            if (this.accessory != null && this.accessory.ElementalHalf.Contains(element)) { return true; }
            if (this.leftHand is Armor && ((Armor)this.leftHand).ElementalHalf.Contains(element)) { return true; }
            if (this.rightHand is Armor && ((Armor)this.rightHand).ElementalHalf.Contains(element)) { return true; }
            return false;
        }

        // Method that returns whether the player has an elemental immunity for a certain element type
        public bool HasElementalImmunity(ElementType element)
        {
            // Same slot order and rules as HasElementalAbsorbs, over each piece's
            // ElementalImmunity list.
            if (this.headGear != null && this.headGear.ElementalImmunity.Contains(element)) { return true; }
            if (this.body != null && this.body.ElementalImmunity.Contains(element)) { return true; }
            if (this.accessory != null && this.accessory.ElementalImmunity.Contains(element)) { return true; }
            if (this.leftHand is Armor && ((Armor)this.leftHand).ElementalImmunity.Contains(element)) { return true; }
            if (this.rightHand is Armor && ((Armor)this.rightHand).ElementalImmunity.Contains(element)) { return true; }
            return false;
        }

        // Method that returns whether the player has an elemental weakness for a certain element type
        public bool HasElementalWeakness(ElementType element)
        {
            // Same slot order and rules as HasElementalAbsorbs, over each piece's
            // ElementalWeakness list.
            if (this.headGear != null && this.headGear.ElementalWeakness.Contains(element)) { return true; }
            if (this.body != null && this.body.ElementalWeakness.Contains(element)) { return true; }
            if (this.accessory != null && this.accessory.ElementalWeakness.Contains(element)) { return true; }
            if (this.leftHand is Armor && ((Armor)this.leftHand).ElementalWeakness.Contains(element)) { return true; }
            if (this.rightHand is Armor && ((Armor)this.rightHand).ElementalWeakness.Contains(element)) { return true; }
            return false;
        }

        // Method that inflicts starting statuses from equipment
        public void InflictStartingStatuses()
        {
            // Each armor slot and each hand holding Armor with a status other than NONE inflicts
            // it on the owner with 0 as the second argument; weapons are not considered.
            if (this.headGear != null && this.headGear.InitialStatus != StatusType.NONE)
            {
                this.owner.GetStatus().InflictStatus(this.headGear.InitialStatus, 0);
            }
            if (this.body != null && this.body.InitialStatus != StatusType.NONE)
            {
                this.owner.GetStatus().InflictStatus(this.body.InitialStatus, 0);
            }
            if (this.accessory != null && this.accessory.InitialStatus != StatusType.NONE)
            {
                this.owner.GetStatus().InflictStatus(this.accessory.InitialStatus, 0);
            }
            if (this.leftHand is Armor && ((Armor)this.leftHand).InitialStatus != StatusType.NONE) { this.owner.GetStatus().InflictStatus(((Armor)this.leftHand).InitialStatus, 0); }
            if (this.rightHand is Armor && ((Armor)this.rightHand).InitialStatus != StatusType.NONE) { this.owner.GetStatus().InflictStatus(((Armor)this.rightHand).InitialStatus, 0); }
        }

        // Method that returns whether the player has elemental up for a certain element
        public bool HasElementalUp(ElementType element)
        {
            // Unlike the other elemental checks, hands count here whether they hold a Weapon or
            // Armor, since both types carry ElementUp.
            if (this.headGear != null && this.headGear.ElementUp == element) { return true; }
            if (this.body != null && this.body.ElementUp == element) { return true; }
            if (this.accessory != null && this.accessory.ElementUp == element) { return true; }
            if ((this.leftHand is Weapon && ((Weapon)this.leftHand).ElementUp == element) ||
                (this.leftHand is Armor && ((Armor)this.leftHand).ElementUp == element))
            {
                return true;
            }
            if ((this.rightHand is Weapon && ((Weapon)this.rightHand).ElementUp == element) ||
                (this.rightHand is Armor && ((Armor)this.rightHand).ElementUp == element))
            {
                return true;
            }
            return false;
        }

        // Method that returns the command spell of the right (or left) hand weapon, if any
        public Spell GetCommandSpell(bool rightHand)
        {
            // Returns null unless the chosen hand holds a Weapon with a non-empty Command;
            // otherwise the spell is looked up in SpellBook by that name.
            Spell answer = null;
            Item hand = rightHand ? this.rightHand : this.leftHand;
            if (hand is Weapon && !String.IsNullOrEmpty(((Weapon)hand).Command))
            {
                String spellName = ((Weapon)hand).Command;
                answer = SpellBook.GetSpell(spellName);
            }
            return answer;
        }
        
        /// <summary>
        /// Sums agility, strength, vitality and magic over all five slots, with a hand contributing
        /// whether it holds a weapon or armor. It then overwrites the owner's four equip bonus
        /// fields rather than adding to them, so it must run after every slot change. Max HP and MP
        /// are recomputed after those fields are written.
        /// </summary>
        private void CalculateStatBonuses()
        {
            short agilityBonus = 0;
            short strengthBonus = 0;
            short vitalityBonus = 0;
            short magicBonus = 0;

            if (this.leftHand != null)
            {
                if (this.leftHand is Weapon)
                {
                    agilityBonus += ((Weapon)this.leftHand).StatAgility;
                    strengthBonus += ((Weapon)this.leftHand).StatStrength;
                    vitalityBonus += ((Weapon)this.leftHand).StatVitality;
                    magicBonus += ((Weapon)this.leftHand).StatMagic;
                }
                else if (this.leftHand is Armor)
                {
                    agilityBonus += ((Armor)this.leftHand).StatAgility;
                    strengthBonus += ((Armor)this.leftHand).StatStrength;
                    vitalityBonus += ((Armor)this.leftHand).StatVitality;
                    magicBonus += ((Armor)this.leftHand).StatMagic;
                }
            }
            if (this.rightHand != null)
            {
                if (this.rightHand is Weapon)
                {
                    agilityBonus += ((Weapon)this.rightHand).StatAgility;
                    strengthBonus += ((Weapon)this.rightHand).StatStrength;
                    vitalityBonus += ((Weapon)this.rightHand).StatVitality;
                    magicBonus += ((Weapon)this.rightHand).StatMagic;
                }
                else if (this.rightHand is Armor)
                {
                    agilityBonus += ((Armor)this.rightHand).StatAgility;
                    strengthBonus += ((Armor)this.rightHand).StatStrength;
                    vitalityBonus += ((Armor)this.rightHand).StatVitality;
                    magicBonus += ((Armor)this.rightHand).StatMagic;
                }
            }
            if (this.headGear != null)
            {
                agilityBonus += this.headGear.StatAgility;
                strengthBonus += this.headGear.StatStrength;
                vitalityBonus += this.headGear.StatVitality;
                magicBonus += this.headGear.StatMagic;
            }
            if (this.body != null)
            {
                agilityBonus += this.body.StatAgility;
                strengthBonus += this.body.StatStrength;
                vitalityBonus += this.body.StatVitality;
                magicBonus += this.body.StatMagic;
            }
            if (this.accessory != null)
            {
                agilityBonus += this.accessory.StatAgility;
                strengthBonus += this.accessory.StatStrength;
                vitalityBonus += this.accessory.StatVitality;
                magicBonus += this.accessory.StatMagic;
            }
            this.owner.GetAttributeHero().AgilityEquipBonus = agilityBonus;
            this.owner.GetAttributeHero().StrengthEquipBonus = strengthBonus;
            this.owner.GetAttributeHero().VitalityEquipBonus = vitalityBonus;
            this.owner.GetAttributeHero().MagicEquipBonus = magicBonus;
            short hpBefore = this.owner.GetAttributeHero().MaxHitPoints;
            // Max HP is BaseHP for the owner's level scaled by (EffectiveVitality + 32) / 32,
            // multiplying before the integer division. Example: BaseHP 200 and EffectiveVitality
            // 16 give 200 * 48 / 32 = 300.
            this.owner.GetAttributeHero().MaxHitPoints = (short)(ExperienceCalculator.BaseHP[this.owner.Level]
                * (this.owner.GetAttributeHero().EffectiveVitality + 32) / 32);
            // Current HP moves by the same amount the maximum changed: raising max from 280 to 300
            // heals 20, and lowering it takes HP away.
            short restoreDelta = (short)(this.owner.GetAttributeHero().MaxHitPoints - hpBefore);
            this.owner.GetAttributeHero().ChangeHitPoints(restoreDelta);
            // Only a negative result is raised to 1; a current value of exactly 0 is left as it
            // is.
            if (this.owner.GetAttributeHero().CurrentHitPoints < 0)
            {
                this.owner.GetAttributeHero().CurrentHitPoints = 1;
            }

            // hpBefore is reused to hold the old max MP; MP follows the same formula with BaseMP
            // and EffectiveMagic.
            hpBefore = this.owner.GetAttributeHero().MaxMagicPoints;
            this.owner.GetAttributeHero().MaxMagicPoints = (short)(ExperienceCalculator.BaseMP[this.owner.Level]
                * (this.owner.GetAttributeHero().EffectiveMagic + 32) / 32);
            restoreDelta = (short)(this.owner.GetAttributeHero().MaxMagicPoints - hpBefore);
            this.owner.GetAttributeHero().ChangeMagicPoints(restoreDelta);
            if (this.owner.GetAttributeHero().CurrentMagicPoints < 0)
            {
                this.owner.GetAttributeHero().CurrentMagicPoints = 1;
            }
        }
    }

}
