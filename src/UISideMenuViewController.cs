/*
 * Pairs with the side menu view. Initialize subscribes to its info, more, music and effects button
 * events, and the handlers for those events have empty bodies, so pressing the buttons changes
 * nothing here.
 */
using UnityEngine;
using Minotia.Controller;
using Minotia.View;

public class UISideMenuViewController : MinotiaViewController {
    private UISideMenuView mView;

	// Constructor
	public UISideMenuViewController () {
	}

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
		// A view that is not a UISideMenuView casts to null, and the subscriptions that follow
		// would then throw.
		mView = _view as UISideMenuView;
		mView.InfoButtonPushedEvent += HandleInfoButtonPushedEvent;
		mView.MoreButtonPushedEvent += HandleMoreButtonPushedEvent;
		mView.MusicButtonPushedEvent += HandleMusicButtonPushedEvent;
		mView.EffectsButtonPushedEvent += HandleEffectsButtonPushedEvent;
		return this;
	}

	public void HandleInfoButtonPushedEvent() {
		
	}

	public void HandleMoreButtonPushedEvent() {
		
	}

	public void HandleMusicButtonPushedEvent() {
		
	}

	public void HandleEffectsButtonPushedEvent() {
		
	}
}
