namespace LootGrinder.Logic.Battles.Actions
{
    /// <summary>
    /// These are things the BattleManger uses to deteremine whose action to execute
    /// </summary>
    public enum ActionType
    {
        HERO = 0,
        MONSTER,
        LOGIC
    }
}
