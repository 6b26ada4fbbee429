/*
 * Passes the pause view's resume, retry and quit button events on to its own On... events, which
 * GameMenu subscribes to. Initialize must run before the buttons are used, because it is the step
 * that hooks the view.
 */
using UnityEngine;
using Minotia.Controller;
using Minotia.View;
using Zenject;

public class UIPauseViewController : MinotiaViewController {
    [Inject]
    public Dalvizo.IMazeController mazeController;
    private UIPauseView mView;

	// Constructor
	public UIPauseViewController () {
	}

	public event BasicDelegate OnResumeButtonPushedEvent;
	public event BasicDelegate OnRetryButtonPushedEvent;
	public event BasicDelegate OnQuitButtonPushedEvent;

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
		mView = _view as UIPauseView;
		mView.ResumeButtonPushedEvent += HandleResumeButtonPushedEvent;
		mView.RetryButtonPushedEvent += HandleRetryButtonPushedEvent;
		mView.QuitButtonPushedEvent += HandleQuitButtonPushedEvent;
		return this;
	}

	public void HandleResumeButtonPushedEvent() {
		// Raised without a null check, so GameMenu's subscription has to be in place before the
		// pause menu is used. The same holds for the retry and quit handlers below.
		OnResumeButtonPushedEvent ();
	}

	public void HandleRetryButtonPushedEvent() {
		OnRetryButtonPushedEvent ();
	}

	public void HandleQuitButtonPushedEvent() {
		OnQuitButtonPushedEvent ();
	}
}
