/*
 * Runs the out-of-lives screen. It offers a coin refill, a rewarded ad, a request to Facebook
 * friends, and a quit button. Initialize routes the view's button and ad events here. Asking
 * friends needs a Facebook session: without one it logs in first, and StopLoading sends the life
 * request once the Cognito sync finishes; with one the request goes out at once.
 */
namespace Minotia.Controller {
	using Minotia.Pool;
	using Minotia.Services;
	using Minotia.View;
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using Zenject;

	public class RefillLivesViewController : MinotiaViewController {

		RefillLivesView mView;
		/// <summary>
		/// These three fields are not injected and must be assigned before the view appears.
		/// </summary>
		public CoinsViewController coinsViewController;
		public SideMenuViewController sideMenuViewController;
		public BuyCurrencyViewController buyCurrencyViewController;

		[Inject]
		private Dalvizo.IInventoryController inventoryController;

		[Inject]
		private IGameManager gameManager;

		[Inject]
		private DalvizoFacebookService dalvizoFacebookService;

		[Inject]
		private PlayerLevelDataService playerLevelDataService;

		[Inject]
		private LoadingViewController loadingViewController;

		[Inject]
		private ApplicationModel appModel;

		[Inject]
		private AdsService adsService;

		public override MinotiaView view {
			get {
				return this.mView;
			}
		}

		public override MinotiaViewController Initialize (MinotiaView _view) {
			this.mView = _view as RefillLivesView;
			this.mView.RefillLivesButtonClickedEvent += this.HandleRefillLivesButtonClickedEvent;
			this.mView.QuitButtonClickedEvent += this.HandleQuitButtonClickedEvent;
			this.mView.AskFriendsButtonClickedEvent += this.HandleAskFriendsButtonClickedEvent;
			this.mView.WatchAdButtonClickedEvent += this.HandleWatchAdButtonClickedEvent;
			this.mView.ViewWillAppearEvent += this.ViewWillAppear;
			this.mView.ViewWillDisappearEvent += this.ViewWillDisappear;

			this.mView.ClickedTimeNoAds += this.HandleClickedTimeNoAds;
			this.mView.ClickedTimeShowAd += this.HandleClickedTimeShowAd;

			this.mView.inventoryController = this.inventoryController;

			return this;
		}

		/// <summary>
		/// The coin button shows only at zero lives: GetLives() returning 0 shows it, and 2 hides
		/// it. The side menu button stays hidden until the view disappears.
		/// </summary>
		public override void ViewWillAppear () {
			base.ViewWillAppear ();
			this.sideMenuViewController.HideSideMenuButton ();
			if (this.inventoryController.GetLives () == 0) {
				this.coinsViewController.DisplayCoinButton (false);
			} else {
				this.coinsViewController.HideCoinButton ();
			}
			this.mView.UpdateValues ();
		}

		public override void ViewDidAppear () {
			base.ViewDidAppear ();
		}

		/// <summary>
		/// Brings the side menu back only when the view's flag asks for it.
		/// </summary>
		public override void ViewWillDisappear () {
			base.ViewWillDisappear ();
			if (this.mView.turnOnSideMenuOnDisappear) {
				this.sideMenuViewController.DisplaySideMenuButton ();
			}
		}

		public override void ActivateController () {
		}

		private void HandleWatchAdButtonClickedEvent() {
			
		}

		// Rewarded Video
		private void HandleClickedTimeNoAds() {
			// Both ad handlers ignore clicks unless the view is in the On state.
			if (this.view.state != ViewState.On) {
				return;
			}
			DalvizoAlertView.Instance.ShowSingleButtonAlert ("Problem!", "Sorry, no ads to currently show.", this.OnCloseNoAdsAlert, "CONTINUE");
		}

		private void HandleClickedTimeShowAd() {
			if (this.view.state != ViewState.On) {
				return;
			}
			// The result arrives in HandleOnAdCompleteEvent.
			this.adsService.PlayAd (this.HandleOnAdCompleteEvent);
			Dalvizo.AnalyticsManager.OnAdStarted (Dalvizo.GameState.CurrentGameLocation);
		}

