/*
 * Drives the pre-level screen for one maze: name, star rating, goal icon, target score and up to
 * three power-up slots the player can switch on for the next run. SetMazeDetails is the entry
 * point. It clears the selection state, loads the three slots' item data from the inventory
 * controller, and fills the labels and icons. It then replays saved choices through the same click
 * handlers a tap would use. Choices are mirrored into PlayerPrefs, both per slot and per item
 * name. While the stored LOCK_AD_ITEM flag is set, the first item chosen is locked and cannot be
 * deselected, and quitting consumes one of each locked item. Button presses are forwarded to
 * listeners as events, and Facebook login state sets the send-lives button text.
 */
using UnityEngine;
using System;
using Dalvizo;

namespace Minotia.View
{
	public class LevelInfoView : MinotiaView
	{
		/// <summary>
		/// The one placeholder receives a star target score, a leaderboard value or a saved score;
		/// every target text this class builds goes through this format.
		/// </summary>
		private const string TARGET_TIME_FORMAT = "TARGET {0}";

		public event BasicDelegate PlayButtonClickedEvent;
		public event BasicDelegate QuitButtonClickedEvent;

		public event BasicDelegate One_NextButtonClickedEvent;
		public event BasicDelegate Two_QuitButtonClickedEvent;

		public event BasicDelegate InfoButtonClickedEvent;

		/// <summary>
		/// These three are raised only when the tapped slot owns zero of its item, and they pass
		/// that slot's ItemData so the listener knows which item is missing.
		/// </summary>
		public event ItemSelectionDelegate MediumItem_TextureClickedEvent;
		public event ItemSelectionDelegate LeftItem_TextureClickedEvent;
		public event ItemSelectionDelegate RightItem_TextureClickedEvent;

		/// <summary>
		/// Asks a listener to show a two-choice prompt with title, body, yes and no callbacks, and
		/// button captions; HandleSendLife runs on yes.
		/// </summary>
		public event ActionDoubleChoiceRequestDelegate ActionDoubleChoiceRequestEvent;

		public event BasicDelegate FacebookConnectClickedEvent;

		/// <summary>
		/// NonSerialized keeps Unity from saving this placeholder with the component;
		/// SetMazeDetails replaces it.
		/// </summary>
		[NonSerialized]
		public MazeDetailsVO mazeDetails = new MazeDetailsVO (null, 0f, 0, 0, false);

		public IInventoryController inventoryController;

		public DalvizoFacebookService dalvizoFacebookService;



		[SerializeField]
		UIButton PlayButton;
		[SerializeField]
		UIButton QuitButton;
		UIButton One_NextButton;
		UIButton Two_QuitButton;
		[SerializeField]
		UIButton InfoButton;

		[SerializeField]
		UIButton MediumItem_Texture;
		[SerializeField]
		UIButton LeftItem_Texture;
		[SerializeField]
		UIButton RightItem_Texture;

		[SerializeField]
		UILabel PlayLabel;
		[SerializeField]
		UILabel Title_Texture_TitleLabel;
		[SerializeField]
		UILabel SelectPowerUpLabel;
		[SerializeField]
		UILabel TargetLabel;
		[SerializeField]
		UILabel nameLabel;

		[SerializeField]
		UISprite[] starTextures;

		[SerializeField]
		UISprite leftIconTexture;
		[SerializeField]
		UISprite leftFrameTexture;
		[SerializeField]
		UILabel leftCountLabel;

		[SerializeField]
		UISprite middleIconTexture;
		[SerializeField]
		UISprite middleFrameTexture;
		[SerializeField]
		UILabel middleCountLabel;

		[SerializeField]
		UISprite rightIconTexture;
		[SerializeField]
		UISprite rightFrameTexture;
		[SerializeField]
		UILabel rightCountLabel;

		[SerializeField]
		UIGrid itemGrid;
		[SerializeField]
		GameObject leftItemObject;
		[SerializeField]
		GameObject middleItemObject;
		[SerializeField]
		GameObject rightItemObject;


		[SerializeField]
		UIPanel infoPopup;
		[SerializeField]
		UILabel infoTitleLabel;
		[SerializeField]
		UILabel infoBodyLabel;

