/*
 * Runs the retry screen shown after a lost run. Initialize wires the view's events and gives the
 * view its controllers and the Facebook service. Close quits the game and shows the loading
 * screen, and FinishLoading loads the menu scene once that screen has appeared; Retry does the
 * same when no lives remain, after storing a PlayerPrefs flag, and otherwise quits and hands the
 * current maze's details to the level-info controller. The rest handles Facebook connect: it
 * initializes the SDK, starts a login, or, when already logged in, fetches friends and details and
 * sends a life. A successful login refreshes credentials, registers one-shot handlers that stop
 * the loading overlay and reset the leaderboard, and then starts a data sync.
 */
using System;
using Minotia.Pool;
using UnityEngine;
using Minotia.View;
using Dalvizo;
using Zenject;
using Minotia.Services;
using System.Collections.Generic;
using Facebook;
using UnityEngine.Analytics;

namespace Minotia.Controller
{
	public class GameOverRetryViewController : MinotiaViewController
	{
		#region Variables

        [Inject] public IMazeController mazeController;
        [Inject] public IInventoryController inventoryController;
        [Inject] private PlayerLevelDataService playerLevelDataService;
        [Inject] public SceneController sceneController;
        [Inject] public IGameManager gameManager;
        [Inject] public GameOverOutOfLivesViewController gameOverOutOfLivesViewController;
        /// <summary>
        /// These four plain public fields (levelInfo, sideMenu, coins, loading) are not injected
        /// and must be assigned before the handlers that use them run.
        /// </summary>
        public LevelInfoViewController levelInfoViewController;
        public SideMenuViewController sideMenuViewController;
        [Inject] public DalvizoFacebookService dalvizoFacebookService;
        public CoinsViewController coinsViewController;
        public LoadingViewController loadingViewController;
        [Inject]
        private ApplicationModel appModel;
        private GameOverRetryView mView;
        private DalvizoAlertView dalvizoAlertView;

		#endregion

		#region MinotiaViewController Implementation

		public override MinotiaView view { get { return this.mView; } }

		public override void ActivateController()
		{
			this.mView.PushView();
		}

		public override MinotiaViewController Initialize(MinotiaView _view)
		{
			this.mView = _view as GameOverRetryView;
			this.mView.CloseButtonPressedEvent += this.HandleCloseButtonPressedEvent;
            this.mView.RetryButtonPressedEvent += this.HandleRetryButtonPressedEvent;
            this.mView.ViewWillAppearEvent += ViewWillAppear;
            this.mView.ActionDoubleChoiceRequestEvent += ActionDoubleChoiceRequest;
            this.mView.FacebookConnectClickedEvent += HandleFacebookLoginClicked;
            this.mView.mazeController = this.mazeController;
            this.mView.inventoryController = this.inventoryController;
            this.mView.gameManager = this.gameManager;
            this.mView.dalvizoFacebookService = this.dalvizoFacebookService;
			return this;
		}

        public override void ViewWillAppear()
        {
            // Unlike the out-of-time screen, this one also hides the coin button.
            base.ViewWillAppear();
            this.coinsViewController.HideCoinButton();
            this.sideMenuViewController.SetPauseMenu(false);
            this.sideMenuViewController.HideSideMenuButton();
        }

		#endregion

		#region GameOverRetryViewController Implementation

		public void HandleCloseButtonPressedEvent()
		{
            if (view.state != ViewState.On)
            {
                return;
            }

            // QuitGame runs before the loading screen starts, and FinishLoading is attached to the
            // loading view's did-appear event, so the menu scene loads only once that screen is
            // visible.
            this.gameManager.QuitGame();
            this.loadingViewController.StartLoading(false, -1);
            this.loadingViewController.view.ViewDidAppearEvent += FinishLoading;

        }

