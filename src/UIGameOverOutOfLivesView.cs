/*
 * Out-of-lives result view. Each frame it redraws the heart cooldown fill, the cooldown countdown
 * and the coin count from the inventory controller. Its three buttons only raise events, with no
 * null check, so subscribers must be attached before the buttons are used.
 */
using UnityEngine;
using Minotia.View;
using Synapse.Compatibility.v1;
using System;
using Zenject;

public class UIGameOverOutOfLivesView : MinotiaView {
	// View Controller events
	public event BasicDelegate CloseButtonPressedEvent;
	
	public event BasicDelegate RefillLivesButtonPressedEvent;
	
	public event BasicDelegate AskFriendsButtonPressedEvent;

    /// <summary>
    /// Public and not injected, so it must be assigned before the first Update.
    /// </summary>
    public Dalvizo.IInventoryController inventoryController;

    [SerializeField]
    private UILabel coinLabel;

    [SerializeField]
    private UILabel heartCooldownLabel;

    [SerializeField]
    private UITexture heartCooldownTexture;

	// Constructor
	public UIGameOverOutOfLivesView () {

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

    public void HandleCloseButtonPressed() {
        CloseButtonPressedEvent();
    }

    public void HandleRefillLivesButtonPressed() {
        RefillLivesButtonPressedEvent();
    }

    public void HandleAskFriendsButtonPressed() {
        AskFriendsButtonPressedEvent();
    }

    public void Start() {
    }

    public void Update() {
        heartCooldownTexture.fillAmount = inventoryController.GetHeartCooldownPercentage();

        // The cooldown value is read as minutes, and only the minute and second parts are shown.
        // For example, 2.5 gives "2:30". Whole hours are not part of the string.
        TimeSpan t = TimeSpan.FromMinutes(inventoryController.GetHeartCooldown());

        string answer = string.Format ("{0:D1}:{1:D2}",
                                       t.Minutes, 
                                       t.Seconds);

        heartCooldownLabel.text = answer;

        coinLabel.text = inventoryController.GetCoins().ToString();
    }
}
