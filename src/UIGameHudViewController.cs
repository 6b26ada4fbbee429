/*
 * Drives the in-game HUD. Initialize passes the view's button events to the maze and inventory
 * controllers and subscribes to the static joystick events. Tick runs each frame through Zenject's
 * ITickable: it eases the HUD alpha toward a target and refreshes the stats. Moving the stick sets
 * the target to 0.375, and lifting or centring it restores 1. Tick does nothing until Initialize
 * has set the view.
 */
using UnityEngine;
using Minotia.Controller;
using Minotia.View;
using Dalvizo;
using Zenject;

public class UIGameHudViewController : MinotiaViewController, ITickable
{
	[Inject]
	public IMazeController	mazeController;
	[Inject]
	public IInventoryController inventoryController;
	
	// -----------------

	private const float RELEASED_ALPHA_VALUE = 1f;
	private const float HELD_ALPHA_VALUE = 0.375f;

	// -----------------

	private UIGameHudView 			mView;

	/// <summary>
	/// Starts at 0, so the HUD fades in from transparent.
	/// </summary>
	private float alpha;
	private float targetAlpha = RELEASED_ALPHA_VALUE;
	
	// -----------------
	
	public event BasicDelegate 				OnPauseButtonPushedEvent;
	public override MinotiaView				view												{ get{return mView;} }
	
	// -----------------
	
	public override void ActivateController()
	{
		mView.PushView();
	}
	
	// -----------------
	
	private void OnDisable()
	{
		// The joystick events are static, so they must be unsubscribed here. Only Initialize
		// subscribes them again.
		CNAbstractController.ControllerMovedEvent -= HandleControllerMovedEvent;
		CNAbstractController.FingerLiftedEvent -= HandleFingerLiftedEvent;
	}
	
	// -----------------
	
	public override MinotiaViewController Initialize(MinotiaView _view)
	{
		this.mView = _view as UIGameHudView;

		this.mView.PauseButtonPushedEvent += HandlePauseButtonPushedEvent;
		this.mView.KronosBlessingButtonPushedEvent += HandleKronosBlessingButtonPushedEvent;
		this.mView.AthenasWayButtonPushedEvent +=  HandleAthenasWayButtonPushedEvent;
		this.mView.ItemOneButtonPushedEvent += HandleItemOneButtonPushedEvent;
		this.mView.ItemTwoButtonPushedEvent += HandleItemTwoButtonPushedEvent;
		this.mView.ItemThreeButtonPushedEvent += HandleItemThreeButtonPushedEvent;
		CNAbstractController.ControllerMovedEvent += HandleControllerMovedEvent;
		CNAbstractController.FingerLiftedEvent += HandleFingerLiftedEvent;

		this.mView.mazeController = this.mazeController;
		this.mView.inventoryController = this.inventoryController;

		mazeController.OnCoinCollectedEvent += this.mView.PulseCoinIcon;
		mazeController.OnArtefactCollectedEvent += this.mView.PulseGoalIcon;
		
		return this;
	}

	void HandleFingerLiftedEvent(CNAbstractController obj)
	{
		targetAlpha = RELEASED_ALPHA_VALUE;
	}
	
	void HandleControllerMovedEvent(Vector3 arg1, CNAbstractController arg2)
	{
		// A zero x and y is treated the same as lifting the finger.
		if (arg1.x==0 && arg1.y==0)
			HandleFingerLiftedEvent(null);
		else
			targetAlpha = HELD_ALPHA_VALUE;
	}

	// -----------------
	
	public void HandlePauseButtonPushedEvent()
	{
		OnPauseButtonPushedEvent();
	}

	public void HandleKronosBlessingButtonPushedEvent()
	{
		// With a blessing in stock it is used. Otherwise one is bought but not used in the same
		// press.
		if(inventoryController.GetKronosBlessingCount() > 0)
		{
			mazeController.UseItemKronosBlessing();
		}
		else
		{
			Debug.LogError("SHOW THE BUY KRONOS BLESSING POPUP HERE!");

			inventoryController.PurchaseItem(inventoryController.GetKronosBlessingData(), 1);
		}
	}

	public void HandleAthenasWayButtonPushedEvent()
	{
		// This follows the same rule as the Kronos blessing: use one if owned, otherwise buy one.
		if(inventoryController.GetAthenasWayCount() > 0)
		{
			mazeController.UseItemAthenasWay();
		}
		else
		{
			Debug.LogError("SHOW THE BUY AthenasWay POPUP HERE!");

			inventoryController.PurchaseItem(inventoryController.GetAthenasWayData(), 1);
		}
	}

	public void HandleItemOneButtonPushedEvent()
	{
		mazeController.UseItemOne(false);
	}

	public void HandleItemTwoButtonPushedEvent()
	{
		mazeController.UseItemTwo(false);
	}

	public void HandleItemThreeButtonPushedEvent()
	{
		mazeController.UseItemThree(false);
	}
	
  // -------------- Lerping math

  // -----------------

	public void Tick()
	{
		if(!mView) return;

		// The step fraction is 4 × deltaTime. At 60 fps it is about 0.067, so moving from 1 toward
		// 0.375 first gives about 0.958.
		alpha = Mathf.Lerp(alpha, targetAlpha, 4 * Time.deltaTime);
		mView.SetAlpha(alpha);
	
		// The controller references are copied to the view every tick, before UpdateStats reads
		// them.
		mView.mazeController = this.mazeController;
		mView.inventoryController = this.inventoryController;

		mView.UpdateStats();
	}
}
