/*
 * Win screen for a finished maze. Before it appears it reads the star rating, score and formatted
 * time from mazeController and shows them, and its close and next buttons raise events. The back
 * button is allowed while it is shown and when it leaves.
 */
using UnityEngine;
using Minotia.View;
using Minotia.Loaders;
using Dalvizo;


public class UIGameOverWinView : MinotiaView {
    public IMazeController mazeController;
    [SerializeField]
    private UILabel timeLabel;
    [SerializeField]
    private UILabel scoreLabel;
    [SerializeField]
    private UIWidget star1;
    [SerializeField]
    private UIWidget star2;
    [SerializeField]
    private UIWidget star3;

    public event BasicDelegate CloseButtonPressedEvent;
    public event BasicDelegate NextButtonPressedEvent;

    public override void willAppear() {
        base.willAppear();

        // Stars fill from star3 backwards: rating 3 shows all three, 2 shows star2 and star3, 1
        // shows only star3, and any other value shows none.
        if (mazeController.GetStarRating() == 3) {
            star1.alpha = 1.0f;
            star2.alpha = 1.0f;
            star3.alpha = 1.0f;
        } else if (mazeController.GetStarRating() == 2) {
            star1.alpha = 0.0f;
            star2.alpha = 1.0f;
            star3.alpha = 1.0f;
        } else if (mazeController.GetStarRating() == 1) {
            star1.alpha = 0.0f;
            star2.alpha = 0.0f;
            star3.alpha = 1.0f;
        } else {
            star1.alpha = 0.0f;
            star2.alpha = 0.0f;
            star3.alpha = 0.0f;
        }

        scoreLabel.text = mazeController.GetScore().ToString();
        // mazeController must be assigned before the view appears; GetStarRating may be called up
        // to three times above.
        timeLabel.text = mazeController.GetFormattedTime(true);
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
        CloseButtonPressedEvent();
    }

    public void HandleNextButtonPressed() {
        NextButtonPressedEvent();
    }
}
