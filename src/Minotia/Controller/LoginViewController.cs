/*
 * Runs the login screen and the start-up sign-in path. ActivateController picks a route from the
 * stored login type: show the login view, go straight to level select, or resume a Facebook
 * session. The Facebook route runs Init, then HandleInitComplete, then either a login request
 * answered by HandleFacebookLoginComplete or FacebookLoginSuccess directly. Success refreshes
 * Cognito credentials, fetches user details and friends, and starts a data sync whose
 * OnSyncCognitoFinished event opens level select. Failure brings back the login view through a
 * lost-connection report.
 */
namespace Minotia.Controller {
	using Minotia.Data;
	using Minotia.Services;
	using Minotia.View;
	using System.Collections.Generic;
	using UnityEngine;
	using Zenject;

	public class LoginViewController : MinotiaViewController {

		[Inject]
		private ApplicationModel appModel;

		[Inject]
		private LevelSelectViewController levelSelectViewController;

		[Inject]
		private SideMenuViewController sideMenuViewController;

		[Inject]
		private PlayerLevelDataService playerLevelDataService;

		[Inject]
		private DalvizoFacebookService facebook;

		[Inject]
		private LoadingViewController loadingViewController;

		[Inject]
		public CoinsViewController coinsViewController;


		LoginView mView;

		public override MinotiaView view {
			get {
				return mView;
			}
		}

		/// <summary>
		/// Wires the view's buttons and appearance events to this controller and gives the view the
		/// Facebook service. It must run before ActivateController, which uses mView.
		/// </summary>
		public override MinotiaViewController Initialize (MinotiaView _view) {
			this.mView = _view as LoginView;
			this.mView.PlayButtonClickedEvent += this.HandlePlayButtonClickedEvent;
			this.mView.PlayFacebookButtonClickedEvent += this.HandlePlayFacebookButtonClickedEvent;
			this.mView.ViewWillAppearEvent += this.ViewWillAppear;
			this.mView.ViewDidAppearEvent += this.ViewDidAppear;

			this.mView.facebook = this.facebook;

			return this;
		}

		public override void ViewWillAppear () {
			base.ViewWillAppear ();

			this.coinsViewController.HideCoinButton ();
		}

		public override void ViewDidAppear () {
			base.ViewDidAppear ();

			this.coinsViewController.HideCoinButton ();
		}

		/// <summary>
		/// Routes by login type. Unknown shows the login view and stops the loading screen. Manual
		/// acts as if Play was pressed. Facebook initialises the SDK if needed, and both of its
		/// branches end in HandleInitComplete.
		/// </summary>
		public override void ActivateController () {
			if (appModel.User.LoginType == UserLoginType.Unknown) {
				this.mView.SetAsView ();
				this.sideMenuViewController.DisplaySideMenuButton ();
				Debug.Log("Unknown");
				(this.loadingViewController.view as MonoBehaviour).GetComponent<LoadingView> ().StopLoading (null, null);
			} else if (appModel.User.LoginType == UserLoginType.Manual) {
				this.HandlePlayButtonClickedEvent ();
				Debug.Log("Manual");
			} else if (appModel.User.LoginType == UserLoginType.Facebook) {
				if (!FB.IsInitialized) {
					this.facebook.Init (this.HandleInitComplete, this.HandleUnityHidden);
				} else {
					this.HandleInitComplete ();
				}
			}
		}

		/// <summary>
		/// Runs once the SDK is ready. Without a session it calls the Facebook button handler,
		/// which sends the login request because the user is logged out and the SDK is now
		/// initialised. With a session it goes straight to FacebookLoginSuccess.
		/// </summary>
		private void HandleInitComplete () {
			Debug.Log("Facebook initialized");
			if (!this.facebook.IsLoggedIn) {
				this.HandlePlayFacebookButtonClickedEvent ();
				Debug.Log("IsLoggedIn");
			} else {
				this.FacebookLoginSuccess ();
			}
		}

		private void HandleUnityHidden (bool isHidden) {
			Debug.Log("HandleUnityHidden" + isHidden);
		}

		/// <summary>
		/// Play works with or without Facebook. Without a session the user is marked Manual. With
		/// one, any missing friends or profile details are fetched. Both cases show the loading
		/// screen and open level select.
		/// </summary>
		private void HandlePlayButtonClickedEvent () {
			if (!this.facebook.IsLoggedIn) {
				appModel.User.LoginType = UserLoginType.Manual;
			} else { // we are already logged in to facebook
				if (appModel.NeedToLoadFriends()) {
					facebook.GetFriends(OnGetFacebookFriendsComplete);
				}
				if (appModel.NeedToLoadUserDetails()) {
					this.facebook.OnFBUsernameReceived += appModel.OnFBNameReceived;
					this.facebook.OnFBPictureReceived += appModel.OnFBPictureReceived;
					this.facebook.GetAllUserDetails ();
				}
			}
			(this.loadingViewController.view as MonoBehaviour).GetComponent<LoadingView> ().StartLoading (false);
			this.levelSelectViewController.ActivateController ();
			this.levelSelectViewController.view.SetAsView ();
		}

