/*
 * Shows a friend's picture on a UITexture and remembers the texture it first had as a default to
 * restore. The fbFriendImage and defaultImage getters fill themselves lazily from the component's
 * own UITexture. OnEnable, SetImage and SetDefaultImage capture that default before they change
 * the texture. SetFBId either assigns an existing picture or subscribes to the friend's load event
 * and requests a small one.
 */
using UnityEngine;
using Minotia;
using Minotia.Loaders;

public class UIFacebookUserImageWidget : MonoBehaviour {
    private FriendData friendData;

    public UITexture _fbFriendImage;
    public Texture _defaultImage;

    public UITexture fbFriendImage {
        get {
            if(_fbFriendImage == null) {
                _fbFriendImage = GetComponent<UITexture>();
            }

            return _fbFriendImage;
        }
        set {
            _fbFriendImage = value;
        }
    }

    public Texture defaultImage {
        get {
            if(_defaultImage == null) {
                // The default is whatever texture is shown when it is first read, so it must be
                // captured before any picture replaces it.
                _defaultImage = fbFriendImage.mainTexture;
            }

            return _defaultImage;
        }
        set {
            _defaultImage = value;
        }
    }

    public void OnEnable() {
        if(_fbFriendImage == null) {
            fbFriendImage = GetComponent<UITexture>();
        }
        AssignDefaultImage();
    }

    public void SetFBId(FriendData friendData) {
        this.friendData = friendData;
        LoadImage();
    }

    private void LoadImage() {

        if(friendData != null) {
            if(friendData.picture == null) {
                friendData.PictureLoadCompleteEvent += OnFriendPictureLoaded;
                friendData.LoadPicture("small");
            } else {
                fbFriendImage.mainTexture = friendData.picture;
                // Calling the handler here reassigns the same picture and removes any handler left
                // subscribed by an earlier load.
                OnFriendPictureLoaded(null, friendData);
            }
        }
    }

    private void OnFriendPictureLoaded(string result, FriendData data) {
        if(data == null || data.picture == null) {
            return;
        }

        // Unsubscribes only once a picture exists, so a callback without one keeps listening.
        data.PictureLoadCompleteEvent -= OnFriendPictureLoaded;
        fbFriendImage.mainTexture = data.picture;
    }

    public void SetImage(Texture tex) {
        if(fbFriendImage == null) {
            fbFriendImage = GetComponent<UITexture>();
        }

        AssignDefaultImage();
        fbFriendImage.mainTexture = tex;
    }

    public void SetDefaultImage() {
        if(fbFriendImage == null) {
            fbFriendImage = GetComponent<UITexture>();
        }

        AssignDefaultImage();
        fbFriendImage.mainTexture = defaultImage;
    }

    private void AssignDefaultImage() {
        if(defaultImage == null) {
            defaultImage = fbFriendImage.mainTexture;
        }
    }
}