		/// <summary>
		/// A use flag marks a slot as selected for the run. A lock flag marks a selected slot that
		/// taps can no longer deselect and that HandleQuitButtonClicked charges one item for.
		/// </summary>
		private bool useLeftItem;
		private bool useMiddleItem;
		private bool useRightItem;
		private bool lockLeftItem;
		private bool lockMiddleItem;
		private bool lockRightItem;

		/// <summary>
		/// Stored in PlayerPrefs under LOCK_AD_ITEM, so it outlasts this view and the session until
		/// ResetItemSelection writes false.
		/// </summary>
		public bool lockItemFromAd
		{
			get{ return PlayerPrefsX.GetBool("LOCK_AD_ITEM", false); }
			set{ PlayerPrefsX.SetBool("LOCK_AD_ITEM", value); }
		}
		/// <summary>
		/// Checked before a new lock is set, so at most one slot is locked per selection cycle.
		/// </summary>
		public bool anyLockedItems
		{
			get{ return lockLeftItem || lockMiddleItem || lockRightItem; }
		}

		[SerializeField]
		UISprite gameTypeIcon;
		[SerializeField]
		UILabel gameTypeLabel;

		[SerializeField]
		UIFriendsLeaderboardController leaderboardController;

		Transform floor;

		/// <summary>
		/// Frame sprites per slot state: active means selected, ready means owned but not selected,
		/// locked means none owned.
		/// </summary>
		private string frameActive = "Button_ItemSelection_Active";
		private string frameLocked = "Button_ItemSelection_Locked";
		private string frameReady = "Button_ItemSelection_Ready";

		/// <summary>
		/// Goal icons chosen by SetMazeDetails from the level goal; they are serialized so the
		/// inspector can override the defaults.
		/// </summary>
		[SerializeField]
		private string goalStaticArtefacts = "Icon_RelicKey";
		[SerializeField]
		private string goalTeleportingArtefact = "Icon_MovingArtefact";
		[SerializeField]
		private string goalExitInTime = "Icon_Kronos_Blessing";
		[SerializeField]
		private string goalExitInTime_TimeCapsule = "Icon_TimeCapsuleExit";
		[SerializeField]
		private string goalStaticArtefacts_TimeCapsule = "Icon_TimeCapsuleKey";
		[SerializeField]
		private string goalDefeatBoss = "Icon_DefeatBoss";

		private MazeInfo mazeInfo;

		/// <summary>
		/// Last tapped slot (0 left, 1 middle, 2 right), or -1. Every slot tap sets it;
		/// HandleInventoryContentChanged auto-selects that slot once its count rises above zero and
		/// then resets it to -1.
		/// </summary>
		private int selectIndex = -1;
		private ItemData itemData1;
		private ItemData itemData2;
		private ItemData itemData3;

		[SerializeField]
		private UILabel sendLivesButtonLabel;

		/// <summary>
		/// Holds the recipient between SendLifeButtonClicked and the yes callback HandleSendLife.
		/// </summary>
		private string sendLifeId = string.Empty;

		public override void willAppear ()
		{
			base.willAppear ();

			// The same login-dependent text is also written by the ResetLeaderboard callback and
			// by OnLoginStateChanged.
			sendLivesButtonLabel.text = dalvizoFacebookService.IsLoggedIn ? "SEND LIVES" : "CONNECT";
		}

		public override void didAppear ()
		{
			base.didAppear ();

			// The back button is allowed only while this view is shown; willDisappear turns it off
			// again.
			uiController.allowBackButton = true;

			// UpdateTargetLabelText is passed as the leaderboard's callback for this level.
			if (leaderboardController != null)
				leaderboardController.Init(mazeDetails.GetMazeInfo().levelId, UpdateTargetLabelText);
		}

		/// <summary>
		/// Reinitialises the leaderboard for the current level; its callback refreshes the target
		/// label and the send-lives text, then runs onResetFinished. With no leaderboard controller
		/// nothing runs, including onResetFinished.
		/// </summary>
		public void ResetLeaderboard(Action onResetFinished = null)
		{
			if (leaderboardController != null)
				leaderboardController.Init(mazeDetails.GetMazeInfo().levelId, () =>
				{
					UpdateTargetLabelText();
					sendLivesButtonLabel.text = dalvizoFacebookService.IsLoggedIn ? "SEND LIVES" : "CONNECT";

					if (onResetFinished != null)
						onResetFinished();
				});
		}

