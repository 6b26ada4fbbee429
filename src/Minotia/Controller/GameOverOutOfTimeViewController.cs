/*
 * Drives the out-of-time game-over screen. Initialize wires the view's button events to handlers
 * and gives the view the maze, inventory and game-manager references; each handler then ignores
 * input unless the view's state is On. The player can pay coins for an instant time extension,
 * watch an ad for extra time, or close, which plays the lost music and pushes the retry screen. A
 * granted extension adds time to the maze, raises an attempt counter, restarts the game and pops
 * this view. Both rewards shrink as the attempt counters grow, so each further extension is worth
 * less and the coin one costs more.
 */
using System;
using UnityEngine;
using Minotia.View;
using Dalvizo;
using Zenject;
using Minotia.Services;
using Object = UnityEngine.Object;

namespace Minotia.Controller
{
    public class GameOverOutOfTimeViewController : MinotiaViewController
    {
        #region Variables

        [Inject] public IMazeController mazeController;
        [Inject] public IInventoryController inventoryController;
        [Inject] public IGameManager gameManager;
        [Inject] public GameOverRetryViewController gameOverRetryViewController;
        [Inject] public BuyCurrencyViewController buyCurrencyViewController;
        /// <summary>
        /// Unlike the injected fields above, this one and coinsViewController are plain public
        /// fields; ViewWillAppear and the Play On handler dereference them, so they must be
        /// assigned before those run.
        /// </summary>
        public SideMenuViewController sideMenuViewController;
        public CoinsViewController coinsViewController;

        [Inject] private AdsService adsService;

		private GameOverOutOfTimeView mView;

        #endregion

        #region MinotiaViewController Implementation

        public event BasicDelegate OnCloseButtonPushedEvent;
        public event BasicDelegate OnPlayOnButtonPushedEvent;

        public override MinotiaView view { get { return this.mView; } }

        public override void ActivateController()
        {
            this.mView.PushView();
        }

        public override MinotiaViewController Initialize(MinotiaView _view)
        {
            // The `as` cast gives null for any other view type, and the event subscriptions that
            // follow would then throw.
            this.mView = _view as GameOverOutOfTimeView;
            this.mView.CloseButtonPressedEvent +=HandleCloseButtonPressedEvent;
            this.mView.PlayOnButtonPressedEvent += HandlePlayOnButtonPressedEvent;
            this.mView.ClickedTimeNoAds += HandleClickedTimeNoAds;
            this.mView.ClickedTimeShowAd += HandleClickedTimeShowAd;
            this.mView.ViewWillAppearEvent += ViewWillAppear;
            this.mView.mazeController = this.mazeController;
            this.mView.inventoryController = this.inventoryController;
            this.mView.gameManager = this.gameManager;

            return this;
        }

        void HandleClickedTimeShowAd()
        {
            // Only a view in the On state reacts, so a tap that arrives in any other state cannot
            // start an ad.
            if (view.state != ViewState.On)
            {
                return;
            }

            // The ad result arrives later through HandleOnAdCompleteEvent; the analytics call
            // below records only that the ad started.
            adsService.PlayAd(this.HandleOnAdCompleteEvent);
			AnalyticsManager.OnAdStarted (GameState.CurrentGameLocation);
        }

        void HandleOnAdCompleteEvent(AdsService.AdResult result)
        {
            // Only a Finished result grants time; any other AdResult falls to the skipped branch.
            if (result == AdsService.AdResult.Finished)
            {
                // Bonus time is 30 divided by the sum of ad attempts and paid attempts, e.g.
                // adAttempt 1 and attempt 2 give 30 / 3 = 10; the same expression is recomputed
                // for analytics.
                this.mazeController.AddTime (30f / (this.mazeController.GetAdAttempt() + this.mazeController.GetAttempt()));
				AnalyticsManager.OnTimeExtensionActivated (mazeController.GetMazeInfo ().levelId, mazeController.GetMazeAttempts (), mazeController.GetAttempt (), mazeController.GetAdAttempt (), 30f / (this.mazeController.GetAdAttempt() + this.mazeController.GetAttempt()));
				AnalyticsManager.OnAdCompleted (GameState.CurrentGameLocation);
				// Raised only after the bonus is computed, so the next ad within the same maze is
				// worth less.
				this.mazeController.IncreaseAdAttempt (1);
                // The game is restarted with the extra time before this screen is popped.
                this.gameManager.Restart();
                this.mView.PopView();
            }
            else
            {
                Debug.Log("Failed to watch entire ad!");
				AnalyticsManager.OnAdSkipped (GameState.CurrentGameLocation);
                DalvizoAlertView.Instance.ShowSingleButtonAlert("EXTRA TIME [EE9739]NOT[-] AWARDED!", "You failed to [EE9739]watch the full ad[-]! Try again!");
            }
        }

