/*
 * Connects the messages view to the rest of the game. Initialize gives the view the Facebook
 * service and inventory controller, and forwards the view's one- and two-button alert requests
 * unchanged to the shared alert view.
 */
namespace Minotia.Controller {
	using Minotia.View;
	using UnityEngine;
	using Zenject;

	public class MessagesViewController : MinotiaViewController {

		[Inject]
		DalvizoFacebookService dalvizoFacebookService;

		[Inject]
		Dalvizo.IInventoryController inventoryController;

		MessagesView mView;
		/// <summary>
		/// Not injected. It must be assigned before the view appears, because ViewWillAppear uses
		/// it to hide the coin button.
		/// </summary>
		public CoinsViewController coinsViewController;

		public override MinotiaView view {
			get {
				return this.mView;
			}
		}

		public override MinotiaViewController Initialize (MinotiaView _view) {
			this.mView = _view as MessagesView;
			this.mView.ActionSingleChoiceRequestEvent += this.ActionSingleChoiceRequest;
			this.mView.ActionDoubleChoiceRequestEvent += this.ActionDoubleChoiceRequest;
			this.mView.ViewWillAppearEvent += this.ViewWillAppear;
			this.mView.dalvizoFacebookService = this.dalvizoFacebookService;
			this.mView.inventoryController = this.inventoryController;

			return this;
		}

		public override void ViewWillAppear () {
			base.ViewWillAppear ();

			this.coinsViewController.HideCoinButton ();
		}

		public override void ActivateController () {

		}

		/// <summary>
		/// Passes the arguments in the same order to ShowSingleButtonAlert.
		/// </summary>
		public void ActionSingleChoiceRequest (string arg1, string arg2, System.Action arg3, string arg4) {
			DalvizoAlertView.Instance.ShowSingleButtonAlert (arg1, arg2, arg3, arg4);
		}

		public void ActionDoubleChoiceRequest (string arg1, string arg2, System.Action arg3, System.Action arg4, string arg5, string arg6) {
			DalvizoAlertView.Instance.ShowDoubleButtonAlert (arg1, arg2, arg3, arg4, arg5, arg6);
		}


	}
}