		public override void willDisappear ()
		{
			base.willDisappear ();

			uiController.allowBackButton = false;
		}

		public int GetLevelID()
		{
			return mazeInfo.levelId;
		}

		/// <summary>
		/// Reads the saved star rating, which is 0 when the key is absent. Below three stars the
		/// target is the score for the current rating, for example rating 1 gives
		/// GetMazeTargetScoreForStarLevel(1). At three stars it shows the leaderboard best when
		/// logged in, otherwise the saved "_SCORE" value.
		/// </summary>
		private string GetTargetLabelText()
		{
			var starRating = PlayerPrefs.GetInt(mazeDetails.GetMazeInfo().GetSaveKeyName() + "_STAR_RATING");
			var targetScoreLabelText = string.Empty;
			if (starRating < 3)
				targetScoreLabelText = string.Format (TARGET_TIME_FORMAT, mazeDetails.GetMazeTargetScoreForStarLevel(starRating));
			else if (dalvizoFacebookService.IsLoggedIn == true)
			{
				targetScoreLabelText = string.Format (TARGET_TIME_FORMAT, leaderboardController.GetCurrentBestScoreForLevel ());

				if (string.IsNullOrEmpty(targetScoreLabelText))
					targetScoreLabelText = string.Format (TARGET_TIME_FORMAT, PlayerPrefs.GetInt(mazeDetails.GetMazeInfo().GetSaveKeyName() + "_SCORE").ToString());
			}
			else
				targetScoreLabelText = string.Format (TARGET_TIME_FORMAT, PlayerPrefs.GetInt(mazeDetails.GetMazeInfo().GetSaveKeyName() + "_SCORE").ToString());

			return targetScoreLabelText;
		}

		private void UpdateTargetLabelText()
		{
			SetTargetLabel (GetTargetLabelText());
		}

		/// <summary>
		/// Order matters. ResetItemSelection clears the use and lock flags and the ADD_ITEM keys
		/// first, and LoadSavedItemSelections runs last, so the replayed taps see the new item data
		/// and unselected slots. itemsForMazeName is read at indexes 0 to 2, so it needs at least
		/// three entries.
		/// </summary>
		public void SetMazeDetails(MazeDetailsVO details)
		{
			ResetItemSelection();

			mazeDetails = details;
			mazeInfo = details.GetMazeInfo();

			itemData1 = inventoryController.GetPowerupItemData(mazeInfo.itemsForMazeName[0]);
			itemData2 = inventoryController.GetPowerupItemData(mazeInfo.itemsForMazeName[1]);
			itemData3 = inventoryController.GetPowerupItemData(mazeInfo.itemsForMazeName[2]);

			// This star-based target text is overwritten by the calculated target score at the end
			// of this method; the leaderboard callback runs UpdateTargetLabelText again.
			UpdateTargetLabelText();
			SetName (mazeDetails.GetMazeName().ToUpper());
			SetStarRating (mazeDetails.GetStarRating());

			// A slot without item data keeps its previous icon; UpdateItemGraphics hides that
			// slot's object.
			if (itemData1)
				leftIconTexture.spriteName = itemData1.icon;

			if (itemData2)
				middleIconTexture.spriteName = itemData2.icon;

			if (itemData3)
				rightIconTexture.spriteName = itemData3.icon;

			// Picks the goal icon for the level goal; any goal not listed falls back to the
			// exit-in-time icon. The label always comes from GetGoalDescription.
			if (mazeInfo.levelGoal == MazeData.LevelGoal.FindAllKeys)
			{
				gameTypeIcon.spriteName = goalStaticArtefacts;
				gameTypeLabel.text = mazeInfo.GetGoalDescription();
			}
			else if (mazeInfo.levelGoal == MazeData.LevelGoal.FindTeleportingArtefact)
			{
				gameTypeIcon.spriteName = goalTeleportingArtefact;
				gameTypeLabel.text = mazeInfo.GetGoalDescription();
			}
			else if (mazeInfo.levelGoal == MazeData.LevelGoal.FindExitInTime)
			{
				gameTypeIcon.spriteName = goalExitInTime;
				gameTypeLabel.text = mazeInfo.GetGoalDescription();
			}
			else if (mazeInfo.levelGoal == MazeData.LevelGoal.FindAllKeysWithTimeCapsules)
			{
				gameTypeIcon.spriteName = goalStaticArtefacts_TimeCapsule;
				gameTypeLabel.text = mazeInfo.GetGoalDescription();
			}
			else if (mazeInfo.levelGoal == MazeData.LevelGoal.FindExitInTimeWithTimeCapsules)
			{
				gameTypeIcon.spriteName = goalExitInTime_TimeCapsule;
				gameTypeLabel.text = mazeInfo.GetGoalDescription();
			}
			else if (mazeInfo.levelGoal == MazeData.LevelGoal.DefeatTheBoss)
			{
				gameTypeIcon.spriteName = goalDefeatBoss;
				gameTypeLabel.text = mazeInfo.GetGoalDescription();
			}
			else
			{
				gameTypeIcon.spriteName = goalExitInTime;
				gameTypeLabel.text = mazeInfo.GetGoalDescription();
			}

			// The icon is refreshed before its atlas sprite is measured. Its width is then set
			// from the sprite's aspect ratio at the current height, for example a 64 by 32 sprite
			// at height 40 gives ratio 2 and width 80.
			gameTypeIcon.Update();
			var spriteRatio = gameTypeIcon.GetAtlasSprite().width * 1f / (gameTypeIcon.GetAtlasSprite().height * 1f);
			gameTypeIcon.width = Mathf.RoundToInt(gameTypeIcon.height * spriteRatio);

			UpdateItemGraphics();

			SetTargetLabel (string.Format (TARGET_TIME_FORMAT, mazeInfo.GetCalculatedTargetScore ()));

			LoadSavedItemSelections ();
		}


