/*
 * Puts up the out-of-lives screen and handles its three buttons. Initialize wires the view's
 * events and hands it the inventory and maze controllers; ActivateController then pushes the view.
 * Each button handler does nothing unless the view state is On. Closing quits the game and loads
 * the menu behind a loading screen. Refilling spends coins when there are enough, and otherwise
 * shows an alert or the store. Asking friends goes straight to AskForLife when logged in;
 * otherwise it runs a chain: init if needed, log in, sync with Cognito, then StopLoading makes the
 * ask.
 */
using System;
using UnityEngine;
using Minotia.View;
using Dalvizo;
using Zenject;
using Minotia.Services;
using System.Collections.Generic;

namespace Minotia.Controller
{
    /// <summary>
    /// Controls the screen shown when no lives are left: back to the menu, refill the lives with
    /// coins, or ask Facebook friends for lives.
    /// </summary>
    public class GameOverOutOfLivesViewController : MinotiaViewController
    {
        #region Variables

        [Inject] public IMazeController mazeController;
        [Inject] public IInventoryController inventoryController;
        [Inject] public IGameManager gameManager;
        [Inject] public SceneController sceneController;
        [Inject] public BuyCurrencyViewController buyCurrencyViewController;
        [Inject] public DalvizoFacebookService dalvizoFacebookService;
        [Inject] private PlayerLevelDataService playerLevelDataService;
        [Inject] private ApplicationModel appModel;
        /// <summary>
        /// These three are not marked for injection, so they must be assigned before the screen
        /// appears or a button is pressed.
        /// </summary>
        public SideMenuViewController sideMenuViewController;
        public CoinsViewController coinsViewController;
        public LoadingViewController loadingViewController;
        private GameOverOutOfLivesView mView;

        #endregion

        #region MinotiaViewController Implementation

        public override MinotiaView view { get { return this.mView; } }

        /// <summary>
        /// Relies on Initialize having run first, since mView is only set there.
        /// </summary>
        public override void ActivateController()
        {
            this.mView.PushView();
        }

        public override MinotiaViewController Initialize(MinotiaView _view)
        {
            this.mView = _view as GameOverOutOfLivesView;
            this.mView.CloseButtonPressedEvent += this.HandleCloseButtonPressedEvent;
            this.mView.RefillLivesButtonPressedEvent += this.HandleRefillLivesButtonPressedEvent;
            this.mView.AskFriendsButtonPressedEvent += this.HandleAskFriendsButtonPressedEvent;
            this.mView.ViewWillAppearEvent += ViewWillAppear;
            this.mView.ViewDidAppearEvent += ViewDidAppear;
            // Read from injected fields, so Initialize must run after injection has filled them.
            this.mView.inventoryController = this.inventoryController;
            this.mView.mazeController = this.mazeController;
            return this;
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            this.sideMenuViewController.HideSideMenuButton();
            // The refill is paid in coins, so the count is shown, its add-coins button greyed out.
            this.coinsViewController.DisplayCoinButton(false);
        }

        public override void ViewDidAppear()
        {
            // Set before the base call; the view counts the heart cooldown down only at
            // LIFE_COUNTER.
            GameState.CurrentGameLocation = GameState.GameLocation.LIFE_COUNTER;
            base.ViewDidAppear();
        }

        #endregion

        #region GameOverOutOfLivesViewController Implementation

        public void HandleCloseButtonPressedEvent()
        {
            // Presses while the view is not On are ignored, so a tap during a transition cannot
            // start a second load.
            if (view.state != ViewState.On)
            {
                return;
            }

            this.gameManager.QuitGame();
            this.loadingViewController.StartLoading(false, -1);
            // The menu loads only from FinishLoading, once the loading view has appeared and
            // covers the scene change.
            this.loadingViewController.view.ViewDidAppearEvent += FinishLoading;
        }

        public void FinishLoading()
        {
            this.gameManager.QuitGame();
            // The pool is emptied before the scene changes, as the comic controller does before
            // reloading the maze.
            Pool.Pool.Cleanup();
            sceneController.LoadSceneStandard("01 - Menu");
        }

