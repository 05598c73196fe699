/*
 * Drives an actor's active-time-battle gauge. Each Update adds one to the position while the
 * battle is running and the actor is alive, awake and not already waiting. Once the position
 * reaches MAX_GAUGE, the component marks itself as waiting and queues a MenuAction for a hero or
 * an AIAction for a monster. Reset clears the waiting flag and puts the gauge part way up, so
 * faster actors start closer to full. Write and Read store the flag and the position in the same
 * order.
 */
using System;
using System.Linq;
using LootGrinder.Logic.Battles;
using LootGrinder.Logic.Battles.Actions.MonsterActions;
using LootGrinder.Logic.Battles.Actions;
using LootGrinder.Logic.Actors;
using Microsoft.Xna.Framework;
using LootGrinder.Graphics.UI;
using LootGrinder.Graphics.UI.Screens;


namespace LootGrinder.Logic.ClassComponents
{
    public class ATBComponent : ClassComponent
    {
        public const int MAX_GAUGE = 255;

        private bool waitingForAction;
        private int position;

        public override ComponentType ComponentType { get { return ComponentType.ATB; } }

        public int Position
        {
            get { return position; }
            set { position = value; }
        }

        public bool Waiting
        {
            get { return waitingForAction; }
        }

        public ATBComponent(Actor owner) : base(owner)
        {
        }

        public override void Update(GameTime gameTime)
        {
            // dead actors cause problems, especially with the ATB
            if ((owner.ActorType == ActorType.HERO && owner.GetAttributeHero().IsDead) ||
                (owner.ActorType == ActorType.MONSTER && owner.GetAttributeMonster().IsDead))
            {
                // Dead actors keep an empty gauge and never queue actions.
                position = 0;
                return;
            }

            // battle is disabled and disallow action if sleeping
            if (!BattleManager.Instance.Enabled || BattleManager.Instance.Waiting || waitingForAction || this.owner.GetStatus().HasSleep)
                return;

            // do not allow atb actions when the hero is completing the MenuAction
            if (UIManager.Instance.CurrentScreen is BattleScreen && (UIManager.Instance.CurrentScreen as BattleScreen).CurrentSubScreen != BattleScreen.SubScreen.NONE)
                return;

            position += 1;
            if (position >= MAX_GAUGE)
            {
                // Set before the action is queued so later updates stop counting, and no second
                // action is queued until WaitForAction(false) or Reset clears the flag.
                waitingForAction = true;
                if (owner.ActorType == ActorType.HERO)
                    BattleManager.Instance.EnqueueMinorAction(new MenuAction(owner as HeroActor));
                else
                    BattleManager.Instance.EnqueueMajorAction(new AIAction(owner as MonsterActor));
            }
        }

        public void Write(System.IO.BinaryWriter writer)
        {
            writer.Write(this.waitingForAction);
            writer.Write(this.position);
        }

        public void Read(System.IO.BinaryReader reader)
        {
            this.waitingForAction = reader.ReadBoolean();
            this.position = reader.ReadInt32();
        }

        public void WaitForAction(bool wait)
        {
            waitingForAction = wait;
        }

        public void Reset()
        {
            WaitForAction(false);
            int agility = 0;
            int weight = 0;

            if (this.owner.ActorType == ActorType.HERO)
            {
                agility = this.owner.GetAttributeHero().EffectiveAgility;
                weight = this.owner.GetEquipment().TotalWeight;
            }
            else
            {
                agility = this.owner.GetAttributeMonster().Speed;
            }

            // are we hasted or slowed?
            bool haste = this.owner.GetStatus().HasHaste;
            bool slow = this.owner.GetStatus().HasSlow;

            // Monsters count as weight zero. Example: agility 40 and weight 80 give 120 - 40 + 10
            // = 90, so the gauge starts at 165 and needs 90 updates; haste makes that 45 and slow
            // makes it 180.
            int timeToTurn = Math.Max(1, 120 - agility + (weight / 8));
            if (haste)
                timeToTurn = Math.Max(1, timeToTurn / 2);
            else if (slow)
                timeToTurn = Math.Min(MAX_GAUGE, timeToTurn * 2);

            position = MAX_GAUGE - timeToTurn;
        }
    }
}
