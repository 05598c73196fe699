namespace LootGrinder.Logic.Actors
{
    /// <summary>
    /// Specifies the type of actor.
    /// </summary>
    public enum ActorType
    {
        [ContentVariable("Unknown")]
        UNKNOWN = 0,
        [ContentVariable("Hero")]
        HERO,
        [ContentVariable("Monster")]
        MONSTER,
        END
    }
}
