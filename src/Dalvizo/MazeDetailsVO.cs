/*
 * Pairs one maze's MazeInfo with the player's saved time, score and star rating, plus a selection
 * flag, and formats them for display. Raw getters return the stored values, while the formatted
 * ones turn seconds into minutes:seconds and pad scores to eight digits.
 */
namespace Dalvizo
{
    using System;

    using UnityEngine;

    [Serializable]
    public class MazeDetailsVO
    {
        [SerializeField] private MazeInfo mazeInfo;

        [SerializeField] private float timeTaken;

        [SerializeField] private int score;

        [SerializeField] private int stars;

        [SerializeField] private bool isSelected;

        public MazeDetailsVO(MazeInfo m, float t, int sc, int st, bool selected = false)
        {
            this.mazeInfo = m;
            this.timeTaken = t;
            this.score = sc;
            this.stars = st;
            this.isSelected = selected;
        }

        /// <summary>
        /// A time of zero, which is what a maze with no saved time gets, counts as unplayed.
        /// </summary>
        public bool HasBeenPlayed()
        {
            return this.timeTaken > 0;
        }

        /// <summary>
        /// Only TimeSpan's minutes and seconds parts are used, with fractions dropped: 75.4 seconds
        /// gives 1:15, and 3725 seconds gives 2:05 because the hour is not shown.
        /// </summary>
        public string GetFormattedTimeTaken()
        {
            var t = TimeSpan.FromSeconds(this.timeTaken);
            return t.Minutes + ":" + t.Seconds.ToString("D2");
        }

        public float GetRawTimeTaken()
        {
            return this.timeTaken;
        }

        /// <summary>
        /// Pads to eight digits, so 1234 becomes 00001234.
        /// </summary>
        public string GetFormattedScore()
        {
            return this.score.ToString("D8");
        }

        public int GetRawScore()
        {
            return this.score;
        }

        public int GetStarRating()
        {
            return this.stars;
        }

        public MazeInfo GetMazeInfo()
        {
            return this.mazeInfo;
        }

        public string GetMazeName()
        {
            return this.mazeInfo.descriptiveName;
        }

        public string GetMazeID()
        {
            return this.mazeInfo.levelId.ToString();
        }

        public string GetFormattedTargetTime()
        {
            var t = TimeSpan.FromSeconds(this.mazeInfo.targetTime);
            return t.Minutes + ":" + t.Seconds.ToString("D2");
        }

        public string GetRawTargetTime()
        {
            return this.mazeInfo.targetTime.ToString();
        }

        public bool IsSelected()
        {
            return this.isSelected;
        }

        public void SetSelected(bool select)
        {
            this.isSelected = select;
        }

        /// <summary>
        /// Indexes starThresholds directly, so level must be a valid index into it.
        /// </summary>
        public int GetMazeTargetScoreForStarLevel(int level)
        {
            return this.mazeInfo.starThresholds[level];
        }
    }
}
