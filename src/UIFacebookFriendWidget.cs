/*
 * Shows a friend's picture on a UITexture. SetFBId stores the id and looks the friend up in the
 * injected ApplicationModel, then either assigns the picture at once or waits for the friend's
 * load event after requesting a small picture. The handler unsubscribes and assigns the texture
 * once a picture exists. An id with no friend data leaves the texture unchanged.
 */
using UnityEngine;
using Dalvizo;
using Zenject;
using Minotia;

public class UIFacebookFriendWidget : MonoBehaviour {
    [Inject]
    private ApplicationModel appDataModel;

    private string fbId;

    public UITexture fbFriendImage;

    public void SetFBId(string fbId) {
        this.fbId = fbId;
        LoadImage();
    }

    private void LoadImage() {
        Debug.LogError("LoadImage-friendwidget");
        FriendData newData = appDataModel.GetFriendDataByFBId(fbId);
        // Subscribes only when the picture is not loaded yet; an already loaded picture is
        // assigned at once.
        if(newData != null && newData.picture == null) {
            Debug.LogError("attached");
            newData.PictureLoadCompleteEvent += OnFriendPictureLoaded;
            newData.LoadPicture("small");
        } else if(newData != null) {
            fbFriendImage.mainTexture = newData.picture;
        }
    }

    private void OnFriendPictureLoaded(string result, FriendData data) {
        if(data == null || data.picture == null) {
            return;
        }

        Debug.LogError("deattached");
        data.PictureLoadCompleteEvent -= OnFriendPictureLoaded;
        fbFriendImage.mainTexture = data.picture;
    }
}
