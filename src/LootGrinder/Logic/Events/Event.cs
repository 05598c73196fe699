/*
 * Event objects, such as the one passed to EventManager.QueueEvent, are defined here. Each
 * subclass fixes its EventType in its constructor and carries the actor, animation or tasklet it
 * concerns. Code receiving an Event can read EventType and then cast to the matching subclass to
 * reach that payload.
 */
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Tasklets.Tasks;
using LootGrinder.Graphics.Animations;

namespace LootGrinder.Logic.Events
{
    /// <summary>
    /// Base for all events; the type is set once at construction and exposed read-only.
    /// </summary>
    public abstract class Event
    {
        private EventType type;
        public EventType EventType
        {
            get { return type; }
        }

        public Event(EventType type)
        {
            this.type = type;
        }
    }

    /// <summary>
    /// Tagged ACTOR_ADD; like the remove and dispose events below, its actor is fixed at
    /// construction and only readable.
    /// </summary>
    public class ActorAddEvent : Event
    {
        private Actor actor;
        public Actor Actor
        {
            get { return actor; }
        }

        public ActorAddEvent(Actor actor) : base(EventType.ACTOR_ADD)
        {
            this.actor = actor;
        }
    }

    public class RemoveActorEvent : Event
    {
        private Actor actor;
        public Actor Actor
        {
            get { return actor; }
        }

        public RemoveActorEvent(Actor actor) : base(EventType.ACTOR_REMOVE)
        {
            this.actor = actor;
        }
    }

    public class ActorDisposeEvent : Event
    {
        private Actor actor;
        public Actor Actor
        {
            get { return actor; }
        }

        public ActorDisposeEvent(Actor actor) : base(EventType.ACTOR_DISPOSE)
        {
            this.actor = actor;
        }
    }

    /// <summary>
    /// Unlike most events here, the hero can be replaced after construction through a public
    /// setter.
    /// </summary>
    public class HeroDeadEvent : Event
    {
        public HeroActor Actor { get; set; }

        public HeroDeadEvent(HeroActor actor) : base(EventType.HERO_DEAD)
        {
            Actor = actor;
        }
    }

    /// <summary>
    /// Same as the hero event, with a public setter, but typed to MonsterActor and tagged
    /// MONSTER_DEAD.
    /// </summary>
    public class MonsterDeadEvent : Event
    {
        public MonsterActor Actor { get; set; }

        public MonsterDeadEvent(MonsterActor actor) : base(EventType.MONSTER_DEAD)
        {
            Actor = actor;
        }
    }

    /// <summary>
    /// An event that forces the game to exit.
    /// </summary>
    public class ExitEvent : Event
    {
        public ExitEvent() : base(EventType.GAME_STATE_EXIT)
        {
        }
    }

    /// <summary>
    /// An event that pauses the game.
    /// </summary>
    public class PauseGameEvent : Event
    {
        public PauseGameEvent()
            : base(EventType.GAME_STATE_PAUSE)
        {
        }
    }

    /// <summary>
    /// An event that unpauses the game.
    /// </summary>
    public class UnpauseGameEvent : Event
    {
        public UnpauseGameEvent()
            : base(EventType.GAME_STATE_UNPAUSE)
        {
        }
    }

    /// <summary>
    /// An event that makes the game exit programmatically.
    /// </summary>
    public class KillSwitchEvent : Event
    {
        public KillSwitchEvent()
            : base(EventType.KILLSWITCH)
        {
        }
    }

    /// <summary>
    /// The advance and unblock events carry the same payload, an actor, and differ only in their
    /// EventType.
    /// </summary>
    public class AnimationAdvanceEvent : Event
    {
        private Actor actor;
        public Actor Actor
        {
            get { return actor; }
        }

        public AnimationAdvanceEvent(Actor actor)
            : base(EventType.ANIMATION_ADVANCE)
        {
            this.actor = actor;
        }
    }

    public class AnimationUnblockEvent : Event
    {
        private Actor actor;
        public Actor Actor
        {
            get { return actor; }
        }

        public AnimationUnblockEvent(Actor actor)
            : base(EventType.ANIMATION_UNBLOCK)
        {
            this.actor = actor;
        }
    }

    /// <summary>
    /// Also reports which animation finished, so a receiver can react to one kind only.
    /// </summary>
    public class AnimationDoneEvent : Event
    {
        private Actor actor;
        public Actor Actor
        {
            get { return actor; }
        }

        private AnimationType animationType;
        public AnimationType AnimationType
        {
            get { return animationType; }
        }

        public AnimationDoneEvent(Actor actor, AnimationType anim) : base(EventType.ANIMATION_DONE)
        {
            this.actor = actor;
            this.animationType = anim;
        }
    }

    /// <summary>
    /// Typed to HeroActor, so only a hero can be named as the one whose action menu is ready.
    /// </summary>
    public class UIHeroActionMenuReadyEvent : Event
    {
        private HeroActor actor;
        public HeroActor Actor
        {
            get { return actor; }
        }

        public UIHeroActionMenuReadyEvent(HeroActor actor)
            : base(EventType.UI_HERO_ACTION_MENU_READY)
        {
            this.actor = actor;
        }
    }

    /// <summary>
    /// Queued by the battle formulas when no living target is left, naming the actor whose action
    /// is dropped.
    /// </summary>
    public class UICancelActionTriggerEvent : Event
    {
        private Actor actor;
        public Actor Actor
        {
            get { return actor; }
        }

        public UICancelActionTriggerEvent(Actor actor) : base(EventType.UI_CANCEL_ACTION_TRIGGER)
        {
            this.actor = actor;
        }
    }

    /// <summary>
    /// Tagged UI_TASKLET_DONE and carries the finished tasklet.
    /// </summary>
    public class TaskletDoneEvent : Event
    {
        private Tasklet tasklet;
        public Tasklet Tasklet
        {
            get { return tasklet; }
        }

        public TaskletDoneEvent(Tasklet tasklet) : base(EventType.UI_TASKLET_DONE)
        {
            this.tasklet = tasklet;
        }
    }
}
