/*
 * Drives a popup that offers one item to buy, use or earn by watching an ad, and routes each view
 * button to a handler that does nothing unless the view is On. Initialize must run first: it casts
 * the view, subscribes the handlers and hands the inventory, game manager and maze controller to
 * the view. While shown, the popup pauses a running game and hides the side menu button, recording
 * whether the side menu was active so quitting can restore it. The reOpenAfterStore flag ties the
 * coin-store path to disappearance and to Show. Purchase results from the view are passed on
 * through the two public string delegates.
 */
using Minotia.View;
using Minotia.Services;
using UnityEngine;
using Zenject;
using Dalvizo;

namespace Minotia.Controller
{
    public class ItemPurchasePopupViewController : MinotiaViewController
    {
        public LevelInfoViewController levelInfoViewController;
        public IInventoryController inventoryController;
        public IMazeController mazeController;
        /// <summary>
        /// Receives the view's purchase-complete string; it may be left null, and the forwarding
        /// handler checks for that before invoking it.
        /// </summary>
        public StringDelegate OnPurchaseCompleteEvent;
        public StringDelegate OnPurchaseFailedEvent;
        public IGameManager gameManager;
        public BuyCurrencyViewController buyCurrencyViewController;
        public CoinsViewController coinsViewController;
        public SideMenuViewController sideMenuViewController;

        [Inject]
        private AdsService adsService;

        /// <summary>
        /// Assigned by Initialize with an as cast, so it stays null until then, or if the view
        /// passed in is not an ItemPurchasePopupView.
        /// </summary>
        private ItemPurchasePopupView mView;
        /// <summary>
        /// Holds the side menu's IsActive as read in ViewWillAppear, before the button is hidden,
        /// so the quit handler knows whether to display it again.
        /// </summary>
        private bool sideMenuMemory;

        /// <summary>
        /// Set true only by the coin button handler and false by the quit handler; while true,
        /// ViewWillDisappear does not resume a paused game and Show skips its appearance analytics.
        /// </summary>
        public bool reOpenAfterStore = false;

        public override MinotiaView view { get { return mView; } }

        public override MinotiaViewController Initialize(MinotiaView _view)
        {
            mView = _view as ItemPurchasePopupView;
            mView.QuitButtonClickedEvent += HandleQuitButtonClickedEvent;
            mView.UseButtonClickedEvent += HandleUseButtonClickedEvent;
            mView.BuyButtonClickedEvent += HandleBuyButtonClickedEvent;
            mView.CoinButtonClickedEvent += HandleCoinButtonClickedEvent;
            mView.AdButtonClickedEvent += HandleAdButtonClickedEvent;
            mView.ViewWillAppearEvent += ViewWillAppear;
            mView.ViewWillDisappearEvent += ViewWillDisappear;
            mView.OnPurchaseCompleteEvent += HandleOnPurchaseCompleteEvent;
            mView.OnPurchaseFailedEvent += HandleOnPurchaseFailedEvent;
            mView.ClickedTimeNoAds += HandleClickedTimeNoAds;
            mView.ClickedTimeShowAd += HandleClickedTimeShowAd;

            // The view gets the references these fields hold at this moment, so they must be set
            // before Initialize; assigning the fields afterwards does not pass new values to the
            // view.
            mView.inventoryController = inventoryController;
            mView.gameManager = gameManager;
            mView.mazeController = mazeController;
            return this;
        }

        void HandleAdButtonClickedEvent()
        {

        }

        /// <summary>
        /// Runs when the view reports that no ad can be shown; the alert's close callback calls
        /// ResetAdButton on the view.
        /// </summary>
        void HandleClickedTimeNoAds()
        {
            if (view.state != ViewState.On)
            {

                return;
            }

            DalvizoAlertView.Instance.ShowSingleButtonAlert("Problem!", "Sorry, no ads to currently show.", OnCloseNoAdsAlert, "CONTINUE");
        }

        void HandleClickedTimeShowAd()
        {
            if (view.state != ViewState.On)
            {
                return;
            }

            // HandleOnAdCompleteEvent receives the result later; the ad-started analytics event is
            // logged as soon as the ad is requested, whatever the outcome.
            adsService.PlayAd(HandleOnAdCompleteEvent);
            AnalyticsManager.OnAdStarted(GameState.CurrentGameLocation);
        }

        void HandleOnAdCompleteEvent(AdsService.AdResult result)
        {
            // Only Finished grants the item through ItemBoughtByAd; every other result goes to the
            // failure path and is logged as skipped.
            if (result == AdsService.AdResult.Finished)
            {
                mView.ItemBoughtByAd();
                AnalyticsManager.OnAdCompleted(GameState.CurrentGameLocation);
            }
            else
            {
                Debug.Log("Failed to watch entire ad!");
                AnalyticsManager.OnAdSkipped(GameState.CurrentGameLocation);
                mView.ItemFailedToBuyFromAd();
            }
        }

