namespace TordeRel.AdProvider
{
    /// <summary>
    /// The places in a game where an ad can be shown. Each has its own LocationSettings.
    /// </summary>
    public enum AdLocation
    {
        Default,
        GameStart,
        LevelStart,
        LevelFinished,
        Custom1,
        Custom2,
    }
}
