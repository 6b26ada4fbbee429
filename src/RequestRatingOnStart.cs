using UnityEngine;

public partial class RequestRating
{
    const string START_COUNT_PREFS = "RequestRatingStartCount";
    const string RATINGS_REQUESTED_PREFS = "RequestRatingRatingsRequested";

    /// <summary>
    /// Counts this start in PlayerPrefs, so the count survives launches. The first
    /// firstRequestDelay starts ask nothing; the next one asks ratingService for a rating, and so
    /// does every ratingRequestRate-th start after it. Example: 4 and 4 ask on starts 5, 9, 13...
    /// </summary>
    void RequestRatingOnStart()
    {
        int starts = PlayerPrefs.GetInt(START_COUNT_PREFS, 0) + 1;
        PlayerPrefs.SetInt(START_COUNT_PREFS, starts);
        ratingsRequested = PlayerPrefs.GetInt(RATINGS_REQUESTED_PREFS, 0);

        int sinceFirst = starts - firstRequestDelay - 1;
        if (sinceFirst >= 0 && sinceFirst % Mathf.Max(ratingRequestRate, 1) == 0)
        {
            ratingService.RequestRating();
            ratingsRequested++;
            PlayerPrefs.SetInt(RATINGS_REQUESTED_PREFS, ratingsRequested);
        }
        PlayerPrefs.Save();
    }
}
