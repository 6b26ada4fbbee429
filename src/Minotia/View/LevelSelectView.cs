/*
 * Drives the level map screen. It copies the inventory's lives, heart timer and lottery cooldown
 * into widgets every frame, refreshes maze buttons and level nodes when the view appears, and
 * turns button clicks into events for an outside listener. The level node root drives layout: its
 * start event resizes the scroll content to span all nodes, and its finish event refreshes the
 * maze buttons. Per-frame work runs only while GameState names the level map as the current
 * location, which willAppear sets. With an active Facebook session, didAppear may show an invite
 * prompt, at most once per seven days, using a stamp kept in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using ModularTools;
using Dalvizo;
using System;
using Minotia.UI;
using Zenject;

namespace Minotia.View
{
    public class LevelSelectView : MinotiaView 
    {
        /// <summary>
        /// Each Handle...Clicked method below raises its event directly with no null check, so a
        /// listener must subscribe before the matching button can be pressed.
        /// </summary>
        public event BasicDelegate FacebookButtonClickedEvent;
        public event BasicDelegate LogoutButtonClickedEvent;
        public event BasicDelegate LoginButtonClickedEvent;
        public event BasicDelegate CoinButtonClickedEvent;
        public event BasicDelegate HeartButtonClickedEvent;
        public event BasicDelegate LotteryButtonClickedEvent;
        public event BasicDelegate ChatButtonClickedEvent;
        public event MazeDetailsDelegate OnMazeSelectEvent;
        public event BasicDelegate OnMaybeAskToRefillLivesEvent;

        [SerializeField] private UIButton FacebookButton;
        [SerializeField] private UIButton HeartButton;
        [SerializeField] private UIButton LotteryButton;
        [SerializeField] private UIButton ChatButton;
        [SerializeField] private UILabel CoinValueLabel;
        [SerializeField] private UILabel HeartValueLabel;
        [SerializeField] private UILabel HeartTimeLabel;
        [SerializeField] private UILabel LLabel;
        [SerializeField] private UISprite heartCooldownTexture;
        [SerializeField] private UIWidget heartAddTexture;
        [SerializeField] private UIButton heartButton;
        [SerializeField] private UISprite heartBackgroundTexture;
                                            /// <summary>
                                            /// Sprite names that Update swaps onto
                                            /// heartBackgroundTexture: the active one while lives
                                            /// are below the maximum, the inactive one once lives
                                            /// are full.
                                            /// </summary>
                                            string heartBackgroundActive = "Button_Action_Small";
                                            string heartBackgroundInactive = "Button_Disabled_Small";

        [SerializeField] private UIWidget lotteryWidget;
        [SerializeField] private UISprite lotteryCooldownTexture;
        private DateTime lotteryLastTime;

        [SerializeField] private UILabel notificationValueLabel;
        [SerializeField] private UIWidget notificationValueContainer;
        [SerializeField] private UIButton facebookLogoutButton;
        [SerializeField] private UIButton facebookAlertButton;
        [SerializeField] private UIButton facebookInviteButton;

        [Inject] public IMenuController menuController;
        public IInventoryController inventoryController;
        public DalvizoFacebookService dalvizoFacebookService;
        
        public UIMazeButton mazeButtonPrefab;
        public UIGrid mazeGrid;
        [SerializeField]
        private LevelNodeRoot levelNodeRoot;

        [SerializeField] private UIWidget scrollObject;
        public SpringPanel _springPanel;

        List<MazeDetailsVO> mazeDetails = new List<MazeDetailsVO>();

        /// <summary>
        /// Searches the children again whenever the field holds no panel, so the getter returns the
        /// first child SpringPanel or null.
        /// </summary>
        private SpringPanel springPanel 
        {
            get { 
                if (this._springPanel == null)
                {
                    this._springPanel = GetComponentInChildren<SpringPanel>();
                }
                return _springPanel; 
            }
            set { this._springPanel = value; }
        }

        /// <summary>
        /// Paired with OnDisable, so toggling the view never attaches the same handler twice.
        /// </summary>
        public void OnEnable()
        {
            springPanel = GetComponentInChildren<SpringPanel>();
            levelNodeRoot.OnStartEvent += ResizeScrollView;
            levelNodeRoot.OnFinishEvent += SetupMazeButtons;
        }

        public void OnDisable()
        {
            levelNodeRoot.OnStartEvent -= ResizeScrollView;
            levelNodeRoot.OnFinishEvent -= SetupMazeButtons;
        }

        /// <summary>
        /// Width is half the screen width plus the span from the first to the last node, truncated
        /// to an int. For example, a 1080 pixel screen and a span of 2000 give 540 + 2000 = 2540.
        /// </summary>
        public void ResizeScrollView()
        {
            scrollObject.width = (int)(Screen.width / 2 + levelNodeRoot.GetDistanceFromFirstToLast());
            
            // Without a panel the old height is kept.
            if (scrollObject.panel != null) {
                scrollObject.height = (int)scrollObject.panel.height;
            }
        }

        public void Update()
        {
            // Outside the level map nothing is polled, so the widgets keep their last values while
            // another screen is current.
            if (GameState.CurrentGameLocation != GameState.GameLocation.LEVEL_MAP) return;

            if (dalvizoFacebookService.IsLoggedIn)
            {
                ChatButton.gameObject.SetActive(true);
            }
            else
            {
                ChatButton.gameObject.SetActive(false);
            }
            
            heartCooldownTexture.fillAmount = inventoryController.GetHeartCooldownPercentage();

            // A zero fraction would draw an empty ring, so it is drawn full instead; the ring is
            // full both at zero and at one.
            if (heartCooldownTexture.fillAmount == 0f)
            {
                heartCooldownTexture.fillAmount = 1f;
            }
            
            // The cooldown is read as minutes and shown as minutes and two-digit seconds: 2.5
            // gives 2:30 and 0.1 gives 0:06.
            if (inventoryController.GetHeartCooldown() > 0f)
            {
                TimeSpan t = TimeSpan.FromMinutes(inventoryController.GetHeartCooldown());
                string answer = string.Format("{0:D1}:{1:D2}", t.Minutes, t.Seconds);
                HeartTimeLabel.text = answer;
            }
            else
            {
                HeartTimeLabel.text = "FULL";
            }

            lotteryCooldownTexture.fillAmount = inventoryController.GetLotteryCooldownPercentage();
            // The lottery widget is hidden once the cooldown reaches the constant and shown while
            // it is below.
            if (inventoryController.GetLotteryCooldown() >= InventoryController.LOTTERY_COOLDOWN_HRS)
            {
                lotteryWidget.alpha = 0;
            }
            else
            {
                lotteryWidget.alpha = 1;
            }

            // Zero lives leaves the count label blank instead of showing 0.
            SetHeartValueLabel(inventoryController.GetLives() > 0 ? inventoryController.GetLives().ToString() : string.Empty);

            // At or above the maximum, the heart button gets the inactive sprite, its add icon is
            // hidden and it stops taking clicks. Below it, the button is active, and the add icon
            // shows only at exactly zero lives.
            if (inventoryController.GetLives() >= InventoryController.MAX_LIVES)
            {
                heartBackgroundTexture.spriteName = heartBackgroundInactive;
                heartAddTexture.alpha = 0;
                heartButton.enabled = false;
            }
            else
            {
                heartBackgroundTexture.spriteName = heartBackgroundActive;

                if (inventoryController.GetLives() == 0)
                {
                    heartAddTexture.alpha = 1;
                }
                else
                {
                    heartAddTexture.alpha = 0;
                }

                heartButton.enabled = true;
            }
        }

        public override void willAppear()
        {
            base.willAppear();

            // Setting the location here is what lets Update start polling.
            GameState.CurrentGameLocation = GameState.GameLocation.LEVEL_MAP;

            UIMazeButton[] buttonList = GetComponentsInChildren<UIMazeButton>();
            foreach (UIMazeButton button in buttonList)
            {
                button.SetDetails();
            }
            SetHeartValueLabel(inventoryController.GetLives() > 0 ?
                inventoryController.GetLives().ToString() : string.Empty);

            levelNodeRoot.UpdateExistingNodes();

            if (dalvizoFacebookService.IsLoggedIn)
            {
                ChatButton.gameObject.SetActive(true);
            }
            else
            {
                ChatButton.gameObject.SetActive(false);
            }
        }

        public override void didAppear()
        {
            base.didAppear();
            // The back button stays allowed until willDisappear turns it off.
            uiController.allowBackButton = true;

            UIMazeButton[] buttonList = GetComponentsInChildren<UIMazeButton>();
            foreach (UIMazeButton button in buttonList)
            {
                button.SetDetails();
            }

            // Unlike willAppear, the count is written as is, so zero lives shows 0.
            SetHeartValueLabel(inventoryController.GetLives().ToString());

            if(dalvizoFacebookService != null)
            {
                if (dalvizoFacebookService.IsLoggedIn)
                {
                    // With no stamp yet, it is set to one day ago and no prompt is shown. The
                    // first prompt therefore comes six days after this visit, once seven days have
                    // passed since the stored time.
                    if (String.IsNullOrEmpty(PlayerPrefs.GetString("LAST_ASK_INVITE", string.Empty)))
                    {
                        PlayerPrefs.SetString("LAST_ASK_INVITE", DateTime.Now.AddDays(-1).ToString());
                    }
                    else
                    {
                        // The stamp is stored with DateTime.ToString and read back with the
                        // current culture's DateTime.TryParse. If the culture changes between the
                        // two, the stamp cannot be read and counts as long ago.
                        DateTime lastDate;
                        DateTime.TryParse(PlayerPrefs.GetString("LAST_ASK_INVITE", string.Empty), out lastDate);

                        DateTime lastPlusWeek = lastDate.AddDays(7);

                        // A stamp six days old does nothing. At seven or more, the stamp is
                        // renewed to now before the alert shows, so the next prompt waits another
                        // seven days. INVITE runs HandleFacebookButtonClicked.
                        if (DateTime.Now >= lastPlusWeek)
                        {
                            PlayerPrefs.SetString("LAST_ASK_INVITE", DateTime.Now.ToString());

                            DalvizoAlertView.Instance.ShowDoubleButtonAlert("Invite More Friends?", "Invite more of your friends to compete against you!", this.HandleFacebookButtonClicked, null, "INVITE", "CANCEL");
                        }
                    }
                }
            }
        }

        public override void willDisappear()
        {
            base.willDisappear();
            uiController.allowBackButton = false;
        }

        /// <summary>
        /// Handler for the node root's finish event; it refreshes the maze buttons and the life
        /// count the same way willAppear does.
        /// </summary>
        public void SetupMazeButtons()
        {
            UIMazeButton[] buttonList = GetComponentsInChildren<UIMazeButton>();
            foreach (UIMazeButton button in buttonList)
            {
                button.SetDetails();
            }

            SetHeartValueLabel(inventoryController.GetLives() > 0 ?
                inventoryController.GetLives().ToString() : string.Empty);
        }

        public void HandleMazeButtonClicked(MazeDetailsVO vo)
        {
            OnMazeSelectEvent(vo);
        }

        public void HandleFacebookButtonClicked()
        {
            FacebookButtonClickedEvent();
        }

        public void HandleLogoutButtonClicked()
        {
            LogoutButtonClickedEvent();
        }

        public void HandleLoginButtonClicked()
        {
            LoginButtonClickedEvent();
        }

        public void HandleCoinButtonClicked()
        {
            CoinButtonClickedEvent();
        }

        public void HandleHeartButtonClicked()
        {
            HeartButtonClickedEvent();
        }

        public void HandleLotteryButtonClicked()
        {
            LotteryButtonClickedEvent();
        }

        public void HandleChatButtonClicked()
        {
            ChatButtonClickedEvent();
        }

        public void SetHeartValueLabel(string labelText)
        {
            HeartValueLabel.text = labelText;
        }

        public void SetLLabel(string labelText)
        {
            LLabel.text = labelText;
        }

        public void SetNotificationValue(int count)
        {
            // Counts above 99 are capped and marked with a plus: 150 shows 99+, 42 shows 42. Zero
            // or negative counts hide the container, though the label text is still set.
            notificationValueLabel.text = Mathf.Min(count, 99) + (count > 99 ? "+" : string.Empty);
            notificationValueContainer.alpha = (count > 0 ? 1 : 0);
        }

        public void FocusScrollViewOnPosition(Vector3 pos)
        {
            // Unity's object check also counts a destroyed panel as missing.
            if (!this.springPanel)
            {
                Debug.LogError("WHERE'S THE SPRING PANEL!?");
                return;
            }
            // Setting the target and then enabling the spring panel starts the scroll toward pos.
            springPanel.target = pos;
            this.springPanel.enabled = true;
        }
    }
}
