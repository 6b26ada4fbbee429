/*
 * Runs the in-game menu layer. Start wires the maze's three game-over events to their result
 * views, sets up each view controller with its view, and subscribes to the button events from the
 * HUD, pause and win controllers. The view stack starts with the HUD and the loading view. A
 * coroutine then pops the loading screen after a short delay and marks the game as playing. Pause
 * and resume push and pop the pause menu through the game manager's paused flag, while retry, quit
 * and next level clean up and load a scene. Every UIButton found at start also gets a click sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Minotia.View;
using Minotia.Controller;
using Synapse.Compatibility.v1;
using Minotia.Pool;
using Zenject;

namespace Dalvizo {
    public class GameMenu : MinotiaNavigationController {
        /// <summary>
        /// Fields marked Inject are filled by the Zenject container, and Start reads all of them,
        /// so each one must be bound in the scene's context.
        /// </summary>
        [Inject]
        private SceneController sceneController;

        [Inject]
        private IMazeController mazeController;

        [Inject]
        private IGameManager gameManager;

        [Inject]
        private IInventoryController inventoryController;

        [Inject]
        private UIGameHudViewController gameHudViewController;

        [Inject]
        private UIPauseViewController pauseViewController;

        [Inject]
        private UISideMenuViewController sideMenuViewController;

        [Inject]
        private UIGameOverWinViewController gameOverWinViewController;

        [Inject]
        private UIGameOverOutOfLivesViewController gameOverOutOfLivesViewController;

        [Inject]
        private UIGameOverOutOfTimeViewController gameOverOutOfTimeViewController;

        [Inject]
        private UIGameOverRetryViewController gameOverRetryViewController;

        [Inject]
        private LoadingViewController loadingViewController;

        /// <summary>
        /// Views are set in the inspector, and Start pairs each one with its injected controller
        /// through Init.
        /// </summary>
        public MinotiaView gameHudView;
        public MinotiaView pauseMenuView;
        public MinotiaView sideMenuView;
        public MinotiaView gameOverWinView;
        public MinotiaView gameOverOutOfLivesView;
        public MinotiaView gameOverOutOfTimeView;
        public MinotiaView gameOverRetryView;
        public LoadingView loadingView;

        private EasyJoystick joystick;

        public UISprite[] timerSprites;
        public UILabel artefactsLabel;
        public UILabel keysLabel;

        private bool choseTimerPanel;

        [SerializeField]
        private AudioEvent buttonClickSound;

        // Constructor
        public GameMenu() {
        }
	
        /// <summary>
        /// Reads the pause state straight from the game manager, so it agrees with the checks in
        /// the pause and resume handlers.
        /// </summary>
        public bool IsPaused() {
            return gameManager.IsPaused();
        }

        /* START */
        public void Start() {
            choseTimerPanel = false;
            joystick = FindObjectOfType<EasyJoystick>();

            // A maze game-over event goes straight to the matching result view and does not pass
            // through that view's controller.
            mazeController.OnGameOverWinEvent += HandleGameOverWin;
            mazeController.OnGameOverOutOfLivesEvent += HandleGameOverOutOfLives;
            mazeController.OnGameOverOutOfTimeEvent += HandleGameOverOutOfTime;

            // INITIALIZATION
            Init(loadingViewController, loadingView);

            // Each controller is set up with its view before its button events are subscribed.
            Init(gameHudViewController, gameHudView);
            gameHudViewController.OnPauseButtonPushedEvent += HandlePauseButtonPushed;

            Init(pauseViewController, pauseMenuView);
            pauseViewController.OnResumeButtonPushedEvent += HandleResumeButtonPushed;
            pauseViewController.OnRetryButtonPushedEvent += HandleRetryButtonPushed;
            pauseViewController.OnQuitButtonPushedEvent += HandleQuitButtonPushed;

            Init(sideMenuViewController, sideMenuView);

            Init(gameOverWinViewController, gameOverWinView);
            gameOverWinViewController.OnCloseButtonPushedEvent += HandleQuitButtonPushed;
            gameOverWinViewController.OnNextButtonPushedEvent += HandleNextLevel;

            Init(gameOverOutOfLivesViewController, gameOverOutOfLivesView);
            gameOverOutOfLivesViewController.OnCloseButtonPushedEvent += HandleQuitButtonPushed;

            Init(gameOverOutOfTimeViewController, gameOverOutOfTimeView);
            gameOverOutOfTimeViewController.OnCloseButtonPushedEvent += HandleQuitButtonPushed;

            Init(gameOverRetryViewController, gameOverRetryView);

            // SET ROOT
            SetViewStack(new MinotiaView[] { gameHudView, loadingView });

                // The stack has gameHudView first and loadingView second. StartGame pops one view
                // off that stack once its delay has passed.
                StartCoroutine(StartGame());

            //juice all the buttons
            FindAllButtonsAndJuiceThem();
        }

        /// <summary>
        /// Hands the maze info to the loading screen and keeps the game flagged as not playing for
        /// 0.1 seconds. It then pops the loading view off the stack and flags the game as playing.
        /// </summary>
        public IEnumerator StartGame() {
            loadingViewController.SetMazeInfo(mazeController.GetMazeInfo());

            // Cleared first so that playing-only logic, such as the alert view's auto-pause, stays
            // off while the loading screen is up.
            gameManager.SetIsPlayingGame(false);
            yield return new WaitForSeconds(0.1f);
            PopView();
            gameManager.SetIsPlayingGame(true);
        }

        public void HandlePauseButtonPushed() {

            // The guard keeps a second press from pushing the pause menu twice. Each push here is
            // matched by exactly one pop in HandleResumeButtonPushed.
            if(gameManager.IsPaused() == false) {
                gameManager.PauseGame();
                PushView(pauseMenuView);
            }
        }

        public void HandleResumeButtonPushed() {
            // Pops only when the game is actually paused, so a stray resume cannot pop the HUD off
            // the stack.
            if(gameManager.IsPaused()) {
                gameManager.ResumeGame();
                PopView();
            }
        }

        public void HandleRetryButtonPushed() {
            // Reloads the scene that is loaded now, by its name, so the same level restarts from
            // scratch.
            sceneController.LoadSceneStandard(Application.loadedLevelName);
        }

        /// <summary>
        /// Shared by the pause menu's quit button and the close buttons on the win, out-of-lives
        /// and out-of-time views.
        /// </summary>
        public void HandleQuitButtonPushed() {
            gameManager.QuitGame();
            // Cleans up the object pool before the scene changes.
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

        public void HandleNextLevel() {
            // The next level comes from the nextMaze field of the current maze's data. It is
            // stored in GameState before the maze scene is reloaded.
            MazeData nextLevel = mazeController.GetMazeData().nextMaze;
            GameState.SetLevelToLoad(nextLevel.name, nextLevel.levelId);
            Minotia.Pool.Pool.Cleanup();
            sceneController.LogActivity(true);
            Debug.LogWarning("error in unity re async, doing normal load");
            sceneController.LoadSceneStandard("02 - Maze");
            Debug.Log("scene controller02 - Maze");
        }

        #region GAME JUICE OPERATIONS
        void FindAllButtonsAndJuiceThem() {
            // Resources.FindObjectsOfTypeAll also returns inactive objects, so hidden buttons get
            // the click sound as well.
            List<UIButton> buttonsInScene = GetAllObjectsOfTypeInScene<UIButton>();
            //juice them into music playing baddies...
            foreach(UIButton thisbutton in buttonsInScene) {
                    Debug.Log(thisbutton.name + " has been equipped with the ability to make a click noise!");
                    // Adds to the button's existing onClick list, so the sound plays next to the
                    // button's own handlers.
                    thisbutton.onClick.Add(new EventDelegate(PlayClickSound));
            }
        }
        
        /// <summary>
        /// Gathers every loaded component of type T, then skips those whose hideFlags are exactly
        /// NotEditable or HideAndDontSave. An object with any other combination of flags is kept.
        /// </summary>
        public List<T> GetAllObjectsOfTypeInScene<T>() where T : Component {
            List<T> objectsInScene = new List<T>();
            
            foreach (T thisbject in Resources.FindObjectsOfTypeAll<T>()) {
                if (thisbject.hideFlags == HideFlags.NotEditable || thisbject.hideFlags == HideFlags.HideAndDontSave) {continue;}
                objectsInScene.Add(thisbject);
            }
            
            return objectsInScene;
        }
        
        /// <summary>
        /// Plays the serialized click sound on each button press.
        /// </summary>
        public void PlayClickSound() {
            buttonClickSound.PlaySfx();
        }
        #endregion

    }
}
