/*
 * Shows the level-failed summary. When shown, it fills in the score, a goal-specific objective
 * line and the level title, and labels the social button by Facebook login state. After it
 * appears, it loads the friends leaderboard for the level. Sending a life is a two-step flow: a
 * click stores the friend id and asks a listener to show a yes/no prompt. Only a confirmed,
 * successful send removes one life from the inventory. Close, retry and connect only raise events
 * for the parent to act on.
 */
using UnityEngine;
using System;
using Dalvizo;
using Facebook;

namespace Minotia.View 
{
	public class GameOverRetryView : MinotiaView
	{
		private const string ARTEFACT_TEXT		= "Artifact";
		private const string KEYS_TEXT			= "Keys";
		private const string PORTAL_TEXT		= "Portal";
		private const string TIME_TEXT			= "Time";
		private const string SCORE_TEXT			= "Score";
		private const string HADES_COIN_TEXT	= "Tokens";
		
		/// <summary>
		/// Triggered when a close button is pressed by the user.
		/// Up to the parent to close the view and update the game's data if necessary.
		/// </summary>
		public event BasicDelegate CloseButtonPressedEvent;
		public event BasicDelegate RetryButtonPressedEvent;
		public event ActionDoubleChoiceRequestDelegate ActionDoubleChoiceRequestEvent;
		public event BasicDelegate FacebookConnectClickedEvent;
		
		public IInventoryController inventoryController;
		public DalvizoFacebookService dalvizoFacebookService;
		public IMazeController mazeController;
		public IGameManager gameManager;
		
		[SerializeField] private UILabel titleLabel;
		
		[SerializeField] private UILabel scoreTitleLabel;
		[SerializeField] private UILabel objectiveTitleLabel;
		[SerializeField] private UILabel scoreValueLabel;
		[SerializeField] private UILabel objectiveValueLabel;
		
		[SerializeField] private UIFriendsLeaderboardController leaderboardController;
		[SerializeField] private UILabel sendLivesButtonLabel;
		
		/// <summary>
		/// Holds the friend id between the click and the confirmation; a second click before
		/// confirming replaces it.
		/// </summary>
		private string sendLifeId = string.Empty;
		

		public override void willAppear ()
		{
			base.willAppear();
			
			scoreTitleLabel.text					= SCORE_TEXT.ToUpper();
			scoreValueLabel.text					= mazeController.GetScore().ToString();
			
			// Each goal shows its progress as collected/total, except timed goals, which show the
			// target time. Unlisted goals blank both labels.
			switch (mazeController.GetMazeData().levelGoal)
			{
				case MazeData.LevelGoal.FindAllKeys:
				case MazeData.LevelGoal.FindAllKeysWithTimeCapsules:
				{
					objectiveTitleLabel.text		= KEYS_TEXT.ToUpper();
					objectiveValueLabel.text		= mazeController.GetCollectedKeyCount() + "/" + mazeController.GetKeyCount();
					break;
				}
					
				case MazeData.LevelGoal.FindExitInTime:
				case MazeData.LevelGoal.FindExitInTimeWithTimeCapsules:
				{
					objectiveTitleLabel.text		= TIME_TEXT.ToUpper();
					objectiveValueLabel.text		= mazeController.GetTargetTime().ToString();
					break;
				}
					
				case MazeData.LevelGoal.FindTeleportingArtefact:
				{
					objectiveTitleLabel.text		= ARTEFACT_TEXT.ToUpper();
					objectiveValueLabel.text		= mazeController.GetCollectedKeyCount() + "/" + mazeController.GetArtefactsCount();
					break;
				}
				
				case MazeData.LevelGoal.DefeatTheBoss:
				{
					objectiveTitleLabel.text = HADES_COIN_TEXT.ToUpper();
					objectiveValueLabel.text = mazeController.GetCollectedHadesCoinCount() + "/" + mazeController.GetHadesCoinCount();
					break;
				}
					
				default:
				{
					objectiveTitleLabel.text		= string.Empty;
					objectiveValueLabel.text		= string.Empty;
					break;
				}
			}

			SetTitleLabelText(mazeController.GetMazeData().descriptiveName.ToUpper());

			// Uses the same label rule as ResetLeaderboard and OnLoginStateChanged, so the button
			// reads CONNECT until the player logs in.
			sendLivesButtonLabel.text = dalvizoFacebookService.IsLoggedIn ? "SEND LIVES" : "CONNECT";
		}

		public void FinishLeaderboardInit()
		{
		}
		
		public override void didAppear ()
		{
			GameState.CurrentGameLocation = GameState.GameLocation.LEVEL_FAILED;
			
			base.didAppear();
			
			uiController.allowBackButton = true;

			// The leaderboard is optional in the scene; without it, nothing is loaded.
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
				// The button label is refreshed only once the reload finishes, and then the
				// caller's callback runs. Without a leaderboard, neither of these happens.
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

		/// <summary>
		/// Triggered when the close button is pressed.
		/// </summary>
		public void HandleCloseButtonPressed ()
		{
			AnalyticsManager.OnQuitClicked(GameState.CurrentGameLocation);
			CloseButtonPressedEvent();
		}

		/// <summary>
		/// Triggered when the retry button is pressed.
		/// </summary>
		public void HandleRetryButtonPressed()
		{
			// Reports the level id and attempt count before the parent restarts the level.
			AnalyticsManager.OnRetryClicked(mazeController.GetMazeInfo().levelId, mazeController.GetMazeAttempts());
			RetryButtonPressedEvent();
		}

		public void SetTitleLabelText(string text)
		{
			titleLabel.text = text;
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
			// The friend id stored at click time is the one sent, and the result comes back
			// through HandleSendLifeReturned.
			dalvizoFacebookService.SendLife(sendLifeId, HandleSendLifeReturned);
		}
		
		private void HandleCancelSendLife()
		{
			
		}
		
		private void HandleSendLifeReturned(FBResult result)
		{
			Debug.Log("result: " + result.Text);
			
			// Success is judged by the response text containing success. Any other reply leaves
			// the inventory unchanged, and only a success spends one of the player's lives.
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
