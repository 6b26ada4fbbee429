/*
 * Controls the level information screen shown before a maze: it receives the maze details, opens
 * the item purchase popup for its three item slots, and starts a level or goes back to the menu.
 * Play and quit never load a scene directly; they start the loading view and subscribe LoadTheMaze
 * or LoadTheMenu to its appear event, and those handlers unsubscribe themselves before loading.
 * The Facebook button runs a chain of initialize if needed, log in, then on success refresh
 * credentials, hook the app model and level data service to the sync events, fetch user details
 * and friends, and start a data sync whose finish stops the loading view. When already logged in,
 * the button sends a life instead. Tutorial rewards are added to the inventory and the matching
 * slot is triggered as if tapped.
 */
using UnityEngine;
using Minotia.View;
using System;
using Minotia.Services;
using Zenject;
using Dalvizo;
using System.Collections.Generic;
using Facebook;

namespace Minotia.Controller
{
    public class LevelInfoViewController : MinotiaViewController
    {
        public ItemPurchasePopupViewController itemPurchasePopupViewController;

        [Inject]
        public SceneController sceneController;

        [Inject]
        public IGameManager gameManager;

        public LoadingViewController loadingViewController;

        public IMenuController menuController;
        public IInventoryController inventoryController;

        public SideMenuViewController sideMenuViewController;
        public BuyCurrencyViewController buyCurrencyViewController;
        public CoinsViewController coinsViewController;
        public LevelSelectViewController levelSelectViewController;
        
        [Inject]
        private DalvizoFacebookService dalvizoFacebookService;

        [Inject]
        private PlayerLevelDataService playerLevelDataService;

        [Inject]
        private ApplicationModel appModel;

        public RefillLivesViewController refillLivesViewController;

        public ComicViewController comicViewController;

        private LevelInfoView mView;

        /// <summary>
        /// Looked up again each time the view is about to appear; only the login failure alert uses
        /// it, while the other alerts go through the shared Instance.
        /// </summary>
        private DalvizoAlertView dalvizoAlertView;

        public override MinotiaView view { get { return mView; } }

        public override MinotiaViewController Initialize(MinotiaView _view)
        {
            mView = _view as LevelInfoView;
            mView.PlayButtonClickedEvent += HandlePlayButtonClickedEvent;
            mView.QuitButtonClickedEvent += HandleQuitButtonClickedEvent;
            mView.One_NextButtonClickedEvent += HandleOne_NextButtonClickedEvent;
            mView.Two_QuitButtonClickedEvent += HandleTwo_QuitButtonClickedEvent;
            mView.InfoButtonClickedEvent += HandleInfoButtonClickedEvent;
            mView.MediumItem_TextureClickedEvent += HandleMediumItem_TextureClickedEvent;
            mView.LeftItem_TextureClickedEvent += HandleLeftItem_TextureClickedEvent;
            mView.RightItem_TextureClickedEvent += HandleRightItem_TextureClickedEvent;
            mView.ViewWillAppearEvent += ViewWillAppear;
            mView.ViewDidAppearEvent += ViewDidAppear;
            mView.ViewWillDisappearEvent += ViewWillDisappear;
            mView.ActionDoubleChoiceRequestEvent += ActionDoubleChoiceRequest;
            mView.FacebookConnectClickedEvent += HandleFacebookLoginClicked;
            mView.inventoryController = inventoryController;
            mView.dalvizoFacebookService = dalvizoFacebookService;
            // The view's handler stays subscribed to inventory changes; no method here removes it.
            inventoryController.OnInventoryChangeEvent += mView.HandleInventoryContentChanged;
            return this;
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            dalvizoAlertView = FindObjectOfType<DalvizoAlertView>();
        }

        public override void ViewDidAppear()
        {
            // The location is set before the base call and the tutorial trigger so both see
            // LEVEL_INFO; RewardItem is handed over as the callback together with the level id.
            GameState.CurrentGameLocation = GameState.GameLocation.LEVEL_INFO;
            base.ViewDidAppear();
            TutorialManager.TriggerEvent(GameEvent.LEVEL_INFO, true, RewardItem, mView.GetLevelID());
        }

