/*
 * Shows the post-game quit screen and then returns to the menu on a timer. Once the view has
 * appeared, the game location is set to post-game. A coroutine then quits the game, clears the
 * pool, shows the loading screen and loads the menu scene.
 */
namespace Minotia.Controller
{
	using Minotia.Pool;
	using Minotia.View;
	using System.Collections.Generic;
	using UnityEngine;
	using Zenject;

	public class QuitterViewController : MinotiaViewController {

		[Inject]
		private SideMenuViewController sideMenuViewController;

		[Inject]
		private LoadingViewController loadingViewController;

		QuitterView mView;

		/// <summary>
		/// These three fields are not injected and must be assigned before the view appears.
		/// </summary>
		public SceneController sceneController;
		public IGameManager gameManager;
		public CoinsViewController coinsViewController;

		public override MinotiaView view {
			get { return mView; }
		}

		public override MinotiaViewController Initialize (MinotiaView _view) {
			this.mView = _view as QuitterView;
			this.mView.ViewWillAppearEvent += this.ViewWillAppear;
			this.mView.ViewDidAppearEvent += this.ViewDidAppear;

			return this;
		}

		public override void ActivateController () {
			
		}

		public override void ViewDidAppear ()
		{
			Dalvizo.GameState.CurrentGameLocation = Dalvizo.GameState.GameLocation.POST_GAME;
			base.ViewDidAppear ();
			this.mView.StartCoroutine (this.DelayedTransitionRoutine ());
		}

		public override void ViewWillAppear () {
			base.ViewWillAppear ();

			this.coinsViewController.HideCoinButton ();
			this.sideMenuViewController.HideSideMenuButton ();
		}



		/// <summary>
		/// Runs on the view, so it stops if the view's object is disabled. The total wait before
		/// the scene load is 1.5 s plus 1 s, which is 2.5 s of scaled time.
		/// </summary>
		public System.Collections.IEnumerator DelayedTransitionRoutine() {
			yield return new WaitForSeconds (1.5f);
			this.gameManager.QuitGame ();
			Pool.Cleanup ();

			(this.loadingViewController.view as MonoBehaviour).GetComponent<LoadingView> ().StartLoading (false);
			yield return new WaitForSeconds (1f);
			Debug.LogWarning ("error in unity re async, doing normal load");
			this.sceneController.LoadSceneStandard("01 - Menu");
		}
	}
}
