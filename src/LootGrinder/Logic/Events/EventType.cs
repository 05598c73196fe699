namespace LootGrinder.Logic.Events
{
    /// <summary>
    /// These are events that can be handled in this game.
    /// </summary>
    public enum EventType
    {
        UNKNOWN = 0,
        KILLSWITCH,
        ACTOR_ADD,          // actors getting added
        ACTOR_REMOVE,       // actors getting removed
        ACTOR_DISPOSE,      // actors getting disposed
        HERO_DEAD,          // hero died
        MONSTER_DEAD,       // monster died
        GAME_STATE_EXIT,    // game state was forced to pop
        GAME_STATE_PAUSE,   // game state was paused
        GAME_STATE_UNPAUSE, // game state was unpaused
        ANIMATION_ADVANCE,  // when an advance animation is pressed
        ANIMATION_UNBLOCK,  // when ready to move on to next animation
        ANIMATION_DONE,     // set when an animation finished
        UI_HERO_ACTION_MENU_READY,  // when the hero action menu is ready
        UI_CANCEL_ACTION_TRIGGER,   // when action menu cancel is pressed and need to void all items in trigger
        UI_TASKLET_DONE,
        END
    }
}
