namespace LootGrinder.Logic.Battles
{
    /// <summary>
    /// These are the battle actions that heroes are capable of using.
    /// </summary>
    public enum HeroBattleTypes
    {
        NONE,
        ATTACK,
        ABILITY1,
        ABILITY2,
        ITEMS,
        DEFEND,
        RUN,
    }
}
