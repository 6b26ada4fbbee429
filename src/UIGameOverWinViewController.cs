/*
 * Connects the win view to the game. Initialize casts the given view, subscribes to its close and
 * next buttons, and passes in the maze controller. Close is passed on to OnCloseButtonPushedEvent.
 * Next quits the current game, stores the next maze as the level to load, cleans the pool and
 * reloads the maze scene directly.
 */
using UnityEngine;
using Minotia.Controller;
using Minotia.View;
using Zenject;
using Dalvizo;

public class UIGameOverWinViewController : MinotiaViewController {
    [Inject]
    public IMazeController mazeController;

    [Inject]
    public SceneController sceneController;

    [Inject]
    public IGameManager gameManager;

    private UIGameOverWinView mView;

	// Constructor
	public UIGameOverWinViewController () {
	}

	public event BasicDelegate OnCloseButtonPushedEvent;
	public event BasicDelegate OnNextButtonPushedEvent;

	// ============================== VIEW CONTROLLER FUNCTIONS ==================================== //
	
	public override MinotiaView view {
		get {
			return mView;
		}
	}

	public override void ActivateController() {
		mView.PushView ();
	}

	public override MinotiaViewController Initialize(MinotiaView _view) {
		// Casting with as gives null for any view that is not a UIGameOverWinView, and the next
		// line would then throw.
		mView = _view as UIGameOverWinView;
		mView.CloseButtonPressedEvent += HandleCloseButtonPressedEvent;
		mView.NextButtonPressedEvent += HandleNextButtonPressedEvent;
		mView.mazeController = mazeController;
		return this;
	}

	public void HandleCloseButtonPressedEvent() {
		OnCloseButtonPushedEvent ();
	}

	public void HandleNextButtonPressedEvent() {
		// The current game is quit first, then the next maze is read from the current maze data
		// and handed to GameState before the scene load.
		gameManager.QuitGame();
		MazeData nextLevel = mazeController.GetMazeData().nextMaze;
		GameState.SetLevelToLoad(nextLevel.name, nextLevel.levelId);
		Minotia.Pool.Pool.Cleanup();
		sceneController.LogActivity(true);
		Debug.LogWarning("error in unity re async, doing normal load");
		sceneController.LoadSceneStandard("02 - Maze");
		Debug.Log("scene controller02 - Maze");
	}
}
