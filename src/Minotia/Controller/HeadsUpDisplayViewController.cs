/*
 * Runs the in-game heads-up display. Initialize wires the view's pause and item buttons,
 * subscribes to the static joystick events, gives the view the maze and inventory controllers, and
 * routes artefact-collected events to the view's goal-icon pulse. Tick, called every frame through
 * Zenject's ITickable, eases a HUD alpha toward its target and refreshes the view's stats, but
 * only while the game location is GAME. The blessing and Athena's Way handlers need the view On
 * and the game unpaused, and they open the purchase popup when the item count is zero. The
 * appearance callbacks show the side-menu button and the pause menu, and disappearing hides them.
 */
using Minotia.View;
using Dalvizo;
using UnityEngine;
using Zenject;

namespace Minotia.Controller
{
    public class HeadsUpDisplayViewController : MinotiaViewController, ITickable
    {
        #region Variables

        [Inject] public IMazeController mazeController;
        [Inject] public IInventoryController inventoryController;
        [Inject] public IGameManager gameManager;
        [Inject] public SideMenuViewController sideMenuViewController;
        [Inject] public ItemPurchasePopupViewController itemPurchasePopupViewController;
        [Inject] public LoadingViewController loadingViewController;
        /// <summary>
        /// These two fields are not injected, unlike the ones above, and must be set before
        /// ViewWillAppear or the pause handler runs.
        /// </summary>
        public CoinsViewController coinsViewController;
        public PauseViewController pauseViewController;

        private HeadsUpDisplayView mView;

        private const float RELEASED_ALPHA_VALUE = 1F;
        private const float HELD_ALPHA_VALUE = 0.375F;
        /// <summary>
        /// Starts at 0 by default; ViewWillAppear sets it to 1 before the first visible frame.
        /// </summary>
        private float alpha;
        /// <summary>
        /// Tick moves alpha toward this value, and both joystick handlers set it to the released
        /// value.
        /// </summary>
        private float targetAlpha = RELEASED_ALPHA_VALUE;

        #endregion

        #region MinotiaViewController Implementation

        public override MinotiaView view { get { return this.mView; } }

        public override void ActivateController()
        {
            this.mView.PushView();
        }

        /// <summary>
        /// The joystick events are static, so without these removals they would keep calling into
        /// this controller after it is disabled.
        /// </summary>
        private void OnDisable()
        {
            CNAbstractController.ControllerMovedEvent -= HandleControllerMovedEvent;
            CNAbstractController.FingerLiftedEvent -= HandleFingerLiftedEvent;
        }

        public override MinotiaViewController Initialize(MinotiaView _view)
        {
            this.mView = _view as HeadsUpDisplayView;
            this.mView.PauseButtonPushedEvent += this.HandlePauseButtonPushedEvent;
            this.mView.KronosBlessingButtonPushedEvent += this.HandleKronosBlessingButtonPushedEvent;
            this.mView.AthenasWayButtonPushedEvent += this.HandleAthenasWayButtonPushedEvent;
            this.mView.ItemOneButtonPushedEvent += this.HandleItemOneButtonPushedEvent;
            this.mView.ItemTwoButtonPushedEvent += this.HandleItemTwoButtonPushedEvent;
            this.mView.ItemThreeButtonPushedEvent += this.HandleItemThreeButtonPushedEvent;
            // Static subscriptions made here are removed in OnDisable.
            CNAbstractController.ControllerMovedEvent += this.HandleControllerMovedEvent;
            CNAbstractController.FingerLiftedEvent += this.HandleFingerLiftedEvent;
            this.mView.mazeController = this.mazeController;
            this.mView.inventoryController = this.inventoryController;
            // The view's method is subscribed directly, so artefact pickups pulse the goal icon
            // without passing through this controller.
            mazeController.OnArtefactCollectedEvent += this.mView.PulseGoalIcon;

            this.mView.ViewWillAppearEvent += ViewWillAppear;
            this.mView.ViewDidAppearEvent += ViewDidAppear;
            this.mView.ViewWillDisappearEvent += ViewWillDisappear;

            return this;
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            this.sideMenuViewController.DisplaySideMenuButton();
            this.sideMenuViewController.SetPauseMenu(true);
            this.coinsViewController.DisplayCoinButton(false);

            // Ensure the display shows up to date info
            mView.UpdateStats();

            this.alpha = RELEASED_ALPHA_VALUE;
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            // The same menu and coin-button calls as in ViewWillAppear are repeated once the view
            // has appeared.
            this.sideMenuViewController.DisplaySideMenuButton();
            this.sideMenuViewController.SetPauseMenu(true);
            this.coinsViewController.DisplayCoinButton(false);
        }

