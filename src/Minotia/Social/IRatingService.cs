namespace Minotia.Social
{
    /// <summary>
    /// Asks the player to rate the game in the store.
    /// </summary>
    public interface IRatingService
    {
        void RequestRating();
    }
}
