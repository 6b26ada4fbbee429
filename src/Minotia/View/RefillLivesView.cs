/*
 * Shows the lives screen: a heart cooldown meter, the life count, and buttons to refill with
 * coins, watch a reward ad, ask friends or quit. While the game location is LIFE_COUNTER, which
 * didAppear sets, Update calls UpdateValues each frame to redraw from inventoryController. Most
 * buttons only raise events, but the coin refill acts on the inventory itself and saves a
 * timestamp in PlayerPrefs. Start compares that timestamp with the one under LAST_AD_REFILL to
 * decide whether the ad button may appear.
 */
using UnityEngine;
using Minotia.Services;
using Zenject;
using System;
using Dalvizo;

namespace Minotia.View
{
    public class RefillLivesView : MinotiaView
    {
        private const string OUT_OF_LIVES_TITLE = "YOU ARE OUT OF LIVES!";
        private const string NEED_MORE_LIVES_TITLE = "NEED MORE LIVES?";
        private const string BODY_TEXT = "ASK FRIENDS FOR LIVES.";

        public IInventoryController inventoryController;

        [SerializeField]
        UIButton RefillLivesButton;

        [SerializeField]
        UIButton QuitButton;

        [SerializeField]
        UIButton AskFriendsButton;

        [SerializeField]
        UILabel CoinValueLabel;

        [SerializeField]
        UILabel RefillLivesLabel;

        [SerializeField]
        UILabel RefillLivesSubtitleLabel;

        [SerializeField]
        UILabel Frame_Texture_TitleLabel;

        [SerializeField]
        UILabel GoalLabel;

        [SerializeField]
        UILabel Frame_Texture_DescriptionLabel;

        [SerializeField]
        UILabel AmountLabel;

        [SerializeField]
        UILabel TimeLabel;

        [SerializeField]
        UILabel AskFriendsLabel;

		[SerializeField]
		UIButton WatchAdButton;

		[Inject]
		AdsService adsService;

		[SerializeField]
		UILabel heartCooldownLabel;

		[SerializeField]
		UISprite heartCooldownTexture;

		public bool turnOnSideMenuOnDisappear = true;

		public bool refillAdEnabled;

		public event BasicDelegate RefillLivesButtonClickedEvent;
        public event BasicDelegate QuitButtonClickedEvent;
        public event BasicDelegate AskFriendsButtonClickedEvent;
		public event BasicDelegate WatchAdButtonClickedEvent;
		public event BasicDelegate ClickedTimeNoAds;
		public event BasicDelegate ClickedTimeShowAd;

		public void Start()
		{
			// The ad refill is offered only while the stored ad-refill string differs from the
			// stored full-lives string; a coin refill writes a new LAST_FULL_LIVES value, which
			// the next Start compares afresh.
			refillAdEnabled = !PlayerPrefs.GetString("LAST_AD_REFILL", string.Empty).Equals(PlayerPrefs.GetString("LAST_FULL_LIVES", DateTime.Now.ToString()));
			PlayerPrefs.Save();
		}

		public void Update()
		{
			if(GameState.CurrentGameLocation == GameState.GameLocation.LIFE_COUNTER){
				UpdateValues();
			}
		}

		public void UpdateValues()
		{
			heartCooldownTexture.fillAmount = inventoryController.GetHeartCooldownPercentage();
			//Update the progress bar.
			//Update the Lives Label
			if(inventoryController.GetHeartCooldown() > 0)
			{				
				//Format the cooldown as a timespan, and then display it.
				TimeSpan t = TimeSpan.FromMinutes(inventoryController.GetHeartCooldown());
				// The cooldown is read as minutes: 12.5 gives 12 min 30 s, shown as "12:30";
				// seconds always take two digits, so 3.05 gives "3:03".
				string s = string.Format ("{0:D1}:{1:D2}", t.Minutes, t.Seconds);
	
				heartCooldownLabel.text = s;
			}else{
				// A cooldown of zero or less means the hearts are full.
				heartCooldownLabel.text = "FULL";
			}
			
			// With lives left, only the title changes and the refill and ad buttons are hidden; at
			// zero lives the out-of-lives title, the subtitle and the refill button show.
			if(inventoryController.GetLives() > 0)
			{
				this.SetFrame_Texture_TitleLabel(NEED_MORE_LIVES_TITLE);
				RefillLivesSubtitleLabel.gameObject.SetActive(false);
				RefillLivesButton.gameObject.SetActive(false);
				WatchAdButton.gameObject.SetActive(false);
			}else{
				this.SetFrame_Texture_TitleLabel(OUT_OF_LIVES_TITLE);
				RefillLivesSubtitleLabel.gameObject.SetActive(true);
				RefillLivesButton.gameObject.SetActive(true);

				//Toggle the reward ad button if we have a reward ad available.
				if(refillAdEnabled && adsService.IsAdAvailable())
				{
					// The ad button also needs refillAdEnabled from Start and a ready ad from
					// adsService, and it is rechecked every frame.
					WatchAdButton.gameObject.SetActive(true);
				}else{
					WatchAdButton.gameObject.SetActive(false);
				} 
			}
			
			this.AmountLabel.text = this.inventoryController.GetLives().ToString();
		}

