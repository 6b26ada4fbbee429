namespace Dalvizo
{
    /// <summary>
    /// Scenery sets a maze is dressed in; ApplicationModel picks one per level range.
    /// </summary>
    public enum MazeEnvironments
    {
        Forest,
        Snow
    }

    /// <summary>
    /// How a powerup was paid for, as reported to analytics by name.
    /// </summary>
    public enum PowerupPaymentMethod
    {
        COIN,
        AD
    }
}
