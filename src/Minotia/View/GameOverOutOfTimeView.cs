/*
 * Builds the out-of-time continue screen. When shown, it picks a goal message from the level goal
 * and the key counts. It picks an offer text from the attempt number and whether the level is a
 * boss fight, and shows a blessing price that grows with each attempt. It then shows or hides the
 * ad button depending on ad availability. Button handlers only raise events, leaving the listener
 * to add time, charge the player or close the view. The three controller fields are public and
 * must be set before willAppear runs, while the ads service is injected.
 */
using UnityEngine;
using Dalvizo;
using Zenject;
using Minotia.Services;

namespace Minotia.View
{
	public class GameOverOutOfTimeView : MinotiaView
	{
		/// <summary>
		/// Filled with the number of keys still missing, passed in as a string.
		/// </summary>
		private const string BODY_KEYS_REMAIN_TEXT		= "ONLY {0} KEYS LEFT!"; // Inserted place holders will be filled with key values.
		private const string BODY_ARTEFACT_REMAIN_TEXT	= "You didn't find the Artifact.";
		private const string BODY_PORTAL_TEXT			= "YOU DIDN'T MAKE IT!";
		private const string BODY_BOSS					= "DON'T LET THEM TAKE YOU!";

		private const string DESC_TEXT_1 = "Use [EE9739]Kronos' Blessing[-] for an extra [EE9739]{0}[-] seconds!\nor [EE9739]Watch an ad[-] for an extra [EE9739]{1}[-] seconds!";
		private const string DESC_TEXT_2 = "Use [EE9739]Kronos' Blessing[-] for an extra [EE9739]{0}[-] seconds and maybe a random [EE9739]powerup[-]!\nor [EE9739]Watch an ad[-] for an extra [EE9739]{1}[-] seconds!";
		private const string DESC_TEXT_3 = "Use [EE9739]one more Kronos' Blessing[-] for an extra [EE9739]{0}[-] seconds and maybe a random [EE9739]powerup[-]!\nor [EE9739]Watch an ad[-] for an extra [EE9739]{1}[-] seconds!";

		private const string DESC_BOSS_TEXT_1 = "Use [EE9739]Kronos' Blessing[-] for an extra [EE9739]{0}[-] seconds and a [EE9739]thunderbolt[-]!\nor [EE9739]Watch an ad[-] for an extra [EE9739]{1}[-] seconds and a [EE9739]thunderbolt[-]!";
		private const string DESC_BOSS_TEXT_2 = "Use [EE9739]Kronos' Blessing[-] for an extra [EE9739]{0}[-] seconds and a [EE9739]thunderbolt[-]!\nor [EE9739]Watch an ad[-] for an extra [EE9739]{1}[-] seconds and a [EE9739]thunderbolt[-]!";
		private const string DESC_BOSS_TEXT_3 = "Use [EE9739]one more Kronos' Blessing[-] for an extra [EE9739]{0}[-] and a [EE9739]thunderbolt[-]!\nor [EE9739]Watch an ad[-] for an extra [EE9739]{1}[-] seconds and a [EE9739]thunderbolt[-]!";

		/// <summary>
		/// Triggered when a close button is pressed by the user.
		/// Up to the parent to close the view and update the game's data if necessary.
		/// </summary>
		public event BasicDelegate CloseButtonPressedEvent;
		public event BasicDelegate PlayOnButtonPressedEvent;
		public event BasicDelegate ClickedTimeNoAds;
		public event BasicDelegate ClickedTimeShowAd;

		public IInventoryController inventoryController;
		public IMazeController mazeController;
		public IGameManager gameManager;

		/// <summary>
		/// Queried both when the view appears and again on each ad-button click.
		/// </summary>
		[Inject] private AdsService adsService;

		[SerializeField] private UILabel goalLabel;
		[SerializeField] private UILabel playOnValueLabel;
		[SerializeField] private UILabel descriptionLabel;

		public GameObject adsButtonObject;