        public void HandleRetryButtonPressedEvent()
        {
            if (view.state != ViewState.On)
            {
                return;
            }

            // Lives are clamped at zero first, so a negative count such as −1 becomes 0 and also
            // takes the out-of-lives path.
            if (Mathf.Max(this.inventoryController.GetLives(), 0) <= 0)
            {
                Debug.Log( "Out of lives screen is dead, going to the menu to buy lives now." );
                // The flag is saved immediately so it is on disk before the scene change that
                // follows.
                PlayerPrefs.SetInt("GO_TO_BUY_LIVES", 1);
                PlayerPrefs.Save();
                this.gameManager.QuitGame();
                this.loadingViewController.StartLoading(false, -1);
                this.loadingViewController.view.ViewDidAppearEvent += FinishLoading;
            }
            else
            {
                this.gameManager.QuitGame();
                // The game is quit, and the same maze's details are given to the level-info screen
                // so the player can start it again.
                this.levelInfoViewController.SetViewMazeDetails(this.mazeController.GetMazeInfo().GetMazeDetailsVO());
            }
        }

        public void FinishLoading()
        {
            // QuitGame is called again here, and the pool is cleaned up before the menu scene
            // loads by name.
            this.gameManager.QuitGame();
            Pool.Pool.Cleanup();
            Debug.LogWarning("error in unity re async, doing normal load");
            sceneController.LoadSceneStandard("01 - Menu");
        }
        
        private void HandleFacebookLoginClicked()
        {
            // There are three cases: already logged in, SDK initialized but logged out, and SDK
            // not yet initialized.
            if (dalvizoFacebookService.IsLoggedIn)
            {
                // This should only occur when going from Guest -> Facebook

                if (appModel.NeedToLoadFriends())
                {
                    dalvizoFacebookService.GetFriends(OnGetFacebookFriendsComplete);
                }

                if (appModel.NeedToLoadUserDetails())
                {
                    dalvizoFacebookService.OnFBUsernameReceived += appModel.OnFBNameReceived;
                    dalvizoFacebookService.OnFBPictureReceived += appModel.OnFBPictureReceived;
                    dalvizoFacebookService.GetAllUserDetails();
                }
                // A life is sent on every click made while logged in, whether or not friends or
                // details needed loading.
                dalvizoFacebookService.SendLife(HandleSendLives);
            }
            else if (FB.IsInitialized)
            {
                // The loading overlay shown here is cleared by StopLoading after a successful
                // sync, or by dismissing the failure alert.
                loadingViewController.view.GetComponent<LoadingView>().StartLoading(false, -1);
                this.dalvizoFacebookService.Login("public_profile,email,user_friends", HandleFacebookLoginComplete);
                AnalyticsManager.OnConnectClicked (GameState.CurrentGameLocation);
                // The view is told about the login state both here, right after the request, and
                // again when the login completes.
                this.mView.OnLoginStateChanged();
            }
            else
            {
                // HandleInitComplete continues the flow once the SDK reports it is ready.
                dalvizoFacebookService.Init(HandleInitComplete,HandleUnityHidden);
            }
        }

        private void HandleInitComplete()
        {
            Debug.Log("Facebook initialized");
            // If still logged out after init, the click handler runs again, which now takes the
            // login branch when FB.IsInitialized is true.
            if (!this.dalvizoFacebookService.IsLoggedIn)
            {
                HandleFacebookLoginClicked();
                Debug.Log("IsLoggedIn");
            }
            else
            {
                // A session that already exists after init goes straight to the success path, with
                // no login dialog.
                FacebookLoginSuccess();
            }
        }

        private void HandleUnityHidden(bool isHidden)
        {
            Debug.Log("HandleUnityHidden" + isHidden);
        }

