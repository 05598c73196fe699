/*
 * Runs the player's side of a battle: it queues heroes as their action menus become ready,
 * animates a menu for the hero at the front, and steps the player through the main menu, a spell
 * or item list, target selection and pause using gamepad input. The chosen action is then enqueued
 * on BattleManager. Update, OnGamePadEvent and Draw share the same state: currentReadyHero,
 * primaryAction, currentSubScreen, actionTimer, targetTimer, and the base class's cursorLocations
 * and cursorIndex. Input records a choice and sets a timer. Update commits the choice and clears
 * currentReadyHero so the next queued hero can take the menu. Draw needs the textures that only
 * Load assigns.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LootGrinder.Graphics.Animations;
using LootGrinder.Graphics.UI.Widgets;
using LootGrinder.Logic;
using LootGrinder.Logic.Events;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Jobs.Abilities;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Battles.Actions.HeroActions;
using LootGrinder.Logic.Battles.Formulas;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.Tasklets;
using LootGrinder.Logic.Tasklets.Tasks;
using LootGrinder.Logic.Audio;
using LootGrinder.Logic.World;
using LootGrinder.Utility;

namespace LootGrinder.Graphics.UI.Screens
{
	/// <summary>
	/// Screen for one battle. Its per-battle UI state is reset in Initialize, and its textures and
	/// audio are loaded in Load.
	/// </summary>
	public class BattleScreen : Screen
	{
		#region Enums, Sub-Classes, etc.

		/// <summary>
		/// Indices into cursorLocations for the main menu when the hero has both abilities. When an
		/// ability has no button, later entries shift down by one, and OnGamePadEvent recomputes
		/// those shifted indices as locals.
		/// </summary>
		private enum CursorID : int
		{
			UNKNOWN = -1,
			ATTACK = 0,
			ABILITY1 = 1,
			ABILITY2 = 2,
			ITEMS = 3,
			DEFEND = 4,
			RUN = 5
		}

		/// <summary>
		/// Overlay the screen is showing. Update, Draw and OnGamePadEvent each branch on it.
		/// </summary>
		public enum SubScreen
		{
			NONE,
			TARGET_SELECTION,
			SPELL_MENU,
			ITEM_MENU,
			PAUSE,
			END
		}

		#endregion Enums, Sub-Classes, etc.

		#region Constants

		/// <summary>
		/// Minimum milliseconds between accepted gamepad inputs. Each handled press sets inputTimer
		/// to this value, and Update counts it down.
		/// </summary>
		private const int INPUT_TIMER_INTERVAL = 210;
		/// <summary>
		/// Length in milliseconds of the menu's opening animation. actionTimer grows up to this
		/// value, and the menu's vertical scale is actionTimer / 300.
		/// </summary>
		private const int MAX_ACTION_TIMER = 300;
		/// <summary>
		/// Delay in milliseconds before a single target picked for an ability or spell is
		/// committed. Attacks, items and whole-side picks use 1 instead, so the next Update commits
		/// them.
		/// </summary>
		private const int MAX_TARGET_TIMER = 800;

		/// <summary>
		/// Rows visible in the spell or item list, which is also the number of slots
		/// SetItemsCursors builds.
		/// </summary>
		private const int ITEMS_PER_PAGE = 7;

		/// <summary>
		/// Screen X of hero target cursors. Any cursor entry at or right of this X counts as a
		/// hero. Anything left of it, other than the two sentinels Vector2.One and -Vector2.One,
		/// counts as a monster.
		/// </summary>
		public const int HERO_POSITION_X = 600;
		
		#endregion Constants

		#region Instance Variables

		/// <summary>
		/// Both textures are assigned in Load. actionMenu is a sheet that Draw slices with source
		/// rectangles for the menu panel, the buttons and the spell icons.
		/// </summary>
		private Texture2D hud,
		                  actionMenu;

		/// <summary>
		/// Actors chosen in target selection. They are copied into the enqueued action when
		/// targetTimer runs out.
		/// </summary>
		private List<Actor> targets = new List<Actor>();
		                  
		/// <summary>
		/// Hit areas for the menu. Their Position values anchor where buttons are drawn and where
		/// the main-menu cursor locations sit.
		/// </summary>
		private TouchSpot attackButton,
		                  ability1Button,
		                  ability2Button,
		                  itemsButton,
		                  defendButton,
		                  runButton,
		                  cancelButton,
		                  arrowLeftButton,
		                  arrowRightButton,
		                  unpauseButton;

		/// <summary>
		/// One gauge rectangle per hero, with room for four. Each width is refreshed in Update from
		/// that hero's ATB position.
		/// </summary>
		private Rectangle[] atbGauge;

		/// <summary>
		/// Passed to BattleManager.Load, and used in LoadAudio to choose between regular and boss
		/// music.
		/// </summary>
		private WorldTypes worldType;

		/// <summary>
		/// actionTimer counts milliseconds since the current hero's menu began opening, capped at
		/// MAX_ACTION_TIMER. targetTimer counts down to committing the targets. inputTimer is the
		/// debounce. selectedItemIndex is the list's first visible row, or -1 while the list is
		/// unbuilt.
		/// </summary>
		private int actionTimer,
		            targetTimer,
		            inputTimer,
					selectedItemIndex;

		/// <summary>
		/// pausedSubScreen holds the sub-screen that UnPauseGame restores.
		/// </summary>
		private SubScreen currentSubScreen,
		                  pausedSubScreen;

		/// <summary>
		/// Entries of the open list. It holds Spell objects for the spell menu or Consumable
		/// objects for the item menu, never both.
		/// </summary>
		private List<object> inventoryList = new List<object>();

		/// <summary>
		/// Heroes whose menus became ready, in arrival order. HandleHeroActionReady keeps each hero
		/// in the queue at most once.
		/// </summary>
		private Queue<HeroActor> readyQueue = new Queue<HeroActor>(4);

		/// <summary>
		/// Set once Update has built the main-menu cursor locations for the current opening, so
		/// they are built only once. Cleared whenever an action is chosen.
		/// </summary>
		private bool actionMenuPrimed;

		/// <summary>
		/// Target type last passed to SetTargetCursors. HandleMonsterDead reuses it to rebuild the
		/// cursors.
		/// </summary>
		private Spell.SpellTargetType lastTargetType;

		/// <summary>
		/// cursorIndex saved before a shoulder button jumped to a whole-side sentinel, or -1. A
		/// second shoulder press returns to it, and any direction press forgets it.
		/// </summary>
		private int cursorIndexPriorToMulti;
		
		/// <summary>
		/// Action picked from the main menu for currentReadyHero. It stays NONE while the menu is
		/// open.
		/// </summary>
		private HeroBattleTypes primaryAction;

		/// <summary>
		/// Hero whose menu is shown. It is null between turns, which lets Update dequeue the next
		/// hero.
		/// </summary>
		private HeroActor currentReadyHero;
		
		#endregion Instance Variables

		#region Properties

		public SubScreen CurrentSubScreen
		{
			get { return currentSubScreen; }
		}
		
		public HeroActor CurrentReadyHero
		{
			get { return currentReadyHero; }
		}

		#endregion Properties

		#region Constructor

		/// <summary>
		/// Subscribes HandleEvents to hero-ready and monster-death events as soon as the screen
		/// object exists.
		/// </summary>
		public BattleScreen(WorldTypes worldType)
			: base()
		{
			this.worldType = worldType;

            EventListener listener = new EventListener(HandleEvents);
            EventManager.Instance.AddListener(listener, EventType.UI_HERO_ACTION_MENU_READY);
			EventManager.Instance.AddListener(listener, EventType.MONSTER_DEAD);
		} // BattleScreen

		#endregion Constructor

		#region Public Methods

		/// <summary>
		/// Resets per-battle state, prepares each hero's ATB and gauge, and builds the touch areas
		/// before the base initialization runs.
		/// </summary>
		public override void Initialize()
		{
			currentSubScreen = SubScreen.NONE;
			currentReadyHero = null;
			primaryAction = HeroBattleTypes.NONE;
			actionMenuPrimed = false;
			lastTargetType = Spell.SpellTargetType.UNKNOWN;
			cursorIndexPriorToMulti = -1;
			actionTimer = 0;
			atbGauge = new Rectangle[4];

			// If any hero has the ALERT ability, every hero's ATB position is raised by 66. The
			// loop stops at the first such hero because one is enough.
			int offset = 0;
			foreach (HeroActor hero in Player.Instance.Heroes)
			{
				if (hero.HasAbility(JobAbilityTypes.ALERT))
				{
					offset = 66;
					break;
				}
			}
		
			for (int i = 0; i < Player.Instance.Heroes.Count; i++)
			{
				// Gauges stack 32 px apart starting at y 355. Their widths start at 0 and are set
				// in Update.
				atbGauge[i] = new Rectangle(465, 355 + 32 * i, 0, 18);
				HeroActor hero = Player.Instance.Heroes[i];
				hero.RanAway = false;
				hero.CurrentAction = HeroBattleTypes.NONE;
				hero.CurrentCastOrUse = "";
				// The reset comes before the offset, so the ALERT bonus is added to the reset
				// position.
				hero.GetATB().Reset();
				hero.GetATB().Position += offset;
			}
		
			attackButton = new TouchSpot(new Rectangle(37, 280, 125, 85));
			ability1Button = new TouchSpot(new Rectangle(167, 280, 125, 85));
			ability2Button = new TouchSpot(new Rectangle(297, 280, 125, 85));
			itemsButton = new TouchSpot(new Rectangle(37, 375, 125, 85));
			defendButton = new TouchSpot(new Rectangle(167, 375, 125, 85));
			runButton = new TouchSpot(new Rectangle(297, 375, 125, 85));
			cancelButton = new TouchSpot(new Rectangle(300, 375, 125, 85));

			arrowLeftButton = new TouchSpot(new Rectangle(50, 425, 27, 28), 15);
			arrowRightButton = new TouchSpot(new Rectangle(310, 425, 27, 28), 15);
			unpauseButton = new TouchSpot(new Rectangle(332, 295, 108, 70));

			// A value of -1 tells Update to build the spell or item list when one of those menus
			// opens.
			selectedItemIndex = -1;
			inventoryList.Clear();

			EventListener listener = new EventListener(HandleEvents);
			EventManager.Instance.AddListener(listener, EventType.UI_HERO_ACTION_MENU_READY);

			base.Initialize();
		} // Initialize

		public override void Uninitialize()
		{
			// Disposes the battle that Load set up through BattleManager.Load.
			BattleManager.Instance.Dispose();

			base.Uninitialize();
		} // Uninitialize

		/// <summary>
		/// Loads in stages and reports progress: 10 and 20 for the textures, then 30, 55 and 65
		/// inside LoadAudio, then 80, 90 and 100 here.
		/// </summary>
		public override void Load()
		{
			hud = content.Load<Texture2D>("Battle/hudXbox");
			ChangeLoadPercent(10);

			actionMenu = content.Load<Texture2D>("Battle/actionmenu");
			ChangeLoadPercent(20);

			LoadAudio();
			ChangeLoadPercent(80);

			BattleManager.Instance.Load(worldType);
			ChangeLoadPercent(90);

			// Each monster's sound key comes from its specialty name, and the same key is the
			// asset name under Sounds/Monster. The sound is loaded once per monster.
			foreach (MonsterActor monster in BattleManager.Instance.Monsters)
			{
				string sound = FormulaMonster.GetSound(monster.Monster.SpecialtyName);
				SoundManager.Instance.LoadSound(sound, String.Format("Sounds/Monster/{0}", sound), audioContent);
			}
			ChangeLoadPercent(100);

			// "battle" is the key LoadAudio registers for either a numbered battle song or the
			// boss song, so this one call plays whichever was chosen.
			SoundManager.Instance.PlaySong("battle", true);
		} // Load

		/// <summary>
		/// Runs once per frame. It counts down the debounce, picks the next living ready hero,
		/// advances the menu animation and the gauges, then acts on the sub-screen: committing
		/// targets when targetTimer expires, building the spell or item list, preparing main-menu
		/// cursors, and enqueueing actions that need no target.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			// inputTimer may drop below zero. OnGamePadEvent only checks whether it is <= 0.
			if (inputTimer > 0)
			{
				inputTimer -= gameTime.ElapsedGameTime.Milliseconds;
			}

			// Once the battle has ended or is ending, no hero turn proceeds here. OnGamePadEvent
			// still handles dismissal input.
			if (BattleManager.Instance.Ended || BattleManager.Instance.Ending)
			{
				return;
			}

			if (currentReadyHero == null)
			{
				// Dequeues until a living hero is found or the queue is empty. If the queue is
				// empty, the break happens before Dequeue, so currentReadyHero stays null and the
				// loop test is never reached. A dead hero dequeued last is left in place and
				// handled just below.
				do
				{
					if (readyQueue.Count <= 0)
						break;

					currentReadyHero = readyQueue.Dequeue();
				}
				while (currentReadyHero.GetAttributeHero().IsDead);

				// The last hero taken from the queue was dead. Its pending choice is cleared and
				// the screen waits for the next frame.
				if ((currentReadyHero != null) && (currentReadyHero.GetAttributeHero().IsDead))
				{
					CleanReadyHero();
					currentReadyHero = null;
					return;
				}
				else if (currentReadyHero != null)
				{
					// A NORMAL animation starts only when nothing is playing or the current
					// animation is waiting, so an animation in progress is not cut short.
					if ((currentReadyHero.GetSprite().CurrentAnimation == null) || (currentReadyHero.GetSprite().CurrentAnimation.IsAnimationWaiting()))
					{
						currentReadyHero.GetSprite().PlayAnimation(new Animation(AnimationType.NORMAL, new Animation.AnimationHelper()));
					}
					// The menu reopens from zero, and CleanReadyHero clears anything left from
					// this hero's earlier turn.
					actionTimer = 0;
					CleanReadyHero();

					BattleManager.Instance.Wait();
				}
			}
			else if (currentReadyHero.GetAttributeHero().IsDead)
			{
				// The hero died while its menu was open. Its choice is dropped so the next queued
				// hero can be dequeued.
				CleanReadyHero();
				currentReadyHero = null;
				return;
			}

			// The menu animates only while no action is chosen, and the clamp holds it at 300. For
			// example, 290 plus a 16 ms frame gives 306, which becomes 300.
			if ((currentReadyHero != null) && (primaryAction == HeroBattleTypes.NONE) && (actionTimer < MAX_ACTION_TIMER))
			{
				actionTimer += gameTime.ElapsedGameTime.Milliseconds;
				if (actionTimer > MAX_ACTION_TIMER)
				{
					actionTimer = MAX_ACTION_TIMER;
				}
			}

			for (int i = 0; i < Player.Instance.Heroes.Count; i++)
			{
				// ATB position is scaled from 0–255 to 0–100 px and truncated. For example,
				// position 127 gives 127 / 255 × 100 = 49.8, so the width is 49.
				atbGauge[i].Width = (int) (Player.Instance.Heroes[i].GetATB().Position / 255f * 100f * 1f);
			}

			if (currentSubScreen == SubScreen.TARGET_SELECTION)
			{
				// targetTimer counts down from 1 or 800, set in OnGamePadEvent. When it reaches
				// zero, the chosen targets are committed.
				if (targetTimer > 0)
				{
					targetTimer -= gameTime.ElapsedGameTime.Milliseconds;

					if (targetTimer <= 0)
					{
						targetTimer = 0;
						currentSubScreen = SubScreen.NONE;
						currentReadyHero.CurrentAction = primaryAction;
						// A copy is passed because targets is cleared and refilled by the next
						// selection.
						List<Actor> list = new List<Actor>(targets);

						switch (primaryAction)
						{
							// Attacks and item use enqueue a minor READY action followed by a
							// major action carrying the targets. Abilities enqueue their own
							// actions.
							case HeroBattleTypes.ATTACK:
								BattleManager.Instance.EnqueueMinorAction(new HeroAction(currentReadyHero, HeroActionType.READY));
								BattleManager.Instance.EnqueueMajorAction(new HeroAction(currentReadyHero, HeroActionType.ATTACK, list));
								break;
							case HeroBattleTypes.ABILITY1:
								currentReadyHero.Ability1.EnqueueActions(currentReadyHero, list);
								break;
							case HeroBattleTypes.ABILITY2:
								currentReadyHero.Ability2.EnqueueActions(currentReadyHero, list);
								break;
							case HeroBattleTypes.ITEMS:
								BattleManager.Instance.EnqueueMinorAction(new HeroAction(currentReadyHero, HeroActionType.READY));
								BattleManager.Instance.EnqueueMajorAction(new HeroAction(currentReadyHero, HeroActionType.USE, list));
								break;
						}

						// Releasing the hero lets a later Update dequeue the next ready hero.
						currentReadyHero = null;
					}
				}
			}
			else if (currentSubScreen == SubScreen.SPELL_MENU)
			{
				// The list is built once per opening from spells whose cast type matches the
				// chosen ability's caster. If the ability is not an ISpellCaster, nothing is added
				// and selectedItemIndex stays -1.
				if (selectedItemIndex == -1)
				{
					ISpellCaster caster = null;
					if (primaryAction == HeroBattleTypes.ABILITY1)
					{
						caster = currentReadyHero.Ability1 as ISpellCaster;
					}
					else if (primaryAction == HeroBattleTypes.ABILITY2)
					{
						caster = currentReadyHero.Ability2 as ISpellCaster;
					}
					
					if (caster != null)
					{
						foreach (Spell spell in Player.Instance.Inventory.Spells)
						{
							if (spell.CastType == caster.CastType)
							{
								inventoryList.Add(spell);
							}
						}
						// The cursor starts on the first row at the top of the list.
						// SetItemsCursors had left cursorIndex at -1.
						selectedItemIndex = 0;
						cursorIndex = 0;
					}
				}
			}
			else if (currentSubScreen == SubScreen.ITEM_MENU)
			{
				// Every Consumable key in the inventory is listed. Draw reads the quantities
				// later.
				if (selectedItemIndex == -1)
				{
					foreach (Item item in Player.Instance.Inventory.Items.Keys)
					{
						if (item is Consumable)
						{
							inventoryList.Add(item);
						}
					}
					selectedItemIndex = 0;
					cursorIndex = 0;
				}
			}
			else if (currentSubScreen != SubScreen.PAUSE)
			{		
				// At 240 ms, 80% of the opening, the menu becomes selectable and its cursor
				// locations are built once. The order is attack, ability1, ability2, items,
				// defend, run, skipping any ability without a button frame. With all six entries,
				// the gamepad code treats the list as a 3×2 grid.
				if ((actionTimer >= 240f) && (!actionMenuPrimed))
				{
					actionMenuPrimed = true;

					cursorIndex = (int) CursorID.ATTACK;
					cursorLocations.Clear();
					cursorLocations.Add(attackButton.Position + new Vector2(90f, 28f));
					if ((currentReadyHero.Ability1 != null) && (currentReadyHero.Ability1.ActionButtonFrame != Rectangle.Empty))
					{
						cursorLocations.Add(ability1Button.Position + new Vector2(90f, 28f));
					}
					if ((currentReadyHero.Ability2 != null) && (currentReadyHero.Ability2.ActionButtonFrame != Rectangle.Empty))
					{
						cursorLocations.Add(ability2Button.Position + new Vector2(90f, 28f));
					}
					cursorLocations.Add(itemsButton.Position + new Vector2(90f, 32f));
					cursorLocations.Add(defendButton.Position + new Vector2(90f, 32f));
					cursorLocations.Add(runButton.Position + new Vector2(90f, 32f));
				}
				else if (!actionMenuPrimed)
				{
					// Until the menu is selectable, no cursor is shown.
					cursorIndex = (int) CursorID.UNKNOWN;					
				}
				// Acts on the choice OnGamePadEvent recorded. Defend, run and abilities without UI
				// are enqueued here and release the hero. ATTACK and ITEMS wait for target
				// selection instead.
				if (currentReadyHero != null)
				{
					switch (primaryAction)
					{
						case HeroBattleTypes.ITEMS:
							break;
						case HeroBattleTypes.ABILITY1:
							// An ability with no UI handler is enqueued with a null target list.
							if (currentReadyHero.Ability1.AbilityUIHandler == AbilityUIHandleTypes.NONE)
							{
								currentReadyHero.CurrentAction = primaryAction;
								currentReadyHero.Ability1.EnqueueActions(currentReadyHero, null);
								currentReadyHero = null;
							}
							break;
						case HeroBattleTypes.ABILITY2:
							if (currentReadyHero.Ability2.AbilityUIHandler == AbilityUIHandleTypes.NONE)
							{
								currentReadyHero.CurrentAction = primaryAction;
								currentReadyHero.Ability2.EnqueueActions(currentReadyHero, null);
								currentReadyHero = null;
							}
							break;
						case HeroBattleTypes.ATTACK:
							break;
						case HeroBattleTypes.DEFEND:
							// Defend is enqueued as a major action only, with no READY step before
							// it.
							BattleManager.Instance.EnqueueMajorAction(new HeroAction(currentReadyHero, HeroActionType.DEFEND));
							currentReadyHero.GetATB().Reset();
							currentReadyHero.CurrentAction = primaryAction;
							currentReadyHero = null;
							break;
						case HeroBattleTypes.RUN:
							// Run is enqueued as a minor action.
							BattleManager.Instance.EnqueueMinorAction(new HeroAction(currentReadyHero, HeroActionType.RUN));
							currentReadyHero.CurrentAction = primaryAction;
							currentReadyHero = null;
							break;
					}
				}
			}
		} // Update

		/// <summary>
		/// Draws the bottom panel, the ATB gauges, hero names with HP and MP, and living monster
		/// names. It then draws the overlay for the current sub-screen and a dark veil while
		/// paused.
		/// </summary>
		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, float masterAlpha)
		{
			SpriteFont font = UIManager.Instance.GetFont(FontType.DEFAULT);
	
			spriteBatch.Begin();

			// The band covers y 345 to 480. The gauges are drawn before the HUD texture so the HUD
			// art lies over them.
			spriteBatch.Draw(UIManager.Instance.BlankTexture,
			                 new Rectangle(0, 345, DeviceManager.Instance.RenderScreenWidth, 135),
			                 Color.DarkSlateBlue);

			for (int i = 0; i < Player.Instance.Heroes.Count; i++)
			{
				spriteBatch.Draw(UIManager.Instance.BlankTexture, atbGauge[i], null, Color.White);
			}

			spriteBatch.Draw(hud, new Vector2(0f, 345f), Color.White);

			for (int i = 0; i < Player.Instance.Heroes.Count; i++)
			{
				HeroActor hero = Player.Instance.Heroes[i];
				Color color = Color.White;
				// The hero whose menu is open is drawn in yellow, unless the battle is over.
				if ((currentReadyHero == hero) && (!BattleManager.Instance.Ended) && (!BattleManager.Instance.Ending))
				{
					color = Color.Yellow;
				}
				UIManager.Instance.DrawTextWithShadow(spriteBatch, hero.Name, new Vector2(358f, 354 + 31 * i), FontType.DEFAULT, color);
				
				string hitPoints = hero.GetAttributeHero().CurrentHitPoints.ToString();
				Vector2 textSize = font.MeasureString(hitPoints);
				// HP is right-aligned to x 650 but never starts left of 580. For example, text 40
				// px wide starts at 610, and text 90 px wide starts at 580.
				int textX = Math.Max(580, 650 - (int) textSize.X);
				UIManager.Instance.DrawTextWithShadow(spriteBatch, hitPoints, new Vector2(textX, 354 + 31 * i), FontType.DEFAULT, Color.White);
				
				string magicPoints = hero.GetAttributeHero().CurrentMagicPoints.ToString();
				textSize = font.MeasureString(magicPoints);
				// MP uses the same rule: right-aligned to x 734, starting no further left than
				// 670.
				textX = Math.Max(670, 734 - (int) textSize.X);
				UIManager.Instance.DrawTextWithShadow(spriteBatch, magicPoints, new Vector2(textX, 354 + 31 * i), FontType.DEFAULT, Color.White);
			}

			// Each living monster name is listed once. A living monster is skipped when an earlier
			// living monster has the same name, and index counts the rows actually printed. For
			// example, Goblin, Bat, Goblin gives two rows.
			int index = 0;
			for (int i = 0; i < BattleManager.Instance.Monsters.Count; i++)
			{
				MonsterActor monster = BattleManager.Instance.Monsters[i];
				if (!monster.GetAttributeMonster().IsDead)
				{
					bool isDuplicate = false;
					for (int j = 0; j < i; j++)
					{
						if ((!BattleManager.Instance.Monsters[j].GetAttributeMonster().IsDead) && (BattleManager.Instance.Monsters[j].Name == monster.Name))
						{
							isDuplicate = true;
							break;
						}
					}

					if (!isDuplicate)
					{
						UIManager.Instance.DrawTextWithShadow(spriteBatch, monster.Name, new Vector2(40f, 354 + 31 * index), FontType.DEFAULT, Color.White);
						++index;
					}
				}
			}

			if ((!BattleManager.Instance.Ended) && (!BattleManager.Instance.Ending))
			{
				if (currentSubScreen == SubScreen.NONE)
				{
					// The panel appears once actionTimer has started. It is drawn twice, a dark
					// shadow 5 px right and 15 px lower, then the panel itself. Both are scaled
					// vertically by actionTimer / 300 around their centres, so the menu grows from
					// a line.
					if ((currentReadyHero != null) && (!currentReadyHero.GetAttributeHero().IsDead) && (actionTimer > 0))
					{
						Rectangle sourceRectangle = new Rectangle(0, 0, 392, 200);
						spriteBatch.Draw(actionMenu, new Vector2(235f, 385f), sourceRectangle, new Color(30, 30, 30, 120), 0f, new Vector2(sourceRectangle.Width / 2f, sourceRectangle.Height / 2f), new Vector2(1f, (float) actionTimer / (float) MAX_ACTION_TIMER), SpriteEffects.None, 0f);
						spriteBatch.Draw(actionMenu, new Vector2(230f, 370f), sourceRectangle, Color.White, 0f, new Vector2(sourceRectangle.Width / 2f, sourceRectangle.Height / 2f), new Vector2(1f, (float) actionTimer / (float) MAX_ACTION_TIMER), SpriteEffects.None, 0f);
						
						if (actionTimer >= 240f)
						{
							// Buttons fade in late: alpha = 1 − (1 − t/300) × 15. That gives 0 at
							// 280 ms, 0.5 at 290 and 1 at 300. Below 280 the value is not
							// positive, so buttons are invisible even though input is accepted
							// from 240.
							Color color = new Color(1f, 1f, 1f, 1f - (1f - (float) actionTimer / (float) MAX_ACTION_TIMER) * 15f);
							spriteBatch.Draw(actionMenu, attackButton.Position, new Rectangle(0, 202, 125, 85), color);
							if ((currentReadyHero.Ability1 != null) && (currentReadyHero.Ability1.ActionButtonFrame != Rectangle.Empty))
							{
								Color ability1Color = color;
								// A silenced hero's silence-affected ability is drawn grey but
								// keeps the fade alpha. Pressing it plays the error sound.
								if ((currentReadyHero.GetStatus().HasSilence) && (currentReadyHero.Ability1.SilenceEffected))
								{
									ability1Color = new Color(0.4f, 0.4f, 0.4f, color.A / 255f);
								}
								spriteBatch.Draw(actionMenu, ability1Button.Position, currentReadyHero.Ability1.ActionButtonFrame, ability1Color);
							}
							if ((currentReadyHero.Ability2 != null) && (currentReadyHero.Ability2.ActionButtonFrame != Rectangle.Empty))
							{
								Color ability2Color = color;
								if ((currentReadyHero.GetStatus().HasSilence) && (currentReadyHero.Ability2.SilenceEffected))
								{
									ability2Color = new Color(0.4f, 0.4f, 0.4f, color.A / 255f);
								}
								spriteBatch.Draw(actionMenu, ability2Button.Position, currentReadyHero.Ability2.ActionButtonFrame, ability2Color);
							}
							spriteBatch.Draw(actionMenu, itemsButton.Position, new Rectangle(0, 288, 125, 85), color);
							spriteBatch.Draw(actionMenu, defendButton.Position, new Rectangle(126, 288, 125, 85), color);
							
							// Attempt to make it transparent if we can't escape

							if (BattleManager.Instance.Formation.ToEscape == 0)
							{
								color = new Color(1f, 1f, 1f, 0.8f);
							}
							
							spriteBatch.Draw(actionMenu, runButton.Position, new Rectangle(252, 288, 125, 85), color);
							// The cursor arrow shares the button colour, so it fades in with the
							// buttons and takes the run button's reduced alpha when escape is
							// impossible.
							DrawCursorArrow(spriteBatch, color);
						}
					}
				}
				else if (currentSubScreen == SubScreen.TARGET_SELECTION)
				{
					// The chosen action's button is drawn grey as a label, 100 px left of and 20
					// px above the cancel button's position.
					Color color = new Color(0.4f, 0.4f, 0.4f, 1f);
					
					cancelButton.Position = new Vector2(300f, 375f);
					Vector2 textPosition = cancelButton.Position + new Vector2(-100f, -20f);
					
					switch (primaryAction)
					{
						case HeroBattleTypes.ATTACK:
							spriteBatch.Draw(actionMenu, textPosition, new Rectangle(0, 202, 125, 85), color);
							break;
						case HeroBattleTypes.ABILITY1:
							spriteBatch.Draw(actionMenu, textPosition, currentReadyHero.Ability1.ActionButtonFrame, color);
							break;
						case HeroBattleTypes.ABILITY2:
							spriteBatch.Draw(actionMenu, textPosition, currentReadyHero.Ability2.ActionButtonFrame, color);
							break;
						case HeroBattleTypes.ITEMS:
							spriteBatch.Draw(actionMenu, textPosition, new Rectangle(0, 288, 125, 85), color);
							break;
					}

					// Vector2.One stands for all heroes and -Vector2.One for all monsters.
					// Hero-side indicators are flipped horizontally. The all-heroes sentinel draws
					// an indicator at each hero's staggered slot, computed as in SetTargetCursors.
					// The all-monsters sentinel draws one at every monster entry.
					if (cursorIndex != -1)
					{
						Vector2 indicatorPosition = cursorLocations[cursorIndex];
						SpriteEffects effects = SpriteEffects.None;
						if ((indicatorPosition.X >= 600f) || (indicatorPosition == Vector2.One))
						{
							effects = SpriteEffects.FlipHorizontally;
						}

						List<Vector2> list = new List<Vector2>();
						if (indicatorPosition == Vector2.One)
						{
							for (int i = 0; i < Player.Instance.Heroes.Count; i++)
							{
								Vector2 heroPosition = Player.Instance.Heroes[i].GetPosition().Position;
								int xOffset = 0;
								// Stagger rule: in FRONT formation, odd-index heroes sit 65 px
								// further right. In BACK formation, even-index heroes do.
								if (((Player.Instance.Formation == FormationPositions.FRONT) && (i % 2 != 0)) || ((Player.Instance.Formation == FormationPositions.BACK) && (i % 2 == 0)))
								{
									xOffset = 65;
								}
								list.Add(new Vector2(HERO_POSITION_X, heroPosition.Y - 48f) + new Vector2(xOffset, 0f));
							}
						}
						else if (indicatorPosition == -Vector2.One)
						{
							foreach (Vector2 location in cursorLocations)
							{
								if ((location.X < HERO_POSITION_X) && (location != Vector2.One) && (location != -Vector2.One))
								{
									list.Add(location);
								}
							}
						}
						else
						{
							list.Add(cursorLocations[cursorIndex]);
						}

						for (int i = 0; i < list.Count; i++)
						{
							indicatorPosition = list[i];
							// The origin (0, 28) raises each indicator 28 px relative to its
							// cursor point.
							spriteBatch.Draw(UIManager.Instance.GeneralTexture, indicatorPosition, new Rectangle(354, 434, 50, 68), Color.White, 0f, new Vector2(0f, 28f), 1f, effects, 0f);
						}
					}
				}
				else if (currentSubScreen == SubScreen.SPELL_MENU || currentSubScreen == SubScreen.ITEM_MENU)
				{
					Rectangle sourceRectangle = new Rectangle(0, 0, 392, 200);
					// The same panel is stretched 1.5 times vertically and placed higher to make
					// room for the list.
					spriteBatch.Draw(actionMenu, new Vector2(225f, 340f), sourceRectangle, new Color(30, 30, 30, 120), 0f, new Vector2(sourceRectangle.Width / 2f, sourceRectangle.Height / 2f), new Vector2(1f, 1.5f), SpriteEffects.None, 0f);
					spriteBatch.Draw(actionMenu, new Vector2(220f, 325f), sourceRectangle, Color.White, 0f, new Vector2(sourceRectangle.Width / 2f, sourceRectangle.Height / 2f), new Vector2(1f, 1.5f), SpriteEffects.None, 0f);
					
					// Consumables used up since the list was built are pruned. They are collected
					// first because removing from a List while enumerating it with foreach throws.
					// The check runs only when the first entry is a Consumable, which means the
					// item menu.
					if ((inventoryList.Count > 0) && (inventoryList[0] is Consumable))
					{
						List<Consumable> objectsToRemove = new List<Consumable>();
						foreach (Consumable item in inventoryList)
						{
							if (!Player.Instance.Inventory.Items.ContainsKey(item))
							{
								objectsToRemove.Add(item);
							}
						}
						foreach (Consumable item in objectsToRemove)
						{
							inventoryList.Remove(item);
						}
					}
					
					// Draws up to seven rows starting at the scroll offset selectedItemIndex, 40
					// px apart. For example, an offset of 3 with 12 entries draws entries 3
					// through 9.
					for (int i = selectedItemIndex; (i < inventoryList.Count) && (i < selectedItemIndex + ITEMS_PER_PAGE); i++)
					{
						int yOffset = (i - selectedItemIndex) % ITEMS_PER_PAGE * (32 + 8);
						if (inventoryList[i] is Consumable)
						{
							Consumable item = inventoryList[i] as Consumable;
							UIManager.Instance.DrawTextWithShadow(spriteBatch, item.Name, new Vector2(40f, 190 + yOffset), FontType.DEFAULT, Color.White);
							// The dictionary lookup relies on the pruning above having removed
							// keys that are no longer in the inventory.
							short quantity = Player.Instance.Inventory.Items[item];

							UIManager.Instance.DrawTextWithShadow(spriteBatch, quantity.ToString(), new Vector2(330f, 190 + yOffset), FontType.DEFAULT, Color.White);
						}
						else if (inventoryList[i] is Spell)
						{
							Spell spell = inventoryList[i] as Spell;
							Rectangle rectangle = new Rectangle(0, 477, 27, 35);
							// Black-magic spells use the 27-px icon. Every other cast type uses
							// the 35-px icon beside it.
							if (spell.CastType == Weapon.AttackCategory.BLACK)
							{
								rectangle = new Rectangle(0, 477, 27, 35);
							}
							else
							{
								rectangle = new Rectangle(27, 477, 35, 35);
							}

							spriteBatch.Draw(actionMenu, new Vector2(30f, 182 + yOffset), rectangle, Color.White);

							Color color = Color.White;
							// Spells costing more MP than the hero has are greyed, and the A-press
							// handler ignores them.
							if (spell.MPCost > currentReadyHero.GetAttributeHero().CurrentMagicPoints)
							{
								color = new Color(128, 128, 128, 128);
							}
							UIManager.Instance.DrawTextWithShadow(spriteBatch, spell.Name, new Vector2(72f, 188 + yOffset), FontType.DEFAULT, color);
							UIManager.Instance.DrawTextWithShadow(spriteBatch, spell.MPCost + "MP", new Vector2(315f, 190 + yOffset), FontType.DEFAULT, color);
						}
					}
					DrawCursorArrow(spriteBatch, Color.White);
				}
			}

			// The pause veil is drawn over everything, whether or not the battle is over.
			if (currentSubScreen == SubScreen.PAUSE)
			{
				spriteBatch.Draw(UIManager.Instance.BlankTexture, new Rectangle(0, 0, DeviceManager.Instance.RenderScreenWidth, DeviceManager.Instance.RenderScreenHeight), new Color(0, 0, 0, 180));
			}

			spriteBatch.End();
		} // Draw

		#region Input Events

		/// <summary>
		/// Handles gamepad input, accepting presses only once inputTimer has run out. Start or Back
		/// toggles pause. A dismisses end-of-battle dialogs. Any other input goes to the handler
		/// for the current sub-screen.
		/// </summary>
		public override void OnGamePadEvent(GamePadState gamepadstate)
		{
			if (inputTimer <= 0)
			{
				if ((gamepadstate.Buttons.Start == ButtonState.Pressed) || (gamepadstate.Buttons.Back == ButtonState.Pressed))
				{
					inputTimer = INPUT_TIMER_INTERVAL;
					
					// Unpausing needs both a disabled BattleManager and the PAUSE sub-screen.
					// Pausing needs an enabled one, so a single press does only one of the two.
					if ((!BattleManager.Instance.Enabled) && (currentSubScreen == SubScreen.PAUSE))
					{
						UnPauseGame();
						return;
					}
					
					if (BattleManager.Instance.Enabled)
					{
						PauseGame();
					}
				}
				else if ((BattleManager.Instance.Ended) || (BattleManager.Instance.Ending))
				{
					// While the battle is ending or has ended, A clears the current info dialog
					// and BattleManager's wait.
					if (gamepadstate.Buttons.A == ButtonState.Pressed)
					{
						inputTimer = INPUT_TIMER_INTERVAL;
						TaskletManager.Instance.ClearCurrentInfoDialog();
						BattleManager.Instance.ClearWait();
					}
				}
				else if (currentSubScreen == SubScreen.NONE)
				{
                    if (currentReadyHero == null || currentReadyHero.GetAttributeHero().IsDead)
                    {
                        return;
                    }

                    // Main-menu input is ignored until 240 ms, the same point at which Update
                    // builds the cursor locations.
                    if (actionTimer < 240)
                    {
                        return;
                    }

					// Works out where each action sits in cursorLocations, since a missing ability
					// removes its entry. For example, with no Ability1 but an Ability2: ability2 =
					// 1, item = 2, defend = 3, run = 4.
					bool lacksAbility1 = true;
					if ((currentReadyHero.Ability1 != null) && (currentReadyHero.Ability1.ActionButtonFrame != Rectangle.Empty))
					{
						lacksAbility1 = false;
					}

					bool lacksAbility2 = true;
					if ((currentReadyHero.Ability2 != null) && (currentReadyHero.Ability2.ActionButtonFrame != Rectangle.Empty))
					{
						lacksAbility2 = false;
					}

					int ability2 = 2;
					if (lacksAbility1)
					{
						ability2--;
					}

					int item = 3;
					if (lacksAbility1)
					{
						item--;
					}
					if (lacksAbility2)
					{
						item--;
					}

					int defend = 4;
					if (lacksAbility1)
					{
						defend--;
					}
					if (lacksAbility2)
					{
						defend--;
					}

					int run = 5;
					if (lacksAbility1)
					{
						run--;
					}
					if (lacksAbility2)
					{
						run--;
					}

					// Left and right use the base cursor step methods. The stick counts only when
					// fully deflected to ±1, unlike up and down, which use a 0.2 threshold.
					if ((gamepadstate.DPad.Left == ButtonState.Pressed) || (gamepadstate.ThumbSticks.Left.X == -1))
					{
						inputTimer = INPUT_TIMER_INTERVAL;
						CursorUpIndex();
					}
					else if ((gamepadstate.DPad.Right == ButtonState.Pressed) || (gamepadstate.ThumbSticks.Left.X == 1))
					{
						inputTimer = INPUT_TIMER_INTERVAL;
						CursorDownIndex();
					}

					if ((gamepadstate.DPad.Up == ButtonState.Pressed) || (gamepadstate.ThumbSticks.Left.Y > 0.2f))
					{
						inputTimer = INPUT_TIMER_INTERVAL;
                        SoundManager.Instance.PlaySound("select");

                        // With the full grid, up moves three entries back and the check below
                        // wraps it. For example, ability1 at 1 goes to −2 + 6 = 4, defend. Shorter
                        // lists pair rows explicitly: attack with items, ability1 with defend,
                        // ability2 with run. With neither ability, run goes to attack.
                        if (cursorLocations.Count == 6)
                        {
                            cursorIndex -= 3;
                        }
                        else if (cursorIndex == (int) CursorID.ATTACK)
                        {
                            cursorIndex = item;
                        }
                        else if (cursorIndex == item)
                        {
                            cursorIndex = (int) CursorID.ATTACK;
                        }
                        else if ((cursorIndex == (int) CursorID.ABILITY1) && (!lacksAbility1))
                        {
                            cursorIndex = defend;
                        }
                        else if ((cursorIndex == defend) && (!lacksAbility1))
                        {
                            cursorIndex = (int) CursorID.ABILITY1;
                        }
                        else if ((cursorIndex == defend) && (lacksAbility1))
                        {
                            cursorIndex = (int) CursorID.ATTACK;
                        }
                        else if ((cursorIndex == (int) CursorID.ABILITY2) && (!lacksAbility2))
                        {
                            cursorIndex = run;
                        }
                        else if ((cursorIndex == run) && (!lacksAbility2))
                        {
                            cursorIndex = (int) CursorID.ABILITY2;
                        }
                        else if ((cursorIndex == run) && (lacksAbility2) && (lacksAbility1))
                        {
                            cursorIndex = (int) CursorID.ATTACK;
                        }
                        else if (cursorIndex == run)
                        {
                            if ((lacksAbility2) && (!lacksAbility1))
                            {
                                cursorIndex = (int) CursorID.ABILITY1;
                            }
                        }

						// Wraps a negative index, which only the full-grid case produces.
						if (cursorIndex < 0)
						{
							cursorIndex = cursorLocations.Count + cursorIndex;
						}
					}
					else if ((gamepadstate.DPad.Down == ButtonState.Pressed) || (gamepadstate.ThumbSticks.Left.Y < -0.2f))
					{
						inputTimer = INPUT_TIMER_INTERVAL;
                        SoundManager.Instance.PlaySound("select");
                        // Mirrors the up case, moving three entries forward on the full grid.
                        if (cursorLocations.Count == 6)
                        {
                            cursorIndex += 3;
                        }
                        else if (cursorIndex == (int)CursorID.ATTACK)
                        {
                            cursorIndex = item;
                        }
                        else if (cursorIndex == item)
                        {
                            cursorIndex = (int)CursorID.ATTACK;
                        }
                        else if ((cursorIndex == (int)CursorID.ABILITY1) && (!lacksAbility1))
                        {
                            cursorIndex = defend;
                        }
                        else if ((cursorIndex == defend) && (!lacksAbility1))
                        {
                            cursorIndex = (int)CursorID.ABILITY1;
                        }
                        else if ((cursorIndex == defend) && (lacksAbility1))
                        {
                            cursorIndex = (int)CursorID.ATTACK;
                        }
                        else if ((cursorIndex == (int)CursorID.ABILITY2) && (!lacksAbility2))
                        {
                            cursorIndex = run;
                        }
                        else if ((cursorIndex == run) && (!lacksAbility2))
                        {
                            cursorIndex = (int)CursorID.ABILITY2;
                        }
                        else if ((cursorIndex == run) && (lacksAbility2) && (lacksAbility1))
                        {
                            cursorIndex = (int)CursorID.ATTACK;
                        }
                        else if (cursorIndex == run)
                        {
                            if ((lacksAbility2) && (!lacksAbility1))
                            {
                                cursorIndex = (int)CursorID.ABILITY1;
                            }
                        }

						// For example, defend at 4 plus 3 gives 7, and 7 % 3 = 1, which is
						// ability1.
						if (cursorIndex >= cursorLocations.Count)
						{
							cursorIndex %= 3;
						}
					}

					// What A does depends on the entry. Attack goes straight to single-monster
					// target selection. Abilities route through their UI handler. Items opens the
					// list. Defend and run only record the choice, and Update finalizes them on
					// the next frame.
					if (gamepadstate.Buttons.A == ButtonState.Pressed)
					{
						if (cursorIndex == (int) CursorID.ATTACK)
						{
							inputTimer = INPUT_TIMER_INTERVAL;
                            SoundManager.Instance.PlaySound("select");

                            // actionTimer is reset so that, if the player backs out of targeting,
                            // the menu animates open again.
                            actionTimer = 0;
                            primaryAction = HeroBattleTypes.ATTACK;
                            currentSubScreen = SubScreen.TARGET_SELECTION;
                            actionMenuPrimed = false;
                            SetTargetCursors(Spell.SpellTargetType.MONSTER_SINGLE);
						}
						else if ((cursorIndex == (int) CursorID.ABILITY1) && (!lacksAbility1))
						{
							inputTimer = INPUT_TIMER_INTERVAL;

							// A silenced hero cannot use a silence-affected ability. The error
							// sound plays and the menu stays open.
							if ((currentReadyHero.GetStatus().HasSilence) && (currentReadyHero.Ability1.SilenceEffected))
							{
								SoundManager.Instance.PlaySound("error");
							}
							else
							{
								SoundManager.Instance.PlaySound("select");
								actionMenuPrimed = false;
	
								switch (currentReadyHero.Ability1.AbilityUIHandler)
								{
									case AbilityUIHandleTypes.ITEM_MENU:
										currentSubScreen = SubScreen.ITEM_MENU;
										SetItemsCursors();
										break;
										
									case AbilityUIHandleTypes.SPELL_MENU:
										currentSubScreen = SubScreen.SPELL_MENU;
										SetItemsCursors();
										break;
										
									case AbilityUIHandleTypes.TARGET_SELECTION_HERO_SINGLE:
										SetTargetCursors(Spell.SpellTargetType.HERO_SINGLE);
										currentSubScreen = SubScreen.TARGET_SELECTION;							
										break;
										
									case AbilityUIHandleTypes.TARGET_SELECTION_HERO_MULTI:
										SetTargetCursors(Spell.SpellTargetType.HERO_MULTI);
										currentSubScreen = SubScreen.TARGET_SELECTION;							
										break;
										
									case AbilityUIHandleTypes.TARGET_SELECTION_HERO_MULTI_ONLY:
										SetTargetCursors(Spell.SpellTargetType.HERO_MULTI_ONLY);
										currentSubScreen = SubScreen.TARGET_SELECTION;							
										break;
	
									case AbilityUIHandleTypes.TARGET_SELECTION_MONSTER_SINGLE:
										SetTargetCursors(Spell.SpellTargetType.MONSTER_SINGLE);
										currentSubScreen = SubScreen.TARGET_SELECTION;							
										break;
										
									case AbilityUIHandleTypes.TARGET_SELECTION_MONSTER_MULTI:
										SetTargetCursors(Spell.SpellTargetType.MONSTER_MULTI);
										currentSubScreen = SubScreen.TARGET_SELECTION;							
										break;
										
									case AbilityUIHandleTypes.TARGET_SELECTION_MONSTER_MULTI_ONLY:
										SetTargetCursors(Spell.SpellTargetType.MONSTER_MULTI_ONLY);
										currentSubScreen = SubScreen.TARGET_SELECTION;
										break;
										
									// An ability with no UI handler behaves like Run if it is an
									// escape ability: it is refused with a dialog when ToEscape is
									// 0, and it returns before primaryAction becomes ABILITY1. Any
									// other such ability falls through, and Update enqueues it
									// without targets.
									case AbilityUIHandleTypes.NONE:
										if (currentReadyHero.Ability1 is JobAbilityEscape)
										{
											if (BattleManager.Instance.Formation.ToEscape == 0)
											{
												TaskletManager.Instance.AddTasklet(new TaskletDialog("Unable to run from battle!"));
											}
											else
											{
                                                SoundManager.Instance.PlaySound("select");
												actionMenuPrimed = false;
												actionTimer = 0;
												primaryAction = HeroBattleTypes.RUN;
												currentReadyHero.GetATB().WaitForAction(true);
											}
											return;
										}
										break;
								}
										
								// Every handler that did not return records ABILITY1. Update and
								// the target-selection code then read Ability1 through it.
								actionTimer = 0;
								primaryAction = HeroBattleTypes.ABILITY1;
							}
						}
						else if ((cursorIndex == ability2) && (!lacksAbility2))
						{
							// Same handling as the Ability1 branch, but for Ability2 at its
							// possibly shifted index.
							inputTimer = INPUT_TIMER_INTERVAL;

							if ((currentReadyHero.GetStatus().HasSilence) && (currentReadyHero.Ability2.SilenceEffected))
							{
								SoundManager.Instance.PlaySound("error");
							}
							else
							{
                                SoundManager.Instance.PlaySound("select");
								actionMenuPrimed = false;
	
								switch (currentReadyHero.Ability2.AbilityUIHandler)
								{
									case AbilityUIHandleTypes.ITEM_MENU:
										currentSubScreen = SubScreen.ITEM_MENU;
										SetItemsCursors();
										break;
										
									case AbilityUIHandleTypes.SPELL_MENU:
										currentSubScreen = SubScreen.SPELL_MENU;
										SetItemsCursors();
										break;
										
									case AbilityUIHandleTypes.TARGET_SELECTION_HERO_SINGLE:
										SetTargetCursors(Spell.SpellTargetType.HERO_SINGLE);
										currentSubScreen = SubScreen.TARGET_SELECTION;							
										break;
										
									case AbilityUIHandleTypes.TARGET_SELECTION_HERO_MULTI:
										SetTargetCursors(Spell.SpellTargetType.HERO_MULTI);
										currentSubScreen = SubScreen.TARGET_SELECTION;							
										break;
										
									case AbilityUIHandleTypes.TARGET_SELECTION_HERO_MULTI_ONLY:
										SetTargetCursors(Spell.SpellTargetType.HERO_MULTI_ONLY);
										currentSubScreen = SubScreen.TARGET_SELECTION;							
										break;
	
									case AbilityUIHandleTypes.TARGET_SELECTION_MONSTER_SINGLE:
										SetTargetCursors(Spell.SpellTargetType.MONSTER_SINGLE);
										currentSubScreen = SubScreen.TARGET_SELECTION;							
										break;
										
									case AbilityUIHandleTypes.TARGET_SELECTION_MONSTER_MULTI:
										SetTargetCursors(Spell.SpellTargetType.MONSTER_MULTI);
										currentSubScreen = SubScreen.TARGET_SELECTION;							
										break;
										
									case AbilityUIHandleTypes.TARGET_SELECTION_MONSTER_MULTI_ONLY:
										SetTargetCursors(Spell.SpellTargetType.MONSTER_MULTI_ONLY);
										currentSubScreen = SubScreen.TARGET_SELECTION;
										break;
	
									case AbilityUIHandleTypes.NONE:
										if (currentReadyHero.Ability2 is JobAbilityEscape)
										{
											if (BattleManager.Instance.Formation.ToEscape == 0)
											{
												TaskletManager.Instance.AddTasklet(new TaskletDialog("Unable to run from battle!"));
											}
											else
											{
                                                SoundManager.Instance.PlaySound("select");
												actionMenuPrimed = false;
												actionTimer = 0;
												primaryAction = HeroBattleTypes.RUN;
												currentReadyHero.GetATB().WaitForAction(true);
											}
											return;
										}
										break;
								}
	
								actionTimer = 0;
								primaryAction = HeroBattleTypes.ABILITY2;
							}
						}
						else if (cursorIndex == item)
						{
							inputTimer = INPUT_TIMER_INTERVAL;
                            SoundManager.Instance.PlaySound("select");

                            actionMenuPrimed = false;
                            actionTimer = 0;
                            primaryAction = HeroBattleTypes.ITEMS;
                            currentSubScreen = SubScreen.ITEM_MENU;
                            SetItemsCursors();
						}
						else if (cursorIndex == defend)
						{
							inputTimer = INPUT_TIMER_INTERVAL;
                            SoundManager.Instance.PlaySound("select");

                            actionMenuPrimed = false;
                            actionTimer = 0;
                            // Update enqueues the defend action on the next frame because
                            // primaryAction is now DEFEND.
                            primaryAction = HeroBattleTypes.DEFEND;
                            currentReadyHero.GetATB().Reset();
						}
						else if (cursorIndex == run)
						{
							inputTimer = INPUT_TIMER_INTERVAL;
							// Escape is refused when the formation's ToEscape is 0. A dialog is
							// shown and the hero keeps the menu.
							if (BattleManager.Instance.Formation.ToEscape == 0)
							{
								TaskletManager.Instance.AddTasklet(new TaskletDialog("Unable to run from battle!"));
							}
							else
							{
                                SoundManager.Instance.PlaySound("select");

                                actionMenuPrimed = false;
                                actionTimer = 0;
                                primaryAction = HeroBattleTypes.RUN;
                                currentReadyHero.GetATB().WaitForAction(true);
							}
						}
					}
				}
				else if ((currentSubScreen == SubScreen.SPELL_MENU) || (currentSubScreen == SubScreen.ITEM_MENU))
				{
					// The entry under the cursor is selectedItemIndex + cursorIndex. Up stops at
					// entry 0. On the top row it scrolls the list rather than moving the cursor.
					if ((gamepadstate.DPad.Up == ButtonState.Pressed) || (gamepadstate.ThumbSticks.Left.Y > 0.2f))
					{
                        if (selectedItemIndex + cursorIndex - 1 < 0)
                        {
                            return;
                        }
						inputTimer = INPUT_TIMER_INTERVAL;
                        SoundManager.Instance.PlaySound("select");

                        if (cursorIndex - 1 < 0)
                        {
                            --selectedItemIndex;
                        }
                        else
                        {
                            --cursorIndex;
                        }
					}
					else if ((gamepadstate.DPad.Down == ButtonState.Pressed) || (gamepadstate.ThumbSticks.Left.Y < -0.2f))
					{
						// Down stops at the last entry and scrolls when on row 7. For example,
						// with 10 entries, offset 2 and row 6, the entry is 8. Pressing down
						// reaches 9, which is less than 10, so the offset becomes 3.
						if (selectedItemIndex + cursorIndex + 1 >= inventoryList.Count)
						{
                            return;
						}
						inputTimer = INPUT_TIMER_INTERVAL;
                        SoundManager.Instance.PlaySound("select");

                        if (cursorIndex + 1 >= ITEMS_PER_PAGE)
                        {
                            ++selectedItemIndex;
						}
                        else
                        {
                            ++cursorIndex;
                        }
					}

					// Backs out to the main menu. The list is discarded and selectedItemIndex set
					// to -1 so it is rebuilt next time. actionTimer was zeroed when the list
					// opened, so the menu animates open again.
					if ((gamepadstate.Buttons.B == ButtonState.Pressed) || (gamepadstate.Buttons.Back == ButtonState.Pressed))
					{
						inputTimer = INPUT_TIMER_INTERVAL;
                        SoundManager.Instance.PlaySound("select");

                        primaryAction = HeroBattleTypes.NONE;
                        currentSubScreen = SubScreen.NONE;
                        selectedItemIndex = -1;
                        inventoryList.Clear();
					}
					else if (gamepadstate.Buttons.A == ButtonState.Pressed)
					{
						inputTimer = INPUT_TIMER_INTERVAL;

                        int inventoryIndex = cursorIndex + selectedItemIndex;
                        // Guards against an empty list and against indices left stale after Draw
                        // pruned used-up consumables.
                        if ((inventoryList.Count == 0) || (inventoryIndex >= inventoryList.Count) || (inventoryIndex < 0))
                        {
	                        return;
	                    }
						if (inventoryList[inventoryIndex] is Consumable)
						{
                            SoundManager.Instance.PlaySound("select");

                            Consumable item = inventoryList[inventoryIndex] as Consumable;
                            // Target selection later looks up this name with SpellBook and
                            // ItemTypes to decide how dead actors are treated.
                            currentReadyHero.CurrentCastOrUse = item.Name;
                            currentSubScreen = SubScreen.TARGET_SELECTION;
                            SetTargetCursors(item.TargetType);
                            selectedItemIndex = -1;
                            inventoryList.Clear();
							return;
						}
						if (inventoryList[inventoryIndex] is Spell)
						{
                            Spell spell = inventoryList[inventoryIndex] as Spell;
                            // A spell the hero cannot afford is ignored without a sound.
                            if (spell.MPCost <= currentReadyHero.GetAttributeHero().CurrentMagicPoints)
                            {
                                SoundManager.Instance.PlaySound("select");

                                currentReadyHero.CurrentCastOrUse = spell.Name;
                                currentSubScreen = SubScreen.TARGET_SELECTION;
                                SetTargetCursors(spell.TargetType);
                                selectedItemIndex = -1;
                                inventoryList.Clear();
								return;
                            }
						}
					}
				}
				else if (currentSubScreen == SubScreen.TARGET_SELECTION)
				{
					// Target input is dropped if the hero is gone or died while targeting.
					if (currentReadyHero == null || currentReadyHero.GetAttributeHero().IsDead)
					{
						return;
					}
					// Left from a hero entry jumps to the monster side. It scans monster entries
					// in order, stopping at the first point that a FRONT-row monster's bounds
					// target, and otherwise lands on the last monster entry. From a monster entry
					// it just steps back, and index 0 blocks.
					if ((gamepadstate.DPad.Left == ButtonState.Pressed) || (gamepadstate.ThumbSticks.Left.X == -1))
					{
						inputTimer = INPUT_TIMER_INTERVAL;
						cursorIndexPriorToMulti = -1;
						if (cursorLocations.Count == 0 || (cursorIndex - 1) < 0)
						{
							return;
						}
						if (cursorLocations[cursorIndex].X >= HERO_POSITION_X)
						{
							bool front = false;
							for (int i = 0; i < cursorLocations.Count && !front; i++)
							{
								Vector2 point = cursorLocations[i];
								if ((point.X < HERO_POSITION_X) && (point != Vector2.One) && (point != -Vector2.One))
								{
									cursorIndex = i;
									foreach (MonsterActor monster in BattleManager.Instance.Monsters)
									{
										if (monster.GetBounding().DoesTarget(point, true) && (monster.FormationPosition == FormationPositions.FRONT))
										{
											front = true;
											break;
										}
									}
								}
							}
						}
						else
						{
							cursorIndex--;
						}
                        SoundManager.Instance.PlaySound("select");
					}
					else if ((gamepadstate.DPad.Right == ButtonState.Pressed) || (gamepadstate.ThumbSticks.Left.X == 1))
					{
						inputTimer = INPUT_TIMER_INTERVAL;
						cursorIndexPriorToMulti = -1;
						
						// Right only steps forward, so it can move from monsters into hero entries
						// or onto the all-heroes sentinel.
						if (cursorLocations.Count == 0 || (cursorIndex + 1 >= cursorLocations.Count))
						{
							return;
						}
						else
						{
							cursorIndex++;
                            SoundManager.Instance.PlaySound("select");
						}
					}
					if ((gamepadstate.DPad.Up == ButtonState.Pressed) || (gamepadstate.ThumbSticks.Left.Y > 0.2f))
					{
						inputTimer = INPUT_TIMER_INTERVAL;
						cursorIndexPriorToMulti = -1;
						if (cursorLocations.Count == 0)
						{
							return;
						}
						// Sentinel entries ignore up and down. Left, right or a shoulder press
						// moves off them.
						Vector2 vector = cursorLocations[cursorIndex];
						if (!((vector == -Vector2.One) || (vector == Vector2.One)))
						{
							// In the hero column, up steps back and wraps by 4 when it leaves the
							// hero range. For example, with heroes at 4–7, pressing up at 4
							// reaches 3, a monster, so the index becomes 7.
							if (vector.X >= HERO_POSITION_X)
							{
								cursorIndex--;
                                SoundManager.Instance.PlaySound("select");
								if ((cursorIndex < 0) || (cursorLocations[cursorIndex].X < HERO_POSITION_X))
								{
									cursorIndex += 4;
								}
							}
							else
							{
								// In the monster column, if up falls below 0 or onto a hero or
								// sentinel, the index walks forward to the last monster before the
								// heroes. For example, in [−One, m0, m1, m2, h0…], pressing up at
								// m0 (1) reaches 0, then walks to 3, which is m2.
								cursorIndex--;
                                SoundManager.Instance.PlaySound("select");
								Vector2 nextPoint = Vector2.Zero;
								if (cursorIndex >= 0)
								{
									nextPoint = cursorLocations[cursorIndex];
								}
								else
								{
									nextPoint = Vector2.One;
								}
								if ((nextPoint.X >= HERO_POSITION_X) || (nextPoint == -Vector2.One) || (nextPoint == Vector2.One))
								{
									do
									{
										cursorIndex += 1;
										if (cursorIndex >= cursorLocations.Count)
										{
											cursorIndex -= 1;
											break;
										}
										nextPoint = cursorLocations[cursorIndex];
										if (nextPoint.X >= HERO_POSITION_X)
										{
											cursorIndex -= 1;
											break;
										}
									}
									while (cursorIndex != cursorLocations.Count - 1);
								}
							}
						}
					}
					if ((gamepadstate.DPad.Down == ButtonState.Pressed) || (gamepadstate.ThumbSticks.Left.Y < -0.2f))
					{
						inputTimer = INPUT_TIMER_INTERVAL;
						cursorIndexPriorToMulti = -1;
						if (cursorLocations.Count == 0)
						{
							return;
						}
						Vector2 vector = cursorLocations[cursorIndex];
						if (!((vector == -Vector2.One) || (vector == Vector2.One)))
						{
							// In the hero column, down steps forward and wraps back by 4 when it
							// passes the end or lands on a monster.
							if (vector.X >= HERO_POSITION_X)
							{
								cursorIndex += 1;
								SoundManager.Instance.PlaySound("select");
								if ((cursorIndex >= cursorLocations.Count) || (cursorLocations[cursorIndex].X < HERO_POSITION_X))
								{
									cursorIndex -= 4;
								}
							}
							else
							{
								// In the monster column, if down reaches a hero, a sentinel or the
								// end, the index walks backward and stops at index 0.
								cursorIndex += 1;
								SoundManager.Instance.PlaySound("select");
								Vector2 nextPoint = Vector2.Zero;
								if (cursorIndex < cursorLocations.Count)
								{
									nextPoint = cursorLocations[cursorIndex];
								}
								else
								{
									nextPoint = Vector2.One;
								}
								if ((nextPoint.X >= HERO_POSITION_X) || (nextPoint == -Vector2.One) || (nextPoint == Vector2.One))
								{
									do
									{
										cursorIndex -= 1;
										if (cursorIndex < 0)
										{
											cursorIndex += 1;
											break;
										}
										nextPoint = cursorLocations[cursorIndex];
										if (nextPoint.X >= HERO_POSITION_X)
										{
											cursorIndex += 1;
											break;
										}
									}
									while (cursorIndex != 0);
								}
								SoundManager.Instance.PlaySound("select");
							}
						}
					}
					// LB jumps from a monster entry to the all-monsters sentinel and remembers
					// where it was. Pressing LB or RB again restores that entry.
					if (gamepadstate.Buttons.LeftShoulder == ButtonState.Pressed)
					{
						inputTimer = INPUT_TIMER_INTERVAL;
						if (cursorIndexPriorToMulti != -1)
						{
							cursorIndex = cursorIndexPriorToMulti;
							cursorIndexPriorToMulti = -1;
						}
						else if (cursorLocations.Contains(-Vector2.One) && cursorLocations[cursorIndex].X < HERO_POSITION_X
						         && cursorLocations[cursorIndex] != Vector2.One)
						{
							cursorIndexPriorToMulti = cursorIndex;
							for (int i = 0; i < cursorLocations.Count; i++)
							{
								if (cursorLocations[i] == -Vector2.One)
								{
									cursorIndex = i;
									break;
								}
							}
						}
					}
					else if (gamepadstate.Buttons.RightShoulder == ButtonState.Pressed)
					{
						// RB does the same from a hero entry to the all-heroes sentinel.
						inputTimer = INPUT_TIMER_INTERVAL;
						if (cursorIndexPriorToMulti != -1)
						{
							cursorIndex = cursorIndexPriorToMulti;
							cursorIndexPriorToMulti = -1;
						}
						else if (cursorLocations.Contains(Vector2.One) && cursorLocations[cursorIndex].X >= HERO_POSITION_X)
						{
							cursorIndexPriorToMulti = cursorIndex;
							for (int i = 0; i < cursorLocations.Count; i++)
							{
								if (cursorLocations[i] == Vector2.One)
								{
									cursorIndex = i;
									break;
								}
							}
						}
					}
					else if ((gamepadstate.Buttons.B == ButtonState.Pressed) || (gamepadstate.Buttons.Back == ButtonState.Pressed))
					{
						inputTimer = INPUT_TIMER_INTERVAL;
                        SoundManager.Instance.PlaySound("select");

                        primaryAction = HeroBattleTypes.NONE;
                        currentSubScreen = SubScreen.NONE;
                    }
					else if (gamepadstate.Buttons.A == ButtonState.Pressed)
					{
						inputTimer = INPUT_TIMER_INTERVAL;
						// considerDeath is passed to TargetAtPosition. It is the negation of
						// DeadTargetable for the spell or item named in CurrentCastOrUse, and
						// stays true when no spell or item matches that name.
						bool considerDeath = true;
						Spell theSpell = SpellBook.GetSpell(currentReadyHero.CurrentCastOrUse);
						if (theSpell != null)
						{
							considerDeath = !theSpell.DeadTargetable;
						}
						else
						{
							Consumable item = ItemTypes.GetItem(currentReadyHero.CurrentCastOrUse) as Consumable;
							if (item != null)
							{
								considerDeath = !item.DeadTargetable;
							}
						}
						
						Vector2 target = cursorLocations[cursorIndex];
						// Whole-side sentinels are refused with the error sound for attacks, items
						// and single-target abilities. Otherwise every hero or every monster is
						// targeted and committed on the next Update.
						if ((target == Vector2.One) || (target == -Vector2.One))
						{							
							if ((primaryAction == HeroBattleTypes.ATTACK) || (primaryAction == HeroBattleTypes.ITEMS) ||
							    ((primaryAction == HeroBattleTypes.ABILITY1) && ((currentReadyHero.Ability1.AbilityUIHandler == AbilityUIHandleTypes.TARGET_SELECTION_HERO_SINGLE) ||
							    (currentReadyHero.Ability1.AbilityUIHandler == AbilityUIHandleTypes.TARGET_SELECTION_MONSTER_SINGLE))) ||
							    ((primaryAction == HeroBattleTypes.ABILITY2) && ((currentReadyHero.Ability2.AbilityUIHandler == AbilityUIHandleTypes.TARGET_SELECTION_HERO_SINGLE) ||
							    (currentReadyHero.Ability2.AbilityUIHandler == AbilityUIHandleTypes.TARGET_SELECTION_MONSTER_SINGLE))))
							{
								SoundManager.Instance.PlaySound("error");
								return;
							}
							
							if (target == Vector2.One)
							{
								targetTimer = 1;
								targets.Clear();
                                SoundManager.Instance.PlaySound("select");
								foreach (HeroActor actor in Player.Instance.Heroes)
								{
									targets.Add(actor);
								}
							}
							else
							{
								targetTimer = 1;
								targets.Clear();
                                SoundManager.Instance.PlaySound("select");
								foreach (MonsterActor actor in BattleManager.Instance.Monsters)
								{
									targets.Add(actor);
								}
							}
						}
						else
						{
							Actor actor = BattleManager.Instance.TargetAtPosition(target, considerDeath);
							if (actor != null)
							{
                                SoundManager.Instance.PlaySound("select");
                              
								// Multi-only hero abilities expand the picked actor to every
								// member of its side.
								if (((primaryAction == HeroBattleTypes.ABILITY1) && (currentReadyHero.Ability1.AbilityUIHandler == AbilityUIHandleTypes.TARGET_SELECTION_HERO_MULTI_ONLY)) ||
								    ((primaryAction == HeroBattleTypes.ABILITY2) && (currentReadyHero.Ability2.AbilityUIHandler == AbilityUIHandleTypes.TARGET_SELECTION_HERO_MULTI_ONLY)))
								{
									targetTimer = 1;
									targets.Clear();
									if (actor is HeroActor)
									{
										foreach (HeroActor otherActor in Player.Instance.Heroes)
										{
											targets.Add(otherActor);
										}
									}
									else
									{
										foreach (MonsterActor otherActor in BattleManager.Instance.Monsters)
										{
											targets.Add(otherActor);
										}
									}
									
								}
								else
								{
	                                // A single target waits 800 ms for abilities and spells, but
	                                // commits immediately for attacks and items. During that wait,
	                                // another A press replaces the target and restarts the timer.
	                                targetTimer = MAX_TARGET_TIMER;
	                                targets.Clear();
																								
								    targets.Add(actor);
								    if ((primaryAction == HeroBattleTypes.ATTACK) || (primaryAction == HeroBattleTypes.ITEMS))
								    {
								        targetTimer = 1;
								    }
								}
							}
						}
					}
				}
			}
		} // OnGamePadEvent

		#endregion Input Events

		/// <summary>
		/// Stops the battle through Enabled and saves the current sub-screen so UnPauseGame can
		/// restore it.
		/// </summary>
		public void PauseGame()
		{
			BattleManager.Instance.Enabled = false;
			pausedSubScreen = currentSubScreen;
			currentSubScreen = SubScreen.PAUSE;
			SoundManager.Instance.PauseSong();
		} // PauseGame

		public void UnPauseGame()
		{
			BattleManager.Instance.Enabled = true;
			currentSubScreen = pausedSubScreen;
			pausedSubScreen = SubScreen.NONE;
			SoundManager.Instance.ResumeSong();
		} // UnPauseGame

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Registers the music and sounds under fixed keys. The chosen song is always registered as
		/// "battle", so Load can play it without knowing which one it is.
		/// </summary>
		protected override void LoadAudio()
		{
			string songName = "";
			// Cave, field, mountain, forest and desert battles pick a numbered battle song at
			// random. Every other world type uses the boss song.
			if ((worldType == WorldTypes.CAVE) || (worldType == WorldTypes.FIELD) || (worldType == WorldTypes.MOUNTAIN) ||
				(worldType == WorldTypes.FOREST) || (worldType == WorldTypes.DESERT))
			{
				songName = "battle" + UtilityMath.RandomInt(1, 4);
			}
			else
			{
				songName = "boss";
			}
			SoundManager.Instance.LoadSong("battle", String.Format("Music/{0}", songName), UIManager.Instance.CurrentScreenSongContent);
			SoundManager.Instance.LoadSong("victory", "Music/victory", UIManager.Instance.CurrentScreenSongContent);
			ChangeLoadPercent(30);

			// Each sound key matches its asset's file name. The "error" key loaded below is the
			// one played for refused selections.
			SoundManager.Instance.LoadSound("dagger1", "Sounds/Weapons/dagger1", audioContent);
			SoundManager.Instance.LoadSound("dagger2", "Sounds/Weapons/dagger2", audioContent);
			SoundManager.Instance.LoadSound("death", "Sounds/Weapons/death", audioContent);
			SoundManager.Instance.LoadSound("hurt1", "Sounds/Weapons/hurt1", audioContent);
			SoundManager.Instance.LoadSound("hurt2", "Sounds/Weapons/hurt2", audioContent);
			SoundManager.Instance.LoadSound("miss", "Sounds/Weapons/miss", audioContent);
			SoundManager.Instance.LoadSound("punch", "Sounds/Weapons/punch", audioContent);
			SoundManager.Instance.LoadSound("rod1", "Sounds/Weapons/rod1", audioContent);
			SoundManager.Instance.LoadSound("rod2", "Sounds/Weapons/rod2", audioContent);
			SoundManager.Instance.LoadSound("shield", "Sounds/Weapons/shield", audioContent);
			SoundManager.Instance.LoadSound("staff1", "Sounds/Weapons/staff1", audioContent);
			SoundManager.Instance.LoadSound("staff2", "Sounds/Weapons/staff2", audioContent);
			SoundManager.Instance.LoadSound("sword1", "Sounds/Weapons/sword1", audioContent);
			SoundManager.Instance.LoadSound("sword2", "Sounds/Weapons/sword2", audioContent);
			ChangeLoadPercent(55);

			SoundManager.Instance.LoadSound("newclass", "Sounds/Interface/newclass", audioContent);
			SoundManager.Instance.LoadSound("error", "Sounds/Interface/error", audioContent);
			
			SoundManager.Instance.LoadSound("bottle1", "Sounds/Items/bottle1", audioContent);
			SoundManager.Instance.LoadSound("bottle2", "Sounds/Items/bottle2", audioContent);				
			SoundManager.Instance.LoadSound("bottle3", "Sounds/Items/bottle3", audioContent);
			SoundManager.Instance.LoadSound("bottle4", "Sounds/Items/bottle4", audioContent);
			ChangeLoadPercent(65);

			SoundManager.Instance.LoadSound("aegis", "Sounds/Magic/aegis", audioContent);
			SoundManager.Instance.LoadSound("air1", "Sounds/Magic/air1", audioContent);
			SoundManager.Instance.LoadSound("air2", "Sounds/Magic/air2", audioContent);
			SoundManager.Instance.LoadSound("antidote", "Sounds/Magic/antidote", audioContent);
			SoundManager.Instance.LoadSound("armor", "Sounds/Magic/armor", audioContent);
			SoundManager.Instance.LoadSound("cure1", "Sounds/Magic/cure1", audioContent);
			SoundManager.Instance.LoadSound("cure2", "Sounds/Magic/cure2", audioContent);
			SoundManager.Instance.LoadSound("cure3", "Sounds/Magic/cure3", audioContent);
			SoundManager.Instance.LoadSound("earth1", "Sounds/Magic/earth1", audioContent);
			SoundManager.Instance.LoadSound("earth2", "Sounds/Magic/earth2", audioContent);
			SoundManager.Instance.LoadSound("fire1", "Sounds/Magic/fire1", audioContent);
			SoundManager.Instance.LoadSound("fire2", "Sounds/Magic/fire2", audioContent);
			SoundManager.Instance.LoadSound("haste", "Sounds/Magic/haste", audioContent);
			SoundManager.Instance.LoadSound("holy", "Sounds/Magic/holy", audioContent);
			SoundManager.Instance.LoadSound("illusion", "Sounds/Magic/illusion", audioContent);
			SoundManager.Instance.LoadSound("life1", "Sounds/Magic/life1", audioContent);
			SoundManager.Instance.LoadSound("life2", "Sounds/Magic/life2", audioContent);
			SoundManager.Instance.LoadSound("poison1", "Sounds/Magic/poison1", audioContent);
			SoundManager.Instance.LoadSound("poison2", "Sounds/Magic/poison2", audioContent);
			SoundManager.Instance.LoadSound("prism", "Sounds/Magic/prism", audioContent);
			SoundManager.Instance.LoadSound("reflect", "Sounds/Magic/reflect", audioContent);
			SoundManager.Instance.LoadSound("silence", "Sounds/Magic/silence", audioContent);
			SoundManager.Instance.LoadSound("sleep", "Sounds/Magic/sleep", audioContent);
			SoundManager.Instance.LoadSound("slow", "Sounds/Magic/slow", audioContent);
			SoundManager.Instance.LoadSound("water1", "Sounds/Magic/water1", audioContent);
			SoundManager.Instance.LoadSound("water2", "Sounds/Magic/water2", audioContent);
		} // LoadAudio

		/// <summary>
		/// Clears the hero's pending choice and returns to the main menu. currentReadyHero must be
		/// non-null before this is called.
		/// </summary>
		private void CleanReadyHero()
		{
			primaryAction = HeroBattleTypes.NONE;
			currentSubScreen = SubScreen.NONE;
			currentReadyHero.CurrentAction = HeroBattleTypes.NONE;
			currentReadyHero.CurrentCastOrUse = "";
		} // CleanReadyHero

		/// <summary>
		/// Builds seven fixed slots at x 370, 40 px apart from y 203, matching the rows Draw uses.
		/// cursorIndex stays -1 until Update builds the list and sets it to 0.
		/// </summary>
		private void SetItemsCursors()
		{
			cursorLocations.Clear();
			cursorIndex = -1;
			for (int i = 0; i < ITEMS_PER_PAGE; i++)
			{
				int yOffset = (i % ITEMS_PER_PAGE) * (32 + 8);
				cursorLocations.Add(new Vector2(370f, 203 + yOffset));
			}
		} // SetItemsCursors

		/// <summary>
		/// Builds the target cursor list. SELF and the multi-only types get a single entry. The
		/// other types list: −One first if multi, then each living monster, then each hero, then
		/// +One last if multi. Hero slots use HERO_POSITION_X with the formation stagger.
		/// </summary>
		private void SetTargetCursors(Spell.SpellTargetType targetType)
		{
			lastTargetType = targetType;
			cursorLocations.Clear();
			cursorIndexPriorToMulti = -1;
			if (targetType == Spell.SpellTargetType.SELF)
			{
				cursorIndex = 0;
				cursorLocations.Add(new Vector2(HERO_POSITION_X, currentReadyHero.GetPosition().Position.Y - 48f));
			}			
			else if (targetType == Spell.SpellTargetType.MONSTER_MULTI_ONLY)
			{
				cursorIndex = 0;
				cursorLocations.Add(-Vector2.One);
			}
			else if (targetType == Spell.SpellTargetType.HERO_MULTI_ONLY)
			{
				cursorIndex = 0;
				cursorLocations.Add(Vector2.One);
			}
			else if (targetType == Spell.SpellTargetType.HERO_SINGLE || targetType == Spell.SpellTargetType.HERO_MULTI ||
			         targetType == Spell.SpellTargetType.MONSTER_SINGLE || targetType == Spell.SpellTargetType.MONSTER_MULTI)
			{
				if ((targetType == Spell.SpellTargetType.HERO_MULTI) || (targetType == Spell.SpellTargetType.MONSTER_MULTI))
				{
					cursorLocations.Add(-Vector2.One);	
					cursorIndex = 1;				
				}
				else
				{
					cursorIndex = 0;						
				}
				// start tracks each living monster's index, and each FRONT-row monster resets
				// cursorIndex to it. The default therefore ends on the last living front-row
				// monster, otherwise the first monster entry. For example, in a multi list with
				// monsters front, back, front, cursorIndex goes 1 and then 3.
				int start = cursorIndex;
				foreach (MonsterActor monster in BattleManager.Instance.Monsters)
				{
					if (!monster.GetAttributeMonster().IsDead)
					{
						if (monster.FormationPosition == FormationPositions.FRONT)
						{
							cursorIndex = start;
						}
						start++;
						Rectangle frame = monster.GetBounding().GetFrame();
						// Each monster's cursor sits 5 px short of half its frame width to the
						// right, and half its frame height above its position.
						cursorLocations.Add(monster.GetPosition().Position + new Vector2((frame.Width / 2) - 5, (-frame.Height / 2)));						
					}
				}
				
				// Hero targets default to the first hero, whose entry will land at the current
				// Count.
				if ((targetType == Spell.SpellTargetType.HERO_SINGLE) || (targetType == Spell.SpellTargetType.HERO_MULTI))
				{
					cursorIndex = cursorLocations.Count;			
				}
				
				for (int i = 0; i < Player.Instance.Heroes.Count; i++)
				{
					Vector2 heroPosition = Player.Instance.Heroes[i].GetPosition().Position;
					int xOffset = 0;
					if (((Player.Instance.Formation == FormationPositions.FRONT) && (i % 2 != 0)) || ((Player.Instance.Formation == FormationPositions.BACK) && (i % 2 == 0)))
					{
						xOffset = 65;
					}
					cursorLocations.Add(new Vector2(HERO_POSITION_X, heroPosition.Y - 48f) + new Vector2(xOffset, 0f));
				}
				if ((targetType == Spell.SpellTargetType.HERO_MULTI) || (targetType == Spell.SpellTargetType.MONSTER_MULTI))
				{
					cursorLocations.Add(Vector2.One);					
				}
			}
		} // SetTargetCursors

		/// <summary>
		/// Dispatches the two subscribed event types. Any other type throws.
		/// </summary>
		private void HandleEvents(Event evt)
		{
			switch (evt.EventType)
			{
			case EventType.MONSTER_DEAD:
				HandleMonsterDead((evt as MonsterDeadEvent).Actor);
				break;
			case EventType.UI_HERO_ACTION_MENU_READY:
				HandleHeroActionReady((evt as UIHeroActionMenuReadyEvent).Actor);
				break;
			default:
				throw new NotImplementedException("BattleManager cannot handle this event: " + evt.EventType);
			}
		} // HandleEvents

		/// <summary>
		/// The Contains check keeps a hero from being queued twice while it waits.
		/// </summary>
		private void HandleHeroActionReady(HeroActor actor)
		{
			if (!readyQueue.Contains(actor))
				readyQueue.Enqueue(actor);
		} // HandleHeroActionReady

		/// <summary>
		/// Rebuilds target cursors so the dead monster drops out. cursorIndex returns to its
		/// default, losing the current pick.
		/// </summary>
		private void HandleMonsterDead(MonsterActor monster)
		{
			if (currentSubScreen == SubScreen.TARGET_SELECTION)
			{
				SetTargetCursors(lastTargetType);
			}
		} // HandleMonsterDead

		#endregion Private Methods
	}
}