		/// <summary>
		/// Does nothing before a maze is set. A slot with no item data is hidden. An owned item
		/// shows its count and the ready frame, or an empty count and the active frame when
		/// selected. A count of zero shows the locked frame. normalSprite is copied so the button's
		/// idle state keeps that frame, and the grid is repositioned after each visibility change.
		/// </summary>
		private void UpdateItemGraphics()
		{
			if (mazeInfo == null) return;
			if (itemGrid.enabled == false)
				itemGrid.enabled = true;

			if (itemData1)
			{
				leftItemObject.SetActive (true);
				itemGrid.Reposition ();

				if (inventoryController.GetCount(itemData1) > 0)
				{
					leftCountLabel.text = useLeftItem ? string.Empty : inventoryController.GetCount(itemData1).ToString();
					leftFrameTexture.spriteName = useLeftItem ? frameActive : frameReady;
				}
				else
				{
					leftCountLabel.text = string.Empty;
					leftFrameTexture.spriteName = frameLocked;
				}

				leftFrameTexture.GetComponent<UIButton>().normalSprite = leftFrameTexture.spriteName;
			}
			else
			{
				leftItemObject.SetActive (false);
				itemGrid.Reposition ();
			}


			if (itemData2)
			{
				middleItemObject.SetActive (true);
				itemGrid.Reposition ();

				if (inventoryController.GetCount(itemData2) > 0)
				{
					middleCountLabel.text = useMiddleItem ? string.Empty : inventoryController.GetCount(itemData2).ToString();
					middleFrameTexture.spriteName = useMiddleItem ? frameActive : frameReady;
				}
				else
				{
					middleCountLabel.text = string.Empty;
					middleFrameTexture.spriteName = frameLocked;
				}

				middleFrameTexture.GetComponent<UIButton>().normalSprite = middleFrameTexture.spriteName;
			}
			else
			{
				middleItemObject.SetActive (false);
				itemGrid.Reposition ();
			}


			if (itemData3)
			{
				rightItemObject.SetActive (true);
				itemGrid.Reposition ();

				if (inventoryController.GetCount(itemData3) > 0)
				{
					rightCountLabel.text = useRightItem ? string.Empty : inventoryController.GetCount(itemData3).ToString();
					rightFrameTexture.spriteName = useRightItem ? frameActive : frameReady;
				}
				else
				{
					rightCountLabel.text = string.Empty;
					rightFrameTexture.spriteName = frameLocked;
				}

				rightFrameTexture.GetComponent<UIButton>().normalSprite = rightFrameTexture.spriteName;
			}
			else
			{
				rightItemObject.SetActive (false);
				itemGrid.Reposition ();
			}

			itemGrid.Reposition ();
		}

