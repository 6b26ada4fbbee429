namespace Minotia.Controller {
	using Minotia.Pool;
	using Minotia.View;
	using Dalvizo;
	using UnityEngine;
	using Zenject;

	/// <summary>
	/// Pushes the pause screen. Quitting ends the game and reloads the menu scene once the loading
	/// screen has appeared.
	/// </summary>
	public class PauseViewController : MinotiaViewController {

		[Inject]
		public SceneController sceneController;

		[Inject]
		public IMazeController mazeController;

		[Inject]
		public IGameManager gameManager;

		/// <summary>
		/// These fields are not injected and must be assigned before Resume or Quit is used.
		/// </summary>
		public SideMenuViewController sideMenuViewController;
		public PauseViewController pauseViewController;
		public LoadingViewController loadingViewController;

		PauseView mView;
		public override MinotiaView view {
			get { return mView; }
		}

		public override void ActivateController () {
            this.mView.PushView();
		}

		public override MinotiaViewController Initialize (MinotiaView _view) {
			mView = _view as PauseView;
			mView.ResumeButtonPushedEvent += this.HandleResumeButtonPushedEvent;
			mView.QuitButtonPushedEvent += this.HandleQuitButtonPushedEvent;
			mView.ViewWillAppearEvent += this.ViewWillAppear;
			return this;
		}

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
        }

		public void HandleResumeButtonPushedEvent() {
			this.sideMenuViewController.HandleResumeButtonPushed();
			// Shown by the HUD's pause button, the view was pushed: popping it brings the HUD back.
			this.mView.PopView();
			this.gameManager.ResumeGame();
		}

        /// <summary>
        /// The scene load is deferred to the loading view's appear event, so the loading screen
        /// covers the switch.
        /// </summary>
        public void HandleQuitButtonPushedEvent()
        {
            this.gameManager.QuitGame();
            this.loadingViewController.StartLoading(false, -1);
            // This subscription is removed again when FinishLoading runs, so each quit triggers
            // a single FinishLoading call.
            this.loadingViewController.view.ViewDidAppearEvent += this.FinishLoading;
        }

        public void FinishLoading() {
            this.loadingViewController.view.ViewDidAppearEvent -= this.FinishLoading;
            // The pool is cleared before the scene changes, so no pooled objects carry over into
            // the menu.
            Pool.Cleanup ();
            Debug.LogWarning ("error in unity re async, doing normal load");
            this.sceneController.LoadSceneStandard("01 - Menu");
        }
	}
}
