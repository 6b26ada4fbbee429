/*
 * Shows the in-game HUD and raises button events for its controller. UpdateStats reads the maze
 * and inventory controllers to fill the timer bar and label, position the three star threshold
 * markers, and show or hide each star and the warning flash. It also sets the goal icon and key
 * count for the level goal, shows the items brought into the level, and displays the Athenas Way
 * and Kronos Blessing counts. The button handlers only raise events. Two tweens can be restarted
 * to pulse the coin and goal icons.
 */
using UnityEngine;
using Minotia.View;
using Synapse.Compatibility.v1;
using Dalvizo;
using Zenject;

public class UIGameHudView : MinotiaView {
    /// <summary>
    /// Public and not injected, so whoever owns this view has to assign both controllers before
    /// UpdateStats runs.
    /// </summary>
    public IMazeController mazeController;

    public IInventoryController inventoryController;

	// Private UI elements
	private TweenAlpha __tweenAlpha;
	
	// View Controller events
	public event BasicDelegate PauseButtonPushedEvent;
	
	public event BasicDelegate KronosBlessingButtonPushedEvent;
	
	public event BasicDelegate AthenasWayButtonPushedEvent;
	
	public event BasicDelegate ItemOneButtonPushedEvent;
	
	public event BasicDelegate ItemTwoButtonPushedEvent;
	
	public event BasicDelegate ItemThreeButtonPushedEvent;

    [SerializeField]
    private UIProgressBar timerBar;

    [SerializeField]
    private UILabel timerLabel;

    [SerializeField]
    private UILabel coinsLabel;

    [SerializeField]
    private UILabel keysLabel;

    [SerializeField]
    private TweenColor sliderColorTween;

    [SerializeField]
    private UIWidget sectionContainer;

    [SerializeField]
    private UIWidget section1;

    [SerializeField]
    private UIWidget star1;

    [SerializeField]
    private UIWidget section2;

    [SerializeField]
    private UIWidget star2;

    [SerializeField]
    private UIWidget section3;

    [SerializeField]
    private UIWidget star3;

    [SerializeField]
    private UITexture gameTypeIcon;

    [SerializeField]
    private Texture goalStaticArtefacts;

    [SerializeField]
    private Texture goalTeleportingArtefact;

    [SerializeField]
    private Texture goalExitInTime;

    [SerializeField]
    private UITexture timerWarningFlash;
    
    [SerializeField]
    private UIGrid itemButtonGrid;
    
    [SerializeField]
    private UIWidget itemOneWidget;

    [SerializeField]
    private UIWidget itemTwoWidget;

    [SerializeField]
    private UIWidget itemThreeWidget;

    [SerializeField]
    private UISprite itemOneTexture;

    [SerializeField]
    private UISprite itemTwoTexture;

    [SerializeField]
    private UISprite itemThreeTexture;

    [SerializeField]
    private UITexture athenasWayValueTexture;

    [SerializeField]
    private UILabel athenasWayValueLabel;

    [SerializeField]
    private UITexture kronosBlessingValueTexture;

    [SerializeField]
    private UILabel kronosBlessingValueLabel;

    [SerializeField]
    private TweenScale coinTween;

    [SerializeField]
    private TweenScale goalTween;
	
	// Constructor
	public UIGameHudView () {

	}
	
	// ============= GETTERS ============== //
	
	// Cache and return Alpha Tween component
	private TweenAlpha tweenAlpha {
		// Looks up the TweenAlpha once and caches it for later calls.
		get {
			if(__tweenAlpha == null)
				__tweenAlpha = base.GetComponent<TweenAlpha>();
			return __tweenAlpha;
		}
	}

	// ============================== VIEW CONTROLLER FUNCTIONS ==================================== //
	
