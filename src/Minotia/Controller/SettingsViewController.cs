/*
 * Controls the settings popup, whose main work is restoring purchases through Unibiller. The view
 * is pushed on activation and hides the side menu button while shown. A restore shows a loading
 * screen with a cancel button. When Unibiller is ready, restored purchases add items and the
 * restored event reports the outcome; otherwise a 3-second wait ends in CancelRestorePurchases and
 * a failure popup.
 */
namespace Minotia.Controller {
	using Minotia.Pool;
	using Minotia.View;
	using System.Collections;
	using UnityEngine;
	using Zenject;

	public class SettingsViewController : MinotiaViewController {

		public CoinsViewController coinsViewController;
		/// <summary>
		/// Not injected. It must be assigned before the view appears or disappears.
		/// </summary>
		public SideMenuViewController sideMenuViewController;

		SettingsView mView;

		[Inject]
		Dalvizo.IInventoryController inventoryController;

		public override MinotiaView view {
			get {
				return this.mView;
			}
		}



		public override void ActivateController () {
			this.mView.PushView ();
		}

		public override MinotiaViewController Initialize (MinotiaView _view) {
			this.mView = _view as SettingsView;
			this.mView.CloseButtonClickedEvent += this.HandleCloseButtonClicked;
			this.mView.RestorePurchasesButtonClickedEvent += this.HandleRestorePurchasesButtonClicked;
			this.mView.NotificationsButtonClickedEvent += this.HandleNotificationsButtonClicked;
			this.mView.AboutButtonClickedEvent += this.HandleAboutButtonClicked;
			this.mView.CloseAboutButtonClickedEvent += this.HandleCloseAboutButtonClicked;
			this.mView.ViewWillAppearEvent += this.ViewWillAppear;
			this.mView.ViewWillDisappearEvent += this.ViewWillDisappear;

			return this;
		}

		public override void ViewWillAppear () {
			base.ViewWillAppear ();

			this.sideMenuViewController.HideSideMenuButton ();
		}

		public override void ViewWillDisappear () {
			base.ViewWillDisappear ();

			this.sideMenuViewController.DisplaySideMenuButton ();
		}

		public void HandleCloseButtonClicked() {
			// Button handlers ignore clicks unless the view is in the On state.
			if (this.view.state != ViewState.On) {
				return;
			}
			this.mView.Hide ();
		}

		public void HandleRestorePurchasesButtonClicked() {
			if (this.view.state != ViewState.On) {
				return;
			}

			DalvizoAlertView.Instance.ShowLoadingScreen ("RESTORE", "RESTORING PURCHASES...");
			DalvizoAlertView.Instance.EnableQuitButtonActive (this.CancelRestorePurchases);


			if (Unibiller.Initialised) {
				Unibiller.onTransactionsRestored += this.HandleonTransactionsRestored;

				// Each restored item arrives as a purchase event and is added to the inventory by
				// its Unibill id.
				Unibiller.onPurchaseCompleteEvent += this.HandleOnPurchaseCompleteEvent;
				
				Unibiller.restoreTransactions ();
				Dalvizo.AnalyticsManager.OnRestorePurchasesStarted ();
			} else { // emmulate delay
				this.mView.StartCoroutine (this.RestoringPurchasesRoutine ());
			}
		}

		private void HandleOnPurchaseCompleteEvent (Unibill.PurchaseEvent obj) {
			this.inventoryController.AddItemByUnibillID (obj.PurchasedItem.Id);
		}

		private IEnumerator RestoringPurchasesRoutine () {
			yield return new WaitForSeconds (3f);
			this.CancelRestorePurchases ();
		}

		/// <summary>
		/// Unsubscribes itself, so one restore gives one result popup. It then takes down the
		/// loading screen and its cancel button. The popups are queued rather than shown at once.
		/// </summary>
		private void HandleonTransactionsRestored (bool success) {
			Unibiller.onTransactionsRestored -= this.HandleonTransactionsRestored;
			if (success) {
				Dalvizo.AnalyticsManager.OnRestorePurchasesCompleted ();
				DalvizoAlertView.Instance.AddQueuedPopup (() => {
					DalvizoAlertView.Instance.ShowSingleButtonAlert("SUCCESS!", "PURCHASES RESTORED!", this.RestorePurchasesComplete, "CONTINUE");
				});
			} else {
				Dalvizo.AnalyticsManager.OnRestorePurchasesFailed ();
				DalvizoAlertView.Instance.AddQueuedPopup (() => {
					DalvizoAlertView.Instance.ShowSingleButtonAlert("FAILURE!", "SOMETHING WENT WRONG...", this.RestorePurchasesComplete, "CONTINUE");
				});
			}
			DalvizoAlertView.Instance.HideLoadingScreen ();
			DalvizoAlertView.Instance.DisableQuitButtonActive ();
		}

		/// <summary>
		/// Serves both the cancel button and the emulated delay. A failure popup is queued only
		/// when Unibiller is not initialised. In every case the loading screen closes and a failed
		/// restore is reported.
		/// </summary>
		public void CancelRestorePurchases() {
			if (!Unibiller.Initialised) {
				DalvizoAlertView.Instance.AddQueuedPopup (() => {
					DalvizoAlertView.Instance.ShowSingleButtonAlert("FAILURE!", "SOMETHING WENT WRONG...", this.RestorePurchasesComplete, "CONTINUE");
				});
			}
			DalvizoAlertView.Instance.HideLoadingScreen ();
			DalvizoAlertView.Instance.DisableQuitButtonActive ();
			Dalvizo.AnalyticsManager.OnRestorePurchasesFailed ();
		}

		public void RestorePurchasesComplete() {
		}

		public void HandleNotificationsButtonClicked() {
			if (this.view.state != ViewState.On) {
				return;
			}
		}

		public void HandleAboutButtonClicked() {
			if (this.view.state != ViewState.On) {
				return;
			}
		}

		public void HandleCloseAboutButtonClicked() {
			if (this.view.state != ViewState.On) {
				return;
			}
		}


		private void CloseAboutPopup() {
			
		}
	}
}