        void HandleClickedTimeNoAds()
        {
            if (view.state != ViewState.On)
            {
                return;
            }

            // Dismissing this alert with CONTINUE pushes the retry screen, the same place the
            // close button leads.
            DalvizoAlertView.Instance.ShowSingleButtonAlert("Problem!", "Sorry, no ads to currently show.", OnCloseNoAdsAlert, "CONTINUE");
        }

        void OnCloseNoAdsAlert()
        {
            gameOverRetryViewController.view.PushView();
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            // While this screen is up the pause menu is disabled and the side-menu button is
            // hidden.
            this.sideMenuViewController.SetPauseMenu(false);
            this.sideMenuViewController.HideSideMenuButton();
        }

		#endregion

		#region GameOverOutOfTime Implementation

		public void HandleCloseButtonPressedEvent()
		{
            if (view.state != ViewState.On)
            {
                return;
            }

            MusicDispenser.PlayMusic(MusicType.Lost);
            gameOverRetryViewController.view.PushView();
		}

		public void HandlePlayOnButtonPressedEvent()
		{
            if (view.state != ViewState.On)
            {
                return;
            }

            // The cost scales with the attempt count: with a blessing price of 100 and attempt 2,
            // at least 200 coins are required.
            if (this.inventoryController.GetCoins() >= this.inventoryController.GetKronosBlessingData().price * this.mazeController.GetAttempt())
            {
                // Buy the item => instantly use it
                this.inventoryController.PurchaseItem(this.inventoryController.GetKronosBlessingData(), 1);
                // Besides the purchase, price × (attempt − 1) more coins are taken; for price 100
                // and attempt 3 that is 200 coins, on top of whatever PurchaseItem itself deducts.
                this.inventoryController.RemoveItem(this.inventoryController.GetCoinData(), (this.inventoryController.GetKronosBlessingData().price * (this.mazeController.GetAttempt() - 1)));
                // The bought blessing is removed at once, because its effect is applied directly
                // below rather than through the inventory.
                this.inventoryController.RemoveItem(this.inventoryController.GetKronosBlessingData(), 1);
                // Granted time is 60 / attempt: attempt 1 gives 60, attempt 3 gives 20.
                this.mazeController.AddTime(60f / this.mazeController.GetAttempt());
				AnalyticsManager.OnTimeExtensionActivated (mazeController.GetMazeInfo ().levelId, mazeController.GetMazeAttempts (), mazeController.GetAttempt (), mazeController.GetAdAttempt (), 60f / this.mazeController.GetAttempt());

                // A bonus treasure is only awarded from the second paid extension on, and only
                // when the maze has a non-empty treasure list.
                if (this.mazeController.GetAttempt() > 1 &&
                    this.mazeController.GetMazeData().treasureList != null &&
                    this.mazeController.GetMazeData().treasureList.itemData.Count > 0)
                {
                    ItemData treasureItem = this.mazeController.GetMazeData().treasureList.itemData.RandomElement();
                    // A null pick is skipped, in which case no pickup, effect or analytics event
                    // happens.
                    if (treasureItem)
                    {
                        treasureItem.pickupPrefab.DelayedTrigger(this.mazeController.GetPlayer(), this.inventoryController, this.mazeController, 1.0f, false, true);

                        if (treasureItem.chestObject)
                        {
                            // The chest effect comes from the pool, is parented to the follower's
                            // geometry and placed 1.5 units above its origin (localPosition is set
                            // after parenting, so it is relative), and is returned to the pool
                            // after 3 seconds.
                            Transform chestBurst = Pool.Pool.Spawn<Transform>(treasureItem.chestObject.transform, Vector3.zero, Quaternion.identity, true);
                            chestBurst.parent = this.mazeController.GetFollower().geometryObject.transform;
                            chestBurst.localPosition = new Vector3(0f, 1.5f, 0f);
                            Pool.Pool.Despawn<Transform>(chestBurst, 3.0f);
                        }

						AnalyticsManager.OnExtensionPowerupAwarded (mazeController.GetMazeInfo ().levelId, mazeController.GetMazeAttempts (), treasureItem.descriptiveName);
                    }
                }
                
                // The attempt count is raised after the reward, so the next extension costs more
                // and grants less time.
                this.mazeController.IncreaseAttempt(1);
                this.gameManager.Restart();
                this.mView.PopView();
            }
            else
            {
                // When coins are short, an offline device gets an alert whose dismissal
                // re-displays the coin value; an online one opens the currency store.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    coinsViewController.HideCoinButton();
                    DalvizoAlertView.Instance.ShowSingleButtonAlert("CANNOT CONNECT!", "You have no internet access, please try again later.", coinsViewController.DisplayCoinValue);
                }
                else
                {
                    buyCurrencyViewController.view.PushView();
                }
            }
		}

		#endregion
    }
}