	public void UpdateStats() {
        // The bar shows the fraction of target time used, clamped to 0–1. For example, 30 of 120
        // seconds gives 0.25, and 150 of 120 gives 1.
        timerBar.value = Mathf.Clamp01(mazeController.GetCurrentTime() / mazeController.GetTargetTime());

        timerLabel.text = mazeController.GetFormattedTime(false);
        coinsLabel.text = inventoryController.GetCoins().ToString();

        // Each marker sits at its threshold fraction of the container width. A width of 400 and a
        // threshold of 0.25 put it at x = 100.
        section1.transform.localPosition = new Vector3(sectionContainer.width * mazeController.GetStarThresholdPercentage(0), 0, 0);
        section2.transform.localPosition = new Vector3(sectionContainer.width * mazeController.GetStarThresholdPercentage(1), 0, 0);
        section3.transform.localPosition = new Vector3(sectionContainer.width * mazeController.GetStarThresholdPercentage(2), 0, 0);

        // A star is hidden once the bar passes its threshold. With thresholds 0.5, 0.75 and 1.0
        // and a bar at 0.6, star1 is hidden and the other two stay visible.
        if(timerBar.value > mazeController.GetStarThresholdPercentage(0)) {
            star1.alpha = 0;
        } else {
            star1.alpha = 1;
        }

        // The warning flash follows the second threshold. It is switched on only when inactive and
        // off only when active, which avoids repeated SetActive calls each frame.
        if(timerBar.value > mazeController.GetStarThresholdPercentage(1)) {
            star2.alpha = 0;
            if(!timerWarningFlash.gameObject.activeSelf) {
                timerWarningFlash.gameObject.SetActive(true);
            }
        } else {
            star2.alpha = 1;
            if(timerWarningFlash.gameObject.activeSelf) {
                timerWarningFlash.gameObject.SetActive(false);
            }
        }

        if(timerBar.value > mazeController.GetStarThresholdPercentage(2)) {
            star3.alpha = 0;
        } else {
            star3.alpha = 1;
        }

        // Both artefact goals show "collected/total", built from GetCollectedKeyCount and
        // GetArtefactsCount, for example 2/5. The exit-in-time goal and any other goal show no
        // count.
        if(mazeController.GetMazeData().levelGoal == MazeData.LevelGoal.FindAllKeys) {
            keysLabel.text = mazeController.GetCollectedKeyCount().ToString() + "/" + mazeController.GetArtefactsCount().ToString();

            gameTypeIcon.mainTexture  = goalStaticArtefacts;
        } else if (mazeController.GetMazeData().levelGoal == MazeData.LevelGoal.FindTeleportingArtefact) {
            keysLabel.text = mazeController.GetCollectedKeyCount().ToString() + "/" + mazeController.GetArtefactsCount().ToString();

            gameTypeIcon.mainTexture = goalTeleportingArtefact;
        } else if(mazeController.GetMazeData().levelGoal == MazeData.LevelGoal.FindExitInTime) {
            keysLabel.text = string.Empty;

            gameTypeIcon.mainTexture = goalExitInTime;
        } else {
            keysLabel.text = string.Empty;
            gameTypeIcon.mainTexture = goalStaticArtefacts;
        }


        // Each item slot is shown only if that item was brought into the level.
        itemOneWidget.gameObject.SetActive(mazeController.DidBringItemOne());
        itemTwoWidget.gameObject.SetActive(mazeController.DidBringItemTwo());
        itemThreeWidget.gameObject.SetActive(mazeController.DidBringItemThree());

        // Repositions the grid after the SetActive calls, so the layout uses the updated active
        // states.
        itemButtonGrid.Reposition();


		// The icon names are set for all three slots, including hidden ones.
		itemOneTexture.spriteName = mazeController.GetItemOne().icon;
		itemTwoTexture.spriteName = mazeController.GetItemTwo().icon;
		itemThreeTexture.spriteName = mazeController.GetItemThree().icon;


        // With one or more charges the label reads "x" plus the count, for example "x3", and the
        // texture is hidden. At zero the texture shows and the label is empty.
        if(inventoryController.GetAthenasWayCount() > 0) {
            if(athenasWayValueTexture.gameObject.activeSelf) {
                athenasWayValueTexture.gameObject.SetActive(false);
            }
            athenasWayValueLabel.text = "x" + inventoryController.GetAthenasWayCount().ToString();
        } else {
            if(!athenasWayValueTexture.gameObject.activeSelf) {
                athenasWayValueTexture.gameObject.SetActive(true);
            }
            athenasWayValueLabel.text = string.Empty;
        }

        // Same rule as Athenas Way, applied to the Kronos Blessing count.
        if(inventoryController.GetKronosBlessingCount() > 0) {
            if(kronosBlessingValueTexture.gameObject.activeSelf) {
                kronosBlessingValueTexture.gameObject.SetActive(false);
            }
            kronosBlessingValueLabel.text = "x" + inventoryController.GetKronosBlessingCount().ToString();
        } else {
            if(!kronosBlessingValueTexture.gameObject.activeSelf) {
                kronosBlessingValueTexture.gameObject.SetActive(true);
            }
            kronosBlessingValueLabel.text = string.Empty;
        }
    }

    public void HandlePauseButtonPushed() {
        PauseButtonPushedEvent();
    }

    public void HandleKronosBlessingButtonPushed() {
        KronosBlessingButtonPushedEvent();
    }

    public void HandleAthenasWayButtonPushed() {
        AthenasWayButtonPushedEvent();
    }

    public void HandleItemOneButtonPushed() {
        ItemOneButtonPushedEvent();
    }

    public void HandleItemTwoButtonPushed() {
        ItemTwoButtonPushedEvent();
    }

    public void HandleItemThreeButtonPushed() {
        ItemThreeButtonPushedEvent();
    }

    /* ANIMATION */
	public override void didAppear () {
        // Both appear and disappear leave the back button allowed while this view is shown.
        base.didAppear();
		uiController.allowBackButton = true;
	}
	
	
	public override void willDisappear () {
        base.willDisappear();
		uiController.allowBackButton = true;
	}


    public void SetAlpha(float alpha) {
        // Sets the tween's value directly without playing it, so the alpha changes at once.
        tweenAlpha.value = alpha;
    }

    public void PulseCoinIcon() {
        // Resetting first restarts the pulse from the beginning, even if one is still playing.
        coinTween.ResetToBeginning();
        coinTween.PlayForward();
    }

    public void PulseGoalIcon() {
        goalTween.ResetToBeginning();
        goalTween.PlayForward();
    }
}
