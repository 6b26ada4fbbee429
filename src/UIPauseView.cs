/*
 * Pause view whose resume, retry and quit buttons raise events. Quit first pops this view off the
 * controller and then notifies listeners. Each event needs a subscriber before its button is
 * pressed.
 */
using UnityEngine;
using Minotia.View;
using Minotia.Loaders;

public class UIPauseView : MinotiaView{
    public event BasicDelegate ResumeButtonPushedEvent;
    public event BasicDelegate RetryButtonPushedEvent;
    public event BasicDelegate QuitButtonPushedEvent;
	
	public void HandleResumeButtonPushed() {
		ResumeButtonPushedEvent();
    }

    public void HandleRetryButtonPushed() {
		RetryButtonPushedEvent();
    }

    public void HandleQuitButtonPushed() {
        uiController.PopView();
		QuitButtonPushedEvent();
    }

    public override void didAppear() {
		base.didAppear();
		uiController.allowBackButton = true;
    }
	
	public override void willDisappear() {
        base.willDisappear();
        uiController.allowBackButton = true;
    }
}