		/// <summary>
		/// Acts as a toggle. When logged in, it logs out, fetches fresh credentials, marks the user
		/// Manual and confirms with an alert. When logged out, it logs in if the SDK is ready, and
		/// otherwise initialises it; HandleInitComplete then calls back into this method.
		/// </summary>
		private void HandlePlayFacebookButtonClickedEvent () {
			if (this.facebook.IsLoggedIn) {
				this.facebook.Logout ();
				Dalvizo.GameState.GetNewCredentials ();
				appModel.User.LoginType = UserLoginType.Manual;
				this.mView.OnLoginStateChanged ();
				DalvizoAlertView.Instance.ShowSingleButtonAlert ("Logged Out", "Successfully logged out of facebook", null, "OK");
			} else {
				if (FB.IsInitialized) {
					(this.loadingViewController.view as MonoBehaviour).GetComponent<LoadingView> ().StartLoading (false);
					this.facebook.Login ("public_profile,email,user_friends", HandleFacebookLoginComplete);
					Dalvizo.AnalyticsManager.OnConnectClicked (Dalvizo.GameState.CurrentGameLocation);
					this.mView.OnLoginStateChanged ();
				} else {
					this.facebook.Init (this.HandleInitComplete, this.HandleUnityHidden);
				}
			}
		}


		private void HandleFacebookLoginComplete (FBResult result) {
			// Success needs both a live session and an empty error. Anything else, including the
			// user cancelling, takes the failure branch.
			if (this.facebook.IsLoggedIn && string.IsNullOrEmpty (result.Error)) { 
				// login success
				this.FacebookLoginSuccess ();
				this.mView.OnLoginStateChanged ();
				Dalvizo.AnalyticsManager.OnConnectSuccessful (Dalvizo.GameState.CurrentGameLocation);
			} else {
				// login failed/user quit
				this.FacebookLoginFailed (result.Error + "\n---" + result.Text);
				this.mView.OnLoginStateChanged ();
				Dalvizo.AnalyticsManager.OnConnectFailure (Dalvizo.GameState.CurrentGameLocation);
			}
		}

		/// <summary>
		/// Credentials and the Facebook token go to Cognito first. ContinueToLevelSelect is
		/// subscribed before SyncMyData starts the sync that raises OnSyncCognitoFinished.
		/// </summary>
		private void FacebookLoginSuccess () { 
			// get cognito tokens
			Dalvizo.GameState.GetNewCredentials ();
			Dalvizo.GameState.AddFacebookTokenToCognito ();

			appModel.User.LoginType = UserLoginType.Facebook;

			this.facebook.OnFBUsernameReceived += appModel.OnFBNameReceived;
			this.facebook.OnFBPictureReceived += appModel.OnFBPictureReceived;
			this.facebook.GetAllUserDetails ();

			this.facebook.GetFriends (OnGetFacebookFriendsComplete);
			Dalvizo.GameState.Instance.OnReadyForFacebookUpload += this.playerLevelDataService.UploadMyDiscrepancies;
			Dalvizo.GameState.Instance.OnSyncCognitoFinished += this.ContinueToLevelSelect;

			appModel.UpdateFBIDOnData (this.facebook.UserId);
			Dalvizo.GameState.SyncMyData (true);
		}

		/// <summary>
		/// Fetches fresh credentials, then reports the failure with HandleNetworkFailure as the
		/// callback that restores the login view.
		/// </summary>
		private void FacebookLoginFailed (string error) {
			Dalvizo.GameState.GetNewCredentials ();
			MainMenuNavigationController.ReportLostConnectionToFB (HandleNetworkFailure, error);
		}

		/// <summary>
		/// A non-empty result string is an error, and the model then receives null instead of a
		/// list. On success the friend level-data fetch is subscribed before the list is handed
		/// over, so it is in place if the model raises OnFriendsLoadedEvent while processing it.
		/// Data is saved in both cases.
		/// </summary>
		private void OnGetFacebookFriendsComplete (string result, List<FriendData> friends) {
			if (!string.IsNullOrEmpty (result)) {
				Debug.Log ("Error: Failed to get Facebook friends: " + result);

				this.appModel.OnFacebookGetFriendsComplete (null);
				this.appModel.SaveAllData ();
			} else {
				appModel.OnFriendsLoadedEvent += this.playerLevelDataService.GetAllFriendLevelData;
				this.appModel.OnFacebookGetFriendsComplete (friends);
				this.appModel.SaveAllData ();
			}
		}

		private void ContinueToLevelSelect () {
			// Unsubscribes itself so that a later sync does not reopen level select.
			Dalvizo.GameState.Instance.OnSyncCognitoFinished -= this.ContinueToLevelSelect;
			this.levelSelectViewController.ActivateController ();
		}

		private void HandleNetworkFailure () {
			this.mView.SetAsView ();
			this.mView.OnLoginStateChanged ();
			(this.loadingViewController.view as MonoBehaviour).GetComponent<LoadingView> ().StopLoading (null, null);
			this.sideMenuViewController.DisplaySideMenuButton ();
		}
	}
}
