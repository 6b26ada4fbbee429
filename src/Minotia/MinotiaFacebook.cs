using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook;

namespace Minotia
{
    public delegate void StringDelegate(string socialID);

    public delegate void TextureDelegate(Texture2D fbUserImage);

    /// <summary>
    /// Thin wrapper over the Facebook SDK static FB API. Results arrive in callbacks and events,
    /// and a failure is reported as an empty name or a null picture.
    /// </summary>
    public class MinotiaFacebook
    {
        public event StringDelegate OnFBUsernameReceived;

        public event TextureDelegate OnFBPictureReceived;

        private Texture2D fbUserImage = null;
        private string fbName = string.Empty;

        public string LocalId = "local";

        public MinotiaFacebook()
        {

        }

        public bool IsLoggedIn {
            get {
                return FB.IsLoggedIn;
            }
        }

        public string UserId {
            get {
                return FB.UserId;
            }
        }

        /// <summary>
        /// If the SDK is already set up, onInitComplete runs at once, so callers get the same
        /// callback either way.
        /// </summary>
        public void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity) {
            //App ID updated automatically by the Facebook Unity SDK.
            if (FB.IsInitialized) {
                onInitComplete();
            } else {
                FB.Init(onInitComplete, onHideUnity);
            }
        }

        /// <summary>
        /// Logins to Facebook.
        /// </summary>
        /// <param name="scope">(Default is empty) Optional comma separated list of permissions/scopes. NO SPACES.</param>
        public void Login(string scope = "", FacebookDelegate callback = null)
        {
            FB.Login(scope, callback);
        }

        // request from server and not the cache.
        public void GetAllUserDetails() {
            // Both requests are sent together, so the name and picture events can arrive in either
            // order.
            FB.API("me?fields=name", HttpMethod.GET, GetUsernameCallBack);
            FB.API(FB.UserId + "/picture?type=normal", HttpMethod.GET, GetUserImageCallback);
        }

        public string GetFBName() {
            return fbName;
        }

        public Texture2D GetFBUserImage() {
            return fbUserImage;
        }

        private void GetUsernameCallBack(FBResult result) {
            string r = result.Text;

            if (result.Error != null)
            {
                Debug.LogError("Facebook Error: " + result.Error);
                if (OnFBUsernameReceived != null) {
                    OnFBUsernameReceived(string.Empty);
                }

            } else {
                // "me?fields=name"
                IDictionary dict = MiniJSON.Json.Deserialize(r) as IDictionary;

                // Throws if the reply is not a JSON object with a name field.
                fbName = dict["name"].ToString();

                if (OnFBUsernameReceived != null) {
                    OnFBUsernameReceived(fbName);
                }
            }
        }

        private void GetUserImageCallback(FBResult result) {
            string r = result.Text;
            if (result.Error != null) {
                Debug.LogError("Facebook Error: " + result.Error);
                if (OnFBPictureReceived != null) {
                    OnFBPictureReceived(null);
                }
                return;

            } else {
                fbUserImage = result.Texture;

                if (OnFBPictureReceived != null) {
                    OnFBPictureReceived(fbUserImage);
                }
            }
        }

        #region SENDING REQUESTS (e.g. INVITES, ITEM REQUESTS)

        /// <summary>
        /// For users who are not yet invited or users who do not download the game we can invite.
        /// </summary>
        /// <param name="callback">Optional callback for invite response.</param>
        public void InviteFriends(FacebookDelegate callback = null)
        {
            InviteFriends("Want to join?", "Select friends to invite", callback);
        }

        /// <summary>
        /// For users who are not yet invited or users who do not download the game we can invite via this method.
        /// </summary>
        /// <param name="message">Message for Facebooks invite request.</param>
        /// <param name="callback">Optional callback for invite response.</param>
        public void InviteFriends(string message, string windowTitle, FacebookDelegate callback = null)
        {
            string subject = message;
            // The app_non_users filter limits the picker to friends who do not use the app yet.
            List<object> filters = new List<object>() { "app_non_users" };
            FB.AppRequest(subject, filters: filters, title: windowTitle, callback: callback);
        }

        /// <summary>
        /// Gets all apps requests from X user. Uses custom command class so we can create more complex callbacks.
        /// </summary>
        /// <param name="callback">Callback for when request info is returned along with error if any.</param>
        public void GetItemRequests(System.Action<string, List<ItemRequestData>> callback)
        {
            new GetItemRequestsCommand(callback);
        }