		private void SetName( string n)
		{
			nameLabel.text = n;
		}

		private void SetStarRating( int r )
		{
			// Clamps to 0..3, hides every star, then shows the first val stars in order. For
			// example r = 5 becomes 3 and shows all three, and r = 2 shows stars 0 and 1. Showing
			// three stars needs at least three entries.
			int val = Mathf.Clamp (r, 0, 3);
			for( int i=0; i<starTextures.Length; ++i )
				starTextures [i].cachedGameObject.SetActive (false);

			if (val >= 1)
				starTextures [0].cachedGameObject.SetActive (true);
			else
				return;

			if (val >= 2)
				starTextures [1].cachedGameObject.SetActive (true);
			else
				return;

			if (val >= 3)
				starTextures [2].cachedGameObject.SetActive (true);
			else
				return;
		}

		public void HandleFacebookConnectClicked()
		{
			if (FacebookConnectClickedEvent != null)
				FacebookConnectClickedEvent();
		}

		/// <summary>
		/// The play click is logged to analytics before PlayButtonClickedEvent is raised.
		/// </summary>
		public void HandlePlayButtonClicked()
		{
			AnalyticsManager.OnPlayClicked(GameState.CurrentGameLocation);
			PlayButtonClickedEvent();
		}

		/// <summary>
		/// Each locked slot that still owns its item loses one, for example a locked left item with
		/// count 2 drops to 1. Then the quit event is raised and all selection state is cleared.
		/// </summary>
		public void HandleQuitButtonClicked()
		{
			AnalyticsManager.OnQuitClicked(GameState.CurrentGameLocation);

			if (anyLockedItems)
			{
				if (lockLeftItem && inventoryController.GetCount(itemData1) > 0)
					inventoryController.RemoveItem(itemData1, 1);

				if (lockMiddleItem && inventoryController.GetCount(itemData2) > 0)
					inventoryController.RemoveItem(itemData2, 1);

				if (lockRightItem && inventoryController.GetCount(itemData3) > 0)
					inventoryController.RemoveItem(itemData3, 1);
			}

			QuitButtonClickedEvent();
			ResetItemSelection();
		}

		public void HandleOne_NextButtonClicked()
		{
			One_NextButtonClickedEvent();
		}
		public void HandleTwo_QuitButtonClicked()
		{
			Two_QuitButtonClickedEvent();
		}

		/// <summary>
		/// Taps are ignored unless the popup is fully transparent, so a tap during a fade cannot
		/// restart it; otherwise it fills the objective text and fades in over 0.25 s.
		/// </summary>
		public void HandleInfoButtonClicked()
		{
			if (infoPopup.alpha != 0)
				return;

			infoTitleLabel.text = "OBJECTIVE";
			infoBodyLabel.text = mazeDetails.GetMazeInfo().GetGoalLongDescription();

			TweenAlpha.Begin(infoPopup.gameObject, 0.25f, 1f);

			AnalyticsManager.OnHowToPlay(mazeInfo.levelId, GameState.CurrentGameLocation);
		}

		/// <summary>
		/// The quit analytics event is logged even when the close is ignored; the popup fades out
		/// only from full opacity.
		/// </summary>
		public void HandleCloseInfoButtonClicked()
		{
			AnalyticsManager.OnQuitClicked(GameState.CurrentGameLocation);

			if (infoPopup.alpha != 1)
				return;

			TweenAlpha.Begin(infoPopup.gameObject, 0.25f, 0f);
		}

