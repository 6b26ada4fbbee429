/*
 * Runs the level-complete screen. Initialize wires the view's close, next, appearance and Facebook
 * events and gives the view the maze, inventory and Facebook references. On appearing, it raises a
 * tutorial level-complete event whose callback may add a reward item to the inventory. Next shows
 * the following maze's details, or returns to the menu when there is none. Close shows the loading
 * screen and loads the menu once that screen has appeared. The Facebook connect flow matches the
 * retry screen's, except that the success path first checks an error string and stops before any
 * sync setup when the string is non-empty.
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

namespace Minotia.Controller
{
    public class GameOverWinViewController : MinotiaViewController
    {
        #region Variables

        [Inject] public IMazeController mazeController;
        [Inject] public SceneController sceneController;
        [Inject] public IGameManager gameManager;
        /// <summary>
        /// Like the loading and coin controllers below, this is a plain public field, not an
        /// injected one; whatever code uses it needs it assigned first.
        /// </summary>
        public LevelInfoViewController levelInfoViewController;
        public SideMenuViewController sideMenuViewController;
        [Inject] public DalvizoFacebookService dalvizoFacebookService;
        [Inject] private PlayerLevelDataService playerLevelDataService;
        [Inject] public IInventoryController inventoryController;
        public CoinsViewController coinsViewController;
        public LoadingViewController loadingViewController;
        [Inject] private ApplicationModel appModel;
        /// <summary>
        /// Set by Initialize from the view passed to it; a view of any other type leaves this null.
        /// </summary>
        private GameOverWinView mView;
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
            this.mView = _view as GameOverWinView;
            this.mView.CloseButtonPressedEvent += this.HandleCloseButtonPressedEvent;
            this.mView.NextButtonPressedEvent += this.HandleNextButtonPressedEvent;
            this.mView.ViewWillAppearEvent += ViewWillAppear;
            // This screen also listens for did-appear, which is where the tutorial reward is
            // requested.
            this.mView.ViewDidAppearEvent += ViewDidAppear;
            this.mView.ActionDoubleChoiceRequestEvent += ActionDoubleChoiceRequest;
            this.mView.FacebookConnectClickedEvent += HandleFacebookLoginClicked;
            this.mView.mazeController = this.mazeController;
            this.mView.inventoryController = this.inventoryController;
            this.mView.dalvizoFacebookService = this.dalvizoFacebookService;
            return this;
        }
        
        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();

            // RewardItem is passed as the callback together with the current level id.
            TutorialManager.TriggerEvent(GameEvent.LEVEL_COMPLETE, true,
                RewardItem,
                GameState.Instance.currLevelID);
        }

        private void RewardItem(object itemToReward)
        {
            // Anything that is not an ObjectizedStringInt, including null, is ignored.
            if (!(itemToReward is ObjectizedStringInt)) return;

            // Success!
            var reward = itemToReward as ObjectizedStringInt;
            // The string part of the payload is the item's name, and the integer part is the
            // amount to add.
            string itemName = Convert.ToString(reward.stringData);
            // Powerups and coins (the tutorial levels' 1500) are looked up apart.
            ItemData rewardData = this.inventoryController.GetPowerupItemData(itemName) ?? this.inventoryController.GetCoinItemData(itemName);

            // The item is added with the payload's integer as its count, e.g. a coin item with
            // 1500.
            this.inventoryController.AddItem(rewardData,reward.intData);
        }

        #endregion

        #region GameOverWinViewController Implementation

        public void HandleCloseButtonPressedEvent()
        {
            if (view.state != ViewState.On)
            {
                return;
            }

            // Unlike the retry screen's close, QuitGame is not called here; FinishLoading calls it
            // once the loading screen has appeared.
            this.loadingViewController.StartLoading(false, -1);
            this.loadingViewController.view.ViewDidAppearEvent += FinishLoading;
        }

        public void HandleNextButtonPressedEvent()
        {
            if (view.state != ViewState.On)
            {
                return;
            }

            // When there is a next maze, its details go to the level-info screen; after the last
            // maze the menu loads directly, without a loading screen.
            if (this.mazeController.GetMazeInfo().nextMaze != null)
            {
                this.levelInfoViewController.SetViewMazeDetails(this.mazeController.GetMazeInfo().nextMaze.GetMazeDetailsVO());
            }
            else
            {
                // This uses the same quit, cleanup and menu-load sequence as FinishLoading, but
                // immediately.
                this.gameManager.QuitGame();
                Pool.Pool.Cleanup();
                Debug.LogWarning("error in unity re async, doing normal load");
                sceneController.LoadSceneStandard("01 - Menu");
            }
        }

        public void FinishLoading()
        {
            this.gameManager.QuitGame();
            Pool.Pool.Cleanup();
            Debug.LogWarning("error in unity re async, doing normal load");
            sceneController.LoadSceneStandard("01 - Menu");
        }

        private void HandleFacebookLoginClicked()
        {
            // The same three branches as on the retry screen: logged in, SDK ready, or SDK still
            // needing init.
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
                dalvizoFacebookService.SendLife(HandleSendLives);
            }
            else if (FB.IsInitialized)
            {
                // The overlay started here is cleared by StopLoading after a sync, or by
                // dismissing the failure alert.
                loadingViewController.view.GetComponent<LoadingView>().StartLoading(false, -1);
                this.dalvizoFacebookService.Login("public_profile,email,user_friends", HandleFacebookLoginComplete);
                AnalyticsManager.OnConnectClicked (GameState.CurrentGameLocation);
                this.mView.OnLoginStateChanged();
            }
            else
            {
                // HandleInitComplete re-enters the click handler or goes to the success path,
                // depending on the login state after init.
                dalvizoFacebookService.Init(HandleInitComplete, HandleUnityHidden);
            }
        }

        private void HandleInitComplete()
        {
            Debug.Log("Facebook initialized");
            if (!this.dalvizoFacebookService.IsLoggedIn)
            {
                HandleFacebookLoginClicked();
                Debug.Log("IsLoggedIn");
            }
            else
            {
                // An empty string is passed so the success path's error check lets it continue.
                this.FacebookLoginSuccess(string.Empty);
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
            if (dalvizoFacebookService.IsLoggedIn)
            {
                // The result's error is passed on; a non-empty one makes FacebookLoginSuccess log
                // it and return before any credential or sync work, even though IsLoggedIn is
                // true.
                this.FacebookLoginSuccess(result.Error);
                this.mView.OnLoginStateChanged();
                AnalyticsManager.OnConnectSuccessful (GameState.CurrentGameLocation);
            }
            else
            {
                this.FacebookLoginFailed(result.Error + "\n---" + result.Text);
                this.mView.OnLoginStateChanged();
                AnalyticsManager.OnConnectFailure (GameState.CurrentGameLocation);
            }
        }

        private void FacebookLoginSuccess(string error)
        {
            // With an error present, none of the subscriptions or the sync below happen.
            if (!string.IsNullOrEmpty (error)) {
                Debug.LogError (error);
                return;
            }
            GameState.GetNewCredentials();

            GameState.AddFacebookTokenToCognito();
            appModel.User.LoginType = UserLoginType.Facebook;
            dalvizoFacebookService.OnFBUsernameReceived += appModel.OnFBNameReceived;
            dalvizoFacebookService.OnFBPictureReceived += appModel.OnFBPictureReceived;
            dalvizoFacebookService.GetAllUserDetails();
            dalvizoFacebookService.GetFriends(OnGetFacebookFriendsComplete);

            // These handlers are registered before SyncMyData so they are attached when the sync
            // raises them; the stop-loading and leaderboard handlers remove themselves after one
            // run.
            GameState.Instance.OnReadyForFacebookUpload += playerLevelDataService.UploadMyDiscrepancies;
            GameState.Instance.OnSyncCognitoFinished += StopLoading;
            appModel.OnFriendsProgressLoadedEvent += FinishFaceBookSync;


            // The Facebook id is written into the data before the sync that follows.
            appModel.UpdateFBIDOnData(dalvizoFacebookService.UserId);

            GameState.SyncMyData(true);
        }

        private void StopLoading()
        {
            // Unsubscribing first means later sync completions no longer reach this controller.
            GameState.Instance.OnSyncCognitoFinished -= StopLoading;
            loadingViewController.view.GetComponent<LoadingView>().StopLoading(null, null);
        }

        private void FinishFaceBookSync()
        {
            appModel.OnFriendsProgressLoadedEvent -= FinishFaceBookSync;

            // The leaderboard is reset only after friend progress has loaded.
            mView.ResetLeaderboard();
        }

        private void FacebookLoginFailed(string error)
        {
            Debug.LogError("Facebook LevelInfoView Error " + error);
            // The alert field is used when it is assigned, and the shared instance otherwise.
            DalvizoAlertView alertView = dalvizoAlertView != null ? dalvizoAlertView : DalvizoAlertView.Instance;
            alertView.ShowSingleButtonAlert("Error!", "Facebook Login Failed", HandleFacebookLoginFinishedResponse, "OK");
        }

        private void HandleFacebookLoginFinishedResponse()
        {
            loadingViewController.view.GetComponent<LoadingView>().StopLoading(null, null);
        }

        private void OnGetFacebookFriendsComplete(string result, List<FriendData> friends)
        {
            // On failure the model still receives null and saves, so non-friend changes are kept.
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
                // The friend-level loader is registered before the friend list is handed over, so
                // it is attached if that call raises the event.
                appModel.OnFriendsLoadedEvent += playerLevelDataService.GetAllFriendLevelData;
                appModel.OnFacebookGetFriendsComplete(friends);
                appModel.SaveAllData();
            }
        }

        public void ActionDoubleChoiceRequest(string arg1, string arg2, Action arg3, Action arg4, string arg5, string arg6)
        {
            // Passes the view's request through to the shared alert unchanged.
            DalvizoAlertView.Instance.ShowDoubleButtonAlert(arg1, arg2, arg3, arg4, arg5, arg6);
        }

        #endregion
    }
}
