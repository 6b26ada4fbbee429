/*
 * Out-of-lives screen that forwards its close, refill and ask-friends buttons as events. While the
 * game location is LIFE_COUNTER, it shows the heart cooldown each frame as a sprite fill amount
 * and a minutes:seconds label.
 */
using System;
using UnityEngine;
using Minotia;
using Minotia.View;
using Dalvizo;

namespace Minotia.View
{
	public class GameOverOutOfLivesView : MinotiaView
	{
		public IInventoryController inventoryController;
		public IMazeController mazeController;
		public event BasicDelegate CloseButtonPressedEvent;
		public event BasicDelegate RefillLivesButtonPressedEvent;
		public event BasicDelegate AskFriendsButtonPressedEvent;
		
		[SerializeField]
		private UILabel heartCooldownLabel;
		
		[SerializeField]
		private UISprite heartCooldownTexture;

		public override void didAppear()
		{
			base.didAppear();
			uiController.allowBackButton = true;
		}

		public override void willDisappear()
		{
			base.willDisappear();
			uiController.allowBackButton = true;
		}

		public void HandleCloseButtonPressed()
		{
			AnalyticsManager.OnQuitClicked(GameState.CurrentGameLocation);
			// Invoked directly, like the other two button events, so a subscriber must be attached
			// before the button is used.
			CloseButtonPressedEvent();
		}

		public void HandleRefillLivesButtonPressed()
		{
			RefillLivesButtonPressedEvent();
		}
		
		public void HandleAskFriendsButtonPressed()
		{
			AskFriendsButtonPressedEvent();
		}

		public void Start()
		{

		}

		public void Update()
		{
			// Skips the per-frame update unless the game location is LIFE_COUNTER.
			if (GameState.CurrentGameLocation != GameState.GameLocation.LIFE_COUNTER) { return; }
			
			heartCooldownTexture.fillAmount = inventoryController.GetHeartCooldownPercentage();

			// The cooldown is read as minutes, so 2.5 becomes a span that formats as "2:30".
			TimeSpan time = TimeSpan.FromMinutes(inventoryController.GetHeartCooldown());
			string str = string.Format("{0:D1}:{1:D2}", time.Minutes, time.Seconds);

			heartCooldownLabel.text = str;
		}
	}
}
