using Dalvizo;
using UnityEngine;
using Minotia.View;
using Minotia.Controller;
using Minotia;
using Zenject;
using Minotia.Services;
#if UNITY_EDITOR
using UnityEditor.SceneManagement;
#endif

public class UIGameOverRetryViewController: MinotiaViewController
{

	[Inject]
	public IMazeController mazeController;

	[Inject]
	public IInventoryController inventoryController;

	[Inject]
	public SceneController sceneController;

	[Inject]
	public IGameManager gameManager;

	[Inject]
	public UIGameOverOutOfLivesViewController gameOverOutOfLivesViewController;

	//-----------------

	UIGameOverRetryView 							mView;
	
	//-----------------
	
	public override MinotiaView						view										{ get{return mView;} }
	
	//-----------------
	
	public override void ActivateController()
	{
		mView.PushView();
	}
	
	//-----------------
	
	public override MinotiaViewController Initialize(MinotiaView _view)
	{
		this.mView							=	_view as UIGameOverRetryView;
		
		mView.CloseButtonPressedEvent		+=	HandleCloseButtonPressedEvent;
		mView.RetryButtonPressedEvent		+=	HandleRetryButtonPressedEvent;

		mView.mazeController				=	mazeController;
		mView.inventoryController			=	inventoryController;
		mView.gameManager					=	gameManager;
		
		return this;
	}
	
	// -----------------
	
	public void HandleCloseButtonPressedEvent()
	{
		gameManager.QuitGame();
		Minotia.Pool.Pool.Cleanup();
		Debug.LogWarning("error in unity re async, doing normal load");
		sceneController.LoadSceneStandard("01 - Menu");
	}
	
	// -----------------
	
	public void HandleRetryButtonPressedEvent()
	{
		if( inventoryController.GetLives() <= 0 )
		{
			gameOverOutOfLivesViewController.view.PushView();
		}
		else
		{
			gameManager.QuitGame();
			Minotia.Pool.Pool.Cleanup();
			Debug.LogWarning("error in unity re async, doing normal load");
			sceneController.LoadSceneStandard("02 - Maze");
		}
	}
	
}