		/// <summary>
		/// Only a fully watched ad grants one life, turns the ad refill off and closes the screen.
		/// Any other result leaves lives unchanged and shows an alert.
		/// </summary>
		private void HandleOnAdCompleteEvent(AdsService.AdResult result) {
			if (result == AdsService.AdResult.Finished) {
				this.inventoryController.AddLife ();
				// PlayerPrefs.GetString returns its second argument when the key is missing.
				// LAST_AD_REFILL therefore gets the stored LAST_FULL_LIVES string, or the current
				// local time from DateTime.ToString if none is stored.
				PlayerPrefs.SetString ("LAST_AD_REFILL", PlayerPrefs.GetString ("LAST_FULL_LIVES", System.DateTime.Now.ToString()));
				PlayerPrefs.Save ();
				this.mView.refillAdEnabled = false;
				Dalvizo.AnalyticsManager.OnAdCompleted (Dalvizo.GameState.CurrentGameLocation);
				this.mView.PopView ();
			} else {
				Debug.Log ("Failed to watch entire ad!");
				Dalvizo.AnalyticsManager.OnAdSkipped (Dalvizo.GameState.CurrentGameLocation);
				DalvizoAlertView.Instance.ShowSingleButtonAlert ("EXTRA LIVE [EE9739]NOT[-] AWARDED!", "You failed to [EE9739]watch the full ad[-]! Try again!", null, "OK");
			}
		}

		/// <summary>
		/// Closing the no-ads alert also disables the ad refill, the same as after a watched ad.
		/// </summary>
		private void OnCloseNoAdsAlert () {
			this.mView.refillAdEnabled = false;
		}

		/// <summary>
		/// With fewer than 450 coins the player is sent to buy currency. When offline, an alert
		/// appears instead, and closing it shows the coin value again.
		/// </summary>
		private void HandleRefillLivesButtonClickedEvent() {
			if (this.inventoryController.GetCoins () < 450) {
				if (Application.internetReachability == NetworkReachability.NotReachable) {
					this.coinsViewController.HideCoinButton ();
					DalvizoAlertView.Instance.ShowSingleButtonAlert ("CANNOT CONNECT!", "You have no internet access, please try again later.", 
						this.coinsViewController.DisplayCoinValue, "OK");
				} else {
					this.buyCurrencyViewController.view.PushView ();
				}
			}
		}

		private void HandleQuitButtonClickedEvent() {
			this.mView.PopView ();
		}

		/// <summary>
		/// Without a session, any stale Facebook and Cognito login is cleared and the login flow
		/// starts; the life request then waits for StopLoading. With a session, missing friends or
		/// details are loaded and the request is sent now.
		/// </summary>
		private void HandleAskFriendsButtonClickedEvent () {
			if (!this.dalvizoFacebookService.IsLoggedIn) {
				this.dalvizoFacebookService.Logout ();
				Dalvizo.GameState.RemoveFacebookTokenFromCognito ();
			}
			if (dalvizoFacebookService != null && !dalvizoFacebookService.IsLoggedIn) {
				HandleFacebookLoginEvent ();
				return;
			}
			if (dalvizoFacebookService != null) { 
				if (this.appModel.NeedToLoadFriends()) {
					this.dalvizoFacebookService.GetFriends (OnGetFacebookFriendsComplete);
				}
				if (this.appModel.NeedToLoadUserDetails()) {
					this.dalvizoFacebookService.OnFBUsernameReceived += this.appModel.OnFBNameReceived;
					this.dalvizoFacebookService.OnFBPictureReceived += this.appModel.OnFBPictureReceived;
					this.dalvizoFacebookService.GetAllUserDetails ();
				}
				// The analytics level is the one after the last completed level, or that level
				// itself when it has no next maze.
				Dalvizo.MazeInfo lastLevelPlayed = Dalvizo.GameState.Instance.lastCompletedLevel;

				if (lastLevelPlayed.nextMaze != null) {
					lastLevelPlayed = lastLevelPlayed.nextMaze;
				}

				Dalvizo.AnalyticsManager.OnAskFriends (lastLevelPlayed.levelId);
				this.dalvizoFacebookService.AskForLife (HandleFBAskFriendsResultReturned);
			}
		}

		private void HandleFBAskFriendsResultReturned (FBResult result) {
			Debug.Log ("Action complete: " + result.Text);
		}


		/// <summary>
		/// If the SDK is not ready it is initialised first, and HandleInitComplete returns here
		/// when there is no session.
		/// </summary>
		private void HandleFacebookLoginEvent() {
			if (FB.IsInitialized) {
				(this.loadingViewController.view as MonoBehaviour).GetComponent<LoadingView> ().StartLoading (false);
				this.dalvizoFacebookService.Login ("public_profile,email,user_friends", HandleFacebookLoginComplete);
				Dalvizo.AnalyticsManager.OnConnectClicked (Dalvizo.GameState.CurrentGameLocation);
			} else {
				this.dalvizoFacebookService.Init (this.HandleInitComplete, this.HandleUnityHidden);
			}
		}


