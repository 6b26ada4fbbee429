/*
 * Drives a debug panel of buttons that exercise the injected DalvizoFacebookService: login,
 * logout, the friend list with a picture load, invites, item asks and gifts, and listing and
 * deleting app requests. Start wires each button's NGUI click to a handler. Each handler logs,
 * calls the service and passes a callback that logs the outcome. Login takes two steps: Init, then
 * Login from Init's completion callback. Every message goes through debugLog, which keeps a
 * newest-first text buffer and shows it in the label.
 */
using UnityEngine;
using UI.Oculus;
using Zenject;

public class FacebookTestView : MonoBehaviour {
	[Inject]
	DalvizoFacebookService facebook;
	
	[SerializeField] UIButton loginButton;
	[SerializeField] UIButton checkRequestsButton;
	[SerializeField] UIButton inviteFriendsButton;
	[SerializeField] UIButton askButton;
	[SerializeField] UIButton sendButton;
	[SerializeField] UIButton deleteButton;
	[SerializeField] UIButton getFriendsButton;
	[SerializeField] UIButton logoutButton;
	[SerializeField] UIInput deleteTextField;
	[SerializeField] UILabel debugTextField;
	
	string debugString = string.Empty;
	/// <summary>
	/// Caps how much older text debugLog keeps. The newest entry is always added in full on top, so
	/// the buffer can exceed this by one entry.
	/// </summary>
	int MAX_DEBUG_STRING_LENGTH = 1024;

	void Start() {
		UIEventListener.Get(loginButton.gameObject).onClick += HandleLoginButtonClick;
		UIEventListener.Get(checkRequestsButton.gameObject).onClick += HandleCheckRequestsButtonClick;
		UIEventListener.Get(inviteFriendsButton.gameObject).onClick += HandleInviteFriendsButtonClick;
		UIEventListener.Get(askButton.gameObject).onClick += HandleAskButtonClick;
		UIEventListener.Get(sendButton.gameObject).onClick += HandleSendButtonClick;
		UIEventListener.Get(deleteButton.gameObject).onClick += HandleDeleteButtonClick;
		UIEventListener.Get(getFriendsButton.gameObject).onClick += HandleGetFriendsButtonClick;
		UIEventListener.Get(logoutButton.gameObject).onClick += HandleLogoutButtonClick;
	}
	
	void debugLog(string s) {
		// Keeps the first MAX_DEBUG_STRING_LENGTH characters of the old buffer, which are its
		// newest entries, and puts the new line in front. For example, a 1500-character buffer is
		// cut to 1024 before s and a newline are added. Clamping to the buffer length stops
		// Substring from throwing while the buffer is still shorter than the cap.
		debugString = s + "\n" + debugString.Substring(0, Mathf.Clamp(MAX_DEBUG_STRING_LENGTH, 0, debugString.Length));
		debugTextField.text = debugString;
	}

	void HandleLoginButtonClick(GameObject go){
		debugLog("Initialising facebook");
		facebook.Init(HandleInitComplete, HandleUnityHidden);
	}

	void HandleInitComplete() {
		debugLog("Facebook initialised, logging in");
		// Runs only after Init reports completion, and requests the public_profile, email and
		// user_friends permissions.
		facebook.Login("public_profile,email,user_friends", HandleFacebookLoginComplete);
	}
	
	void HandleFacebookLoginComplete(FBResult result) {
		// Success is judged from the service's login state, not from the result. The result's
		// Error and Text are shown only on failure.
		if(facebook.IsLoggedIn) {
			debugLog("Login completed successfully, user id:" + facebook.UserId);
		}
		else {
			debugLog("Login failed:\n" +result.Error + "\n" +result.Text);
		}
	}

	void HandleUnityHidden(bool isHidden) {
		debugLog("HandleUnityHidden" + isHidden);
	}

	void HandleLogoutButtonClick(GameObject go){
		facebook.Logout();
		debugLog("Logged out.");
	}	
	
	void HandleGetFriendsButtonClick(GameObject go){
		facebook.GetFriends(HandleGetFriendsComplete);
	}	

	void HandleGetFriendsComplete(string error, System.Collections.Generic.List<Minotia.FriendData> friends){
		if(!string.IsNullOrEmpty(error)) {
			debugLog("get friends failed: " + error);
		}
		else{
			debugLog("Friends received sucessfully: " + friends.Count);
			foreach(Minotia.FriendData friend in friends){
				debugLog(friend.ToString());
			}
			
			// Test the pic retrieval
			if(friends.Count>0){
				debugLog("Retrieving friend 1's profile picture");
				if(friends[0].picture != null){
					debugLog("Picture already loaded!  (But this won't ever happen here as we've just retrieved a fresh batch of friends...)");
				}
				else {
					// The handler removes itself when the load finishes, so this subscription
					// yields one callback.
					friends[0].PictureLoadCompleteEvent += HandlePictureLoadCompleteEvent;
					friends[0].LoadPicture("normal");
				}
			}
		}
	}

	void HandlePictureLoadCompleteEvent(string error, Minotia.FriendData friend){
		friend.PictureLoadCompleteEvent -= HandlePictureLoadCompleteEvent;
		// A null picture counts as failure even when no error string came back.
		if(!string.IsNullOrEmpty(error) || friend.picture == null) {
			debugLog("Picture load failed: " + error);
		}
		else{
			debugLog("Picture load suceeded!");
		}
	}
	
	void HandleFBResultReturned(FBResult result) {
		debugLog("Action complete: " + result.Text);
	}	

	void HandleInviteFriendsButtonClick(GameObject go){
		debugLog("Opening invite friends panel");
		facebook.InviteFriends(HandleFBResultReturned);
	}	
	
	void HandleAskButtonClick(GameObject go){ // Ie. Asking for an item request
		debugLog("Opening ask friends panel");
		facebook.AskForLife(HandleFBResultReturned);
	}	
	
	void HandleSendButtonClick(GameObject go){ // Ie. Gifting an item to another user
		debugLog("Opening send to friends panel");
		facebook.SendLife(HandleFBResultReturned);
	}	
	
	void HandleCheckRequestsButtonClick(GameObject go){
		debugLog("Checking requests");
		facebook.GetItemRequests(HandleItemRequestComplete);
	}	
	void HandleItemRequestComplete(string error, System.Collections.Generic.List<Minotia.ItemRequestData> itemRequests){
		if(!string.IsNullOrEmpty(error)) {
			debugLog("get requests failed: " + error);
		}
		else{
			debugLog("Requests received sucessfully: " + itemRequests.Count);
			bool firstRun = true;
			foreach(Minotia.ItemRequestData request in itemRequests){
				if(firstRun){
					firstRun = false;
					// The first request's id is copied into the delete field, so the Delete button
					// then targets that request unless the text is edited.
					deleteTextField.value = request.id;
				}
				
				// Only requests with this exact itemId and a known request type are logged as
				// valid. Anything else is still listed, but marked as ignored.
				if(request.itemId == "YOUR_FACEBOOK_ITEM_ID" && request.requestType != Minotia.ItemRequestType.Unknown){
					debugLog(request.ToString());
				}
				else{
					debugLog("Unknown app request returned, ignore: " + request.ToString());
				}
			}
		}
	}
	
	void HandleDeleteButtonClick(GameObject go){
		debugLog("Deleting request: " + deleteTextField.value);
		facebook.DeleteAppRequest(deleteTextField.value, HandleFBResultReturned);
	}	
}
