namespace LootGrinder.Logic.Audio
{
    /// <summary>
    /// Specify whether a new fade request should put the current fade
    /// request on hold and which channel the request should be applied
    /// towards (it is possible that the request includes changes to
    /// both rather than directed at one channel).
    /// </summary>
    public enum FadeCancelOptions
    {
        Source = 0,
        Target = 1,
        Current = 2
    }
}