        private void HandleSendLives(FBResult result)
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError(result.Error);
                return;
            }
            Debug.Log(result.Text);
        }

        private void HandleFacebookLoginComplete(FBResult result)
        {
            // Success is judged by the service's IsLoggedIn state, not by the result's Error
            // field.
            if (dalvizoFacebookService.IsLoggedIn)
            {
                this.FacebookLoginSuccess();
                this.mView.OnLoginStateChanged();
                AnalyticsManager.OnConnectSuccessful (GameState.CurrentGameLocation);
            }
            else
            {
                // The failure message joins the error and the response text with a newline and
                // "---".
                this.FacebookLoginFailed(result.Error + "\n---" + result.Text);
                this.mView.OnLoginStateChanged();
                AnalyticsManager.OnConnectFailure (GameState.CurrentGameLocation);
            }
        }

        private void FacebookLoginSuccess()
        {
            // Credentials are refreshed and the Facebook token is attached before any Facebook
            // data is requested.
            GameState.GetNewCredentials();

            GameState.AddFacebookTokenToCognito();
            appModel.User.LoginType = UserLoginType.Facebook;
            dalvizoFacebookService.OnFBUsernameReceived += appModel.OnFBNameReceived;
            dalvizoFacebookService.OnFBPictureReceived += appModel.OnFBPictureReceived;
            dalvizoFacebookService.GetAllUserDetails();
            dalvizoFacebookService.GetFriends(OnGetFacebookFriendsComplete);

            // The upload, stop-loading and friends-progress handlers are registered before
            // SyncMyData starts the sync, so they are attached when it raises those events.
            GameState.Instance.OnReadyForFacebookUpload += playerLevelDataService.UploadMyDiscrepancies;
            GameState.Instance.OnSyncCognitoFinished += StopLoading;
            appModel.OnFriendsProgressLoadedEvent += FinishFaceBookSync;


            appModel.UpdateFBIDOnData(dalvizoFacebookService.UserId);

            // This is the last step, after the user's data has been given the Facebook id.
            GameState.SyncMyData(true);
        }

        private void StopLoading()
        {
            // The handler removes itself, so it stops the overlay once per registration.
            GameState.Instance.OnSyncCognitoFinished -= StopLoading;
            loadingViewController.view.GetComponent<LoadingView>().StopLoading(null, null);
        }

        private void FinishFaceBookSync()
        {
            // Like StopLoading, this handler unsubscribes itself before resetting the leaderboard.
            appModel.OnFriendsProgressLoadedEvent -= FinishFaceBookSync;

            mView.ResetLeaderboard();
        }

        private void FacebookLoginFailed(string error)
        {
            Debug.LogError("Facebook LevelInfoView Error " + error);
            // The alert field is used when it is set; otherwise the shared instance is used.
            DalvizoAlertView alertView = dalvizoAlertView != null ? dalvizoAlertView : DalvizoAlertView.Instance;
            // Pressing OK clears the loading overlay started for the login.
            alertView.ShowSingleButtonAlert("Error!", "Facebook Login Failed", HandleFacebookLoginFinishedResponse, "OK");
        }

        private void HandleFacebookLoginFinishedResponse()
        {
            loadingViewController.view.GetComponent<LoadingView>().StopLoading(null, null);
        }

        private void OnGetFacebookFriendsComplete(string result, List<FriendData> friends)
        {
            // A non-empty result string means the request failed; the model is still given null
            // and all data is saved.
            if (!string.IsNullOrEmpty(result))
            {
                Debug.Log("Error: Failed to get Facebook friends: " + result);
                // this will still save the data (in case non-friend data has been changed)
                appModel.OnFacebookGetFriendsComplete(null);
                appModel.SaveAllData();
            }
            else
            {
                Debug.Log("Success: Got facebook friend data.");
                // The friend-level loader is attached before the friends are handed to the model,
                // so it is in place if that call raises OnFriendsLoadedEvent.
                appModel.OnFriendsLoadedEvent += playerLevelDataService.GetAllFriendLevelData;
                appModel.OnFacebookGetFriendsComplete(friends);
                appModel.SaveAllData();
            }
        }

        public void ActionDoubleChoiceRequest(string arg1, string arg2, Action arg3, Action arg4, string arg5, string arg6)
        {
            // The view's double-choice request is passed unchanged to the shared alert view.
            DalvizoAlertView.Instance.ShowDoubleButtonAlert(arg1, arg2, arg3, arg4, arg5, arg6);
        }

        #endregion
    }
}
