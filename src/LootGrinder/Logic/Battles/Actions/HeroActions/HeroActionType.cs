namespace LootGrinder.Logic.Battles.Actions.HeroActions
{
    /// <summary>
    /// The following are all the possible hero actions available
    /// </summary>
    public enum HeroActionType
    {
        NONE = 0,
        ATTACK,
        BLOCK_SHIELD,
        BLOCK_WEAPON,
        CAST,
        HIT,
        MAGIC_READY,
        READY,
        DEFEND,
        RUN,
        RUN_AWAY,
        STEAL,
        USE,
        VICTORY,
        END
    }
}
