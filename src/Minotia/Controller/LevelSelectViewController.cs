/*
 * Controls the level map: on appearance it shows the coin and side menu buttons and, when logged
 * in to Facebook, fetches pending item requests to set the notification count. Maze taps are
 * forwarded through OnHandleMazeButtonClickedEvent only for unlocked mazes. A GO_TO_BUY_LIVES
 * player preference, checked in ActivateController and MaybeRefillLives, opens the refill lives
 * screen once and is then reset and saved. The chat button fetches requests and opens messages,
 * and logout clears the Facebook login and switches to the login view. currentRequests holds the
 * count from the latest fetch and is lowered locally when a request is deleted.
 */
using UnityEngine;
using Minotia.View;
using System;
using Zenject;
using Dalvizo;
using System.Collections.Generic;

namespace Minotia.Controller
{
    public class LevelSelectViewController : MinotiaViewController
    {

        [Inject]
        private ApplicationModel appModel;

        [Inject]
        private SideMenuViewController sideMenuViewController;

        [Inject]
        private CoinsViewController coinsViewController;

        [Inject]
        private IMenuController menuController;

        [Inject]
        private DalvizoFacebookService dalvizoFacebookService;

        [Inject]
        private LoadingViewController loadingViewController;

        public BuyCurrencyViewController buyCurrencyViewController;
        public RefillLivesViewController refillLivesViewController;

        public LevelInfoViewController levelInfoViewController;
        public MessagesViewController messagesViewController;
        public LoginViewController loginViewController;

        public IInventoryController inventoryController;

        /// <summary>
        /// Ids of the request being acted on, read by the send-life and delete handlers.
        /// </summary>
        private string currentRequestItemId;
        private string currentRequestUserId;
        /// <summary>
        /// Count shown on the notification badge, set from each fetch and decremented by the delete
        /// handler.
        /// </summary>
        private int currentRequests;

        private LevelSelectView mView;

        public event MazeDetailsDelegate OnHandleMazeButtonClickedEvent;

        public override MinotiaView view { get { return mView; } }

        public override MinotiaViewController Initialize(MinotiaView _view)
        {
            mView = _view as LevelSelectView;
            mView.FacebookButtonClickedEvent += HandleFacebookButtonClickedEvent;
            mView.LogoutButtonClickedEvent += HandleLogoutButtonClickedEvent;
            mView.LoginButtonClickedEvent += HandleLoginButtonClickedEvent;
            mView.CoinButtonClickedEvent += HandleCoinButtonClickedEvent;
            mView.HeartButtonClickedEvent += HandleHeartButtonClickedEvent;
            mView.LotteryButtonClickedEvent += HandleLotteryButtonClickedEvent;
            mView.ChatButtonClickedEvent += HandleChatButtonClickedEvent;
            mView.OnMazeSelectEvent += HandleMazeButtonClickedEvent;
            mView.ViewWillAppearEvent += ViewWillAppear;
            mView.ViewDidAppearEvent += ViewDidAppear;
            mView.ViewWillDisappearEvent += ViewWillDisappear;
            mView.OnMaybeAskToRefillLivesEvent += MaybeRefillLives;
            mView.menuController = menuController;
            mView.inventoryController = inventoryController;

            mView.dalvizoFacebookService = dalvizoFacebookService;
            return this;
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();

            // LEVEL_MAP is passed as both arguments.
            coinsViewController.HandleSceneChange(GameState.GameLocation.LEVEL_MAP, GameState.GameLocation.LEVEL_MAP);
            coinsViewController.DisplayCoinButton(true);
            sideMenuViewController.DisplaySideMenuButton();
            sideMenuViewController.SetPauseMenu(false);

            // Requests are fetched only with a service present and a logged-in user.
            if ( dalvizoFacebookService != null && dalvizoFacebookService.IsLoggedIn )
            {
                dalvizoFacebookService.GetItemRequests(HandleNumberOfRequests);
            }
        }



        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
        }

        public override void ViewWillDisappear()
        {
            base.ViewWillDisappear();
            coinsViewController.HideCoinButton();
            sideMenuViewController.HideSideMenuButton();
        }

        void MaybeRefillLives()
        {
            // A value of 1 marks a pending refill; resetting it to 0 and saving right away makes
            // it fire only once, even across restarts.
            if (PlayerPrefs.GetInt("GO_TO_BUY_LIVES", 0) == 1)
            {
                refillLivesViewController.view.PushView();
                PlayerPrefs.SetInt("GO_TO_BUY_LIVES", 0);
                PlayerPrefs.Save();
            }
        }

        public void BeatTheGameListener()
        {

        }

        void HandleMazeButtonClickedEvent(MazeDetailsVO vo)
        {
            if (vo.GetMazeInfo().HasBeenUnlocked())
            {
                OnHandleMazeButtonClickedEvent(vo);
            }
        }