        public override void willAppear()
        {
			// Read before didAppear overwrites the location with LIFE_COUNTER: the side menu comes
			// back only when the screen was opened from the level map, title screen, game or
			// settings.
			if(Dalvizo.GameState.CurrentGameLocation == GameState.GameLocation.LEVEL_MAP || Dalvizo.GameState.CurrentGameLocation == GameState.GameLocation.TITLE_SCREEN || Dalvizo.GameState.CurrentGameLocation == GameState.GameLocation.GAME || Dalvizo.GameState.CurrentGameLocation == GameState.GameLocation.SETTINGS){
				turnOnSideMenuOnDisappear = true;
			}else{
				turnOnSideMenuOnDisappear = false;
			}
            base.willAppear();
        }

        public override void didAppear()
        {
			// Analytics gets the previous location, so this call must stay before the assignment.
			AnalyticsManager.OnRefillLivesScreenAppear(GameState.CurrentGameLocation);
            GameState.CurrentGameLocation = GameState.GameLocation.LIFE_COUNTER;
            base.didAppear();
            this.uiController.allowBackButton = true;
        }

        public override void willDisappear()
        {
            base.willDisappear();
            this.uiController.allowBackButton = false;
        }

        public void HandleRefillLivesButtonClicked()
        {
            this.RefillLivesButtonClickedEvent();
			// Needs at least 450 coins and no lives; otherwise the press only raises the event.
			// Example: 500 coins and 0 lives buys 5 lives, resets the heart timer, stores the time
			// as LAST_FULL_LIVES and closes the view.
			if(this.inventoryController.GetCoins() >= 450){
				if(this.inventoryController.GetLives() <= 0)
				{
					this.inventoryController.PurchaseItem(this.inventoryController.GetLivesData(), 5);
					this.inventoryController.ResetHeartCounter();
					PlayerPrefs.SetString("LAST_FULL_LIVES", DateTime.Now.ToString());
					PlayerPrefs.Save();
					AnalyticsManager.OnRefillLivesByCoins();
	                this.PopView();
				}
			}
        }
        public void HandleQuitButtonClicked()
        {
			AnalyticsManager.OnQuitClicked(GameState.CurrentGameLocation);
			AnalyticsManager.OnRefillLivesScreenQuit();
            this.QuitButtonClickedEvent();
        }

		public void HandleWatchAdButtonClicked()
		{
			// This event is raised first; then ClickedTimeShowAd or ClickedTimeNoAds fires, if it
			// has listeners, depending on whether an ad is ready.
			WatchAdButtonClickedEvent();
			if(adsService.IsAdAvailable())
			{
				if(ClickedTimeShowAd != null)
				{
					ClickedTimeShowAd();
				}
			}else{
				if(ClickedTimeNoAds != null)
				{
					ClickedTimeNoAds();
				}
			}
		}

        public void HandleAskFriendsButtonClicked()
        {
            this.AskFriendsButtonClickedEvent();
        }

        /// <summary>
        /// These setters only write label text; on this screen UpdateValues rewrites AmountLabel
        /// and the title every frame.
        /// </summary>
        public void SetCoinValueLabel(string labelText)
        {
            this.CoinValueLabel.text = labelText;
        }

        public void SetRefillLivesLabel(string labelText)
        {
            this.RefillLivesLabel.text = labelText;
        }

        public void SetFrame_Texture_TitleLabel(string labelText)
        {
			Frame_Texture_TitleLabel.text = labelText;
        }

        public void SetGoalLabel(string labelText)
        {
            this.GoalLabel.text = labelText;
        }

        public void SetFrame_Texture_DescriptionLabel(string labelText)
        {
			Frame_Texture_DescriptionLabel.text = labelText;
        }

        public void SetAmountLabel(string labelText)
        {
            this.AmountLabel.text = labelText;
        }

        public void SetTimeLabel(string labelText)
        {
            this.TimeLabel.text = labelText;
        }

        public void SetAskFriendsLabel(string labelText)
        {
            this.AskFriendsLabel.text = labelText;
        }
    }
}