        public void GetFriends(System.Action<string, List<FriendData>> callback) {
            new GetFriendsCommand(callback);
        }

        public void AskForObject(string message, string windowTitle, string objectId, FacebookDelegate callback) {
            string subject = message;
            List<object> filters = new List<object>() { "app_users" };
            // The data tag becomes askfor_ plus the object id. ItemRequestData reads the type and
            // item back from this prefix, so the two must stay in step.
            FB.AppRequest(subject, OGActionType.AskFor, objectId, filters: filters, title: windowTitle, callback: callback, data: "askfor_" + objectId);
        }

        public void SendObject(string message, string windowTitle, string objectId, string friendId, FacebookDelegate callback) {
            // Sends straight to one friend, so no filter is given.
            FB.AppRequest(message, OGActionType.Send, objectId, new string[] { friendId }, data: "send_" + objectId, title: windowTitle, callback: callback);
        }

        public void SendObject(string message, string windowTitle, string objectId, FacebookDelegate callback) {
            string subject = message;
            List<object> filters = new List<object>() { "app_users" };
            FB.AppRequest(subject, OGActionType.Send, objectId, filters: filters, title: windowTitle, callback: callback, data: "send_" + objectId);
        }

        /// <summary>
        /// Deletes facebook request to clean up memory once consumed.
        /// </summary>
        /// <param name="requestId">ID for the apprequests as FBResult.FBApiError.data for each data in each apprequest item</param>
        /// <param name="callback">Optional FacebookDelegate</param>
        public void DeleteAppRequest(string requestId, FacebookDelegate callback) {
            FB.API("/v2.3/" + requestId, HttpMethod.DELETE, callback);
        }

        #endregion