		private void HandleInitComplete () {
			Debug.Log("Facebook initialized");
			if (!this.dalvizoFacebookService.IsLoggedIn) {
				this.HandleFacebookLoginEvent ();
				Debug.Log("IsLoggedIn");
			} else {
				this.FacebookLoginSuccess (string.Empty);
			}
		}

		private void HandleUnityHidden (bool isHidden) {
			Debug.Log("HandleUnityHidden" + isHidden);
		}


		/// <summary>
		/// Success is judged by the session alone. FacebookLoginSuccess then returns early if
		/// result.Error is non-empty.
		/// </summary>
		private void HandleFacebookLoginComplete (FBResult result) {
			if (this.dalvizoFacebookService.IsLoggedIn) { 
				// login success
				this.FacebookLoginSuccess (result.Error);
				Dalvizo.AnalyticsManager.OnConnectSuccessful (Dalvizo.GameState.CurrentGameLocation);
			} else {
				// login failed/user quit
				(this.loadingViewController.view as MonoBehaviour).GetComponent<LoadingView> ().StopLoading (null, null);
				this.FacebookLoginFailed (result.Error + "\n---" + result.Text);
				Dalvizo.AnalyticsManager.OnConnectFailure (Dalvizo.GameState.CurrentGameLocation);
			}
		}

		/// <summary>
		/// HandleInitComplete passes an empty string, so that path always continues. StopLoading is
		/// subscribed to OnSyncCognitoFinished before SyncMyData starts.
		/// </summary>
		private void FacebookLoginSuccess (string error) { 
			if (!string.IsNullOrEmpty (error)) {
				Debug.LogError (error);
				return;
			}
			// get cognito tokens
			Dalvizo.GameState.GetNewCredentials ();
			Dalvizo.GameState.AddFacebookTokenToCognito ();

			this.appModel.User.LoginType = UserLoginType.Facebook;

			this.dalvizoFacebookService.OnFBUsernameReceived += this.appModel.OnFBNameReceived;
			this.dalvizoFacebookService.OnFBPictureReceived += this.appModel.OnFBPictureReceived;
			this.dalvizoFacebookService.GetAllUserDetails ();

			this.dalvizoFacebookService.GetFriends (OnGetFacebookFriendsComplete);
			Dalvizo.GameState.Instance.OnReadyForFacebookUpload += this.playerLevelDataService.UploadMyDiscrepancies;
			Dalvizo.GameState.Instance.OnSyncCognitoFinished += this.StopLoading;

			this.appModel.UpdateFBIDOnData (this.dalvizoFacebookService.UserId);
			Dalvizo.GameState.SyncMyData (true);

		}

		/// <summary>
		/// Unsubscribes itself so that one subscription sends one life request. It then repeats the
		/// ask-friends step using the next-level id.
		/// </summary>
		private void StopLoading () {
			Dalvizo.GameState.Instance.OnSyncCognitoFinished -= this.StopLoading;

			(this.loadingViewController.view as MonoBehaviour).GetComponent<LoadingView> ().StopLoading (null, null);
			Dalvizo.MazeInfo lastLevelPlayed = Dalvizo.GameState.Instance.lastCompletedLevel;

			if (lastLevelPlayed.nextMaze != null) {
				lastLevelPlayed = lastLevelPlayed.nextMaze;
			}

			Dalvizo.AnalyticsManager.OnAskFriends (lastLevelPlayed.levelId);
			this.dalvizoFacebookService.AskForLife (HandleFBAskFriendsResultReturned);
		}

		private void FacebookLoginFailed (string error) {
			Debug.LogError ("facebook LoginView error " + error);

			if (this.mView.turnOnSideMenuOnDisappear) {
				this.sideMenuViewController.DisplaySideMenuButton ();
			}
		}

		/// <summary>
		/// A non-empty result string makes the model receive null. On success the friend level-data
		/// fetch is subscribed before the friend list is handed over. Data is saved in both cases.
		/// </summary>
		private void OnGetFacebookFriendsComplete (string result, List<FriendData> friends) {
			if (!string.IsNullOrEmpty (result)) {
				Debug.Log ("Error: Failed to get Facebook friends: " + result);

				this.appModel.OnFacebookGetFriendsComplete (null);
				this.appModel.SaveAllData ();
			} else {
				Debug.Log ("Success: Got facebook friend data.");
				this.appModel.OnFriendsLoadedEvent += this.playerLevelDataService.GetAllFriendLevelData;
				this.appModel.OnFacebookGetFriendsComplete (friends);
				this.appModel.SaveAllData ();
			}
		}
	}
}
