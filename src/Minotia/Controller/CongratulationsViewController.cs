namespace Minotia.Controller
{
	using Minotia.View;
	using UnityEngine;

	/// <summary>
	/// Shown when a level is won. It celebrates for a moment, then moves on to the win screen.
	/// </summary>
	public class CongratulationsViewController : MinotiaViewController {

		CongratulationsView mView;

		public GameOverWinViewController gameOverWinViewController;
		public CoinsViewController coinsViewController;

		public override MinotiaView view {
			get { return mView; }
		}

		public override MinotiaViewController Initialize (MinotiaView _view) {
			this.mView = _view as CongratulationsView;
			this.mView.ViewWillAppearEvent += this.ViewWillAppear;
			this.mView.ViewDidAppearEvent += this.ViewDidAppear;

			return this;
		}

		public override void ActivateController () {
			
		}

		public override void ViewWillAppear () {
			base.ViewWillAppear ();

			this.coinsViewController.HideCoinButton ();
		}

		public override void ViewDidAppear () {
			base.ViewDidAppear ();
			// The coroutine runs on the view's MonoBehaviour, because the controller itself cannot
			// start one.
			this.mView.StartCoroutine (this.DelayedTransitionRoutine ());
		}

		public System.Collections.IEnumerator DelayedTransitionRoutine() {
			yield return new WaitForSeconds (1.5f);
			// Popped before the win screen is pushed, so the win screen sits on the game's view
			// and going back from it never returns here.
			this.mView.PopView ();
			this.gameOverWinViewController.view.PushView ();
		}
	}
}
