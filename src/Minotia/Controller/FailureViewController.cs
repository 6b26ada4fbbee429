namespace Minotia.Controller
{
	using Dalvizo;
	using Minotia.View;
	using UnityEngine;

	/// <summary>
	/// Shown when a level is lost. After a moment it offers to continue when the time ran out,
	/// and otherwise goes on to the retry screen.
	/// </summary>
	public class FailureViewController : MinotiaViewController {

		FailureView mView;

		public IMazeController mazeController;
		public GameOverOutOfTimeViewController gameOverOutOfTimeViewController;
		public GameOverRetryViewController gameOverRetryViewController;
		public CoinsViewController coinsViewController;

		public override MinotiaView view {
			get { return mView; }
		}

		public override MinotiaViewController Initialize (MinotiaView _view) {
			this.mView = _view as FailureView;
			this.mView.ViewWillAppearEvent += this.ViewWillAppear;
			this.mView.ViewDidAppearEvent += this.ViewDidAppear;

			return this;
		}

		public override void ActivateController () {
			
		}

		public override void ViewWillAppear () {
			base.ViewWillAppear ();

			// The coin count stays on show for the continue offer, which is paid in coins.
			this.coinsViewController.DisplayCoinValue ();
		}

		public override void ViewDidAppear () {
			base.ViewDidAppear ();
			// The coroutine runs on the view's MonoBehaviour, because the controller itself cannot
			// start one.
			this.mView.StartCoroutine (this.DelayedTransitionRoutine ());
		}

		public System.Collections.IEnumerator DelayedTransitionRoutine() {
			yield return new WaitForSeconds (1.5f);
			// Popped before the next screen is pushed, so a continue that pops the offer goes
			// straight back to the game, not to this screen.
			this.mView.PopView ();
			if (this.mazeController.TimedOut ()) {
				this.gameOverOutOfTimeViewController.view.PushView ();
			} else {
				this.gameOverRetryViewController.view.PushView ();
			}
		}
	}
}
