/*
 * Drives the in-maze screens by pairing each injected view controller with its scene view. It
 * stacks the HUD and loading views, and after a short delay pops one and lets play begin.
 * Game-over events from the maze controller push the matching result view. Button handlers pause,
 * resume, retry, quit to the menu or move to the next level through the scene controller. Every
 * NGUI button found in the scene is given a click-sound handler when the screen starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dalvizo;
using Minotia.Controller;
using Minotia.Model;
using Minotia.Services;
using Minotia.Pool;
using Zenject;

namespace Minotia.View {
	public class GameMenuNavigationController:MinotiaNavigationController {
		[Inject] private SceneController sceneController;
		[Inject] private IMazeController mazeController;
		[Inject] private IGameManager gameManager;
		[Inject] private IInventoryController inventoryController;
		
		[Inject] public HeadsUpDisplayViewController gameHudViewController;
		public HeadsUpDisplayView gameHudView;
		
		[Inject] public PauseViewController pauseViewController;
		public PauseView pauseMenuView;
		
		[Inject] public SideMenuViewController sideMenuViewController; 
		public SideMenuView sideMenuView;
		
		[Inject] public GameOverWinViewController gameOverWinViewController;
		public GameOverWinView gameOverWinView;
		
		[Inject] public GameOverOutOfLivesViewController gameOverOutOfLivesViewController;
		public GameOverOutOfLivesView gameOverOutOfLivesView;
		
		[Inject] public GameOverOutOfTimeViewController gameOverOutOfTimeViewController;
		public GameOverOutOfTimeView gameOverOutOfTimeView;
		
		[Inject] public GameOverRetryViewController gameOverRetryViewController;
		public GameOverRetryView gameOverRetryView;
		
		[Inject] public LoadingViewController loadingViewController;
		public LoadingView loadingView;
		
		
		private EasyJoystick joystick;
		
		public UISprite[] timerSprites;
		public UILabel artefactsLabel;
		public UILabel keysLabel;
		private bool choseTimerPanel;
		
		[SerializeField] private AudioEvent buttonClickSound;


		public GameMenuNavigationController() {
			
		}
		
		public bool IsPaused() {
			return gameManager.IsPaused();
		}

		// Use this for initialization
		public void Start () {
			choseTimerPanel = false;
			
			joystick = GameObject.FindObjectOfType(typeof(EasyJoystick)) as EasyJoystick;
			
			// Each maze outcome maps to its own view here: win, out of lives and out of time.
			mazeController.OnGameOverWinEvent += HandleGameOverWin;
			mazeController.OnGameOverOutOfLivesEvent += HandleGameOverOutOfLives;
			mazeController.OnGameOverOutOfTimeEvent += HandleGameOverOutOfTime;
			
			//initialize this nav controller
			Init (loadingViewController, loadingView);
			Init (gameHudViewController, gameHudView);
			Init (pauseViewController, pauseMenuView);
			Init (sideMenuViewController, sideMenuView);
			Init (gameOverWinViewController, gameOverWinView);
			Init (gameOverOutOfLivesViewController, gameOverOutOfLivesView);
			Init (gameOverOutOfTimeViewController, gameOverOutOfTimeView);
			Init (gameOverRetryViewController, gameOverRetryView);
			
			//wire up the nav controllers
			SetViewStack (new MinotiaView[]{gameHudView, loadingView});
			StartCoroutine(StartGame());
			FindAllButtonsAndJuiceThem();
		}
		
		/// <summary>
		/// Hands the current maze info to the loading controller and holds play off while the
		/// coroutine waits. SetIsPlayingGame(true) runs only after the pop, so the game stays
		/// stopped until that view is gone.
		/// </summary>
		public IEnumerator StartGame(){
			loadingViewController.SetMazeInfo(mazeController.GetMazeInfo());
			gameManager.SetIsPlayingGame(false);
			yield return new WaitForSeconds(0.1f);
			//need a little time for loading screen to show. go to game, unpause game.
			PopView();
			gameManager.SetIsPlayingGame(true);
		}
		
		public void HandlePauseButtonPushed() {
			// The pause check keeps repeated taps from pausing twice or stacking a second pause
			// view. Resume below likewise pops only when the game is actually paused.
			if(!gameManager.IsPaused()) {
				gameManager.PauseGame();
				PushView(pauseMenuView);
			}
		}
		
		public void HandleResumeButtonPushed() {
			if(gameManager.IsPaused()) {
				gameManager.ResumeGame();
				PopView(); //back to game
			}
		}
		
		public void HandleRetryButtonPushed() {
			sceneController.LoadSceneStandard(Application.loadedLevelName);
		}
		
		public void HandleQuitButtonPushed() {
			// Quitting ends the game in the manager and empties the object pool before the menu
			// scene is loaded.
			gameManager.QuitGame();
			
			//clean up the object pool
			Minotia.Pool.Pool.Cleanup();
			
			Debug.LogWarning("error in unity re async, doing normal load");
			sceneController.LoadSceneStandard("01 - Menu");
		}
		
		public void HandleGameOverWin() {
			gameOverWinView.PushView();
		}
		
		public void HandleGameOverOutOfLives() {
			gameOverOutOfLivesView.PushView();
		}
		
		public void HandleGameOverOutOfTime() {
			gameOverOutOfTimeView.PushView();
		}
		
		public void HandleNextLevel(){
			// Expects the current maze info to carry a next maze. Its name and id are stored
			// through GameState before the pool is emptied and the maze scene is loaded afresh.
			MazeInfo nextMaze = mazeController.GetMazeInfo().nextMaze;
			GameState.SetLevelToLoad(nextMaze.name, nextMaze.levelId);
			
			//clean up the object pool
			Minotia.Pool.Pool.Cleanup();
			
			//log activity in scene controller
			sceneController.LogActivity(true);
			
			Debug.LogWarning("error in unity re async, doing normal load");
			sceneController.LoadSceneStandard("02 - Maze");
			Debug.Log("scene controller02 - Maze");
		}
		
		private void FindAllButtonsAndJuiceThem()
		{
		  // Resources.FindObjectsOfTypeAll also returns inactive objects, so buttons on currently
		  // hidden views get the click handler too. Each call adds another handler, and this
		  // method is called only from Start.
		  List<UIButton> buttonsInScene = this.GetAllObjectsOfTypeInScene<UIButton>();
		  foreach (UIButton button in buttonsInScene)
			{
			  Debug.Log(string.Format("{0} has been equipped with the ability to make a click noise!", button.gameObject.name));
			  button.onClick.Add(new EventDelegate(PlayClickSound));
			}
		}
		
		public List<T> GetAllObjectsOfTypeInScene<T>() where T:Component
		{
		  List<T> objectsInScene = new List<T>();
		  foreach (T component in Resources.FindObjectsOfTypeAll<T>())
			{
			  // Skips components whose hide flags are exactly NotEditable or exactly
			  // HideAndDontSave; any other combination of flags is kept.
			  if (component.hideFlags == HideFlags.NotEditable || component.hideFlags == HideFlags.HideAndDontSave)
				continue;
			  objectsInScene.Add(component);
			}
		  return objectsInScene;
		}
		
		public void PlayClickSound() // used by the NGUI buttons
		{
			buttonClickSound.PlaySfx();
		}
	}
}