        /// <summary>
        /// Logout of Facebook.
        /// </summary>
        public void Logout () {
            FB.Logout ();
        }
    }

    /// <summary>
    /// Gets app requests from a user.
    /// </summary>
    public class GetItemRequestsCommand {
        private System.Action<string, List<ItemRequestData>> callback;

        /// <summary>
        /// Gets app requests from user. Derived from https://developers.facebook.com/docs/games/requests.
        /// </summary>
        /// <param name="callback"></param>
        public GetItemRequestsCommand(System.Action<string, List<ItemRequestData>> callback)
        {
            this.callback = callback;
            FB.API("/v2.3/" + FB.UserId + "/apprequests", HttpMethod.GET, HandleAppRequestComplete);
        }
 
        private void HandleAppRequestComplete(FBResult result)
        {
            if (!(string.IsNullOrEmpty(result.Error)))
            {
                callback(result.Error, null);
                return;
            }

            Dictionary<string, object> dict = MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
            List<object> items = dict["data"] as List<object>;

            List<ItemRequestData> appRequestData = new List<ItemRequestData>();
            foreach (object i in items) {
                Dictionary<string, object> appData = i as Dictionary<string, object>;
                // Every request must have id and from.id fields; one without data, such as an invite,
                // carries no item and is skipped. A missing key throws
                // KeyNotFoundException, and a bad shape throws InvalidCastException.
                if (!appData.ContainsKey("data")) {
                    continue;
                }
                appRequestData.Add(new ItemRequestData() { id = (string)appData["id"], data = (string)appData["data"], fromId = (string)((Dictionary<string, object>)appData["from"])["id"] });
            }
            callback(null, appRequestData);
        }
    }

    /// <summary>
    /// Container for Facebook item request data.
    /// </summary>
    public class ItemRequestData {
        public string id = string.Empty;
        public string data = string.Empty;
        public string fromId = string.Empty;

        public ItemRequestData() {
        }

        public ItemRequestType requestType {
            get {
                // Requests sent without the askfor_ or send_ prefix come out as Unknown.
                if (data.StartsWith("askfor_")) {
                    return ItemRequestType.AskFor;
                } else if (data.StartsWith("send_")) {
                    return ItemRequestType.Send;
                } else {
                    return ItemRequestType.Unknown;
                }
            }
        }

        public string itemId {
            get {

                // The text after the first underscore is the item id. For example, send_abc gives
                // abc. An id that itself holds an underscore is cut at it, so send_a_b gives a.
                string [] result = data.Split('_');

                if (result.Length < 2) {
                    return string.Empty;
                }

                return result[1];
            }
        }

        public override string ToString() {
            return string.Format("[AppRequestData] {0}: {1}, {2}", id, requestType, itemId);
        }
    }

    /// <summary>
    /// Command class for getting a users friends.
    /// </summary>
    public class GetFriendsCommand {
        System.Action<string, List<FriendData>> callback;

        /// <summary>
        /// Gets the friends of the user.
        /// </summary>
        /// <param name="callback"></param>
        public GetFriendsCommand(System.Action<string, List<FriendData>> callback)
        {
            this.callback = callback;
            FB.API("/v2.3/" + FB.UserId + "/friends", HttpMethod.GET, HandleFriendsReceived);
        }
 
        private void HandleFriendsReceived(FBResult result) {
            if (!(string.IsNullOrEmpty(result.Error)))
            {
                callback(result.Error, null);
                return;
            }

            Dictionary<string, object> dict = MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
            List<object> items = (List<object>)dict["data"];

            List<FriendData> friendList = new List<FriendData>();

            // An empty list still reports success with an empty list. Only the log line differs.
            if (items.Count > 0) {
                foreach(object m in items) {
                    Dictionary<string, object> userDict = (Dictionary<string, object>)m;
                    // Missing keys throw rather than reaching this null check, which only catches
                    // keys that are present with a null value.
                    if (userDict["id"] != null && userDict["name"] != null) {
                        friendList.Add(new FriendData() { id = (string)userDict["id"], name = (string)userDict["name"] });
                    } else {
                        Debug.LogError("Invalid userDict item detected.");
                    }
                }

                callback(null, friendList);
            } else {
                Debug.LogError("userList is empty.");
                callback(null, friendList);
            }
        }
    }

    /// <summary>
    /// Container for Facebook friend data.
    /// </summary>
    [Serializable]
    public class FriendData {

        public Texture2D picture;

        public System.Action<string, FriendData> PictureLoadCompleteEvent;

        public string id = string.Empty;
        public string name = string.Empty;

        private bool isLoading = false;

        public FriendData() {
        }

        /// <summary>
        /// Loads the P/acture.
        /// Sets the priecture in the object .picture
        /// PictureLoadCompleteEvent dispatchs when done
        /// </summary>
        /// <param name="size">normal or small</param>
        public void LoadPicture(string size = "normal") {
            // Extra calls while a load is in flight are ignored, and so is a different size asked
            // for then.
            if (isLoading) {
                return;
            }

            isLoading = true;

            FB.API(id + "/picture?type=" + size, HttpMethod.GET, HandleGetPictureComplete);
        }

        private void HandleGetPictureComplete (FBResult result) {
            isLoading = false;

            if (string.IsNullOrEmpty(result.Error)) {
                picture = result.Texture;

                if (PictureLoadCompleteEvent != null) {
                    PictureLoadCompleteEvent(null, this);
                }
                return;

            } else {
                if (PictureLoadCompleteEvent != null) {
                    PictureLoadCompleteEvent(result.Error, this);
                }

                return;
            }
        }

        public override string ToString() {
            return string.Format("[FriendData]: " + id + ", " + name);
        }

        /// <summary>
        /// Exports the JSON. (minus the Texture)
        /// </summary>
        /// <returns>The JSON.</returns>
        public string ExportJSON() {
            // Saved as a two-item array of id then name. ImportJSON depends on this order and
            // count.
            return MiniJSON.Json.Serialize(new List<string> { id, name });
        }

        /// <summary>
        /// Imports the JSON.
        /// </summary>
        /// <param name="json">Json.</param>
        public void ImportJSON(string json) {
            Debug.Log(json);
            List<object> list = (List<object>)MiniJSON.Json.Deserialize(json);
            if (list.Count != 2) {
                Debug.LogError("ERROR IMPORTING JSON FOR PLAYERLEVELDATA, WRONG FORMAT: " + json);
                return;
            }

            this.id = (string)list[0];
            this.name = (string)list[1];

            // The picture only loads if the SDK is ready. Otherwise the picture stays unset until
            // LoadPicture is called.
            if (FB.IsInitialized) {
                this.LoadPicture("small");
            }

        }
    }
}
