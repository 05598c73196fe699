/*
 * Keeps a player's items with a count per item, plus lists of owned spells and jobs, and saves and
 * loads all three through a binary stream in a fixed order. The add and remove methods keep the
 * spell and job lists free of repeats and drop an item entry once its count reaches zero or below;
 * Read feeds every loaded entry back through these same add methods, so loading merges into
 * whatever is already held. GetEquippableItems first gathers the weapon and armor categories a
 * hero may use in one equipment slot, from the current job and both abilities, then keeps the held
 * weapons and armor whose category is in those sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.Jobs;
using System.IO;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Jobs.Abilities;

namespace LootGrinder.Logic.Items
{
    /// <summary>
    /// Main player's way to store things gained from acitivities
    /// </summary>
    public class Inventory
    {
        /// <summary>
        /// Returns the live dictionary, so changes made through it change this inventory directly.
        /// </summary>
        public Dictionary<Item, Int16> Items
        {
            get { return items; }
        }
        public List<JobType> Jobs
        {
            get { return jobs; }
        }
        public List<Spell> Spells
        {
            get { return spells; }
        }
        Dictionary<Item, Int16> items = new Dictionary<Item, short>();
        List<Spell> spells = new List<Spell>();
        List<JobType> jobs = new List<JobType>();
        public Inventory()
        {

        }
        public void AddItem(Item item)
        {
            AddItem(item, 1);
        }
        public void AddItem(Item item, Int16 count)
        {
            // Null items and items named "empty" in any casing are ignored, so nothing is ever
            // stored under either.
            if (item == null || item.Name.ToLower() == "empty") return;
            if (items.ContainsKey(item))
            {
                // The sum is narrowed back to Int16, so in the default unchecked context a total
                // above 32767 wraps to a negative value.
                items[item] += count;
            }
            else
            {
                items.Add(item, count);
            }
        }
        public void RemoveItem(Item item)
        {
            RemoveItem(item, 1);
        }
        public void RemoveItem(Item item, Int16 count)
        {
            if (items.ContainsKey(item))
            {
                // Removing more than is held still works: holding 3 and removing 5 gives -2, and
                // the entry is then deleted; an item not held is left alone.
                items[item] -= count;
                if (items[item] <= 0)
                    items.Remove(item);
            }
        }
        public void AddSpell(Spell spell)
        {
            // Spells and jobs act as sets, so adding one already present does nothing.
            if (!spells.Contains(spell))
                spells.Add(spell);
        }
        public void RemoveSpell(Spell spell)
        {
            if (spells.Contains(spell))
                spells.Remove(spell);
        }
        public void AddJob(JobType jobType)
        {
            if (!jobs.Contains(jobType))
                jobs.Add(jobType);
        }
        public void RemoveJob(JobType jobType)
        {
            if (jobs.Contains(jobType))
                jobs.Remove(jobType);
        }
        /// <summary>
        /// Writes all of itself out to a binary file
        /// </summary>
        /// <param name="writer"></param>
        public void Write(BinaryWriter writer)
        {
            // Jobs list first
            writer.Write(jobs.Count);
            // Jobs are saved by enum name, which Read parses back case-insensitively.
            for (int i = 0; i < jobs.Count; i++)
            {
                JobType job = jobs[i];
                writer.Write(job.ToString());
            }
            // Spells list next
            writer.Write(spells.Count);
            for (int i = 0; i < spells.Count; i++)
            {
                Spell spell = spells[i];
                // Spells are saved by name only and are resolved again through SpellBook when
                // loaded.
                writer.Write(spell.Name);
            }
            // Items list now
            writer.Write(items.Keys.Count);
            foreach (Item item in items.Keys)
            {
                if (item == null) continue;
                writer.Write(item.Name);
                // Each item is saved as its name followed by an Int16 count; Read reads them back
                // in that same order.
                writer.Write(items[item]);
            }
        }
        /// <summary>
        /// reads in the binary and creates the items, jobs and spells to our player's inventory
        /// </summary>
        /// <param name="reader"></param>
        public void Read(BinaryReader reader)
        {
            // Read the jobs first
            int numJobs = reader.ReadInt32();
            for (int i = 0; i < numJobs; i++)
            {
                string jobStr = reader.ReadString();
                // Enum.Parse throws on a name that is not a JobType member, so an unknown saved
                // job stops the whole load rather than being skipped.
                object jobType = Enum.Parse(typeof(JobType), jobStr, true);
                if (jobType != null && jobType is JobType)
                {
                    this.AddJob((JobType)jobType);
                }
            }
            // Read the spells next
            int numSpells = reader.ReadInt32();
            for (int i = 0; i < numSpells; i++)
            {
                string spellName = reader.ReadString();
                // Spell names the SpellBook cannot resolve are skipped, and the stream moves on to
                // the next name.
                Spell spell = SpellBook.GetSpell(spellName);
                if (spell != null)
                {
                    this.AddSpell(spell);
                }
            }
            // Read the items
            int numItems = reader.ReadInt32();
            for (int i = 0; i < numItems; i++)
            {
                string itemName = reader.ReadString();
                // The count is read even when the item is later not found, which keeps the stream
                // aligned with the next entry.
                Int16 count = reader.ReadInt16();
                Item item = ItemTypes.GetItem(itemName);
                if (item != null)
                {
                    // Counts go through AddItem, so a loaded item already held has its count added
                    // to the existing one.
                    this.AddItem(item, count);
                }
            }
        }
        /// <summary>
        /// Returns list of all equipable items by the player's hero
        /// </summary>
        /// <param name="hero">the hero we need equipables for</param>
        /// <param name="category">the type category of the equipment</param>
        /// <returns></returns>
        public List<Item> GetEquippableItems(HeroActor hero, String category)
        {
            // Lowercasing lets "LeftHand" and "lefthand" match; a category outside the four
            // handled names leaves both lists empty, so the result is empty.
            category = category.ToLower();
            Job job = null;
            // A hero whose job type is NONE takes the permissive branch below instead of any job's
            // limits.
            if (hero.CurrentJobType != JobType.NONE)
                job = hero.CurrentJob;
            // These two lists are the allowed categories that the final filter checks each held
            // item against.
            List<Weapon.WeaponType> weaponCats = new List<Weapon.WeaponType>();
            List<Armor.ArmorType> armorCats = new List<Armor.ArmorType>();
            if (job != null)
            {
                // Both hands are handled alike here: the job's weapons plus SHIELD if the job
                // allows it, then each ability adds weapons not yet listed and SHIELD if missing;
                // a job with [SWORD] and an ability listing SWORD and SHIELD gives weapons [SWORD]
                // and armor [SHIELD].
                if (category == "lefthand" || category == "righthand")
                {
                    // All hands can wield weapons, but only lefthands can have shields...
                    weaponCats.AddRange(job.EquipableWeapons);
                    if (job.EquipableArmor.Contains(Armor.ArmorType.SHIELD))
                    {
                        armorCats.Add(Armor.ArmorType.SHIELD);
                    }
                    if (hero.Ability1 is JobAbilityEquippable)
                    {
                        foreach (Weapon.WeaponType weaponType in ((JobAbilityEquippable)hero.Ability1).EquippableWeapons)
                        {
                            if (!weaponCats.Contains(weaponType))
                            {
                                weaponCats.Add(weaponType); 
                            }

                        }
                        if (!armorCats.Contains(Armor.ArmorType.SHIELD) &&
                            ((JobAbilityEquippable)hero.Ability1).EquippableArmor.Contains(Armor.ArmorType.SHIELD))
                        {
                            armorCats.Add(Armor.ArmorType.SHIELD);
                        }
                    }
                    if (hero.Ability2 is JobAbilityEquippable)
                    {
                        foreach(Weapon.WeaponType weaponType in ((JobAbilityEquippable)hero.Ability2).EquippableWeapons)
                        {
                            if (!weaponCats.Contains(weaponType))
                            {
                                weaponCats.Add(weaponType);
                            }
                            
                        }
                        if (!armorCats.Contains(Armor.ArmorType.SHIELD) &&
                            ((JobAbilityEquippable)hero.Ability2).EquippableArmor.Contains(Armor.ArmorType.SHIELD))
                        {
                            armorCats.Add(Armor.ArmorType.SHIELD);
                        }
                    }
                }
                else if (category == "headgear")
                {
                    // Use Job's default
                    if (job.EquipableArmor.Contains(Armor.ArmorType.HEAVY_HEADGEAR))
                    {
                        armorCats.Add(Armor.ArmorType.HEAVY_HEADGEAR);
                    }
                    if (job.EquipableArmor.Contains(Armor.ArmorType.MEDIUM_HEADGEAR))
                    {
                        armorCats.Add(Armor.ArmorType.MEDIUM_HEADGEAR);
                    }
                    if (job.EquipableArmor.Contains(Armor.ArmorType.LIGHT_HEADGEAR))
                    {
                        armorCats.Add(Armor.ArmorType.LIGHT_HEADGEAR);
                    }
                    // Each equippable ability adds every armor type it lists, not only headgear
                    // ones, so any armor whose category an ability allows also passes the final
                    // filter for this slot.
                    if (hero.Ability1 is JobAbilityEquippable)
                    {
                        foreach (Armor.ArmorType armorType in ((JobAbilityEquippable)hero.Ability1).EquippableArmor)
                        {
                            if (!armorCats.Contains(armorType))
                            {
                                armorCats.Add(armorType);
                            }
                        }
                    }
                    if (hero.Ability2 is JobAbilityEquippable)
                    {
                        foreach (Armor.ArmorType armorType in ((JobAbilityEquippable)hero.Ability2).EquippableArmor)
                        {
                            if (!armorCats.Contains(armorType))
                            {
                                armorCats.Add(armorType);
                            }
                        }
                    }
                }
                else if (category == "body")
                {
                    // Use Job's defaults
                    if (job.EquipableArmor.Contains(Armor.ArmorType.HEAVY_BODY))
                    {
                        armorCats.Add(Armor.ArmorType.HEAVY_BODY);
                    }
                    if (job.EquipableArmor.Contains(Armor.ArmorType.MEDIUM_BODY))
                    {
                        armorCats.Add(Armor.ArmorType.MEDIUM_BODY);
                    }
                    if (job.EquipableArmor.Contains(Armor.ArmorType.LIGHT_BODY))
                    {
                        armorCats.Add(Armor.ArmorType.LIGHT_BODY);
                    }
                    // Same merge as headgear: the job's body types first, then every armor type
                    // either ability lists.
                    if (hero.Ability1 is JobAbilityEquippable)
                    {
                        foreach (Armor.ArmorType armorType in ((JobAbilityEquippable)hero.Ability1).EquippableArmor)
                        {
                            if (!armorCats.Contains(armorType))
                            {
                                armorCats.Add(armorType);
                            }
                        }
                    }
                    if (hero.Ability2 is JobAbilityEquippable)
                    {
                        foreach (Armor.ArmorType armorType in ((JobAbilityEquippable)hero.Ability2).EquippableArmor)
                        {
                            if (!armorCats.Contains(armorType))
                            {
                                armorCats.Add(armorType);
                            }
                        }
                    }
                }
                else if (category == "accessory")
                {
                    // Accessories come only from the single ACCESSORY category, granted by the job
                    // or by either ability.
                    if (job.EquipableArmor.Contains(Armor.ArmorType.ACCESSORY))
                    {
                        armorCats.Add(Armor.ArmorType.ACCESSORY); 
                    }
                    if (hero.Ability1 is JobAbilityEquippable)
                    {
                        if (!armorCats.Contains(Armor.ArmorType.ACCESSORY) &&
                            ((JobAbilityEquippable)hero.Ability1).EquippableArmor.Contains(Armor.ArmorType.ACCESSORY))
                        {
                            armorCats.Add(Armor.ArmorType.ACCESSORY);
                        }
                    }
                    if (hero.Ability2 is JobAbilityEquippable)
                    {
                        if (!armorCats.Contains(Armor.ArmorType.ACCESSORY) &&
                            ((JobAbilityEquippable)hero.Ability2).EquippableArmor.Contains(Armor.ArmorType.ACCESSORY))
                        {
                            armorCats.Add(Armor.ArmorType.ACCESSORY);
                        }
                    }
                }
            }
            else
            {
                // Since player has no job, we assume every weapon is acceptable
                if (category == "lefthand" || category == "righthand")
                {
                    // Every weapon type from SWORD up to but not including END is allowed; SHIELD
                    // is added once per pass, so the armor list holds repeats, which Contains
                    // below tolerates.
                    for (int i = (int)Weapon.WeaponType.SWORD; i < (int)Weapon.WeaponType.END; i++)
                    {
                        weaponCats.Add((Weapon.WeaponType)i);
                        armorCats.Add(Armor.ArmorType.SHIELD);
                    }
                }
                else if (category == "headgear")
                {
                    // With no job, every headgear, body or accessory type for the chosen slot is
                    // allowed.
                    armorCats.Add(Armor.ArmorType.HEAVY_HEADGEAR);
                    armorCats.Add(Armor.ArmorType.MEDIUM_HEADGEAR);
                    armorCats.Add(Armor.ArmorType.LIGHT_HEADGEAR);
                }
                else if (category == "body")
                {
                    armorCats.Add(Armor.ArmorType.HEAVY_BODY);
                    armorCats.Add(Armor.ArmorType.MEDIUM_BODY);
                    armorCats.Add(Armor.ArmorType.LIGHT_BODY);
                }
                else if (category == "accessory")
                {
                    armorCats.Add(Armor.ArmorType.ACCESSORY);
                }
            }
            List<Item> results = new List<Item>();
            // Candidates come from the singleton player's inventory, not from this instance's own
            // items.
            foreach (Item item in Player.Instance.Inventory.Items.Keys)
            {
                // Weapons are matched on WeaponCat and armor on ArmorCat; items of any other kind
                // are never returned.
                if (item is Weapon && weaponCats.Contains(((Weapon)item).WeaponCat))
                {
                    results.Add(item);
                }
                else if (item is Armor && armorCats.Contains(((Armor)item).ArmorCat))
                {
                    results.Add(item);
                }
            }
            // The list follows the dictionary's enumeration order and is empty when nothing
            // matches.
            return results;
        }
    }
}