		public override void willAppear ()
		{
			base.willAppear();

			string base1 = string.Empty;
			string base2 = string.Empty;

			switch (mazeController.GetMazeInfo().levelGoal)
			{
				case MazeData.LevelGoal.FindAllKeys:
				case MazeData.LevelGoal.FindAllKeysWithTimeCapsules:
				{
					// The remaining count is artefacts minus collected keys, so with 5 artefacts
					// and 3 keys collected the label reads ONLY 2 KEYS LEFT!. Once nothing is
					// missing, the player only failed to reach the portal, so the portal text is
					// shown instead.
					if(mazeController.GetCollectedKeyCount() < mazeController.GetArtefactsCount())
					{
						base1 = string.Format(BODY_KEYS_REMAIN_TEXT, (mazeController.GetArtefactsCount() - mazeController.GetCollectedKeyCount()).ToString());
					}
					else
						base1 = BODY_PORTAL_TEXT;
					break;
				
				}

				case MazeData.LevelGoal.FindExitInTime:
				case MazeData.LevelGoal.FindExitInTimeWithTimeCapsules:
				{
					base1 = BODY_PORTAL_TEXT;
					break;
				}

				case MazeData.LevelGoal.FindTeleportingArtefact:
				{
					// The same comparison as the key goals, but the artefact goal shows a fixed
					// message rather than a count.
					base1 = mazeController.GetCollectedKeyCount() < mazeController.GetArtefactsCount() ? BODY_ARTEFACT_REMAIN_TEXT : BODY_PORTAL_TEXT;
					break;
				}

				case MazeData.LevelGoal.DefeatTheBoss:
				{
					base1 = BODY_BOSS;
					break;
				}

				// Goals not listed here leave the goal label blank.
				default:
				{
					base1 = string.Empty;
					break;
				}
			}

			SetGoalLabelText(base1);

			int attempt = mazeController.GetAttempt();
			// Attempts 1 to 3 each pick their own offer text, with a boss variant for
			// DefeatTheBoss. Any other attempt value falls back to the first non-boss text, even
			// on a boss level.
			switch (attempt)
			{
				case 1:
					{
						if (mazeController.GetMazeInfo().levelGoal == MazeData.LevelGoal.DefeatTheBoss)
						{
							base2 = DESC_BOSS_TEXT_1;
						}
						else
						{
							base2 = DESC_TEXT_1;
						}

						break;
					}

				case 2:
					{
						if(mazeController.GetMazeInfo().levelGoal == MazeData.LevelGoal.DefeatTheBoss)
						{
							base2 = DESC_BOSS_TEXT_2;
						}
						else
						{
							base2 = DESC_TEXT_2;
						}

						break;
					}

				case 3:
					{
						if(mazeController.GetMazeInfo().levelGoal == MazeData.LevelGoal.DefeatTheBoss)
						{
							base2 = DESC_BOSS_TEXT_3;
						}
						else
						{
							base2 = DESC_TEXT_3;
						}
						break;
					}

				default:
					{
						base2 = DESC_TEXT_1;
						break;
					}
			}

			// Both bonuses shrink through integer division, so GetAttempt() must be at least 1
			// here. On attempt 2 with one ad already watched, the blessing offers 60 / 2 = 30
			// seconds and the ad offers 30 / (1 + 2) = 10 seconds.
			base2 = string.Format(base2,
			                      60 / mazeController.GetAttempt(),
			                      30 / (mazeController.GetAdAttempt() + mazeController.GetAttempt()));

			SetDescriptionLabelText(base2);

			// The attempt variable is reused to hold the price: the blessing's base price times
			// the attempt number, so a base price of 5 shows 15 on the third attempt.
			attempt = inventoryController.GetKronosBlessingData().price * mazeController.GetAttempt();
			SetPlayOnValueLabelText(attempt.ToString());

			// Ad availability is read once here; the click handler checks it again.
			if (adsService.IsAdAvailable())
			{
				adsButtonObject.SetActive(true);
			}
			else
			{
				adsButtonObject.SetActive(false);
			}
		}
		
		public override void didAppear ()
		{
			// Set before the base call so the location is already in place when the quit analytics
			// in HandleCloseButtonPressed report it.
			GameState.CurrentGameLocation = GameState.GameLocation.CONTINUE_OPTION;

			base.didAppear();

			uiController.allowBackButton = true;
		}
		
		public override void willDisappear ()
		{
			base.willDisappear();

			uiController.allowBackButton = true;
		}

		/// <summary>
		/// Logs the quit with the location set in didAppear before handing the close to the parent.
		/// </summary>
		public void HandleCloseButtonPressed ()
		{
			AnalyticsManager.OnQuitClicked(GameState.CurrentGameLocation);
			CloseButtonPressedEvent();
		}

		/// <summary>
		/// Triggered when the 'play on' button is pressed.
		/// </summary>
		public void HandlePlayOnButtonPressed()
		{
			PlayOnButtonPressedEvent();
		}

		/// <summary>
		/// Re-checks ad availability at click time, since it may have changed after willAppear.
		/// Listeners get ClickedTimeShowAd when an ad can play and ClickedTimeNoAds otherwise;
		/// either event is skipped when nothing has subscribed.
		/// </summary>
		public void HandleWatchVideoForExtraTime()
		{
			if (adsService.IsAdAvailable())
			{
				if (ClickedTimeShowAd != null) ClickedTimeShowAd();
			}
			else
			{
				if (ClickedTimeNoAds != null) ClickedTimeNoAds();
			}
		}

		public void SetGoalLabelText(string text)
		{
			goalLabel.text = text;
		}

		public void SetDescriptionLabelText(string text)
		{
			descriptionLabel.text = text;
		}

		public void SetPlayOnValueLabelText(string text)
		{
			playOnValueLabel.text = text;
		}
	}
}