        public override void ActivateController()
        {
            // With the flag set, the map is pushed and the refill screen pushed on top of it,
            // buttons shown and the flag cleared; otherwise the heart label is set from the user's
            // lives. Both paths stop the loading view.
            if (PlayerPrefs.GetInt("GO_TO_BUY_LIVES", 0) == 1)
            {
                mView.PushView();
                refillLivesViewController.view.PushView();
                sideMenuViewController.DisplaySideMenuButton();
                coinsViewController.DisplayCoinButton(true);
                loadingViewController.view.GetComponent<LoadingView>().StopLoading(null, null);
                PlayerPrefs.SetInt("GO_TO_BUY_LIVES", 0);
                PlayerPrefs.Save();
            }
            else
            {
                mView.PushView();
                mView.SetHeartValueLabel(appModel.User.lives.ToString());
                loadingViewController.view.GetComponent<LoadingView>().StopLoading(null, null);
            }
        }

        private void HandleInitComplete()
        {
            Debug.Log("Facebook initialized");
            // The Facebook token is added only if initialization finds the user logged in.
            if (dalvizoFacebookService.IsLoggedIn)
            {
                GameState.AddFacebookTokenToCognito();
            }
        }

        private void HandleUnityHidden(bool isHidden)
        {
            Debug.Log("HandleUnityHidden" + isHidden);
        }

        void HandleFacebookButtonClickedEvent()
        {
            dalvizoFacebookService.InviteFriends(HandleFBInviteComplete);
        }

        void HandleLogoutButtonClickedEvent()
        {
            // The Facebook logout and token removal run before the login type becomes Manual and
            // the login view replaces this one.
            dalvizoFacebookService.Logout();
            GameState.RemoveFacebookTokenFromCognito();
            appModel.User.LoginType = UserLoginType.Manual;
            loginViewController.view.SetAsView();
        }

        void HandleLoginButtonClickedEvent()
        {
            loginViewController.view.SetAsView();
        }

        void HandleCoinButtonClickedEvent()
        {
            buyCurrencyViewController.view.PushView();
        }

        void HandleHeartButtonClickedEvent()
        {
            refillLivesViewController.view.PushView();
        }

        void HandleLotteryButtonClickedEvent()
        {
        }

        void HandleChatButtonClickedEvent()
        {            
            dalvizoFacebookService.GetItemRequests(HandleItemRequestComplete);
        }

        void HandleNumberOfRequests(string error, List<ItemRequestData> itemRequests)
        {
            // A response that arrives after logout is ignored; on an error the count is left as it
            // was.
            if (!dalvizoFacebookService.IsLoggedIn)
            {
                return;
            }
            if (!string.IsNullOrEmpty(error))
            {
                Debug.LogError("get requests failed: " + error);
                return;
            }
            else
            {
                Debug.Log("Requests received sucessfully: " + itemRequests.Count);
                currentRequests = itemRequests.Count;
                mView.SetNotificationValue(currentRequests);
            }
        }

        void HandleItemRequestComplete(string error, List<ItemRequestData> itemRequests)
        {
            // Same as HandleNumberOfRequests but without the login check, and the messages view
            // opens only when the fetch succeeds.
            if (!string.IsNullOrEmpty(error))
            {
                Debug.LogError("get requests failed: " + error);
                return;
            }
            else
            {
                Debug.Log("Requests received sucessfully: " + itemRequests.Count);
                currentRequests = itemRequests.Count;
                mView.SetNotificationValue(currentRequests);
                messagesViewController.view.PushView();
            }
        }

        void HandleFBInviteComplete(FBResult result)
        {
            Debug.Log("result: " + result.Text);
        }

        void HandleSendButtonClick()
        {         
            // The request is deleted right away, without waiting for the send result.
            dalvizoFacebookService.SendLife(currentRequestUserId, HandleFBSendLifeResultReturned);
            HandleDeleteButtonClick();
        }

        void HandleFBSendLifeResultReturned(FBResult result)
        {
            Debug.Log("result: " + result.Text);
            // One life is removed only when the response text contains "success".
            if (result.Text.Contains("success"))
            {
                inventoryController.RemoveItem(inventoryController.GetLivesData(), 1);
            }
        }

        void HandleDeleteButtonClick()
        {
            dalvizoFacebookService.DeleteAppRequest(currentRequestItemId, HandleFBDeleteRequestReturned);
            // The count and badge drop at once, before the delete result arrives; for example 3
            // pending requests show 2.
            currentRequests -= 1;
            mView.SetNotificationValue(currentRequests);
        }

        void HandleFBDeleteRequestReturned(FBResult result)
        {
            Debug.Log("result: " + result.Text);
        }

        void HandleReceivedLifeButtonClick()
        {
            // Adds one life locally, then deletes the request through HandleDeleteButtonClick.
            inventoryController.AddItem(inventoryController.GetLivesData(), 1);
            HandleDeleteButtonClick();
        }
    }
}