		/// <summary>
		/// A tap has three cases. With a count of zero the left-slot event is raised for the
		/// listener. An owned, unselected item is selected, possibly locked, and saved. An owned,
		/// selected, unlocked item is deselected. A locked selection ignores taps, but selectIndex
		/// is still recorded.
		/// </summary>
		public void HandleLeftItem_TextureClicked()
		{
			selectIndex = 0;

			if (inventoryController.GetCount(itemData1) == 0)
			{
				LeftItem_TextureClickedEvent(itemData1);
			}
			else if (inventoryController.GetCount(itemData1) > 0 && useLeftItem == false)
			{
				useLeftItem = true;
				// A lock is set only when no other slot is locked and LOCK_AD_ITEM is set, so only
				// the first slot selected under that flag is locked.
				if (anyLockedItems == false && lockItemFromAd == true)
					lockLeftItem = true;

				leftCountLabel.text = string.Empty;
				leftFrameTexture.spriteName = frameActive;
				leftFrameTexture.GetComponent<UIButton>().normalSprite = leftFrameTexture.spriteName;
				// ADD_ITEM_1 tracks the slot position, while the "_SELECTED" key is per item name,
				// so a choice follows the item to other mazes through LoadSavedItemSelections.
				PlayerPrefs.SetInt("ADD_ITEM_1", 1);

				PlayerPrefsX.SetBool(itemData1.descriptiveName.ToUpper() + "_SELECTED", true);
				PlayerPrefs.Save ();
			}
			else if (inventoryController.GetCount(itemData1) > 0 && useLeftItem == true && lockLeftItem == false)
			{
				useLeftItem = false;
				leftCountLabel.text = inventoryController.GetCount(itemData1).ToString();
				leftFrameTexture.spriteName = frameReady;
				leftFrameTexture.GetComponent<UIButton>().normalSprite = leftFrameTexture.spriteName;
				PlayerPrefs.SetInt("ADD_ITEM_1", 0);

				PlayerPrefsX.SetBool(itemData1.descriptiveName.ToUpper() + "_SELECTED", false);
				PlayerPrefs.Save ();
			}			
		}

		/// <summary>
		/// Follows the same three cases as the left slot, using itemData2, ADD_ITEM_2 and the
		/// middle widgets.
		/// </summary>
		public void HandleMediumItem_TextureClicked()
		{
			selectIndex = 1;

			if (inventoryController.GetCount(itemData2) == 0)
			{
				MediumItem_TextureClickedEvent(itemData2);
			}
			else if (inventoryController.GetCount(itemData2) > 0 && useMiddleItem == false)
			{
				useMiddleItem = true;
				if (anyLockedItems == false && lockItemFromAd == true)
					lockMiddleItem = true;

				middleCountLabel.text = string.Empty;
				middleFrameTexture.spriteName = frameActive;
				middleFrameTexture.GetComponent<UIButton>().normalSprite = middleFrameTexture.spriteName;
				PlayerPrefs.SetInt("ADD_ITEM_2", 1);

				PlayerPrefsX.SetBool(itemData2.descriptiveName.ToUpper() + "_SELECTED", true);
				PlayerPrefs.Save ();
			}
			else if (inventoryController.GetCount(itemData2) > 0 && useMiddleItem == true && lockMiddleItem == false)
			{
				useMiddleItem = false;
				middleCountLabel.text = inventoryController.GetCount(itemData2).ToString();
				middleFrameTexture.spriteName = frameReady;
				middleFrameTexture.GetComponent<UIButton>().normalSprite = middleFrameTexture.spriteName;
				PlayerPrefs.SetInt("ADD_ITEM_2", 0);

				PlayerPrefsX.SetBool(itemData2.descriptiveName.ToUpper() + "_SELECTED", false);
				PlayerPrefs.Save ();
			}
		}

