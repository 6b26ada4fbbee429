/*
 * Game-over view that offers a retry. Before it appears it writes the remaining lives into a
 * label, each frame it shows the coin count, and its close and retry buttons raise events for
 * listeners. The controller fields must be set before the view appears.
 */
using UnityEngine;
using Minotia.View;
using Minotia.Loaders;
using Dalvizo;
using Zenject;

public class UIGameOverRetryView : MinotiaView {
    public IInventoryController inventoryController;
    public IMazeController mazeController;
    public IGameManager gameManager;
    [SerializeField]
    private UILabel coinLabel;
    [SerializeField]
    private UILabel livesRemainingLabel;

    public event BasicDelegate CloseButtonPressedEvent;
    public event BasicDelegate RetryButtonPressedEvent;

    public override void willAppear() {
        base.willAppear();
        // Picks singular or plural wording, e.g. 1 gives YOU HAVE 1 LIFE LEFT! and 3 gives YOU
        // HAVE 3 LIVES LEFT!.
        this.SetLivesRemainingLabelText(inventoryController.GetLives() == 1 ? string.Format("YOU HAVE {0} LIFE LEFT!", inventoryController.GetLives()) : string.Format("YOU HAVE {0} LIVES LEFT!", inventoryController.GetLives()));
    }

    public override void didAppear() {
        base.didAppear();
        uiController.allowBackButton = true;
    }

    public override void willDisappear() {
        base.willDisappear();
        uiController.allowBackButton = true;
    }

    public void HandleCloseButtonPressed() {
        // The event is raised directly, so a listener must be subscribed before the button is
        // pressed.
        CloseButtonPressedEvent();
    }

    public void HandleRetryButtonPressed() {
        RetryButtonPressedEvent();
    }

    public void SetLivesRemainingLabelText(string text) {
        this.livesRemainingLabel.text = text;
    }

    public void Update() {
        coinLabel.text = inventoryController.GetCoins().ToString();
    }
}
