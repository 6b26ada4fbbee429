using Minotia.View;
using Dalvizo;

namespace Minotia.Controller
{
    /// <summary>
    /// Controller for the coin store. A chosen coin pack goes to the purchase popup; quitting goes
    /// back, reopening the item purchase popup when that popup sent the player here.
    /// </summary>
    public class BuyCurrencyViewController : MinotiaViewController
    {
        public ItemPurchasePopupViewController itemPurchasePopupViewController;
        public IInventoryController inventoryController;
        public CoinsViewController coinsViewController;
        public IGameManager gameManager;
        public SideMenuViewController sideMenuViewController;

        private BuyCurrencyView mView;
        /// <summary>
        /// Holds whether the side menu was active when the store appeared, so quitting restores its
        /// button only if it had been showing.
        /// </summary>
        private bool sideMenuMemory;

        public override MinotiaView view { get { return mView; } }

        /// <summary>
        /// The inventory is copied onto the view here, so it must be assigned before Initialize
        /// runs.
        /// </summary>
        public override MinotiaViewController Initialize(MinotiaView _view)
        {
            mView = _view as BuyCurrencyView;
            mView.QuitButtonClickedEvent += HandleQuitButtonClickedEvent;
            mView.ItemButtonClickedEvent += HandleItemButtonClickedEvent;
            mView.ViewWillAppearEvent += ViewWillAppear;
            mView.ViewWillDisappearEvent += ViewWillDisappear;

            mView.inventoryController = inventoryController;
            return this;
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            // Read before the view's didAppear sets the location to STORE; the view reports its
            // purchases against it.
            mView.fromLocation = GameState.CurrentGameLocation;
            coinsViewController.DisplayCoinButton(false);

            // A running game stays paused while the store is open, as under the purchase popup.
            if (gameManager.IsPlayingGame() && !gameManager.IsPaused())
            {
                gameManager.PauseGame();
            }
            sideMenuMemory = sideMenuViewController.IsActive;
            sideMenuViewController.HideSideMenuButton();
        }

        public override void ViewWillDisappear()
        {
            base.ViewWillDisappear();
            if (gameManager.IsPaused())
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

            mView.PopView();
            // The side menu comes back first, so a reopened popup remembers it as showing.
            if (sideMenuMemory)
            {
                sideMenuViewController.DisplaySideMenuButton();
            }

            // The popup offers its ad unlock only on the level info screen, as when it was first
            // shown.
            if (itemPurchasePopupViewController.reOpenAfterStore)
            {
                itemPurchasePopupViewController.Show(mView.fromLocation == GameState.GameLocation.LEVEL_INFO);
            }
        }

        void HandleItemButtonClickedEvent(ItemData item, string purchasableData)
        {
            if (view.state != ViewState.On)
            {

                return;
            }

            // The popup shows the pack with its store price and runs the purchase itself.
            itemPurchasePopupViewController.SetItemData(item, purchasableData);
            itemPurchasePopupViewController.Show();
        }
    }
}