        /// <summary>
        /// Accepts only an ObjectizedStringInt, whose stringData is the item id and intData the
        /// amount; any other object, including null, fails the is test and is ignored.
        /// </summary>
        private void RewardItem(object itemToReward)
        {
            if (!(itemToReward is ObjectizedStringInt))
            {
                return;
            }

            ObjectizedStringInt newReward = itemToReward as ObjectizedStringInt;
            string itemId = System.Convert.ToString(newReward.stringData);
            ItemData reward = inventoryController.GetPowerupItemData(itemId);
            inventoryController.AddItem(reward, newReward.intData);



            // The three slot checks are independent, so an icon that matches more than one slot
            // triggers each of them.
            if (mView.IsLeftItem(reward.icon))
            {
                mView.HandleLeftItem_TextureClicked();

            }

            if (mView.IsMiddleItem(reward.icon))
            {
                mView.HandleMediumItem_TextureClicked();
            }

            if (mView.IsRightItem(reward.icon))
            {
                mView.HandleRightItem_TextureClicked();
            }

        }

        public override void ViewWillDisappear()
        {
            base.ViewWillDisappear();
        }

        public override void ActivateController()
        {

        }

        public void SetViewMazeDetails(MazeDetailsVO vo)
        {
            // The view is pushed before its details are set.
            mView.PushView();
            mView.SetMazeDetails(vo);
        }

        void HandlePlayButtonClickedEvent()
        {
            if (view.state != ViewState.On)
            {

                return;
            }

            // Zero or fewer lives opens the refill screen and stops the play action.
            if (inventoryController.GetLives() <= 0)
            {
                refillLivesViewController.view.PushView();
                return;
            }

            mView.lockItemFromAd = false;

            // Comic levels start the loading view without a tip, activate the comic controller
            // with the maze info and make it the current view; the maze is not loaded on this
            // path.
            if (comicViewController.IsComicLevel(mView.mazeDetails.GetMazeInfo().levelId))
            {
                loadingViewController.view.GetComponent<LoadingView>().StartLoading(false);
                comicViewController.ActivateController(mView.mazeDetails.GetMazeInfo());
                comicViewController.view.SetAsView();
            }
            else
            {
                // Coming from another scene the loading view shows a tip with a minimum load time
                // of 3; replaying from the maze scene starts it without either.
                if (Application.loadedLevelName != "02 - Maze")
                {
                    loadingViewController.StartLoading(true, 3);
                }
                else
                {
                    loadingViewController.StartLoading(false);
                }

                // The handler is removed before it is added and removes itself when it runs, so
                // repeated plays do not stack LoadTheMaze calls on the same event.
                loadingViewController.view.ViewDidAppearEvent -= LoadTheMaze;
                loadingViewController.view.ViewDidAppearEvent += LoadTheMaze;
            }
        }

        void HandleFacebookLoginClicked()
        {
            // The logged-in path fetches friends and user details only when the app model reports
            // them as needed, then sends a life; the analytics call reads the current level id, so
            // maze details must already be set.
            if (dalvizoFacebookService.IsLoggedIn)
            {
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

                AnalyticsManager.OnSendLives(mView.mazeDetails.GetMazeInfo().levelId, GameState.CurrentGameLocation);
                dalvizoFacebookService.SendLife(HandleSendLives);
            }
            else
            {
                // When the SDK is not initialized, Init calls HandleInitComplete, which re-enters
                // this method to take the login branch once initialization has finished.
                if(FB.IsInitialized)
                {
                    
                    loadingViewController.view.GetComponent<LoadingView>().StartLoading(false);

                    // The loading view started above is stopped by StopLoading when the sync
                    // finishes, or by the failure alert's close callback.
                    dalvizoFacebookService.Login("public_profile,email,user_friends", HandleFacebookLoginComplete);

                    AnalyticsManager.OnConnectClicked(GameState.CurrentGameLocation);
                    mView.OnLoginStateChanged();
                }
                else
                {
                    dalvizoFacebookService.Init(HandleInitComplete, HandleUnityHidden);
                }
            }
        }

