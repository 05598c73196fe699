/*
 * Helper members of the main menu screen. ChangeSubScreen switches to another sub screen, resets
 * its state and rebuilds the list of cursor positions for it. CalculateStatChange works out the
 * stats a hero would have if one item replaced another, reading selectedCategory to pick which
 * hand changes. DrawEquipmentIndicators draws a marker beside each hero comparing the shop's
 * selected item with that hero's gear, and plays a looping victory animation on heroes who can use
 * it. DrawSlider, ClearHeroAnimations and DrawHero share the screen's selection, scroll and hero
 * sprite state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using LootGrinder.Logic;
using LootGrinder.Graphics.UI;
using LootGrinder.Graphics.Effects;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.Jobs;
using LootGrinder.Logic.Jobs.Abilities;
using LootGrinder.Logic.Audio;
using LootGrinder.Graphics.Animations;

namespace LootGrinder.Graphics.UI.Screens {
      public partial class MainScreen : Screen
      {
        /// <summary>
        /// Casts the raw number straight to SubScreen with no range check; a value outside the enum
        /// matches no case below, so the screen ends up with an empty cursor list and cursorIndex
        /// -1.
        /// </summary>
        public void ChangeSubScreen(int screenId)
        {
            this.ChangeSubScreen((SubScreen)screenId);
        }

        /// <summary>
        /// Each switch resets the screen-wide state, so none of the previous sub screen's
        /// sub-sub-screen, particles or cursor survives the change.
        /// </summary>
        public void ChangeSubScreen(SubScreen screen)
        {
            this.currentSubSubScreen = SubSubScreen.NONE;
            // Stops every running particle so effects from the screen being left are not drawn
            // over the new one.
            ParticleManager.Instance.TerminateAll();

            // The screen being left is kept in lastSubScreen so the transition can refer to it
            // while timer counts down from TRANSITION.
            this.lastSubScreen = this.currentSubScreen;
            this.currentSubScreen = screen;
            this.timer = TRANSITION;

            switch (this.currentSubScreen)
            {
                // Entering MAIN restarts the countdown for the random hero animation and sets the
                // save icon rotation back to zero.
                case SubScreen.MAIN:
                      this.randomHeroAnimationTimer = RANDOM_HERO_ANIMATION;
                      this.saveRotation = 0f;
                      break;
            }
            // Cursor positions are rebuilt from scratch here. The order they are added sets each
            // index, so cursorIndex n points to the nth Add below.
            this.cursorLocations.Clear();
            // -1 stays in place for any sub screen that has no case below.
            this.cursorIndex = -1;

            switch (this.currentSubScreen)
            {
                case SubScreen.MAIN:
                    // MAIN and GRIND restore the cursor the player last left there instead of
                    // starting at 0. The six MAIN positions form a 3x2 grid: indexes 0 to 2 on the
                    // top row at y 105 and 3 to 5 below at y 300.
                    cursorIndex = this.lastMainScreenIndex;
                    this.cursorLocations.Add(new Vector2(135, 105));
                    this.cursorLocations.Add(new Vector2(400, 105));
                    this.cursorLocations.Add(new Vector2(665, 105));
                    this.cursorLocations.Add(new Vector2(135, 300));
                    this.cursorLocations.Add(new Vector2(400, 300));
                    this.cursorLocations.Add(new Vector2(665, 300));
                    break;
                case SubScreen.GRIND:
                    // GRIND keeps its last cursor as a value that is cast to int. Its eight
                    // positions form a 4x2 grid, so index 5 is the second column of the lower row
                    // at (306, 306).
                    cursorIndex = (int)lastGrindCursor;
                    this.cursorLocations.Add(new Vector2(115, 105));
                    this.cursorLocations.Add(new Vector2(306, 105));
                    this.cursorLocations.Add(new Vector2(500, 105));
                    this.cursorLocations.Add(new Vector2(695, 105));
                    this.cursorLocations.Add(new Vector2(115, 306));
                    this.cursorLocations.Add(new Vector2(306, 306));
                    this.cursorLocations.Add(new Vector2(500, 306));
                    this.cursorLocations.Add(new Vector2(695, 306));
                    break;
                case SubScreen.INN:
                    // INN has one position, so index 0 is the only valid cursor.
                    cursorIndex = 0;
                    this.cursorLocations.Add(new Vector2(490, 348));
                    break;
                case SubScreen.SHOP:
                    // The four SHOP entries form a 2x2 grid read left to right and then top to
                    // bottom.
                    cursorIndex = 0;
                    this.cursorLocations.Add(new Vector2(287, 110));
                    this.cursorLocations.Add(new Vector2(537, 110));
                    this.cursorLocations.Add(new Vector2(287, 308));
                    this.cursorLocations.Add(new Vector2(537, 308));
                    break;
                case SubScreen.ITEMS:
                    // ITEMS and PARTY set index 0 but add no positions, so cursorLocations stays
                    // empty for them and index 0 refers to no entry.
                    cursorIndex = 0;
                    break;
                case SubScreen.PARTY:
                    cursorIndex = 0;
                    break;
                case SubScreen.INFO:
                    cursorIndex = 0;
                    this.cursorLocations.Add(new Vector2(584, 108));
                    this.cursorLocations.Add(new Vector2(584, 183));
                    this.cursorLocations.Add(new Vector2(584, 258));
                    this.cursorLocations.Add(new Vector2(584, 333));
                    break;
                case SubScreen.SAVE:
                    // In the SAVE list, index 0 sits at x 698, to the right of indexes 1 and 2 at
                    // x 208 and 336. The starting cursor therefore begins on the right-hand entry.
                    cursorIndex = 0;
                    cursorLocations.Add(new Vector2(698, 443));
                    cursorLocations.Add(new Vector2(208, 443));
                    cursorLocations.Add(new Vector2(336, 443));
                    break;
                case SubScreen.QUIT:
                    // QUIT starts on index 1, the right-hand position at x 530, while TRIAL uses
                    // the same two positions but starts on the left one.
                    cursorIndex = 1;
                    cursorLocations.Add(new Vector2(330, 333));
                    cursorLocations.Add(new Vector2(530, 333));
                    break;
                case SubScreen.TRIAL:
                    cursorIndex = 0;
                    cursorLocations.Add(new Vector2(330, 333));
                    cursorLocations.Add(new Vector2(530, 333));
                    break;
            }
        }

        /// <summary>
        /// Registers each clip with SoundManager under a short key. Songs load into the current
        /// screen's song content and sounds into this screen's audioContent.
        /// </summary>
        protected override void LoadAudio()
        {
            // Both songs share the current screen's song content manager rather than this screen's
            // audioContent.
            SoundManager.Instance.LoadSong("main", @"Music/main", UIManager.Instance.CurrentScreenSongContent);
            SoundManager.Instance.LoadSong("inn", @"Music/inn", UIManager.Instance.CurrentScreenSongContent);

            SoundManager.Instance.LoadSound("coin", @"Sounds/Interface/coin", this.audioContent);
            SoundManager.Instance.LoadSound("equip", @"Sounds/Interface/equip", this.audioContent);
            SoundManager.Instance.LoadSound("error", @"Sounds/Interface/error", this.audioContent);
            SoundManager.Instance.LoadSound("save", @"Sounds/Interface/save", this.audioContent);
            SoundManager.Instance.LoadSound("switch", @"Sounds/Interface/switch", this.audioContent);
            SoundManager.Instance.LoadSound("bottle1", @"Sounds/Items/bottle1", this.audioContent);
            SoundManager.Instance.LoadSound("bottle2", @"Sounds/Items/bottle2", this.audioContent);
            SoundManager.Instance.LoadSound("bottle3", @"Sounds/Items/bottle3", this.audioContent);
            SoundManager.Instance.LoadSound("bottle4", @"Sounds/Items/bottle4", this.audioContent);
        }

        /// <summary>
        /// Starts every output from the hero's current stats. If an item is selected, it adds the
        /// selected item's bonuses and subtracts the replaced item's. Attack is the larger of the
        /// two hands' weapon attack, and only one hand changes, chosen by selectedCategory. Defense
        /// and magic defense change only for Armor.
        /// </summary>
        public void CalculateStatChange(HeroActor hero, Item selectedItem, Item replacedItem, out int strength, out int agility, out int magic, out int vitality, out int attack, out int defense, out int mdefense)
        {
            // These base values are the outputs returned unchanged when selectedItem is null.
            strength = hero.GetAttributeHero().EffectiveStrength;
            agility = hero.GetAttributeHero().EffectiveAgility;
            magic = hero.GetAttributeHero().EffectiveMagic;
            vitality = hero.GetAttributeHero().EffectiveVitality;

            // Attack counts only what is held as a Weapon. A hand holding armor or null adds 0,
            // and the stronger hand wins.
            int weaponAtk = 0;
            if (hero.GetEquipment().RightHand is Weapon)
            {
                weaponAtk = ((Weapon)hero.GetEquipment().RightHand).Attack;
            }
            int weaponAtk2 = 0;
            if (hero.GetEquipment().LeftHand is Weapon)
            {
                weaponAtk2 = ((Weapon)hero.GetEquipment().LeftHand).Attack;
            }
            attack = Math.Max(weaponAtk, weaponAtk2);

            defense = hero.GetEquipment().GetDefense();

            mdefense = hero.GetEquipment().GetMagicDefense();

            // With nothing selected the outputs describe the hero as currently equipped.
            if (selectedItem == null) { return; }

            // Both casts are kept because the same four stat names live on Weapon and Armor
            // separately. Anything that is not a Weapon is read through sA.
            bool selectedIsWeapon = selectedItem is Weapon;
            Weapon sW = selectedItem as Weapon;
            Armor sA = selectedItem as Armor;

            bool hasReplaced = replacedItem != null;
            bool replacedIsWeapon = replacedItem is Weapon;
            Weapon rW = replacedItem as Weapon;
            Armor rA = replacedItem as Armor;

            // Each stat is current + selected - replaced. For example strength 30, a selected item
            // with StatStrength 5 and a replaced item with StatStrength 2 give 33.
            if (selectedIsWeapon)
            {
                strength = strength + sW.StatStrength;
            }
            else
            {
                strength = strength + sA.StatStrength;
            }
            // A null replacedItem means an empty slot is being filled, so nothing is subtracted.
            if (hasReplaced)
            {
                if (replacedIsWeapon)
                {
                    strength = strength - rW.StatStrength;
                }
                else
                {
                    strength = strength - rA.StatStrength;
                }
            }

            if (selectedIsWeapon)
            {
                agility = agility + sW.StatAgility;
            }
            else
            {
                agility = agility + sA.StatAgility;
            }
            if (hasReplaced)
            {
                if (replacedIsWeapon)
                {
                    agility = agility - rW.StatAgility;
                }
                else
                {
                    agility = agility - rA.StatAgility;
                }
            }

            if (selectedIsWeapon)
            {
                magic = magic + sW.StatMagic;
            }
            else
            {
                magic = magic + sA.StatMagic;
            }
            if (hasReplaced)
            {
                if (replacedIsWeapon)
                {
                    magic = magic - rW.StatMagic;
                }
                else
                {
                    magic = magic - rA.StatMagic;
                }
            }

            if (selectedIsWeapon)
            {
                vitality = vitality + sW.StatVitality;
            }
            else
            {
                vitality = vitality + sA.StatVitality;
            }
            if (hasReplaced)
            {
                if (replacedIsWeapon)
                {
                    vitality = vitality - rW.StatVitality;
                }
                else
                {
                    vitality = vitality - rA.StatVitality;
                }
            }

            // The hand values are read again because the first reading was folded into attack and
            // both locals must hold the current hands before one is overridden.
            weaponAtk = 0;
            if (hero.GetEquipment().RightHand is Weapon)
            {
                weaponAtk = ((Weapon)hero.GetEquipment().RightHand).Attack;
            }
            weaponAtk2 = 0;
            if (hero.GetEquipment().LeftHand is Weapon)
            {
                weaponAtk2 = ((Weapon)hero.GetEquipment().LeftHand).Attack;
            }

            // selectedCategory 0 changes the value read from RightHand and 1 the value from
            // LeftHand. Any other category leaves both hands as they are.
            switch (selectedCategory)
            {
                case 0:
                    if (selectedIsWeapon)
                    {
                        // The selected weapon takes the right hand's place. If the left hand also
                        // holds a weapon, its value becomes the attack of the "empty" item.
                        weaponAtk = sW.Attack;
                        if (hero.GetEquipment().LeftHand is Weapon)
                        {
                            // ItemTypes.GetItem("empty") is cast to Weapon here and below, so that
                            // item must be a Weapon or the cast throws.
                            weaponAtk2 = ((Weapon)ItemTypes.GetItem("empty")).Attack;
                        }
                    }
                    else
                    {
                        // Putting armor into the right hand leaves no weapon there, so that hand
                        // counts as the "empty" item's attack.
                        weaponAtk = ((Weapon)ItemTypes.GetItem("empty")).Attack;
                    }
                    break;
                case 1:
                    // This mirrors case 0 with the hands swapped: the selected weapon goes into
                    // the left hand and a right-hand weapon is replaced by the "empty" value.
                    if (selectedIsWeapon)
                    {
                        weaponAtk2 = sW.Attack;
                        if (hero.GetEquipment().RightHand is Weapon)
                        {
                            weaponAtk = ((Weapon)ItemTypes.GetItem("empty")).Attack;
                        }
                    }
                    else
                    {
                        weaponAtk2 = ((Weapon)ItemTypes.GetItem("empty")).Attack;
                    }
                    break;
            }

            // Recomputed from the adjusted hands. A weapon swapped into one hand changes attack
            // only if it becomes the higher of the two.
            attack = Math.Max(weaponAtk, weaponAtk2);


            // Weapons carry no Defense, so only armor adds here. A replaced weapon subtracts
            // nothing.
            if (!selectedIsWeapon)
            {
                defense = defense + sA.Defense;
            }
            if (hasReplaced && !replacedIsWeapon)
            {
                defense = defense - rA.Defense;
            }


            if (!selectedIsWeapon)
            {
                mdefense = mdefense + sA.MagicDefense;
            }
            if (hasReplaced && !replacedIsWeapon)
            {
                mdefense = mdefense - rA.MagicDefense;
            }
        }

        /// <summary>
        /// Draws one marker per hero at heroPos[i] from the shop texture: up (426,0) when the
        /// selected item scores higher than the gear it would replace, down (426,26) when lower,
        /// neutral (426,52) when equal or nothing to compare, and (426,75) when the hero already
        /// has it on. Heroes who can use the item get a looping victory animation; others are
        /// cleared and get no marker.
        /// </summary>
        private void DrawEquipmentIndicators(SpriteBatch spriteBatch, Color alpha)
        {
            // A negative selectedItem means no row is selected, so nothing is drawn or animated.
            if (selectedItem < 0) { return; }
            // While buying magic the selection indexes currentSpells, not currentItems. Heroes are
            // only animated here and no marker is drawn.
            if (currentSubSubScreen == SubSubScreen.SHOP_MAGIC && buying)
            {
                Spell sSpell = currentSpells[selectedItem];

                for (int i = 0; i < Player.Instance.Heroes.Count; i++)
                {
                    HeroActor hero = Player.Instance.Heroes[i];
                    bool isMage = false;

                    // A BLACK spell counts as usable by a JobDiamondWizard or by a hero whose
                    // Ability2 is JobAbilityDiamondMagic. WHITE uses the Pearl pair the same way.
                    if (sSpell.CastType == Weapon.AttackCategory.BLACK)
                    {
                        if (hero.CurrentJob is JobDiamondWizard || hero.Ability2 is JobAbilityDiamondMagic)
                        {
                            isMage = true;
                        }
                    }
                    if (sSpell.CastType == Weapon.AttackCategory.WHITE)
                    {
                        if (hero.CurrentJob is JobPearlWizard || hero.Ability2 is JobAbilityPearlMagic)
                        {
                            isMage = true;
                        }
                    }

                    if (isMage)
                    {
                        // The animation is forced only when victory is not already playing, so it
                        // is not restarted on every draw call.
                        if (hero.GetSprite().CurrentAnimation == null || hero.GetSprite().CurrentAnimation.AnimType != AnimationType.VICTORY)
                        {
                            Animation.AnimationHelper aH = new Animation.AnimationHelper();
                            aH.Repeater = true;
                            hero.GetSprite().ForceAnimation(new Animation(AnimationType.VICTORY, aH));
                        }
                    }
                    else
                    {
                        hero.GetSprite().ClearAnimation();
                    }
                }
                return;
            }

            // From here selectedItem indexes currentItems. An item that is neither Weapon nor
            // Armor reaches the final else, which returns from the whole method, so no later hero
            // gets a marker.
            Item sItem = currentItems[selectedItem];

            // There are four fixed marker positions, one per row, so the loop indexes heroPos[i]
            // assuming no more than four heroes.
            Vector2[] heroPos = new Vector2[] { new Vector2(740, 40), new Vector2(740, 120), new Vector2(740, 210), new Vector2(740, 300) };
            for (int i = 0; i < Player.Instance.Heroes.Count; i++)
            {
                HeroActor hero = Player.Instance.Heroes[i];

                int modifier = 0;
                if (sItem is Weapon)
                {
                    Weapon sW = sItem as Weapon;
                    // Equippable weapon types combine the current job's list with those from
                    // either ability that is a JobAbilityEquippable. Duplicates are harmless
                    // because only Contains is used.
                    List<Weapon.WeaponType> weapons = new List<Weapon.WeaponType>();
                    if(hero.CurrentJobType != JobType.NONE)
                        weapons.AddRange(hero.CurrentJob.EquipableWeapons);
                    if (hero.Ability1 is JobAbilityEquippable)
                        weapons.AddRange(((JobAbilityEquippable)hero.Ability1).EquippableWeapons);
                    if (hero.Ability2 is JobAbilityEquippable)
                        weapons.AddRange(((JobAbilityEquippable)hero.Ability2).EquippableWeapons);

                    // A hero with JobType.NONE can use any weapon. That check short-circuits
                    // before the weapon list is consulted.
                    if (hero.CurrentJobType == JobType.NONE || weapons.Contains(sW.WeaponCat))
                    {
                        if (hero.GetSprite().CurrentAnimation == null || hero.GetSprite().CurrentAnimation.AnimType != AnimationType.VICTORY)
                        {
                            Animation.AnimationHelper aH = new Animation.AnimationHelper();
                            aH.Repeater = true;
                            hero.GetSprite().ForceAnimation(new Animation(AnimationType.VICTORY, aH));
                        }
                    }
                    else
                    {
                        // A hero who cannot use the weapon gets no marker and returns to the
                        // default animation.
                        hero.GetSprite().ClearAnimation();
                        continue;
                    }

                    // Holding the item in either hand counts as already equipped.
                    if (hero.GetEquipment().RightHand == sItem || hero.GetEquipment().LeftHand == sItem)
                    {
                        spriteBatch.Draw(shop, heroPos[i], new Rectangle(426, 75, 20, 25), alpha);
                        continue;
                    }

                    // Gear score is Attack plus ten per stat point. For example Attack 20 with
                    // StatStrength 2 and StatAgility 1 scores 20 + 3 * 10 = 50.
                    int gear = sW.Attack + ((sW.StatAgility + sW.StatMagic + sW.StatStrength + sW.StatVitality) * 10);

                    // An item named "Empty" in both hands, or in one hand with armor in the other,
                    // leaves no weapon to compare, so any weapon is shown as an upgrade.
                    if ((hero.GetEquipment().RightHand != null && hero.GetEquipment().RightHand.Name == "Empty" && hero.GetEquipment().LeftHand != null && hero.GetEquipment().LeftHand.Name == "Empty") ||
                        ((hero.GetEquipment().RightHand != null && hero.GetEquipment().RightHand.Name == "Empty" && hero.GetEquipment().LeftHand is Armor) || (hero.GetEquipment().LeftHand != null && hero.GetEquipment().LeftHand.Name == "Empty" && hero.GetEquipment().RightHand is Armor)))
                    {
                        modifier = 1;
                    }
                    else if (hero.GetEquipment().RightHand is Weapon && hero.GetEquipment().RightHand.Name != "Empty")
                    {
                        // The right-hand weapon is compared first. The left hand is checked only
                        // when the right holds no real weapon.
                        Weapon oldWeapon = hero.GetEquipment().RightHand as Weapon;

                        int gear2 = oldWeapon.Attack + ((oldWeapon.StatAgility + oldWeapon.StatMagic + oldWeapon.StatStrength + oldWeapon.StatVitality) * 10);

                        // Equal scores leave modifier at 0, which draws the neutral marker.
                        if (gear2 < gear)
                        {
                            modifier = 1;
                        }
                        else if (gear2 > gear)
                        {
                            modifier = -1;
                        }
                    }
                    else if (hero.GetEquipment().LeftHand is Weapon && hero.GetEquipment().LeftHand.Name != "Empty")
                    {
                        // Reached only when the right hand holds no non-"Empty" weapon. If neither
                        // hand qualifies, modifier stays 0.
                        Weapon oldWeapon = hero.GetEquipment().LeftHand as Weapon;

                        int gear2 = oldWeapon.Attack + ((oldWeapon.StatAgility + oldWeapon.StatMagic + oldWeapon.StatStrength + oldWeapon.StatVitality) * 10);

                        if (gear2 < gear)
                        {
                            modifier = 1;
                        }
                        else if (gear2 > gear)
                        {
                            modifier = -1;
                        }
                    }
                }
                else if (sItem is Armor)
                {
                    Armor sA = sItem as Armor;

                    // Armor types the hero may wear are gathered the same way as weapon types:
                    // from the job and from both JobAbilityEquippable abilities.
                    List<Armor.ArmorType> armor = new List<Armor.ArmorType>();
                    if (hero.CurrentJobType != JobType.NONE)
                        armor.AddRange(hero.CurrentJob.EquipableArmor);
                    if (hero.Ability1 is JobAbilityEquippable)
                        armor.AddRange(((JobAbilityEquippable)hero.Ability1).EquippableArmor);
                    if (hero.Ability2 is JobAbilityEquippable)
                        armor.AddRange(((JobAbilityEquippable)hero.Ability2).EquippableArmor);

                    if (hero.CurrentJobType == JobType.NONE || armor.Contains(sA.ArmorCat))
                    {
                        if (hero.GetSprite().CurrentAnimation == null || hero.GetSprite().CurrentAnimation.AnimType != AnimationType.VICTORY)
                        {
                            Animation.AnimationHelper aH = new Animation.AnimationHelper();
                            aH.Repeater = true;
                            hero.GetSprite().ForceAnimation(new Animation(AnimationType.VICTORY, aH));
                        }
                    }
                    else
                    {
                        hero.GetSprite().ClearAnimation();
                        continue;
                    }

                    // Armor score adds ten per stat point and ten per entry in each elemental
                    // list. For example Defense 10, StatVitality 1 and two ElementalHalf entries
                    // give 10 + 10 + 20 = 40.
                    int defense = sA.Defense + ((sA.StatAgility + sA.StatMagic + sA.StatStrength + sA.StatVitality) * 10) + sA.ElementalAbsorb.Count *10 + sA.ElementalHalf.Count * 10 + sA.ElementalImmunity.Count * 10;

                    // Shields live in a hand slot, so both hands are checked for the item itself,
                    // and the right hand is compared before the left.
                    if (sA.ArmorCat == Armor.ArmorType.SHIELD)
                    {
                        if (hero.GetEquipment().RightHand == sItem || hero.GetEquipment().LeftHand == sItem)
                        {
                            spriteBatch.Draw(shop, heroPos[i], new Rectangle(426, 75, 20, 25), alpha);
                            continue;
                        }
                        else if (hero.GetEquipment().RightHand is Armor)
                        {
                            // A shield is compared only with armor already held. If neither hand
                            // holds Armor, modifier stays 0.
                            Armor oldDef = hero.GetEquipment().RightHand as Armor;
                            int oldDefense = oldDef.Defense + ((oldDef.StatAgility + oldDef.StatMagic + oldDef.StatStrength + oldDef.StatVitality) * 10) + oldDef.ElementalAbsorb.Count * 10 + oldDef.ElementalHalf.Count * 10 + oldDef.ElementalImmunity.Count * 10;

                            if (oldDefense < defense)
                            {
                                modifier = 1;
                            }
                            else if (oldDefense > defense)
                            {
                                modifier = -1;
                            }
                        }
                        else if (hero.GetEquipment().LeftHand is Armor)
                        {
                            Armor oldDef = hero.GetEquipment().LeftHand as Armor;
                            int oldDefense = oldDef.Defense + ((oldDef.StatAgility + oldDef.StatMagic + oldDef.StatStrength + oldDef.StatVitality) * 10) + oldDef.ElementalAbsorb.Count * 10 + oldDef.ElementalHalf.Count * 10 + oldDef.ElementalImmunity.Count * 10;

                            if (oldDefense < defense)
                            {
                                modifier = 1;
                            }
                            else if (oldDefense > defense)
                            {
                                modifier = -1;
                            }
                        }
                    }
                    else if (sA.ArmorCat == Armor.ArmorType.ACCESSORY)
                    {
                        // Accessory, body and headgear each have one slot. Already holding the
                        // item draws the equipped marker, and an empty slot (null) always counts
                        // as an upgrade.
                        if (hero.GetEquipment().Accessory == sItem)
                        {
                            spriteBatch.Draw(shop, heroPos[i], new Rectangle(426, 75, 20, 25), alpha);
                            continue;
                        }
                        else if (hero.GetEquipment().Accessory == null)
                        {
                            modifier = 1;
                        }
                        else
                        {
                            Armor oldDef = hero.GetEquipment().Accessory as Armor;
                            int oldDefense = oldDef.Defense + ((oldDef.StatAgility + oldDef.StatMagic + oldDef.StatStrength + oldDef.StatVitality) * 10) + oldDef.ElementalAbsorb.Count * 10 + oldDef.ElementalHalf.Count * 10 + oldDef.ElementalImmunity.Count * 10;

                            if (oldDefense < defense)
                            {
                                modifier = 1;
                            }
                            else if (oldDefense > defense)
                            {
                                modifier = -1;
                            }
                        }
                    }
                    else if (sA.ArmorCat == Armor.ArmorType.HEAVY_BODY || sA.ArmorCat == Armor.ArmorType.MEDIUM_BODY || sA.ArmorCat == Armor.ArmorType.LIGHT_BODY)
                    {
                        // The heavy, medium and light body types all share the Body slot, so any
                        // of them is compared with whatever body armor is worn.
                        if (hero.GetEquipment().Body == sItem)
                        {
                            spriteBatch.Draw(shop, heroPos[i], new Rectangle(426, 75, 20, 25), alpha);
                            continue;
                        }
                        else if (hero.GetEquipment().Body == null)
                        {
                            modifier = 1;
                        }
                        else
                        {
                            Armor oldDef = hero.GetEquipment().Body as Armor;
                            int oldDefense = oldDef.Defense + ((oldDef.StatAgility + oldDef.StatMagic + oldDef.StatStrength + oldDef.StatVitality) * 10) + oldDef.ElementalAbsorb.Count * 10 + oldDef.ElementalHalf.Count * 10 + oldDef.ElementalImmunity.Count * 10;

                            if (oldDefense < defense)
                            {
                                modifier = 1;
                            }
                            else if (oldDefense > defense)
                            {
                                modifier = -1;
                            }
                        }
                    }
                    else if (sA.ArmorCat == Armor.ArmorType.HEAVY_HEADGEAR || sA.ArmorCat == Armor.ArmorType.MEDIUM_HEADGEAR || sA.ArmorCat == Armor.ArmorType.LIGHT_HEADGEAR)
                    {
                        // The three headgear weights likewise share the HeadGear slot.
                        if (hero.GetEquipment().HeadGear == sItem)
                        {
                            spriteBatch.Draw(shop, heroPos[i], new Rectangle(426, 75, 20, 25), alpha);
                            continue;
                        }
                        else if (hero.GetEquipment().HeadGear == null)
                        {
                            modifier = 1;
                        }
                        else
                        {
                            Armor oldDef = hero.GetEquipment().HeadGear as Armor;
                            int oldDefense = oldDef.Defense + ((oldDef.StatAgility + oldDef.StatMagic + oldDef.StatStrength + oldDef.StatVitality) * 10) + oldDef.ElementalAbsorb.Count * 10 + oldDef.ElementalHalf.Count * 10 + oldDef.ElementalImmunity.Count * 10;

                            if (oldDefense < defense)
                            {
                                modifier = 1;
                            }
                            else if (oldDefense > defense)
                            {
                                modifier = -1;
                            }
                        }
                    }
                }
                else { return; }

                // Slots with nothing to compare, or equal scores, fall through to the neutral
                // marker.
                if (modifier == 1)
                {
                    spriteBatch.Draw(shop, heroPos[i], new Rectangle(426, 0, 19, 25), alpha);
                }
                else if (modifier == -1)
                {
                    spriteBatch.Draw(shop, heroPos[i], new Rectangle(426, 26, 19, 25), alpha);
                }
                else
                {
                    spriteBatch.Draw(shop, heroPos[i], new Rectangle(426, 52, 20, 22), alpha);
                }
            }
        }

        /// <summary>
        /// Draws the scroll thumb for a list longer than five rows, placing it between yBase and y
        /// 420 in proportion to how far itemsPositioner has scrolled. alpha is only read, even
        /// though it is passed by ref.
        /// </summary>
        private void DrawSlider(GameTime gameTime, SpriteBatch spriteBatch, int xBase, int yBase, ref Color alpha)
        {
            Vector2 sliderPos = Vector2.Zero;

            // Item-based lists (shop outside magic, ITEMS, INFO) measure currentItems, while the
            // magic shop measures currentSpells.
            if ((currentSubScreen == SubScreen.SHOP && currentSubSubScreen != SubSubScreen.SHOP_MAGIC) || currentSubScreen == SubScreen.ITEMS || currentSubScreen == SubScreen.INFO)
            {
                // Five or fewer rows fit without scrolling, so no slider is drawn.
                if (currentItems == null || currentItems.Count < 6)
                {
                    return;
                }
                // maximum is the scroll range in pixels: (count - 5.5) rows times ITEM_SPACING.
                // With 10 items that is 4.5 * ITEM_SPACING.
                int maximum = Math.Max(0, (int)((currentItems.Count - 5.5f) * ITEM_SPACING));
                int offset = 0;
                if (itemsPositioner != 0)
                {
                    // itemsPositioner is zero or negative while scrolling down, so negating it
                    // gives the fraction scrolled. At itemsPositioner == -maximum the offset is
                    // 420 - yBase and the thumb sits at y 420.
                    offset = (int)((420 - yBase) * (((float)(-itemsPositioner)/maximum)));
                }


                sliderPos = new Vector2(xBase, yBase + offset);
            }
            else if (currentSubScreen == SubScreen.SHOP && currentSubSubScreen == SubSubScreen.SHOP_MAGIC)
            {
                if (currentSpells == null || currentSpells.Count < 6)
                {
                    return;
                }
                // Uses the same scroll range and proportion as the item list, measured on the
                // spell count.
                int maximum = Math.Max(0, (int)((currentSpells.Count - 5.5f) * ITEM_SPACING));
                int offset = 0;
                if (itemsPositioner != 0)
                {
                    offset = (int)((420 - yBase) * (((float)(-itemsPositioner) / maximum)));
                }

                sliderPos = new Vector2(xBase, yBase + offset);
            }

            // The thumb uses the same shop texture region (426,102) in both lists.
            spriteBatch.Draw(shop, sliderPos, new Rectangle(426, 102, 30, 34), alpha);
        }

        /// <summary>
        /// Puts every hero back at position zero with a fresh animation: HURT for wounded heroes
        /// and NORMAL for all others.
        /// </summary>
        private void ClearHeroAnimations()
        {
            foreach (HeroActor hero in Player.Instance.Heroes)
            {
                // DrawHero overwrites this position every time it draws, so zero only holds until
                // the next draw.
                hero.GetPosition().Position = Vector2.Zero;
                if (hero.GetAttributeHero().IsWounded)
                {
                    hero.GetSprite().ForceAnimation(new Animation(AnimationType.HURT, new Animation.AnimationHelper()));
                }
                else
                {
                    hero.GetSprite().ForceAnimation(new Animation(AnimationType.NORMAL,
                        new Animation.AnimationHelper()));
                }
            }
        }

        /// <summary>
        /// Chooses the hero's animation from its state, then stores pos on the hero and draws it
        /// there with color. Animations are forced only on a state change, so a running one is not
        /// restarted every frame.
        /// </summary>
        private void DrawHero(HeroActor hero, GameTime gameTime, SpriteBatch spriteBatch, Vector2 pos, Color color)
        {
            // Wounded is checked before dead, so a hero flagged as both shows the WOUNDED
            // animation.
            if (hero.GetAttributeHero().IsWounded)
            {
                if (hero.GetSprite().CurrentAnimation == null || hero.GetSprite().CurrentAnimation.AnimType != AnimationType.WOUNDED)
                {
                    Animation.AnimationHelper aH = new Animation.AnimationHelper();
                    hero.GetSprite().ForceAnimation(new Animation(AnimationType.WOUNDED, aH));
                }
            }
            else if (hero.GetAttributeHero().IsDead)
            {
                // A dead hero's sprite is turned a quarter turn (PI / 2) and shifted by (-48,
                // -33).
                if (hero.GetSprite().CurrentAnimation == null || hero.GetSprite().CurrentAnimation.AnimType != AnimationType.DEAD)
                {
                    Animation.AnimationHelper aH = new Animation.AnimationHelper();
                    aH.Rotation = (float)Math.PI / 2;
                    aH.Translation = new Vector2(-48, -33);
                    hero.GetSprite().ForceAnimation(new Animation(AnimationType.DEAD, aH));
                }
            }
            else if ((!hero.GetAttributeHero().IsWounded && (hero.GetSprite().CurrentAnimation == null || hero.GetSprite().CurrentAnimation.AnimType == AnimationType.WOUNDED))
                || (!hero.GetAttributeHero().IsDead && (hero.GetSprite().CurrentAnimation == null || hero.GetSprite().CurrentAnimation.AnimType == AnimationType.DEAD)))
            {
                // Reached only when the hero is neither wounded nor dead. It returns to NORMAL
                // when the sprite has no animation or is still showing WOUNDED or DEAD, and leaves
                // any other animation, such as the shop's victory loop, running.
                Animation.AnimationHelper aH = new Animation.AnimationHelper();
                hero.GetSprite().ForceAnimation(new Animation(AnimationType.NORMAL, aH));
            }

            // The position is written onto the hero before drawing, and Draw is given that same
            // stored value together with 0.5f as its last argument.
            hero.GetPosition().Position = pos;
            hero.Draw(gameTime, spriteBatch, hero.GetPosition().Position, color, 0.5f);
        }
    }
}
