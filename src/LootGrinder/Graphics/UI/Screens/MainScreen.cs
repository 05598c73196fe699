/*
 * The hub screen for the game's town menus: it keeps which sub-screen is shown (main, grind, inn,
 * shop, items, party, info, save, quit or trial) along with the one being faded out, and the shop
 * and list state those menus share. Update counts its timers down by elapsed milliseconds and does
 * nothing else while the transition timer runs. Once that timer is zero, Update animates heroes,
 * clamps the cursor and scrolls the visible list. Draw paints the previous sub-screen and then the
 * current one, each with an alpha derived from the same timer, so the two cross-fade. Initialize
 * must run before Update so the -1 "nothing selected" values and the first switch to MAIN are in
 * place.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using LootGrinder.Graphics.Effects;
using LootGrinder.Logic;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Audio;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Spells;
using LootGrinder.Utility;
using LootGrinder.Graphics.UI.Widgets;

namespace LootGrinder.Graphics.UI.Screens
{
    public partial class MainScreen : Screen
    {
        /// <summary>
        /// Sprite sheets filled by Load. DrawMain uses main as the full background, takes the save
        /// icon from misc at (0,0,103,103) and the menu cursor frame from shop at (0,757,262,206).
        /// </summary>
        Texture2D main;
        Texture2D grind;
        Texture2D shop;
        Texture2D misc;

        /// <summary>
        /// Timer lengths are in milliseconds. ITEM_SPACING is the pixel height of one list row in
        /// the scroll limits. TRANSITION drives both fade curves in Draw.
        /// </summary>
        private const int INPUT_TIMER_INTERVAL = 210;
        private const int TRANSITION = 800;
        private const int RANDOM_HERO_ANIMATION = 8000;
        private const int TRIAL_CHECK_TIMER = 4000;
        private const int ITEM_SPACING = 50;
        private const int JOB_STARTIN_X = 180;

        /// <summary>
        /// The countdowns drop by elapsed milliseconds only while positive. inputTimer and
        /// trialTimer may end a little below zero, while timer is clamped to exactly zero because
        /// Draw tests it for zero.
        /// </summary>
        private int inputTimer;
        private int timer;
        private int randomHeroAnimationTimer;
        private int trialTimer;

        /// <summary>
        /// Room for four heroes is reserved up front, and the list is exposed read-only through
        /// LoadedHeroes.
        /// </summary>
        private List<HeroActor> loadedHeroes = new List<HeroActor>(4);
        /// <summary>
        /// The pair currentSubScreen and lastSubScreen drives the cross-fade: the current screen
        /// fades in over the last one. Draw sets lastSubScreen to NONE once the fade timer is zero.
        /// </summary>
        private SubScreen currentSubScreen;

        private SubSubScreen currentSubSubScreen;
        private SubScreen lastSubScreen;

        /// <summary>
        /// This field is static, so its value is shared by every MainScreen and is not reset by
        /// Initialize.
        /// </summary>
        private static CursorIDGrind lastGrindCursor;
        /// <summary>
        /// This is an angle in radians for the spinning save icon. Update advances it and keeps it
        /// within (0, π].
        /// </summary>
        private float saveRotation;

        /// <summary>
        /// When true and the shop's magic section is open, the spell list rather than the item list
        /// sets the cursor range and scroll length.
        /// </summary>
        private bool buying;

        /// <summary>
        /// itemsPositioner is the list's scroll offset, kept between a negative limit and 0.
        /// itemPositionDelta is scrolling still to apply, moved 5 pixels per Update.
        /// </summary>
        private int itemsPositioner;
        private int itemPositionDelta;
        private List<Item> currentItems;
        private List<Spell> currentSpells;
        /// <summary>
        /// Initialize sets -1 in these fields to mean nothing is selected yet.
        /// </summary>
        private int selectedCategory;
        private int selectedItem;
        private short purchaseCount;
        private int selectedHero;
        private double shopSeed;
        private int lastShopIndex;

        private int lastMainScreenIndex;
        private bool showItemInformation;
        private bool showEquipInformation;
        private bool drawRemoveButton;
        private object usedObject;

        public List<HeroActor> LoadedHeroes { get { return loadedHeroes; } }

        #region Widgets

        /// <summary>
        /// Each hit area is a rectangle in screen pixels. Controls built at (0,0) have only their
        /// size given here.
        /// </summary>
        TouchSpot backButton = new TouchSpot(new Rectangle(725, 405, 70, 70));

        /// <summary>
        /// The six main-menu tiles form a 3×2 grid of 242×182 areas.
        /// </summary>
        TouchSpot grindButton = new TouchSpot(new Rectangle(18, 17, 242, 182));
        TouchSpot innButton = new TouchSpot(new Rectangle(282, 17, 242, 182));
        TouchSpot shopButton = new TouchSpot(new Rectangle(543, 17, 242, 182));
        TouchSpot itemsButton = new TouchSpot(new Rectangle(18, 211, 242, 182));
        TouchSpot partyButton = new TouchSpot(new Rectangle(282, 211, 242, 182));
        TouchSpot saveButton = new TouchSpot(new Rectangle(513, 211, 242, 182));

        /// <summary>
        /// The eight grind destinations form a 4×2 grid of 165×182 areas.
        /// </summary>
        TouchSpot fieldsButton = new TouchSpot(new Rectangle(28, 14, 165, 182));
        TouchSpot mountainButton = new TouchSpot(new Rectangle(221, 14, 165, 182));
        TouchSpot forestButton = new TouchSpot(new Rectangle(414, 14, 165, 182));
        TouchSpot desertButton = new TouchSpot(new Rectangle(608, 14, 165, 182));
        TouchSpot dungeonButton = new TouchSpot(new Rectangle(28, 212, 165, 182));
        TouchSpot caveButton = new TouchSpot(new Rectangle(221, 212, 165, 182));
        TouchSpot towerButton = new TouchSpot(new Rectangle(414, 212, 165, 182));
        TouchSpot tombButton = new TouchSpot(new Rectangle(608, 212, 165, 182));
        TouchSpot yesButton = new TouchSpot(new Rectangle(395, 310, 108, 70));

        TouchSpot shopWeaponsButton = new TouchSpot(new Rectangle(170, 17, 231, 182));
        TouchSpot shopArmorButton = new TouchSpot(new Rectangle(440, 17, 193, 182));
        TouchSpot shopItemsButton = new TouchSpot(new Rectangle(188, 217, 193, 182));
        TouchSpot shopMagicButton = new TouchSpot(new Rectangle(440, 217, 193, 182));

        TouchSpot buyButton = new TouchSpot(new Rectangle(125, 17, 158, 70));
        TouchSpot sellButton = new TouchSpot(new Rectangle(275, 17, 158, 70));
        TouchSpot purchaseUpButton = new TouchSpot(new Rectangle(0, 0, 37, 31), 8);
        TouchSpot purchaseDownButton = new TouchSpot(new Rectangle(0, 0, 37, 31), 8);
        TouchSpot purchaseAcceptButton = new TouchSpot(new Rectangle(0, 0, 119, 45), 5);

        TouchSpot useButton = new TouchSpot(new Rectangle(0, 0, 124, 58));

        TouchSpot info1Button = new TouchSpot(new Rectangle(235, 128, 124, 58), 10);
        TouchSpot info2Button = new TouchSpot(new Rectangle(625, 128, 124, 58), 10);
        TouchSpot info3Button = new TouchSpot(new Rectangle(235, 328, 124, 58), 10);
        TouchSpot info4Button = new TouchSpot(new Rectangle(625, 328, 124, 58), 10);
        TouchSpot formationAButton = new TouchSpot(new Rectangle(580, 415, 60, 50));
        TouchSpot formationBButton = new TouchSpot(new Rectangle(650, 415, 60, 50));

        TouchSpot jobButton = new TouchSpot(new Rectangle(620, 70, 158, 70));
        TouchSpot abilityButton = new TouchSpot(new Rectangle(620, 145, 158, 70));
        TouchSpot equipmentButton = new TouchSpot(new Rectangle(620, 220, 158, 70));
        TouchSpot magicButton = new TouchSpot(new Rectangle(620, 295, 138, 70));
        TouchSpot autoButton = new TouchSpot(new Rectangle(410, 20, 158, 70));

        
        TouchSpot removeButton = new TouchSpot(new Rectangle(0, 0, 160, 45), 10);
        
        TouchSpot pearlButton = new TouchSpot(new Rectangle(0, 167, 158, 70));
        TouchSpot diamondButton = new TouchSpot(new Rectangle(0, 242, 158, 70));
        TouchSpot castButton = new TouchSpot(new Rectangle(0, 0, 121, 45), 10);

        TouchSpot saveGameButton = new TouchSpot(new Rectangle(595, 412, 124, 58));

        TouchSpot codeButton = new TouchSpot(new Rectangle(100, 412, 124, 58));

        TouchSpot resetViewButton = new TouchSpot(new Rectangle(229, 412, 124, 58));

        TouchSpot confirmYesButton = new TouchSpot(new Rectangle(238, 295, 108, 70));
        TouchSpot confirmNoButton = new TouchSpot(new Rectangle(438, 295, 108, 70));

        #endregion Widgets

        #region Intilization Code

        /// <summary>
        /// Resets the screen to a known state and requests the MAIN sub-screen, then lets the base
        /// class finish initialising.
        /// </summary>
        public override void Initialize()
        {
            timer = 0;
            currentSubScreen = SubScreen.BLANK;
            currentSubSubScreen = SubSubScreen.NONE;
            // inputTimer starts at 1200 ms instead of zero, so it is still counting down when the
            // screen first updates.
            inputTimer = 1200;
            selectedCategory = -1;
            selectedItem = -1;
            selectedHero = -1;
            shopSeed = -1;
            lastMainScreenIndex = 0;
            // This runs after the fields above are reset, so the switch sees the cleared cursor,
            // selection and shop values.
            ChangeSubScreen(SubScreen.MAIN);
            base.Initialize();
        }

        /// <summary>
        /// The heroes belong to the Player singleton and outlive this screen, so their sprites have
        /// any animation cleared on the way out before the base class tears down.
        /// </summary>
        public override void Uninitialize()
        {
            for (int i = 0; i < Player.Instance.Heroes.Count; i++)
            {
                Player.Instance.Heroes[i].GetSprite().ClearAnimation();
            }
            base.Uninitialize();
        }

        #endregion Initialization

        #region Load

        /// <summary>
        /// Loads the four sheets in order and reports 20, 40, 60 and 80 percent after each one,
        /// then 100 once audio is loaded. The "main" song starts playing only after everything is
        /// in memory.
        /// </summary>
        public override void Load()
        {
            main = content.Load<Texture2D>(@"Main\main");
            ChangeLoadPercent(20);
            grind = content.Load<Texture2D>(@"Main\grind");
            ChangeLoadPercent(40);
            shop = content.Load<Texture2D>(@"Main\shop");
            ChangeLoadPercent(60);
            misc = content.Load<Texture2D>(@"Main\misc");
            ChangeLoadPercent(80);
            LoadAudio();
            ChangeLoadPercent(100);
            SoundManager.Instance.PlaySong("main", true);
        }

        #endregion

        #region Update

        /// <summary>
        /// Advances this screen by one frame. Timers tick first, then heroes on the outgoing
        /// sub-screen update, then the current sub-screen's logic runs.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (inputTimer > 0)
            {
                inputTimer -= gameTime.ElapsedGameTime.Milliseconds;
            }

            if (trialTimer > 0)
            {
                trialTimer -= gameTime.ElapsedGameTime.Milliseconds;
            }

            // While a transition is running, the timer is the only thing that advances. Returning
            // here freezes cursor checks, scrolling and hero animation until the fade ends.
            if (timer > 0)
            {
                timer -= gameTime.ElapsedGameTime.Milliseconds;
                if (timer < 0)
                {
                    timer = 0;
                }
                return;
            }

            // Heroes shown on the sub-screen being faded out keep animating, and the save icon
            // keeps turning when that screen is MAIN.
            switch (lastSubScreen)
            {
                case SubScreen.MAIN:
                    // Dividing by 530 gives one radian per 530 ms. A 16 ms frame adds about 0.030
                    // rad, and subtracting π each time the angle passes it keeps the angle small.
                    saveRotation += gameTime.ElapsedGameTime.Milliseconds / 530.0f;
                    if (saveRotation > Math.PI)
                    {
                        saveRotation -= (float)Math.PI;
                    }
                    for (int i = 0; i < Player.Instance.Heroes.Count; i++)
                    {
                        HeroActor ha = Player.Instance.Heroes[i];
                        ha.Update(gameTime);
                    }
                    break;
                case SubScreen.SHOP:
                    for (int i = 0; i < Player.Instance.Heroes.Count; i++)
                    {
                        HeroActor ha = Player.Instance.Heroes[i];
                        ha.Update(gameTime);
                    }
                    break;
                case SubScreen.PARTY:
                    for (int i = 0; i < Player.Instance.Heroes.Count; i++)
                    {
                        HeroActor ha = Player.Instance.Heroes[i];
                        ha.Update(gameTime);
                    }
                    break;
                case SubScreen.ITEMS:
                    break;
            }

            switch (currentSubScreen)
            {
                case SubScreen.BLANK:
                    ChangeSubScreen(SubScreen.MAIN);
                    // The timer is tripled after ChangeSubScreen, so the transition out of BLANK
                    // is three times as long as whatever that call left in timer.
                    timer *= 3;
                    break;
                case SubScreen.MAIN:
                    randomHeroAnimationTimer -= gameTime.ElapsedGameTime.Milliseconds;

                    saveRotation += gameTime.ElapsedGameTime.Milliseconds / 530.0f;
                    if (saveRotation > Math.PI)
                    {
                        saveRotation -= (float)Math.PI;
                    }
                    // The glow sits at (665,280), the same centre DrawMain uses for the save icon.
                    Vector3 vec = new Vector3(665, 280, 0);
                    ParticleManager.Instance.Trigger(ParticleType.GLOW_WHITE, ref vec);
                    for (int i = 0; i < Player.Instance.Heroes.Count; i++)
                    {
                        HeroActor ha = Player.Instance.Heroes[i];
                        ha.Update(gameTime);
                    }

                    // Every 8000 ms one hero index is picked at random. A wounded or dead pick is
                    // skipped rather than rerolled, and the timer resets either way, so the next
                    // attempt is another full interval away.
                    if (randomHeroAnimationTimer <= 0)
                    {
                        randomHeroAnimationTimer = RANDOM_HERO_ANIMATION;
                        int r = UtilityMath.RandomInt(0, 3);
                        if (!Player.Instance.Heroes[r].GetAttributeHero().IsWounded &&
                            !Player.Instance.Heroes[r].GetAttributeHero().IsDead)
                        {
                            Player.Instance.Heroes[r].GetSprite().ForceAnimation(GetRandomHeroAnimation());
                        }
                    }

                    break;
                case SubScreen.SHOP:
                    for (int i = 0; i < Player.Instance.Heroes.Count; i++)
                    {
                        HeroActor ha = Player.Instance.Heroes[i];
                        ha.Update(gameTime);
                    }

                    // Cursor indices from 2 upward are list rows. An index past the last row
                    // resets to 0 when buying magic or in any non-magic shop section.
                    if (currentSubSubScreen != SubSubScreen.NONE)
                    {
                        if (cursorIndex >= 2 &&
                            ((currentSubSubScreen == SubSubScreen.SHOP_MAGIC && buying && currentSpells.Count + 2 < cursorIndex) ||
                             (currentSubSubScreen != SubSubScreen.SHOP_MAGIC && currentItems.Count + 2 < cursorIndex)))
                        {
                            cursorIndex = 0;
                        }
                        else
                        {
                            // This branch is reached when selling in the magic section. For
                            // example, with 3 items and cursorIndex 6, the first test fails
                            // because neither alternative applies, and 3 + 2 < 6 moves the cursor
                            // to 1.
                            if (!buying && currentItems != null && currentItems.Count + 2 < cursorIndex)
                            {
                                cursorIndex = 1;
                            }
                        }
                    }

                    // The length of the visible list: spells while buying magic, otherwise items,
                    // and 0 when the chosen list is null or empty.
                    int count = 0;

                    if (currentSubSubScreen == SubSubScreen.SHOP_MAGIC && buying && currentSpells != null && currentSpells.Count > 0)
                    {
                        count = currentSpells.Count;
                    }
                    else if (currentItems != null && currentItems.Count > 0)
                    {
                        count = currentItems.Count;
                    }


                    // Each Update moves 5 pixels of pending scroll into the offset. For example, a
                    // delta of 50 finishes after ten updates.
                    if (itemPositionDelta != 0 && count > 0)
                    {
                        if (itemPositionDelta > 0)
                        {
                            itemPositionDelta -= 5;
                            itemsPositioner += 5;
                        }
                        else
                        {
                            itemPositionDelta += 5;
                            itemsPositioner -= 5;
                        }

                        if (itemPositionDelta + 0.5f > 0 && itemPositionDelta - 0.5f < 0)
                        {
                            itemPositionDelta = 0;
                        }

                        // The lowest offset allowed still shows the last row above a 200-pixel
                        // margin. On a 480-pixel-high screen with 10 rows, maxY is 480 - 500 - 200
                        // = -220.
                        int maxY = DeviceManager.Instance.ScreenHeight - (ITEM_SPACING * count) - 200;

                        if (itemsPositioner < maxY)
                        {
                            itemsPositioner = maxY;
                        }

                        // When the list fits, maxY is positive. With 2 rows, 480 - 100 - 200 =
                        // 180, so the first clamp raises the offset to 180 and this clamp brings
                        // it back to 0, leaving the list unscrolled.
                        if (itemsPositioner > 0)
                        {
                            itemsPositioner = 0;
                        }
                    }
                    break;
                case SubScreen.ITEMS:
                    // In the items list, an index equal to count + 2 also counts as out of range
                    // (the shop allows it), so the cursor returns to 0.
                    if (currentSubSubScreen != SubSubScreen.NONE &&
                        cursorIndex >= 2 &&
                        currentItems.Count + 2 <= cursorIndex)
                    {
                        cursorIndex = 0;
                    }

                    // The scrolling here works as in the shop, except the length comes only from
                    // currentItems.
                    if (itemPositionDelta != 0 && currentItems != null && currentItems.Count > 0)
                    {
                        if (itemPositionDelta > 0)
                        {
                            itemPositionDelta -= 5;
                            itemsPositioner += 5;
                        }
                        else
                        {
                            itemPositionDelta += 5;
                            itemsPositioner -= 5;
                        }

                        if (itemPositionDelta + 0.5f > 0 && itemPositionDelta - 0.5f < 0)
                        {
                            itemPositionDelta = 0;
                        }

                        int maxY = DeviceManager.Instance.ScreenHeight - (ITEM_SPACING * currentItems.Count) - 200;

                        if (itemsPositioner < maxY)
                        {
                            itemsPositioner = maxY;
                        }

                        if (itemsPositioner > 0)
                        {
                            itemsPositioner = 0;
                        }
                    }
                    break;
                case SubScreen.PARTY:
                case SubScreen.INFO:
                    // The party and info screens animate heroes every frame. Random idle
                    // animations play only with no sub-sub-screen open.
                    randomHeroAnimationTimer -= gameTime.ElapsedGameTime.Milliseconds;
                    for (int i = 0; i < Player.Instance.Heroes.Count; i++)
                    {
                        HeroActor ha = Player.Instance.Heroes[i];
                        ha.Update(gameTime);
                    }
                    if (currentSubSubScreen == SubSubScreen.NONE)
                    {
                        if (randomHeroAnimationTimer <= 0)
                        {
                            randomHeroAnimationTimer = RANDOM_HERO_ANIMATION;
                            int r = UtilityMath.RandomInt(0, 3);
                            if (!Player.Instance.Heroes[r].GetAttributeHero().IsWounded &&
                                !Player.Instance.Heroes[r].GetAttributeHero().IsDead)
                            {
                                Player.Instance.Heroes[r].GetSprite().ForceAnimation(GetRandomHeroAnimation());
                            }
                        }
                    }
                    else if (currentSubSubScreen == SubSubScreen.INFO_EQUIP)
                    {
                        if (itemPositionDelta != 0 && currentItems != null && currentItems.Count > 0)
                        {
                            if (itemPositionDelta > 0)
                            {
                                itemPositionDelta -= 5;
                                itemsPositioner += 5;
                            }
                            else
                            {
                                itemPositionDelta += 5;
                                itemsPositioner -= 5;
                            }

                            if (itemPositionDelta + 0.5f > 0 && itemPositionDelta - 0.5f < 0)
                            {
                                itemPositionDelta = 0;
                            }

                            // For example, on a 480-pixel-high screen with 4 items, maxY is 480 -
                            // 200 - 370 = -90, so the list scrolls at most 90 pixels.
                            int maxY = DeviceManager.Instance.ScreenHeight - (ITEM_SPACING * currentItems.Count) - 370;

                            if (itemsPositioner < maxY)
                            {
                                itemsPositioner = maxY;
                            }

                            if (itemsPositioner > 0)
                            {
                                itemsPositioner = 0;
                            }
                        }
                    }
                    break;
                case SubScreen.TRIAL:
                    // The trial screen closes by itself and returns to MAIN once the device
                    // reports it is no longer in trial mode.
                    if (!DeviceManager.Instance.TrialMode)
                    {
                        ChangeSubScreen(SubScreen.MAIN);
                    }
                    break;
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the outgoing sub-screen first and the incoming one on top, both inside one sprite
        /// batch that individual draw methods may flush and restart.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, float masterAlpha)
        {
            spriteBatch.Begin();
            // All four channels carry the master fade, matching the premultiplied colours the
            // sprite batch expects.
            Color alpha = new Color(masterAlpha, masterAlpha, masterAlpha, masterAlpha);

            // Fade-out is timer / 1600, so the old screen starts at half strength when timer is
            // 800 and reaches 0 at the end. The master alpha caps it so a fade of the whole screen
            // still applies.
            float lastScreenFade = (float)(timer) / (TRANSITION * 2);
            Color lastScreenAlpha = alpha;
            if (lastScreenFade < masterAlpha)
            {
                lastScreenAlpha = new Color(lastScreenFade, lastScreenFade, lastScreenFade, lastScreenFade);
            }
            // Once the timer is zero the outgoing screen is dropped for good, and later frames
            // draw only the current one.
            if (lastScreenFade == 0)
            {
                lastSubScreen = SubScreen.NONE;
            }

            switch (lastSubScreen)
            {
                case SubScreen.MAIN:
                    DrawMain(gameTime, spriteBatch, ref lastScreenAlpha);
                    break;
                case SubScreen.GRIND:
                    DrawGrind(gameTime, spriteBatch, ref lastScreenAlpha);
                    break;
                case SubScreen.INN:
                    DrawInn(gameTime, spriteBatch, ref lastScreenAlpha);
                    break;
                case SubScreen.SHOP:
                    DrawShop(gameTime, spriteBatch, ref lastScreenAlpha);
                    break;
                case SubScreen.ITEMS:
                    DrawItems(gameTime, spriteBatch, ref lastScreenAlpha);
                    break;
                case SubScreen.PARTY:
                    DrawParty(gameTime, spriteBatch, ref lastScreenAlpha);
                    break;
                case SubScreen.INFO:
                    DrawInfo(gameTime, spriteBatch, ref lastScreenAlpha);
                    break;
                case SubScreen.SAVE:
                    DrawSave(gameTime, spriteBatch, ref lastScreenAlpha);
                    break;
                case SubScreen.QUIT:
                    DrawQuit(gameTime, spriteBatch, ref lastScreenAlpha);
                    break;
                case SubScreen.TRIAL:
                    DrawTrial(gameTime, spriteBatch, ref lastScreenAlpha);
                    break;
            }

            // Fade-in is (800 - timer) / 400: 0 at timer 800, 1 at 400, and 2 at 0. Because the
            // master alpha is used whenever the fade is not lower, the new screen is fully visible
            // for the second half of the transition.
            float currentScreenFade = (float)(TRANSITION - timer) / (TRANSITION / 2);
            Color currentScreenAlpha = alpha;
            if (currentScreenFade < masterAlpha)
            {
                currentScreenAlpha = new Color(currentScreenFade, currentScreenFade, currentScreenFade, currentScreenFade);
            }

            switch (currentSubScreen)
            {
                case SubScreen.MAIN:
                    DrawMain(gameTime, spriteBatch, ref currentScreenAlpha);
                    break;
                case SubScreen.GRIND:
                    DrawGrind(gameTime, spriteBatch, ref currentScreenAlpha);
                    break;
                case SubScreen.INN:
                    DrawInn(gameTime, spriteBatch, ref currentScreenAlpha);
                    break;
                case SubScreen.SHOP:
                    DrawShop(gameTime, spriteBatch, ref currentScreenAlpha);
                    break;
                case SubScreen.ITEMS:
                    DrawItems(gameTime, spriteBatch, ref currentScreenAlpha);
                    break;
                case SubScreen.PARTY:
                    DrawParty(gameTime, spriteBatch, ref currentScreenAlpha);
                    break;
                case SubScreen.INFO:
                    DrawInfo(gameTime, spriteBatch, ref currentScreenAlpha);
                    break;
                case SubScreen.SAVE:
                    DrawSave(gameTime, spriteBatch, ref currentScreenAlpha);
                    break;
                case SubScreen.QUIT:
                    DrawQuit(gameTime, spriteBatch, ref currentScreenAlpha);
                    break;
                case SubScreen.TRIAL:
                    DrawTrial(gameTime, spriteBatch, ref currentScreenAlpha);
                    break;
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Draws the town view: background, particles, heroes in two rows, the spinning save icon,
        /// the gold total and, when MAIN is current, the cursor.
        /// </summary>
        public void DrawMain(GameTime gameTime, SpriteBatch spriteBatch, ref Color alpha)
        {
            spriteBatch.Draw(main, new Vector2(0, 0), null, alpha, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
            // The batch is flushed so everything drawn from here lands over the background,
            // starting with the particle base layer.
            spriteBatch.End();
            spriteBatch.Begin();
            ParticleManager.Instance.DrawBaseLayer(gameTime);
            for (int i = 0; i < Player.Instance.Heroes.Count; i++)
            {
                HeroActor ha = Player.Instance.Heroes[i];
                // Heroes are split into two rows by even or odd index. With BACK formation, even
                // indices stand in the upper row at y 305 and odd ones in the lower row at y 335;
                // FRONT swaps them.
                if ((i % 2 == 0 && Player.Instance.Formation == FormationPositions.BACK) ||
                    ((i % 2 != 0) && Player.Instance.Formation == FormationPositions.FRONT))
                {
                    // Hero columns are 51 pixels apart, so four heroes stand at x 320, 371, 422
                    // and 473. The upper row is drawn first so the lower row overlaps it.
                    DrawHero(ha, gameTime, spriteBatch, new Vector2(320 + (i * 51), 305), alpha);
                }
            }

            for (int i = 0; i < Player.Instance.Heroes.Count; i++)
            {
                HeroActor ha = Player.Instance.Heroes[i];
                if ((i % 2 != 0 && Player.Instance.Formation == FormationPositions.BACK) ||
                    ((i % 2 == 0) && Player.Instance.Formation == FormationPositions.FRONT))
                {
                    DrawHero(ha, gameTime, spriteBatch, new Vector2(320 + (i * 51), 335), alpha);
                }
            }

            // The icon is drawn twice from a copy of the fade colour. The back copy is capped at
            // alpha 180 and drawn at 0.8 scale.
            Color saveIconAlpha = new Color(alpha.R, alpha.G, alpha.B, alpha.A);
            if (alpha.A >= 180)
            {
                saveIconAlpha.A = 180;
            }
            // The back copy turns 1.2 times as fast as the front one, with a π/4 offset. The
            // origin (51,51) is the centre of the 103-pixel sprite, so both copies spin in place
            // at (665,280).
            spriteBatch.Draw(misc, new Vector2(665, 280), new Rectangle(0, 0, 103, 103),
                 saveIconAlpha, saveRotation + (float)Math.PI / 4 + (saveRotation * .2f), new Vector2(51, 51), 0.8f,
                 SpriteEffects.None, 0.5f);
            // The front copy is capped at 240, so it stays slightly translucent even at full fade.
            if (alpha.A >= 240)
            {
                saveIconAlpha.A = 240;
            }
            else
            {
                saveIconAlpha.A = alpha.A;
            }
            spriteBatch.Draw(misc, new Vector2(665, 280), new Rectangle(0, 0, 103, 103),
                saveIconAlpha, saveRotation, new Vector2(51, 51), 1.0f, SpriteEffects.None, 0.5f);

            // The invariant culture with N0 gives comma-grouped whole numbers whatever the device
            // locale, so 1234567 shows as "1,234,567".
            string goldMessage = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:N0}", Player.Instance.Gold);
            UIManager.Instance.DrawTextWithShadow(spriteBatch, goldMessage, new Vector2(520, 423), FontType.DEFAULT, alpha);

            // The cursor is drawn only when MAIN is the current screen, not while it fades out.
            // cursorLocations is indexed by cursorIndex, so the index must be a valid position in
            // it.
            if (cursorIndex != -1 && currentSubScreen == SubScreen.MAIN)
            {
                // The origin (131,103) is the centre of the 262×206 frame, so each cursor location
                // marks the centre of the tile it highlights.
                spriteBatch.Draw(shop, cursorLocations[cursorIndex], new Rectangle(0, 757, 262, 206), alpha, 0,
                                        new Vector2(131, 103), 1.0f, SpriteEffects.None, 0);
            }
        }

        #endregion
    }
}