        public void HandleRefillLivesButtonPressedEvent()
        {
            if (view.state != ViewState.On)
            {
                return;
            }

            // Five lives cost 450 coins, as on the refill lives screen. With fewer coins the
            // player is sent to buy currency, or told there is no connection to the store.
            if (this.inventoryController.GetCoins() >= 450)
            {
                this.inventoryController.PurchaseItem(this.inventoryController.GetLivesData(), 5);
                this.inventoryController.ResetHeartCounter();
                // The refill time is stored as local DateTime text and saved at once, so it
                // survives a quit right after the refill.
                PlayerPrefs.SetString("LAST_FULL_LIVES", DateTime.Now.ToString());
                PlayerPrefs.Save();
                AnalyticsManager.OnRefillLivesByCoins();
                this.mView.PopView();
            }
            else if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // The coin button is hidden while the alert shows and comes back when it is closed.
                this.coinsViewController.HideCoinButton();
                DalvizoAlertView.Instance.ShowSingleButtonAlert("CANNOT CONNECT!", "You have no internet access, please try again later.", this.coinsViewController.DisplayCoinValue, "OK");
            }
            else
            {
                // With a connection but, say, 300 coins, the store is pushed over this screen,
                // which stays beneath it.
                this.buyCurrencyViewController.view.PushView();
            }
        }

        /// <summary>
        /// A logged-out player is first cleared from Facebook and Cognito and logged in; the ask is
        /// then made from StopLoading after the sync.
        /// </summary>
        public void HandleAskFriendsButtonPressedEvent()
        {
            if (view.state != ViewState.On)
            {
                return;
            }

            if (!this.dalvizoFacebookService.IsLoggedIn)
            {
                // Clears any stale session and Cognito token before a fresh login; the early
                // return means the ask is not made on this path.
                this.dalvizoFacebookService.Logout();
                GameState.RemoveFacebookTokenFromCognito();
                this.HandleFacebookLoginEvent();
                return;
            }

            // Friends and user details are requested only when the model needs them; the calls
            // take callbacks, so AskForLife runs without waiting for their results.
            if (this.appModel.NeedToLoadFriends())
            {
                this.dalvizoFacebookService.GetFriends(OnGetFacebookFriendsComplete);
            }
            if (this.appModel.NeedToLoadUserDetails())
            {
                this.dalvizoFacebookService.OnFBUsernameReceived += this.appModel.OnFBNameReceived;
                this.dalvizoFacebookService.OnFBPictureReceived += this.appModel.OnFBPictureReceived;
                this.dalvizoFacebookService.GetAllUserDetails();
            }
            this.AskForLife();
        }

        private void AskForLife()
        {
            // Records the ask against the current maze's level id; the request's result only
            // reaches the debug log.
            AnalyticsManager.OnAskFriends(this.mazeController.GetMazeInfo().levelId);
            this.dalvizoFacebookService.AskForLife(HandleFBAskFriendsResultReturned);
        }

        private void HandleFBAskFriendsResultReturned(FBResult result)
        {
            Debug.Log("Action complete: " + result.Text);
        }

        private void HandleFacebookLoginEvent()
        {
            // Login needs the SDK initialised; otherwise Init runs and HandleInitComplete comes
            // back here, so the loading screen goes up only on the login pass.
            if (FB.IsInitialized)
            {
                this.loadingViewController.view.GetComponent<LoadingView>().StartLoading(false);
                this.dalvizoFacebookService.Login("public_profile,email,user_friends", HandleFacebookLoginComplete);
                AnalyticsManager.OnConnectClicked(GameState.CurrentGameLocation);
            }
            else
            {
                this.dalvizoFacebookService.Init(this.HandleInitComplete, this.HandleUnityHidden);
            }
        }