        private void OnCloseNoAdsAlert()
        {
            mView.ResetAdButton();
        }
        void HandleUseButtonClickedEvent()
        {
            if (view.state != ViewState.On)
            {

                return;
            }

            // The item is applied only in the maze scene and only at the GAME or STORE location;
            // in every case the popup then closes through the quit handler, which also clears
            // reOpenAfterStore.
            if (Application.loadedLevelName == "02 - Maze")
            {
                if( GameState.CurrentGameLocation == GameState.GameLocation.GAME || GameState.CurrentGameLocation == GameState.GameLocation.STORE )
                {
                    mView.UseItem();
                }
            }
            HandleQuitButtonClickedEvent();
        }

        void HandleOnPurchaseCompleteEvent(string s)
        {
            if (OnPurchaseCompleteEvent != null)
            {
                OnPurchaseCompleteEvent(s);
            }
        }

        void HandleOnPurchaseFailedEvent(string s)
        {
            if (OnPurchaseFailedEvent != null)
            {
                OnPurchaseFailedEvent(s);
            }
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            coinsViewController.OnButtonClickedEvent += HideOnClickCoinButton;
            coinsViewController.DisplayCoinButton(false);

            // The game is paused only if it is running and not already paused. ViewWillDisappear
            // resumes any paused game, including one paused before the popup opened, but not when
            // the player leaves for the coin store, which keeps it paused.
            if (gameManager.IsPlayingGame() && !gameManager.IsPaused())
            {
                gameManager.PauseGame();
            }
            // Read before HideSideMenuButton runs, so the value reflects the side menu as the
            // popup found it.
            sideMenuMemory = sideMenuViewController.IsActive;
            sideMenuViewController.HideSideMenuButton();
        }

        public override void ViewWillDisappear()
        {
            base.ViewWillDisappear();
            // Example: opened during play, the popup pauses the game; quitting clears the flag
            // before Hide, so the game resumes here, while the coin button sets the flag before
            // Hide and the game stays paused in the store.
            if (!reOpenAfterStore && gameManager.IsPaused())
            {
                gameManager.ResumeGame();
            }
        }

        public override void ActivateController()
        {

        }

        void HandleQuitButtonClickedEvent()
        {
            if (view.state != ViewState.On)
            {

                return;
            }

            reOpenAfterStore = false;

            // In these menu-type locations quitting also hides the coin button; at any other
            // location, such as GAME or STORE, it is left as it is.
            if (GameState.CurrentGameLocation == GameState.GameLocation.LEVEL_INFO
                || GameState.CurrentGameLocation == GameState.GameLocation.LEVEL_COMPLETE
                || GameState.CurrentGameLocation == GameState.GameLocation.LEVEL_FAILED
                || GameState.CurrentGameLocation == GameState.GameLocation.LIFE_COUNTER
                || GameState.CurrentGameLocation == GameState.GameLocation.LOADING
                || GameState.CurrentGameLocation == GameState.GameLocation.MESSAGES
                || GameState.CurrentGameLocation == GameState.GameLocation.SETTINGS
                || GameState.CurrentGameLocation == GameState.GameLocation.TITLE_SCREEN)
            {
                coinsViewController.HideCoinButton();
            }

            Hide();
            if (sideMenuMemory)
            {
                sideMenuViewController.DisplaySideMenuButton();
            }
        }

        void HandleBuyButtonClickedEvent()
        {

        }

        void HandleCoinButtonClickedEvent()
        {
            // The flag must be set before Hide so the disappearance handler sees it and keeps the
            // game paused while the currency store is pushed.
            reOpenAfterStore = true;

            Hide();
            buyCurrencyViewController.view.PushView();
    
        }

        public void SetItemData(ItemData item)
        {
            mView.SetItemData(item);
        }
        public void SetItemData(ItemData item, string purchasableData)
        {
            mView.SetItemData(item, purchasableData);
        }

        /// <summary>
        /// Reads the item stored by SetItemData, so SetItemData must come first, as the level info
        /// slot handlers do. The level id comes from the maze controller when it has maze info,
        /// otherwise from the last completed level.
        /// </summary>
        public void Show(bool allowAd = false)
        {
            if (!reOpenAfterStore)
            {
                if (mazeController != null && mazeController.GetMazeInfo() != null)
                {
                    AnalyticsManager.OnPowerupPurchaseScreenAppeared(mazeController.GetMazeInfo().levelId, mView.GetItemData().descriptiveName, mView.GetItemData().purchasedAmount, GameState.CurrentGameLocation);
                }
                else
                {
                    AnalyticsManager.OnPowerupPurchaseScreenAppeared(GameState.Instance.lastCompletedLevel.levelId, mView.GetItemData().descriptiveName, mView.GetItemData().purchasedAmount, GameState.CurrentGameLocation);
                }
            }
            mView.Show(allowAd);
        }

        public void Hide()
        {
            mView.Hide();
        }

        /// <summary>
        /// Removes its own subscription before hiding, so one coin click hides the popup once;
        /// later clicks reach it only after ViewWillAppear subscribes it again.
        /// </summary>
        public void HideOnClickCoinButton()
        {   
            coinsViewController.OnButtonClickedEvent -= HideOnClickCoinButton;
            Hide();
        }

    }
}
