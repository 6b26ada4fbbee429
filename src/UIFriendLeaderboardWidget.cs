/*
 * Holds the image, name, score, rank and background widgets of one leaderboard row, plus the id of
 * its user, which stays empty until SetUserId is called.
 */
using UnityEngine;
using Dalvizo;

public class UIFriendLeaderboardWidget : MonoBehaviour {
    public UIFacebookUserImageWidget userImage;
    public UILabel userName;
    public UILabel userScore;
    public UILabel userRank;
    public UISprite userBackground;

    private string userId = string.Empty;

    public void SetUserId(string id) { userId = id; }
    public string UserId { get { return userId; } }

}