        public override void ViewWillDisappear()
        {
            base.ViewWillDisappear();
            this.sideMenuViewController.SetPauseMenu(false);
            this.sideMenuViewController.HideSideMenuButton();
        }

        #endregion

        #region HeadsUpDisplayViewController Implementation

        private void HandleFingerLiftedEvent(CNAbstractController obj)
        {
            // Joystick input outside the GAME location leaves the target unchanged.
            if (GameState.CurrentGameLocation != GameState.GameLocation.GAME)
                return;

            this.targetAlpha = RELEASED_ALPHA_VALUE;
        }

        private void HandleControllerMovedEvent(Vector3 arg1, CNAbstractController arg2)
        {
            if (GameState.CurrentGameLocation != GameState.GameLocation.GAME)
                return;

            // A zero x and y is treated as the finger lifting; null is passed because the lift
            // handler does not read its argument.
            if (arg1.x == 0 && arg1.y == 0)
            {
                HandleFingerLiftedEvent(null);
                return;
            }
            this.targetAlpha = RELEASED_ALPHA_VALUE;
        }

        public void HandlePauseButtonPushedEvent()
        {
            // Pause checks only whether the game is already paused, not the view state, so a
            // second press does nothing.
            if (this.gameManager.IsPaused())
            {
                return;
            }

            this.gameManager.PauseGame();
            this.pauseViewController.view.PushView();
        }

        public void HandleKronosBlessingButtonPushedEvent()
        {
            if (view.state != ViewState.On)
            {
                return;
            }

            if (this.gameManager.IsPaused())
            {
                return;
            }

            // With no blessings, the game is paused first so the purchase popup opens over a
            // paused game.
            if (this.inventoryController.GetKronosBlessingCount() <= 0)
            {
                this.gameManager.PauseGame();
            }

            if (this.inventoryController.GetKronosBlessingCount() > 0)
            {
                this.mazeController.UseItemKronosBlessing();
            }
            else
            {
                this.itemPurchasePopupViewController.SetItemData(this.inventoryController.GetKronosBlessingData());
                this.itemPurchasePopupViewController.Show(false);
            }
        }

        public void HandleAthenasWayButtonPushedEvent()
        {
            if (view.state != ViewState.On)
            {
                return;
            }

            if (this.gameManager.IsPaused())
            {
                return;
            }

            // Unlike the blessing handler, this path does not pause the game before showing the
            // popup.
            if (this.inventoryController.GetAthenasWayCount() > 0)
            {
                this.mazeController.UseItemAthenasWay();
            }
            else
            {
                this.itemPurchasePopupViewController.SetItemData(this.inventoryController.GetAthenasWayData());
                this.itemPurchasePopupViewController.Show(false);
            }
        }

        public void HandleItemOneButtonPushedEvent()
        {
            if (view.state != ViewState.On)
            {
                return;
            }

            // The three numbered item slots are forwarded straight to the maze controller with
            // false; there is no count check or purchase popup here.
            this.mazeController.UseItemOne(false);
        }

        public void HandleItemTwoButtonPushedEvent()
        {
            if (view.state != ViewState.On)
            {
                return;
            }

            this.mazeController.UseItemTwo(false);
        }

        public void HandleItemThreeButtonPushedEvent()
        {
            if (view.state != ViewState.On)
            {
                return;
            }

            this.mazeController.UseItemThree(false);
        }

        public void HideSideMenu()
        {
            this.sideMenuViewController.HideSideMenuButton();
        }

        public void Tick()
        {
            // Tick can run before Initialize assigns the view; Unity's bool check also treats a
            // destroyed view as missing.
            if (!this.mView)
            {
                return;
            }

            if (GameState.CurrentGameLocation != GameState.GameLocation.GAME)
                return;

            // Lerp clamps t to [0, 1]; at 60 fps t is about 0.067, so an alpha of 0.375 heading
            // for 1 moves to about 0.417 in one frame, and a frame longer than 0.25 s snaps it
            // straight to the target.
            this.alpha = Mathf.Lerp(this.alpha, this.targetAlpha, 4 * Time.deltaTime);
            this.mView.SetAlpha(this.alpha);

            // The references are assigned again every frame before UpdateStats reads them.
            mView.mazeController = this.mazeController;
            mView.inventoryController = this.inventoryController;
            mView.UpdateStats();
        }

        #endregion
    }
}
