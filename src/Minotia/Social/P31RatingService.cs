/*
 * An IRatingService implementation whose RequestRating has an empty body, so calls have no effect.
 */
using Minotia.Social;
using UnityEngine;
using Zenject;

namespace Minotia.Social
{
    public class P31RatingService : IRatingService
    {
        private string title = "TODO";
        private string message = "TODO";

        private string itunesAppId = "TODO";

        public void RequestRating()
        {
        }
    }
}
