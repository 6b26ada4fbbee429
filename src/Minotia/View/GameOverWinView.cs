/*
 * Shows the level-complete summary: stars from the rating, score, time left, level name and
 * victory text, with the social button labelled by Facebook login state. Once shown, it loads the
 * friends leaderboard for the level, and ResetLeaderboard reloads it and refreshes the button
 * label. Sending a life takes a click, a yes/no prompt raised through an event, and then a service
 * call whose success removes one life from the inventory. Close and next only raise events for the
 * parent.
 */
using UnityEngine;
using System;
using Facebook;
using Dalvizo;

namespace Minotia.View 
{
	public class GameOverWinView : MinotiaView
	{
		/// <summary>
		/// Triggered when a close button is pressed by the user.
		/// Up to the parent to close the view and update the game's data if necessary.
		/// </summary>
		public event BasicDelegate CloseButtonPressedEvent;
		public event BasicDelegate NextButtonPressedEvent;
		public event ActionDoubleChoiceRequestDelegate ActionDoubleChoiceRequestEvent;
		public event BasicDelegate FacebookConnectClickedEvent;

		public IMazeController mazeController;
		public DalvizoFacebookService dalvizoFacebookService;
		public IInventoryController inventoryController;

		[SerializeField] private UILabel timeLabel;
		[SerializeField] private UILabel scoreLabel;
		[SerializeField] private UILabel nameLabel;
		[SerializeField] private UILabel blurbLabel;

		[SerializeField] private UIWidget star1;
		[SerializeField] private UIWidget star2;
		[SerializeField] private UIWidget star3;
		
		[SerializeField] private UIFriendsLeaderboardController leaderboardController;
		[SerializeField] private UILabel sendLivesButtonLabel;
		
		/// <summary>
		/// Keeps the friend id from SendLifeButtonClicked until the prompt is confirmed; a later
		/// click overwrites it.
		/// </summary>
		private string sendLifeId = string.Empty;
		

		public override void willAppear ()
		{
			base.willAppear();

			// Stars fill from star3 downward: a rating of 3 shows all three, 2 hides star1, 1
			// shows only star3, and any other rating hides all three.
			if (mazeController.GetStarRating() == 3)
			{
				star1.gameObject.SetActive(true);
				star2.gameObject.SetActive(true);
				star3.gameObject.SetActive(true);
			}
			else if(mazeController.GetStarRating() == 2)
			{
				star1.gameObject.SetActive(false);
				star2.gameObject.SetActive(true);
				star3.gameObject.SetActive(true);
			}
			else if(mazeController.GetStarRating() == 1)
			{
				star1.gameObject.SetActive(false);
				star2.gameObject.SetActive(false);
				star3.gameObject.SetActive(true);
			}
			else
			{
				star1.gameObject.SetActive(false);
				star2.gameObject.SetActive(false);
				star3.gameObject.SetActive(false);
			}

			scoreLabel.text = mazeController.GetScore().ToString();
			// Shows the seconds left, rounded down: a target time of 90 with a current time of
			// 62.4 shows 27.
			timeLabel.text = Mathf.FloorToInt(mazeController.GetTargetTime() - mazeController.GetCurrentTime()).ToString();
			
			nameLabel.text = mazeController.GetMazeData().descriptiveName.ToUpper();
			blurbLabel.text = mazeController.GetMazeInfo().GetVictoryBlurb();

			sendLivesButtonLabel.text = dalvizoFacebookService.IsLoggedIn ? "SEND LIVES" : "CONNECT";
		}

		public void FinishLeaderboardInit()
		{
		}
		
		public override void didAppear ()
		{
			// Set before the base call so HandleCloseButtonPressed reports quits from this screen
			// as LEVEL_COMPLETE.
			GameState.CurrentGameLocation = GameState.GameLocation.LEVEL_COMPLETE;
			
			base.didAppear();
			
			uiController.allowBackButton = true;

			if(leaderboardController != null)
			{
				leaderboardController.Init(mazeController.GetMazeData().levelId, FinishLeaderboardInit);
			}
		}

		/// <summary>
		/// Re-load the friends-only leaderboard.
		/// </summary>
		public void ResetLeaderboard(Action onResetFinished = null)
		{
			if(leaderboardController != null)
			{
				// The label refresh and the caller's callback both wait for the leaderboard reload
				// to finish.
				leaderboardController.Init(mazeController.GetMazeData().levelId, () => 
				{ 
					sendLivesButtonLabel.text = dalvizoFacebookService.IsLoggedIn ? "SEND LIVES" : "CONNECT";

					if(onResetFinished != null)
					{
						onResetFinished();
					}
				});
			}
		}

		public override void willDisappear ()
		{
			base.willDisappear();
			
			uiController.allowBackButton = true;
		}
		
		public void HandleCloseButtonPressed ()
		{
			AnalyticsManager.OnQuitClicked(GameState.CurrentGameLocation);
			CloseButtonPressedEvent();
		}
		
		public void HandleNextButtonPressed ()
		{
			NextButtonPressedEvent();
		}
		
		public void SendLifeButtonClicked(string id)
		{
			sendLifeId = id;

			// With no listener there is no prompt, so no life can be sent.
			if(ActionDoubleChoiceRequestEvent != null)
			{
				ActionDoubleChoiceRequestEvent(
					"Send a Life?", 
					string.Format("Do you want to send {0} a life?", sendLifeId), 
					HandleSendLife, 
					HandleCancelSendLife,
					"Yes",
					"No");
			}
		}
		
		private void HandleSendLife()
		{
			dalvizoFacebookService.SendLife(sendLifeId, HandleSendLifeReturned);
		}
		
		private void HandleCancelSendLife()
		{
			
		}
		
		private void HandleSendLifeReturned(FBResult result)
		{
			Debug.Log("result: " + result.Text);
			
			// Only a reply whose text contains success spends a life from the inventory.
			if(result.Text.Contains("success"))
			{
				inventoryController.RemoveItem(inventoryController.GetLivesData(), 1);
			}
		}
		
		public void OnLoginStateChanged()
		{
			sendLivesButtonLabel.text = dalvizoFacebookService.IsLoggedIn ? "SEND LIVES" : "CONNECT";
		}

		public void HandleFacebookConnectClicked()
		{
			if(FacebookConnectClickedEvent != null)
			{
				FacebookConnectClickedEvent();
			}
		}
	}
}