		/// <summary>
		/// Follows the same three cases as the left slot, using itemData3, ADD_ITEM_3 and the right
		/// widgets.
		/// </summary>
		public void HandleRightItem_TextureClicked()
		{
			selectIndex = 2;

			if (inventoryController.GetCount(itemData3) == 0)
			{
				RightItem_TextureClickedEvent(itemData3);
			}
			else if (inventoryController.GetCount(itemData3) > 0 && useRightItem == false)
			{
				useRightItem = true;
				if (anyLockedItems == false && lockItemFromAd == true)
					lockRightItem = true;

				rightCountLabel.text = string.Empty;
				rightFrameTexture.spriteName = frameActive;
				rightFrameTexture.GetComponent<UIButton>().normalSprite = rightFrameTexture.spriteName;
				PlayerPrefs.SetInt("ADD_ITEM_3", 1);

				PlayerPrefsX.SetBool(itemData3.descriptiveName.ToUpper() + "_SELECTED", true);
				PlayerPrefs.Save ();
			}
			else if (inventoryController.GetCount(itemData3) > 0 && useRightItem == true && lockRightItem == false)
			{
				useRightItem = false;
				rightCountLabel.text = inventoryController.GetCount(itemData3).ToString();
				rightFrameTexture.spriteName = frameReady;
				rightFrameTexture.GetComponent<UIButton>().normalSprite = rightFrameTexture.spriteName;
				PlayerPrefs.SetInt("ADD_ITEM_3", 0);

				PlayerPrefsX.SetBool(itemData3.descriptiveName.ToUpper() + "_SELECTED", false);
				PlayerPrefs.Save ();
			}
		}


		/// <summary>
		/// Compares against the icon sprite name only while the slot's frame object is active; an
		/// inactive frame always gives false.
		/// </summary>
		public bool IsLeftItem(string spritename)
		{
			if (leftFrameTexture.gameObject.activeSelf)
				return leftIconTexture.spriteName == spritename;

			return false;
		}
		public bool IsMiddleItem(string spritename)
		{
			if (middleFrameTexture.gameObject.activeSelf)
				return middleIconTexture.spriteName == spritename;

			return false;
		}
		public bool IsRightItem(string spritename)
		{
			if (rightFrameTexture.gameObject.activeSelf)
				return rightIconTexture.spriteName == spritename;

			return false;
		}

		public void SetPlayLabel( string labelText )
		{
			PlayLabel.text = labelText;
		}
		public void SetTitle_Texture_TitleLabel( string labelText)
		{
			Title_Texture_TitleLabel.text = labelText;
		}
		public void SetSelectPowerUpLabel( string labelText )
		{
			SelectPowerUpLabel.text = labelText;
		}
		public void SetTargetLabel( string labelText)
		{
			TargetLabel.text = labelText;
		}


		/// <summary>
		/// Clears every use and lock flag, the stored LOCK_AD_ITEM flag and all three ADD_ITEM
		/// keys. Per-item "_SELECTED" keys are kept so LoadSavedItemSelections can restore them.
		/// </summary>
		private void ResetItemSelection()
		{
			useLeftItem   = false;
			useMiddleItem = false;
			useRightItem  = false;

			lockLeftItem   = false;
			lockMiddleItem = false;
			lockRightItem  = false;

			lockItemFromAd = false;

			PlayerPrefs.SetInt("ADD_ITEM_1", 0);
			PlayerPrefs.SetInt("ADD_ITEM_2", 0);
			PlayerPrefs.SetInt("ADD_ITEM_3", 0);
			PlayerPrefs.Save ();
		}

		/// <summary>
		/// Replays saved choices by calling the tap handlers. With the flags just reset, each
		/// handler takes its select branch. The count check keeps an empty slot from raising its
		/// missing-item event, and the last replayed slot is left in selectIndex.
		/// </summary>
		private void LoadSavedItemSelections()
		{
			var isLeftItemSelected   = itemData1 == null ? false : PlayerPrefsX.GetBool(itemData1.descriptiveName.ToUpper() + "_SELECTED", false);
			var isMiddleItemSelected = itemData2 == null ? false : PlayerPrefsX.GetBool(itemData2.descriptiveName.ToUpper() + "_SELECTED", false);
			var isRightItemSelected  = itemData3 == null ? false : PlayerPrefsX.GetBool(itemData3.descriptiveName.ToUpper() + "_SELECTED", false);

			if (isLeftItemSelected && inventoryController.GetCount(itemData1) > 0)
				HandleLeftItem_TextureClicked();

			if (isMiddleItemSelected && inventoryController.GetCount(itemData2) > 0)
				HandleMediumItem_TextureClicked();

			if (isRightItemSelected && inventoryController.GetCount(itemData3) > 0)
				HandleRightItem_TextureClicked();
		}

