using System.Collections.Generic;
using Microsoft.Xna.Framework;

using LootGrinder.Logic.Actors;

namespace LootGrinder.Logic.Battles.Actions.HeroActions
{
    /// <summary>
    /// A command chosen for a hero (attack, cast, use, defend, run...) with its targets.
    /// The hero's ActionComponent turns it into triggers when the BattleManager performs it.
    /// </summary>
    public class HeroAction : IAction
    {
        #region Properties
        private HeroActor hero;
        public HeroActor Hero { get { return hero; } }

        private HeroActionType heroActionType;
        private List<Actor> targets;
        #endregion

        #region Constructors
        /// <summary>
        /// An action without targets (ready, defend, run...).
        /// </summary>
        public HeroAction(HeroActor hero, HeroActionType heroActionType)
            : this(hero, heroActionType, null)
        {
        }

        /// <summary>
        /// An action on the given targets.
        /// </summary>
        public HeroAction(HeroActor hero, HeroActionType heroActionType, List<Actor> targets)
            : base(ActionType.HERO)
        {
            this.hero = hero;
            this.heroActionType = heroActionType;
            this.targets = targets;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Hands the action to the hero's ActionComponent.
        /// </summary>
        /// <returns>True while the hero's triggers run (its CompleteTrigger unblocks the queue), false when done at once.</returns>
        public override bool Perform(GameTime gameTime)
        {
            if (BattleManager.Instance.Ending || BattleManager.Instance.Ended)
            {
                return false;
            }

            return hero.GetAction().PerformHeroAction(heroActionType, targets);
        }
        #endregion
    }
}
