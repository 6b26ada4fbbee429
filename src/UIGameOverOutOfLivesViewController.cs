/*
 * Controls the out-of-lives popup. Initialize connects its close, refill and ask-friends buttons.
 * Close is forwarded through OnCloseButtonPushedEvent, refill buys five lives and pops the view,
 * and ask-friends sends a life request through the Facebook service.
 */
using UnityEngine;
using Minotia.View;
using Minotia.Controller;
using Dalvizo;
using Zenject;

public class UIGameOverOutOfLivesViewController: MinotiaViewController
{
	[Inject]
	public IMazeController mazeController;

	[Inject]
	public DalvizoFacebookService dalvizoFacebookService;

	[Inject]
	public IInventoryController inventoryController;

	//-----------------

	UIGameOverOutOfLivesView 						mView;

	//-----------------

	public event BasicDelegate						OnCloseButtonPushedEvent;
	public event BasicDelegate 						OnRefillLivesButtonPushedEvent;
	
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
		this.mView	=	_view as UIGameOverOutOfLivesView;
		
		this.mView.CloseButtonPressedEvent		+=	HandleCloseButtonPressedEvent;
		this.mView.RefillLivesButtonPressedEvent +=	HandleRefillLivesButtonPressedEvent;
		this.mView.AskFriendsButtonPressedEvent += HandleAskFriendsButtonPressedEvent;

		this.mView.inventoryController = this.inventoryController;
		
		return this;
	}
	
	// -----------------
	
	public void									HandleCloseButtonPressedEvent()
	{
		OnCloseButtonPushedEvent();
	}
	
	// -----------------
	
	public void									HandleRefillLivesButtonPressedEvent()
	{
		// NOTE: it still needs to refill since we return back to the maze
		inventoryController.PurchaseItem(inventoryController.GetLivesData(), 5);
		
		// The view is popped right after the purchase call, returning to the view beneath.
		view.PopView();
	}
	
	public void									HandleAskFriendsButtonPressedEvent()
	{
		dalvizoFacebookService.AskForLife(HandleFBAskFriendsResultReturned);
	}

	// -----------------
	
	private void								HandleFBAskFriendsResultReturned(FBResult result)
	{
		// The result text is only logged; it does not change lives or close the view.
		Debug.Log("Action complete: " + result.Text);
	}

}