        private void HandleInitComplete()
        {
            Debug.Log("Facebook initialized");
            // After init a session may already exist, in which case the login step is skipped and
            // the success path runs directly.
            if (!this.dalvizoFacebookService.IsLoggedIn)
            {
                this.HandleFacebookLoginEvent();
            }
            else
            {
                this.FacebookLoginSuccess();
            }
        }

        private void HandleUnityHidden(bool isHidden)
        {
            Debug.Log("HandleUnityHidden" + isHidden);
        }

        private void HandleFacebookLoginComplete(FBResult result)
        {
            if (this.dalvizoFacebookService.IsLoggedIn)
            {
                this.FacebookLoginSuccess();
                AnalyticsManager.OnConnectSuccessful(GameState.CurrentGameLocation);
            }
            else
            {
                // Error and text are joined only for the log; the alert shows a fixed message.
                this.FacebookLoginFailed(result.Error + "\n---" + result.Text);
                AnalyticsManager.OnConnectFailure(GameState.CurrentGameLocation);
            }
        }

        private void FacebookLoginSuccess()
        {
            // New credentials and the Facebook token go to Cognito before the sync started at the
            // end of this method.
            GameState.GetNewCredentials();
            GameState.AddFacebookTokenToCognito();

            this.appModel.User.LoginType = UserLoginType.Facebook;

            this.dalvizoFacebookService.OnFBUsernameReceived += this.appModel.OnFBNameReceived;
            this.dalvizoFacebookService.OnFBPictureReceived += this.appModel.OnFBPictureReceived;
            this.dalvizoFacebookService.GetAllUserDetails();

            this.dalvizoFacebookService.GetFriends(OnGetFacebookFriendsComplete);
            // Player level data uploads once GameState reports it is ready for the Facebook
            // upload.
            GameState.Instance.OnReadyForFacebookUpload += this.playerLevelDataService.UploadMyDiscrepancies;
            // The friend request goes out from StopLoading once the Cognito sync finishes.
            GameState.Instance.OnSyncCognitoFinished += this.StopLoading;

            // The Facebook id is put on the saved data before SyncMyData(true), whose finish event
            // calls StopLoading.
            this.appModel.UpdateFBIDOnData(this.dalvizoFacebookService.UserId);
            GameState.SyncMyData(true);
        }

        private void StopLoading()
        {
            // Unsubscribes first, so each login triggers one ask even when later syncs finish.
            GameState.Instance.OnSyncCognitoFinished -= this.StopLoading;

            this.loadingViewController.view.GetComponent<LoadingView>().StopLoading(null, null);
            this.AskForLife();
        }

        private void FacebookLoginFailed(string error)
        {
            Debug.LogError("Facebook GameOverOutOfLivesView Error " + error);
            // Closing the alert calls HandleFacebookLoginFinishedResponse, which lifts the loading
            // screen put up for the login.
            DalvizoAlertView.Instance.ShowSingleButtonAlert("Error!", "Facebook Login Failed", HandleFacebookLoginFinishedResponse, "OK");
        }

        private void HandleFacebookLoginFinishedResponse()
        {
            this.loadingViewController.view.GetComponent<LoadingView>().StopLoading(null, null);
        }

        private void OnGetFacebookFriendsComplete(string result, List<FriendData> friends)
        {
            // A non-empty result string means failure; an empty or null one is success and the
            // friends list is used.
            if (!string.IsNullOrEmpty(result))
            {
                Debug.Log("Error: Failed to get Facebook friends: " + result);
                // The model still gets a null list and saves, in case other data changed.
                this.appModel.OnFacebookGetFriendsComplete(null);
                this.appModel.SaveAllData();
            }
            else
            {
                Debug.Log("Success: Got facebook friend data.");
                // Subscribed before the model gets the list, so the handler is in place if the
                // model raises the event while handling it.
                this.appModel.OnFriendsLoadedEvent += this.playerLevelDataService.GetAllFriendLevelData;
                this.appModel.OnFacebookGetFriendsComplete(friends);
                this.appModel.SaveAllData();
            }
        }

        #endregion
    }
}
