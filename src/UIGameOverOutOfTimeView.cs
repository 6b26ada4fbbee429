/*
 * Out-of-time result view. On appearing it shows how many keys remain, and each frame it refreshes
 * the coin label. It also raises close, play-on and extra-time events. The extra-time button fires
 * one of two events depending on whether the injected ad service has an ad ready.
 */
using UnityEngine;
using Minotia.View;
using Zenject;
using Minotia.Services;

public class UIGameOverOutOfTimeView : MinotiaView {
	// View Controller events
	public event BasicDelegate CloseButtonPressedEvent;
	
	public event BasicDelegate PlayOnButtonPressedEvent;

    public event BasicDelegate ClickedTimeNoAds;
    public event BasicDelegate ClickedTimeShowAd;

    [SerializeField]
    private UILabel coinLabel;

    [SerializeField]
    private UILabel keysRemainingLabel;

    /// <summary>
    /// These controllers are public fields, not injected like adsService, so they have to be
    /// assigned before willAppear and Update use them.
    /// </summary>
    public Dalvizo.IInventoryController inventoryController;

    public Dalvizo.IMazeController mazeController;

    public IGameManager gameManager;

    [Inject]
    private AdsService adsService;

	// Constructor
	public UIGameOverOutOfTimeView () {

	}

    public override void willAppear() {
        base.willAppear();

        // Remaining keys are the key count minus the collected count. A value of exactly 1 gives
        // "ONLY 1 KEY LEFT!" and any other value uses the plural form, so 3 gives "ONLY 3 KEYS
        // LEFT!" and 0 gives "ONLY 0 KEYS LEFT!".
        SetKeysRemainingLabelText(mazeController.GetKeyCount() - mazeController.GetCollectedKeyCount() == 1 ? string.Format("ONLY {0} KEY LEFT!", (mazeController.GetKeyCount() - mazeController.GetCollectedKeyCount())) : string.Format("ONLY {0} KEYS LEFT!", (mazeController.GetKeyCount() - mazeController.GetCollectedKeyCount())));
    }


	// ============================== VIEW CONTROLLER FUNCTIONS ==================================== //
	
	public override void didAppear () {
        base.didAppear();
		uiController.allowBackButton = true;
	}
	
	
	public override void willDisappear () {
        base.willDisappear();
		uiController.allowBackButton = true;
	}

    /// <summary>
    /// Raised without a null check, unlike the two ad events below.
    /// </summary>
    public void HandleCloseButtonPressed() {
        CloseButtonPressedEvent();
    }

    public void HandlePlayOnButtonPressed() {
        PlayOnButtonPressedEvent();
    }

    public void SetKeysRemainingLabelText(string text) {
        keysRemainingLabel.text = text;
    }

    public void Update() {
        coinLabel.text = inventoryController.GetCoins().ToString();
    }

    public void HandleWatchVideoForExtraTime() {
        // With no ad available, the no-ads event fires instead. Each event is skipped if nothing
        // is subscribed.
        if(adsService.IsAdAvailable()) {
            if(ClickedTimeShowAd != null) ClickedTimeShowAd();
        } else {
            if(ClickedTimeNoAds != null) ClickedTimeNoAds();
        }
    }
}