		/// <summary>
		/// After the slot graphics are refreshed, the last tapped slot is selected as a tap would
		/// select it if it now owns its item and is unselected, and selectIndex is cleared. If the
		/// slot is still empty, selectIndex stays set for the next change.
		/// </summary>
		public void HandleInventoryContentChanged()
		{
			UpdateItemGraphics();
			
			if (selectIndex == 0)
			{
				if (inventoryController.GetCount(itemData1) > 0 && useLeftItem == false)
				{
					useLeftItem = true;
					if (anyLockedItems == false && lockItemFromAd == true)
						lockLeftItem = true;

					leftCountLabel.text = string.Empty;
					leftFrameTexture.spriteName = frameActive;
					leftFrameTexture.GetComponent<UIButton>().normalSprite = leftFrameTexture.spriteName;
					PlayerPrefs.SetInt("ADD_ITEM_1", 1);

					PlayerPrefsX.SetBool(itemData1.descriptiveName.ToUpper() + "_SELECTED", true);
					PlayerPrefs.Save ();

					selectIndex = -1;
				}
			}
			else if (selectIndex == 1)
			{
				if (inventoryController.GetCount(itemData2) > 0 && useMiddleItem == false)
				{
					useMiddleItem = true;
					if (anyLockedItems == false && lockItemFromAd == true)
						lockMiddleItem = true;

					middleCountLabel.text = string.Empty;
					middleFrameTexture.spriteName = frameActive;
					middleFrameTexture.GetComponent<UIButton>().normalSprite = middleFrameTexture.spriteName;
					PlayerPrefs.SetInt("ADD_ITEM_2", 1);

					PlayerPrefsX.SetBool(itemData2.descriptiveName.ToUpper() + "_SELECTED", true);
					PlayerPrefs.Save ();

					selectIndex = -1;
				}
			}
			else if (selectIndex == 2)
			{
				if (inventoryController.GetCount(itemData3) > 0 && useRightItem == false)
				{
					useRightItem = true;
					if (anyLockedItems == false && lockItemFromAd == true)
						lockRightItem = true;

					rightCountLabel.text = string.Empty;
					rightFrameTexture.spriteName = frameActive;
					rightFrameTexture.GetComponent<UIButton>().normalSprite = rightFrameTexture.spriteName;
					PlayerPrefs.SetInt("ADD_ITEM_3", 1);

					PlayerPrefsX.SetBool(itemData3.descriptiveName.ToUpper() + "_SELECTED", true);
					PlayerPrefs.Save ();

					selectIndex = -1;
				}
			}
		}


		/// <summary>
		/// Stores the recipient and asks for confirmation; with no listener nothing further
		/// happens.
		/// </summary>
		public void SendLifeButtonClicked(string id)
		{
			sendLifeId = id;

			if (ActionDoubleChoiceRequestEvent != null)
			{
				ActionDoubleChoiceRequestEvent("Send a Life?", string.Format("Do you want to send {0} a life?", sendLifeId),
					HandleSendLife, HandleCancelSendLife, "Yes", "No");
			}
		}

		/// <summary>
		/// Logs analytics, then asks the Facebook service to send a life, with
		/// HandleSendLifeReturned as the result callback.
		/// </summary>
		private void HandleSendLife()
		{
			AnalyticsManager.OnSendLife(mazeInfo.levelId, GameState.CurrentGameLocation);
			dalvizoFacebookService.SendLife(sendLifeId, HandleSendLifeReturned);
		}

		private void HandleCancelSendLife()
		{
			
		}

		/// <summary>
		/// One life is removed from the inventory only when the response text contains "success";
		/// any other response leaves lives unchanged.
		/// </summary>
		private void HandleSendLifeReturned(FBResult result)
		{
			Debug.Log("result: " + result.Text);
			if (result.Text.Contains("success"))
			{
				inventoryController.RemoveItem(inventoryController.GetLivesData(), 1);
			}
		}

		/// <summary>
		/// Keeps the send-lives button text in step with the Facebook login state.
		/// </summary>
		public void OnLoginStateChanged()
		{
			sendLivesButtonLabel.text = dalvizoFacebookService.IsLoggedIn ? "SEND LIVES" : "CONNECT";
		}
	}
}
