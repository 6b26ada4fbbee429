/*
 * Level node button on the maze map. SetDetails builds or receives a MazeDetailsVO whose time,
 * score and star rating come from PlayerPrefs under the maze's save key. From it the method sets
 * the label, stars, node sprite, collider, roaming and ripple rate according to whether the maze
 * is unlocked and completed. A flag lets this setup run once until ResetDetails clears it. Select
 * marks this button selected and every other one in the scene unselected.
 */
using UnityEngine;
using Dalvizo;

namespace Dalvizo {

    public class UIMazeButton : MonoBehaviour {
        [SerializeField]
        private MazeDetailsVO details;
        [SerializeField]
        private UILabel nameLabel;
        [SerializeField]
        private UISprite[] starTextures;
        [SerializeField]
        private UISprite nodeTexture;

        private bool isSelected;
        private bool hasHadDetailsSet = false;
        private RoamPosition roaming;
        [SerializeField]
        private ParticleSystem ripples;

        /// <summary>
        /// Sprite names for the three node states; SetSelected and SetDetails switch between them.
        /// </summary>
        private string openNode = "Button_LevelNode_Open";
        private string lockedNode = "Button_LevelNode_Locked";
        private string completeNode = "Button_LevelNode_Complete";

        [SerializeField]
        private Transform[] friendIndicators = new Transform[4];

        public bool IsSelected() {
            return isSelected;
        }

        public void SetSelected(bool select) {
            isSelected = select;
            // Unlocked mazes show the open sprite while selected and the complete sprite
            // otherwise, even if not completed; locked mazes always show the locked sprite.
            details.SetSelected(isSelected);

            if (details.GetMazeInfo().HasBeenUnlocked()) {
                nodeTexture.spriteName = isSelected ? openNode : completeNode;
            } else {
                nodeTexture.spriteName = lockedNode;
            }
        }

        public MazeDetailsVO MazeDetails {
            get { return this.details; }
        }

        public void SetDetails() {
            // Returns at once after a first setup, so later calls do not reread PlayerPrefs.
            if (hasHadDetailsSet) { return; }

            // Keys are the save key name plus a suffix, e.g. a save key of M1 reads M1_TIME_TAKEN,
            // M1_SCORE and M1_STAR_RATING, each defaulting to zero.
            this.SetDetails(new MazeDetailsVO(details.GetMazeInfo(), PlayerPrefs.GetFloat(details.GetMazeInfo().GetSaveKeyName() + "_TIME_TAKEN", 0.0f), PlayerPrefs.GetInt(details.GetMazeInfo().GetSaveKeyName() + "_SCORE", 0), PlayerPrefs.GetInt(details.GetMazeInfo().GetSaveKeyName() + "_STAR_RATING", 0), this.isSelected));
        }

        public void ResetDetails() {
            // Clearing the flag first lets SetDetails(vo) run again with freshly read saved
            // values.
            hasHadDetailsSet = false;
            this.SetDetails(new MazeDetailsVO(details.GetMazeInfo(), PlayerPrefs.GetFloat(details.GetMazeInfo().GetSaveKeyName() + "_TIME_TAKEN", 0.0f), PlayerPrefs.GetInt(details.GetMazeInfo().GetSaveKeyName() + "_SCORE", 0), PlayerPrefs.GetInt(details.GetMazeInfo().GetSaveKeyName() + "_STAR_RATING", 0), this.isSelected));
        }

        public void SetDetails(MazeDetailsVO vo) {
            if (hasHadDetailsSet) { return; }

            details = vo;
            // levelId is zero based, so levelId 0 is labelled 1.
            this.SetName((details.GetMazeInfo().levelId + 1).ToString());
            this.SetStarRating(details.GetStarRating());

            // RoamPosition is added to the parent object once and reused on later setups.
            if (!roaming) {
                roaming = transform.parent.gameObject.AddComponent<RoamPosition>();
            }

            // An unlocked but not completed maze becomes selected, clickable and stationary, with
            // slow ripples.
            if (vo.GetMazeInfo().HasBeenUnlocked() && !vo.GetMazeInfo().HasBeenCompleted()) {
                this.isSelected = true;
                this.nodeTexture.spriteName = openNode;
                this.GetComponent<BoxCollider>().enabled = true;
                this.roaming.SetRoamState(false);
                ripples.emissionRate = UnityEngine.Random.Range(0.1f, 0.25f);
            } else if (vo.GetMazeInfo().HasBeenUnlocked() && vo.GetMazeInfo().HasBeenCompleted()) {
                this.isSelected = false;
                this.nodeTexture.spriteName = completeNode;
                this.GetComponent<BoxCollider>().enabled = true;
                this.roaming.SetRoamState(false);
                ripples.emissionRate = UnityEngine.Random.Range(0.1f, 0.25f);
            } else if (!vo.GetMazeInfo().HasBeenUnlocked()) {
                this.isSelected = false;
                this.nodeTexture.spriteName = lockedNode;
                this.GetComponent<BoxCollider>().enabled = false;
                this.roaming.SetRoamState(true);
                ripples.emissionRate = UnityEngine.Random.Range(1f, 1.5f);
            }

            hasHadDetailsSet = true;
        }

        public void SetMazeDetailsVO(MazeDetailsVO vo) {
            details = vo;
        }

        private void SetName(string n) {
            nameLabel.text = n;
        }

        private void SetStarRating(int r) {
            // Ratings outside 0 to 3 are clamped, e.g. 5 shows three stars and -1 none. All stars
            // are hidden first and then the first rating-many are shown, so a rating of 3 needs at
            // least three entries in starTextures.
            int rating = Mathf.Clamp(r, 0, 3);

            for (int i = 0; i < this.starTextures.Length; i ++) {
                this.starTextures[i].cachedGameObject.SetActive(false);
            }

            if (rating >= 1) {
                this.starTextures[0].cachedGameObject.SetActive(true);
            } else { return; }

            if (rating >= 2) {
                this.starTextures[1].cachedGameObject.SetActive(true);
            } else { return; }

            if (rating >= 3) {
                this.starTextures[2].cachedGameObject.SetActive(true);
            } else { return; }
        }

        public void Select() {
            UIMazeButton[] levelButtons = FindObjectsOfType<UIMazeButton>();

            foreach (UIMazeButton btn in levelButtons) {
                if (btn != this) {
                    btn.SetSelected(false);
                } else {
                    btn.SetSelected(true);
                }
            }
        }

        public void SetFriendIndicator(string fbId) {
            if (friendIndicators != null && friendIndicators[0] != null) {
                friendIndicators[0].gameObject.SetActive(true);
            }
        }

        public void DisableFriendIndicator(string fbId) {
            if (friendIndicators != null && friendIndicators[0] != null) {
                friendIndicators[0].gameObject.SetActive(false);
            }
        }

        public void OnFriendPictureLoaded(string result, Minotia.FriendData data) {


            if (data == null || data.picture == null) {
                return;
            }

            // Unsubscribes only once a picture is present, so a callback without one keeps the
            // handler attached for a later call.
            data.PictureLoadCompleteEvent -= OnFriendPictureLoaded;
            SetFriendImage(1, data.picture);
        }

        public void SetFriendImage(int friend, Texture2D picture) {
            // friend is one based: 1 selects friendIndicators[0], which needs a UITexture
            // component.
            if (friendIndicators != null && friendIndicators[friend - 1] != null) {
                friendIndicators[friend - 1].GetComponent<UITexture>().mainTexture = picture;
            }
        }
    }
}
