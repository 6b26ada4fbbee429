using UnityEngine;
using Minotia.View;
using Minotia.Controller;
using Dalvizo;
using Minotia;
using Minotia.Services;
using Zenject;
#if UNITY_EDITOR
using UnityEditor.SceneManagement;
#endif
using UnityEngine.Analytics;

public class UIGameOverOutOfTimeViewController: MinotiaViewController
{
	[Inject]
	public IMazeController mazeController;
	[Inject]
	public IInventoryController inventoryController;
	[Inject]
	public IGameManager gameManager;

	[Inject]
	public UIGameOverRetryViewController gameOverRetryViewController;

	[Inject]
	private AdsService adsService;

	//-----------------

	UIGameOverOutOfTimeView 							mView;

	//-----------------

	public event BasicDelegate							OnCloseButtonPushedEvent;
	public event BasicDelegate							OnPlayOnButtonPushedEvent;
	
	//-----------------
	
	public override MinotiaView							view										{ get{return mView;} }
	
	//-----------------
	
	public override void ActivateController()
	{
		this.mView.PushView();
	}
	
	//-----------------
	
	public override MinotiaViewController Initialize(MinotiaView _view)
	{
		this.mView	=	_view as UIGameOverOutOfTimeView;
		
		this.mView.CloseButtonPressedEvent			+=	HandleCloseButtonPressedEvent;
		this.mView.PlayOnButtonPressedEvent			+=	HandlePlayOnButtonPressedEvent;
		this.mView.ClickedTimeNoAds			+=	HandleClickedTimeNoAds;
		this.mView.ClickedTimeShowAd			+=	HandleClickedTimeShowAd;

		this.mView.mazeController					=	this.mazeController;
		this.mView.inventoryController				=	this.inventoryController;
		this.mView.gameManager						=	this.gameManager;
		
		return this;
	}

	private void HandleClickedTimeShowAd()
	{
		adsService.PlayAd(HandleOnAdCompleteEvent);
	}

	private void HandleOnAdCompleteEvent(AdsService.AdResult result)
	{
		if (result == AdsService.AdResult.Finished )
		{

			mazeController.AddTime(30.0f);
			gameManager.Restart();
			mView.PopView();
		}
		else
		{
			Debug.Log("Failed to watch entire ad!");
		}
	}
	
	private void HandleClickedTimeNoAds()
	{
		DalvizoAlertView.Instance.ShowSingleButtonAlert("Problem!", "Sorry, no ads to currently show.", OnCloseNoAdsAlert, "CONTINUE");
	}
	
	void OnCloseNoAdsAlert()
	{
		gameOverRetryViewController.view.PushView();
	}

	// -----------------
	
	public void									HandleCloseButtonPressedEvent()
	{
		// open retry dialog
		gameOverRetryViewController.view.PushView();
	}
	
	// -----------------
	
	public void									HandlePlayOnButtonPressedEvent()		//	Continue button pushed
	{
		// buy the click for coins
			if( inventoryController.GetCoins() >= inventoryController.GetKronosBlessingData().price )
			{
				inventoryController.PurchaseItem(inventoryController.GetKronosBlessingData(), 1);
				
				inventoryController.RemoveItem(inventoryController.GetKronosBlessingData(), 1);

				// Add a minute
				mazeController.AddTime(60.0f);
				gameManager.Restart();
				
				mView.PopView();
			}
			else
			{
				gameOverRetryViewController.view.PushView();
			}
	}
}
