/*
 * Side menu view that turns its info, more, music and effects button presses into events for
 * listeners, each needing a subscriber, and allows the back button while shown and when it leaves.
 */
using UnityEngine;
using Minotia.View;
using Minotia.Loaders;
using Dalvizo;
using Zenject;

public class UISideMenuView : MinotiaView {
    public event BasicDelegate InfoButtonPushedEvent;
    public event BasicDelegate MoreButtonPushedEvent;
    public event BasicDelegate MusicButtonPushedEvent;
    public event BasicDelegate EffectsButtonPushedEvent;
	
	public void HandleInfoButtonPushed() {
        InfoButtonPushedEvent();
    }

    public void HandleMoreButtonPushed() {
        MoreButtonPushedEvent();
    }

    public void HandleMusicButtonPushed() {
        MusicButtonPushedEvent();
    }

    public void HandleEffectsButtonPushed() {
        EffectsButtonPushedEvent();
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
