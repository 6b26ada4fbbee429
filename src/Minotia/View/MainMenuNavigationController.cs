/*
 * Sets up the menu-scene screens. After injection it wires the view controllers to one another by
 * assigning their public fields, pairs each controller with its view, and picks the first screen
 * from the loaded scene's name. Game-over and quit events from the maze controller, when one is
 * injected, push the congratulations, failure or quitter views. A GameState location listener
 * registered in PostBaseAwake turns the coins and side menu views on. An application pause of six
 * hours or more reloads the init scene, and every NGUI button gets a click sound and a UIBuoyancy
 * component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Minotia.Controller;
using Minotia.Model;
using Minotia.Services;
using Dalvizo;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using Zenject;

namespace Minotia.View {
	public class MainMenuNavigationController:MinotiaNavigationController {
		//controllers
		[Inject] public BuyCurrencyViewController buyCurrencyViewController;
		public MinotiaView buyCurrencyView;
		
		[Inject] public LoginViewController loginViewController;
		public MinotiaView loginView;
		
		[Inject] public LevelSelectViewController levelSelectViewController;
		public MinotiaView levelSelectView;
		
		[Inject] public ItemPurchasePopupViewController itemPurchasePopupViewController;
		public MinotiaView itemPurchasePopupView;
		
		[Inject] public SideMenuViewController sideMenuViewController;
		public MinotiaView sideMenuView;
		
		[Inject] public LevelInfoViewController levelInfoViewController;
		public MinotiaView levelInfoView;
		
		[Inject] public RefillLivesViewController refillLivesViewController;
		public MinotiaView refillLivesView;
		
		[Inject] public SplashViewController splashViewController;
		public MinotiaView splashView;
		
		[Inject] public MessagesViewController messagesViewController;
		public MinotiaView messagesView;
		
		[Inject] public LoadingViewController loadingViewController;
		public MinotiaView loadingView;
		
		[Inject] public SettingsViewController settingsViewController;
		public SettingsView settingsView;
		
		[Inject] public CoinsViewController coinsViewController;
		public CoinsView coinsView;
		
		[Inject] public HeadsUpDisplayViewController headsUpDisplayViewController;
		public HeadsUpDisplayView headsUpDisplayView;
		
		[Inject] public GameOverRetryViewController gameOverRetryViewController;
		public GameOverRetryView gameOverRetryView;
		
		[Inject] public GameOverWinViewController gameOverWinViewController;
		public GameOverWinView gameOverWinView;
		
		[Inject] public GameOverOutOfTimeViewController gameOverOutOfTimeViewController;
		public GameOverOutOfTimeView gameOverOutOfTimeView;
		
		[Inject] public GameOverOutOfLivesViewController gameOverOutOfLivesViewController;
		public GameOverOutOfLivesView gameOverOutOfLivesView;
		
		[Inject] public PauseViewController pauseViewController;
		public PauseView pauseView;
		
		[Inject] public CongratulationsViewController congratulationsViewController;
		public CongratulationsView congratulationsView;
		
		[Inject] public FailureViewController failureViewController;
		public FailureView failureView;
		
		[Inject] public QuitterViewController quitterViewController;
		public QuitterView quitterView;
		
		[Inject] public ComicViewController comicViewController;
		public ComicView comicView;
		
		[Inject] public SceneController sceneController;
		[Inject] public IMenuController menuController;
		[Inject] public IMazeController mazeController;
		[Inject] public IGameManager gameManager;
		[Inject] public IInventoryController inventoryController;
		[Inject] public DalvizoFacebookService dalvizoFacebookService;
		
		private EasyJoystick joystick;
		
		public AudioEvent buttonClickSound;
		
		#region Lifecycle
		
		/// <summary>
		/// Registers HandleGameStateChange with GameState so that location changes activate the
		/// coins and side menu views; OnDestroy removes the registration.
		/// </summary>
		protected override void PostBaseAwake() {
			GameState.TrackGameLocationChange(HandleGameStateChange);
		}
		
		private bool isApplicationQuitting = false;
		
		/// <summary>
		/// When the object is destroyed as part of application quit, the flag set in
		/// OnApplicationQuit makes this return without untracking. In every other case the
		/// GameState registration is removed.
		/// </summary>
		private void OnDestroy() {
			if (isApplicationQuitting) {
				return;
			}
			
			GameState.UntrackGameLocationChange();
		}
		
		void OnApplicationQuit() {
			isApplicationQuitting = true;
		}
		
		// Use this for initialization
		private void Start () {
			joystick = GameObject.FindObjectOfType(typeof(EasyJoystick)) as EasyJoystick;
			
			// TWEEN_LENGTH is static, so setting it to 0.125 seconds affects every transition that
			// reads it from here on, not only this controller's.
			TransitionController.TWEEN_LENGTH = .125f;
			
			// mazeController may be absent in this scene; the game-over and quit handlers are
			// subscribed only when it was injected.
			if(mazeController != null) {
				mazeController.OnGameOverWinEvent += HandleGameOverWin;
				mazeController.OnGameOverOutOfLivesEvent += HandleGameOverOutOfLives;
				mazeController.OnGameOverOutOfTimeEvent += HandleGameOverOutOfTime;
				mazeController.OnGameQuitEvent += HandleQuitGame;
			}
			
			// The block below wires collaborators by assigning public fields directly. Each
			// controller receives the same single instances injected here, so they all share state
			// such as the coins display.
			levelSelectViewController.levelInfoViewController = levelInfoViewController;
			levelSelectViewController.buyCurrencyViewController = buyCurrencyViewController;
			levelSelectViewController.refillLivesViewController = refillLivesViewController;
			levelSelectViewController.inventoryController = inventoryController;
			
			levelInfoViewController.inventoryController = inventoryController;
			levelInfoViewController.levelSelectViewController = levelSelectViewController;
			
			itemPurchasePopupViewController.inventoryController = inventoryController;
			itemPurchasePopupViewController.levelInfoViewController = levelInfoViewController;
			
			levelInfoViewController.itemPurchasePopupViewController = itemPurchasePopupViewController; //ew
			
			levelInfoViewController.menuController = menuController;
			levelInfoViewController.loadingViewController = loadingViewController;
			
			//want to subscribe to an event instead of taking action directly, has the added bonus of being one-way
			levelSelectViewController.OnHandleMazeButtonClickedEvent += levelInfoViewController.SetViewMazeDetails;
			
			itemPurchasePopupViewController.buyCurrencyViewController = buyCurrencyViewController;
			// The buy-currency and item-purchase controllers now hold references to each other.
			// These are plain field assignments, so neither one needs the other at construction.
			buyCurrencyViewController.itemPurchasePopupViewController = itemPurchasePopupViewController; //this was circular
			buyCurrencyViewController.inventoryController = inventoryController;
			
			levelSelectViewController.messagesViewController = messagesViewController;
			
			levelSelectViewController.loginViewController = loginViewController;
			
			sideMenuViewController.settingsViewController = settingsViewController;
			
			//coins, there's an uppy downy couple-times-per-level call happening, peppered in various controllers
			buyCurrencyViewController.coinsViewController = coinsViewController;
			levelInfoViewController.coinsViewController = coinsViewController;
			// levelInfoViewController already received this inventoryController above; assigning
			// it again keeps the same instance.
			levelInfoViewController.inventoryController = inventoryController;//this loaded out of ORDER, since inventory depends on not crapping outtz
			levelInfoViewController.buyCurrencyViewController = buyCurrencyViewController;
			levelInfoViewController.refillLivesViewController = refillLivesViewController;
			messagesViewController.coinsViewController = coinsViewController;
			refillLivesViewController.coinsViewController = coinsViewController;
			itemPurchasePopupViewController.coinsViewController = coinsViewController;
			headsUpDisplayViewController.coinsViewController = coinsViewController;
			headsUpDisplayViewController.sideMenuViewController = sideMenuViewController;
			headsUpDisplayViewController.pauseViewController = pauseViewController;
			
			gameOverRetryViewController.coinsViewController = coinsViewController;
			gameOverRetryViewController.sideMenuViewController = sideMenuViewController;
			
			gameOverWinViewController.coinsViewController = coinsViewController;
			gameOverWinViewController.sideMenuViewController = sideMenuViewController;
			gameOverWinViewController.levelInfoViewController = levelInfoViewController;
			
			gameOverOutOfTimeViewController.coinsViewController = coinsViewController;
			gameOverOutOfTimeViewController.sideMenuViewController = sideMenuViewController;
			
			gameOverOutOfLivesViewController.coinsViewController = coinsViewController;
			gameOverOutOfLivesViewController.sideMenuViewController = sideMenuViewController;
			
			settingsViewController.coinsViewController = coinsViewController;
			
			sideMenuViewController.gameManager = gameManager;
			sideMenuViewController.pauseViewController = pauseViewController;
			
			pauseViewController.sideMenuViewController = sideMenuViewController;
			
			itemPurchasePopupViewController.gameManager = gameManager;
			itemPurchasePopupViewController.mazeController = mazeController;
			
			buyCurrencyViewController.gameManager = gameManager;
			
			pauseViewController.loadingViewController = loadingViewController;
			gameOverOutOfLivesViewController.loadingViewController = loadingViewController;
			gameOverRetryViewController.loadingViewController = loadingViewController;
			gameOverRetryViewController.levelInfoViewController = levelInfoViewController;
			gameOverWinViewController.loadingViewController = loadingViewController;
			
			buyCurrencyViewController.sideMenuViewController = sideMenuViewController;
			refillLivesViewController.sideMenuViewController = sideMenuViewController;
			levelInfoViewController.sideMenuViewController = sideMenuViewController;
			settingsViewController.sideMenuViewController = sideMenuViewController;
			
			// The result screens pushed by the game-over handlers below receive the existing
			// game-over controllers and the coins view as collaborators.
			congratulationsViewController.gameOverWinViewController = gameOverWinViewController;
			
			congratulationsViewController.coinsViewController = coinsViewController;
			
			failureViewController.gameOverOutOfTimeViewController = gameOverOutOfTimeViewController;
			failureViewController.coinsViewController = coinsViewController;
			failureViewController.mazeController = mazeController;
			failureViewController.gameOverRetryViewController = gameOverRetryViewController;
			quitterViewController.sceneController = sceneController;
			quitterViewController.gameManager = gameManager;
			quitterViewController.coinsViewController = coinsViewController;
			
			sideMenuViewController.mazeController = mazeController;
			sideMenuViewController.loginViewController = loginViewController;
			sideMenuViewController.loadingViewController = loadingViewController;
			
			comicViewController.gameManager = gameManager;
			comicViewController.sceneController = sceneController;
			comicViewController.loadingViewController = loadingViewController;
			comicViewController.sideMenuViewController = sideMenuViewController;
			comicViewController.coinsViewController = coinsViewController;
			levelInfoViewController.comicViewController = comicViewController;
			
			itemPurchasePopupViewController.sideMenuViewController = sideMenuViewController;
			refillLivesViewController.buyCurrencyViewController = buyCurrencyViewController;
			
			//wire up the nav controllers
			Init (loadingViewController, loadingView);
			Init (buyCurrencyViewController, buyCurrencyView);
			Init (loginViewController, loginView);
			Init (levelSelectViewController, levelSelectView);
			Init (sideMenuViewController, sideMenuView);
			Init (levelInfoViewController, levelInfoView);
			Init (itemPurchasePopupViewController, itemPurchasePopupView);
			Init (refillLivesViewController, refillLivesView);
			Init (splashViewController, splashView);
			Init (messagesViewController, messagesView);
			Init (settingsViewController, settingsView);
			Init (coinsViewController, coinsView);
			
			Init (headsUpDisplayViewController, headsUpDisplayView);
			Init (pauseViewController, pauseView);
			Init (gameOverWinViewController, gameOverWinView);
			Init (gameOverOutOfLivesViewController, gameOverOutOfLivesView);
			Init (gameOverOutOfTimeViewController, gameOverOutOfTimeView);
			Init (gameOverRetryViewController, gameOverRetryView);
			
			Init (congratulationsViewController, congratulationsView);
			Init (failureViewController, failureView);
			Init (quitterViewController, quitterView);
			Init (comicViewController, comicView);
			
			// The first screen depends on the scene name. The menu scene shows the loading view at
			// once and activates the splash controller. The maze scene stops play, leaves only the
			// HUD on the stack and shows loading. Any other scene gets neither.
			if(Application.loadedLevelName == "01 - Menu") {
				//initial screen
				loadingView.GetComponent<LoadingView>().ShowLoadingNow();
				splashViewController.ActivateController();
			
			}
			else if(Application.loadedLevelName == "02 - Maze") {
				gameManager.SetIsPlayingGame(false);
				SetViewStack(new MinotiaView[]{headsUpDisplayView});
				loadingView.GetComponent<LoadingView>().ShowLoadingNow();
			}
			
			FindAllButtonsAndJuiceThem();
		}
		
		#endregion
		
		#region Maze and game logic

		/// <summary>
		/// Follows the same sequence as the maze navigation controller's StartGame: pass the maze
		/// info to the loading controller, hold play off, wait 0.1 seconds, pop one view, then
		/// allow play.
		/// </summary>
		public IEnumerator StartGame(){
			loadingViewController.SetMazeInfo(mazeController.GetMazeInfo());
			gameManager.SetIsPlayingGame(false);
			yield return new WaitForSeconds(0.1f);
			//need a little time for loading screen to show. go to game, unpause game.
			PopView();
			gameManager.SetIsPlayingGame(true);
		}
		
		/// <summary>
		/// Being static, this can be called without an instance. The alert's single OK button runs
		/// actionOnOK, and the error text, empty by default, is written only to the error log, not
		/// shown to the player.
		/// </summary>
		public static void ReportLostConnectionToFB(Action actionOnOK=null, string error="") {
			DalvizoAlertView.Instance.ShowSingleButtonAlert(
				"Error connecting to Facebook", 
				"Unable to log in to Facebook, check your network connection and try again.",
				actionOnOK,
				"OK");
			Debug.LogError("facebook error: " + error);
		}
		
		/// <summary>
		/// Unlike the maze scene's controller, this one pushes the same failure view for both
		/// losing outcomes below; only a win reaches the congratulations view.
		/// </summary>
		public void HandleGameOverWin() {
			congratulationsView.PushView();
		}
		
		public void HandleGameOverOutOfLives() {
			failureView.PushView();
		}
		
		public void HandleGameOverOutOfTime() {
			failureView.PushView();
		}
		
		#endregion
		
		#region Button effects
		
		//NGUI was having problems with placing it as an attribute on the buttons, anyway this is kinda cleaner, tbh
		private void FindAllButtonsAndJuiceThem()
		{
		  // Besides the click sound, every button found gets a UIBuoyancy component. Because
		  // FindObjectsOfTypeAll includes inactive objects, hidden buttons are covered too, and a
		  // second call would add a second handler and a second component.
		  List<UIButton> buttonsInScene = this.GetAllObjectsOfTypeInScene<UIButton>();
		  foreach (UIButton button in buttonsInScene)
			{
			  button.onClick.Add(new EventDelegate(PlayClickSound));
			  button.gameObject.AddComponent<UIBuoyancy>();
			}
		}
		
		public List<T> GetAllObjectsOfTypeInScene<T>() where T:Component
		{
		  List<T> objectsInScene = new List<T>();
		  foreach (T component in Resources.FindObjectsOfTypeAll<T>())
			{
			  // Only components whose hide flags equal exactly NotEditable or HideAndDontSave are
			  // dropped.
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
		
		#endregion

		#region Quit Game
		
		/// <summary>
		/// Reached through the maze controller's quit event, which Start subscribes.
		/// </summary>
		public void HandleQuitGame() {
			quitterView.PushView();
		}

		#endregion	
		
		#region Pause+Settings
		
		public void OnApplicationPause(bool pause) {
			if(pause) {
				// The pause time is written as text with DateTime.ToString and saved at once, so
				// it can be read back on resume.
				PlayerPrefs.SetString("APPLICATION_PAUSED", System.DateTime.Now.ToString());
				PlayerPrefs.Save();
			}
			else {
				// With no saved time, or one that cannot be read, the default is now, so the gap
				// is zero and no reload happens.
				System.DateTime lastPause;
				if (!System.DateTime.TryParse(PlayerPrefs.GetString("APPLICATION_PAUSED", System.DateTime.Now.ToString()), out lastPause)) lastPause = System.DateTime.Now;
				
				//reload the game (gets songs going, etc.) if its been more than 6 hours
				if((int)(System.DateTime.Now - lastPause).TotalHours >= 6) {
					sceneController.LoadSceneStandard("00 - Init");
				}
			}
		}
		
		#endregion
		
		#region Coins
		
		public void HandleGameStateChange(GameState.GameLocation fromLocation, GameState.GameLocation toLocation) {
			// TITLE_SCREEN, LEVEL_MAP and GAME all activate the side menu, but only LEVEL_MAP and
			// GAME also activate the coins view. This handler never deactivates either view, and
			// other locations do nothing.
			switch (toLocation) {
				case GameState.GameLocation.TITLE_SCREEN:
				case GameState.GameLocation.LEVEL_MAP:
				case GameState.GameLocation.GAME:
					
					if(toLocation != GameState.GameLocation.TITLE_SCREEN) {
						this.coinsView.gameObject.SetActiveSelf(true);
					}
					this.sideMenuView.gameObject.SetActiveSelf(true);
					break;
					
				default:
					break;
			}
		}
		#endregion
	}
}
