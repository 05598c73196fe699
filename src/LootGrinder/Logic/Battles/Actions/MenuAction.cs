/*
 * Queues a UI event announcing that a hero's action menu is ready: Perform hands a new
 * UIHeroActionMenuReadyEvent for the stored hero to the shared EventManager and returns false.
 */
using Microsoft.Xna.Framework;


using LootGrinder.Logic.Items;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.Events;
using LootGrinder.Logic.Actors;

namespace LootGrinder.Logic.Battles.Actions
{
    /// <summary>
    /// Spawns an event that queues up the menu for a hero's turn
    /// </summary>
    public class MenuAction : IAction
    {
        #region Properties
        private HeroActor hero;
        public HeroActor Hero { get { return hero; } }
        #endregion
        #region Constructors
        /// <summary>
        /// Passes the LOGIC action type to the base constructor and keeps the hero as given.
        /// </summary>
        public MenuAction(HeroActor hero) : base(ActionType.LOGIC) 
        {
            this.hero = hero;
        }
        #endregion

        #region Methods
        public override bool Perform(GameTime gameTime)
        {
            // Each call queues a fresh event, so performing this action twice queues two
            // menu-ready events for the same hero.
            EventManager.Instance.QueueEvent(new UIHeroActionMenuReadyEvent(hero));
            return false;
        }
        #endregion
    }
}