        private void HandleInitComplete()
        {
            Debug.Log("Facebook initialized");
            // Not logged in re-enters the click handler to log in; already logged in goes straight
            // to the success path with an empty error, which passes its error check.
            if (!dalvizoFacebookService.IsLoggedIn)
            {
                HandleFacebookLoginClicked();
                Debug.Log("IsLoggedIn");
            }
            else
            {
                FacebookLoginSuccess(string.Empty);
            }
        }

        private void HandleUnityHidden(bool isHidden)
        {
            Debug.Log("HandleUnityHidden" + isHidden);
        }

        void HandleSendLives(FBResult result)
        {
            // An error is logged and nothing else happens; on success only the response text is
            // logged.
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError(result.Error);
                return;
            }
            else
            {
                Debug.Log(result.Text);
            }
        }

        void HandleFacebookLoginComplete(FBResult result)
        {
            // Success is judged by IsLoggedIn, not by the result; FacebookLoginSuccess then
            // returns early if the result's error text is not empty.
            if (dalvizoFacebookService.IsLoggedIn)
            {
                FacebookLoginSuccess(result.Error);
                mView.OnLoginStateChanged();
                AnalyticsManager.OnConnectSuccessful(GameState.CurrentGameLocation);
            }
            else
            {
                // The failure message joins the error and the response text on separate lines.
                FacebookLoginFailed(result.Error + "\n---" + result.Text);
            mView.OnLoginStateChanged();
                AnalyticsManager.OnConnectFailure(GameState.CurrentGameLocation);
            }
        }

        private void FacebookLoginSuccess(string error)
        {
            if (!string.IsNullOrEmpty(error))
            {
                Debug.LogError(error);
                return;
            }

            // Credentials, token and login type are set first; the event subscriptions come before
            // SyncMyData so StopLoading and the discrepancy upload are attached before the sync
            // can raise their events.
            GameState.GetNewCredentials();
            GameState.AddFacebookTokenToCognito();
            appModel.User.LoginType = UserLoginType.Facebook;
        		dalvizoFacebookService.OnFBUsernameReceived += appModel.OnFBNameReceived;
        		dalvizoFacebookService.OnFBPictureReceived += appModel.OnFBPictureReceived;
            dalvizoFacebookService.GetAllUserDetails();
            dalvizoFacebookService.GetFriends(OnGetFacebookFriendsComplete);
            GameState.Instance.OnReadyForFacebookUpload += playerLevelDataService.UploadMyDiscrepancies;
            GameState.Instance.OnSyncCognitoFinished += StopLoading;
        		appModel.OnFriendsProgressLoadedEvent += FinishFaceBookSync;
            appModel.UpdateFBIDOnData(dalvizoFacebookService.UserId);

            GameState.SyncMyData(true);
        }

        private void FinishFaceBookSync()
        {
            // Removes itself so it runs once per subscription, then resets the leaderboard.
            appModel.OnFriendsProgressLoadedEvent -= FinishFaceBookSync;
            mView.ResetLeaderboard(null);
        }

        private void StopLoading()
        {
            // One-shot like FinishFaceBookSync: it unsubscribes before stopping the loading view.
            GameState.Instance.OnSyncCognitoFinished -= StopLoading;
            loadingViewController.view.GetComponent<LoadingView>().StopLoading(null, null);
        }

        private void FacebookLoginFailed(string error)
        {
            Debug.LogError("Facebook LevelInfoView Error " + error);
            dalvizoAlertView.ShowSingleButtonAlert("Error!", "Facebook Login Failed", HandleFacebookLoginFinishedResponse, "OK");
        }

        private void HandleFacebookLoginFinishedResponse()
        {
            loadingViewController.view.GetComponent<LoadingView>().StopLoading(null, null);
        }

           
        private void OnGetFacebookFriendsComplete(string result, List<FriendData> friends)
        {
            // A non-empty result means failure: the app model gets null friends and saves; on
            // success the friend level data loader is subscribed before the friends are handed
            // over.
            if (!string.IsNullOrEmpty(result))
            {
                Debug.Log("Error: Failed to get Facebook friends: " + result);
                appModel.OnFacebookGetFriendsComplete (null);
                appModel.SaveAllData();
            }
            else
            {
                Debug.Log("Success: Got facebook friend data.");

                appModel.OnFriendsLoadedEvent += playerLevelDataService.GetAllFriendLevelData;
                appModel.OnFacebookGetFriendsComplete (friends);
                appModel.SaveAllData();
            }
        }

