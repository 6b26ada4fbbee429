using Minotia.View;
using Dalvizo;
using Zenject;

namespace Minotia.Controller
{
    /// <summary>
    /// Controls the coin counter: keeps the shown count in step with the inventory, shows or hides
    /// the add-coins button, and opens the coin store when that button is clicked.
    /// </summary>
    public class CoinsViewController : MinotiaViewController, ITickable
    {
        #region Variables

        [Inject] public IInventoryController inventoryController;
        [Inject] public BuyCurrencyViewController buyCurrencyViewController;

        /// <summary>
        /// Raised on every click of the coins button, before the store opens; the item purchase
        /// popup listens to close itself.
        /// </summary>
        public event BasicDelegate OnButtonClickedEvent;

        private CoinsView mView;

        #endregion

        #region MinotiaViewController Implementation

        public override MinotiaView view { get { return this.mView; } }

        public override void ActivateController()
        {

        }

        public override MinotiaViewController Initialize(MinotiaView _view)
        {
            this.mView = _view as CoinsView;
            this.mView.CoinsButtonClickedEvent += this.HandleCoinsButtonClickedEvent;
            // Pulses the coin icon on each coin gain; this subscription is never removed.
            this.inventoryController.OnCoinCountIncreasedEvent += this.mView.PulseCoinIcon;
            GameState.TrackGameLocationChange(this.HandleSceneChange);

            return this;
        }

        #endregion

        #region CoinsViewController Implementation

        /// <summary>
        /// The counter is used on the level map and in game, so its object is switched on there.
        /// Also called directly, since no change is raised while loading.
        /// </summary>
        public void HandleSceneChange(GameState.GameLocation fromLocation, GameState.GameLocation toLocation)
        {
            if (toLocation == GameState.GameLocation.LEVEL_MAP || toLocation == GameState.GameLocation.GAME)
            {
                this.mView.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Shows the counter; when interactable is false the add-coins button is greyed out and
        /// cannot be clicked.
        /// </summary>
        public void DisplayCoinButton(bool interactable)
        {
            this.mView.Display(interactable);
        }

        public void HideCoinButton()
        {
            this.mView.Hide();
        }

        /// <summary>
        /// Shows the count without the button; parameterless so it can be an alert's callback.
        /// </summary>
        public void DisplayCoinValue()
        {
            this.mView.Display(false);
        }

        private void HandleCoinsButtonClickedEvent()
        {
            if (this.OnButtonClickedEvent != null)
            {
                this.OnButtonClickedEvent();
            }

            this.buyCurrencyViewController.view.PushView();
        }

        public void Tick()
        {
            // Tick can run before Initialize or after the view is destroyed; Unity's null check
            // covers both.
            if (!this.mView)
            {
                return;
            }

            this.mView.SetCoinsLabel(this.inventoryController.GetCoins().ToString());
        }

        #endregion
    }
}