        void HandleQuitButtonClickedEvent()
        {
            if (view.state != ViewState.On)
            {

                return;
            }

            // From the maze scene, quitting goes through the loading view and LoadTheMenu;
            // elsewhere it restores the side menu button, hides the purchase popup and pops this
            // view.
            if (Application.loadedLevelName == "02 - Maze")
            {
                loadingViewController.StartLoading(true, 3);
                loadingViewController.view.ViewDidAppearEvent -= LoadTheMenu;
                loadingViewController.view.ViewDidAppearEvent += LoadTheMenu;
            } else
            {
                sideMenuViewController.DisplaySideMenuButton();
                itemPurchasePopupViewController.Hide();

                mView.PopView();
            }
        }

        void HandleOne_NextButtonClickedEvent()
        {

        }

        void HandleTwo_QuitButtonClickedEvent()
        {

        }

        void HandleInfoButtonClickedEvent()
        {
            if (view.state != ViewState.On)
            {

                return;
            }

            DalvizoAlertView.Instance.ShowSingleButtonAlert("OBJECTIVE", mView.mazeDetails.GetMazeInfo().GetGoalLongDescription(), CloseInfoAlert, "CLOSE");
        }

        void CloseInfoAlert()
        {

        }

        void HandleMediumItem_TextureClickedEvent(ItemData item)
        {
            if (view.state != ViewState.On)
            {

                return;
            }

            // All three slot handlers do the same: store the tapped item in the popup, then show
            // it with ads allowed.
            itemPurchasePopupViewController.SetItemData(item);
            itemPurchasePopupViewController.Show(true);
        }

        void HandleLeftItem_TextureClickedEvent(ItemData item)
        {
            if (view.state != ViewState.On)
            {

                return;
            }

            itemPurchasePopupViewController.SetItemData(item);
            itemPurchasePopupViewController.Show(true);
        }

        void HandleRightItem_TextureClickedEvent(ItemData item)
        {
            if (view.state != ViewState.On)
            {

                return;
            }

            itemPurchasePopupViewController.SetItemData(item);
            itemPurchasePopupViewController.Show(true);
        }

        public void LoadTheMaze()
        {
            // Unsubscribing first means a later appearance of the loading view does not start
            // another load.
            loadingViewController.view.ViewDidAppearEvent -= LoadTheMaze;
            MazeInfo mazeInfo = mView.mazeDetails.GetMazeInfo();

            GameState.SetLevelToLoad(mazeInfo.name, mazeInfo.levelId);

            // The object pool is cleaned only when loading the maze from the maze scene itself,
            // that is, when replaying.
            if (Application.loadedLevelName == "02 - Maze")
            {
                Pool.Pool.Cleanup();
            }

            sceneController.LogActivity(true);
            sceneController.LoadSceneStandard("02 - Maze");

        }

        /// <summary>
        /// Unsubscribes itself, and does nothing else outside the maze scene.
        /// </summary>
        public void LoadTheMenu()
        {
            loadingViewController.view.ViewDidAppearEvent -= LoadTheMenu;
            if (Application.loadedLevelName == "02 - Maze")
            {
                // The game is quit and the pool cleaned before the menu scene is loaded.
                gameManager.QuitGame(); 
                Pool.Pool.Cleanup();
                sceneController.LoadSceneStandard("01 - Menu");
            }
        }

        public void ActionDoubleChoiceRequest(string arg1, string arg2, Action arg3, Action arg4, string arg5, string arg6)
        {
            // Passes all six arguments unchanged to the shared double-button alert.
            DalvizoAlertView.Instance.ShowDoubleButtonAlert(arg1, arg2, arg3, arg4, arg5, arg6);
        }
    }
}
