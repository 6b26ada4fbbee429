/*
 * Runs the side menu: the view fades in and out through its own TweenAlpha, and a panel of sound,
 * music, info and more buttons opens behind a touch-blocking button. Presses are raised as events.
 * The sound and music handlers then redraw their icons from AudioController, and the info handler
 * fades in a how-to-play popup and logs analytics. allowPause is only stored here, for callers to
 * read through GetAllowPause.
 */
using UnityEngine;
using Dalvizo;

namespace Minotia.View
{
	public class SideMenuView : MinotiaView
	{

		[SerializeField] UIButton MenuButton;
		[SerializeField] UIButton SoundFXButton;
		[SerializeField] UIButton MusicButton;
		[SerializeField] UIButton InfoButton;
		[SerializeField] UIButton MoreButton;
		[SerializeField] TweenAlpha buttonPanel;
		[SerializeField] UIButton TouchBlockButton;

		[SerializeField] UISprite moreTexture;
		[SerializeField] UISprite musicTexture;
		[SerializeField] UISprite soundTexture;

		private string moreGraphic = "Icon_Settings";
		private string exitGraphic = "Icon_Quit_Small";
		private string musicEnabledGraphic = "Icon_Music_On_Small";
		private string musicDisabledGraphic = "Icon_Music_Off_Small";
		private string soundEnabledGraphic = "Icon_Audio_On_Small";
		private string soundDisabledGraphic = "Icon_Audio_Off_Small";


		bool allowPause = false;
		[SerializeField] UIWidget howToPlayPopup;
		/// <summary>
		/// Fetched lazily from this object on the first Display or Hide.
		/// </summary>
		TweenAlpha alpha;


		//The View API
		public event BasicDelegate MenuButtonClickedEvent;
		public event BasicDelegate SoundFXButtonClickedEvent;
		public event BasicDelegate MusicButtonClickedEvent;
		public event BasicDelegate InfoButtonClickedEvent;
		public event BasicDelegate CloseInfoButtonClickedEvent;
		public event BasicDelegate MoreButtonClickedEvent;
		public event BasicDelegate TouchBlockButtonClickedEvent;

		public void Display()
		{
			if(alpha == null)
			{
				alpha = GetComponent<TweenAlpha>();
			}
			alpha.PlayForward();
		}
		
		public void Hide()
		{
			if(alpha == null)
			{
				alpha = GetComponent<TweenAlpha>();
			}
			alpha.PlayReverse();
		}

		public void SetPauseMenu(bool state)
		{
			allowPause = state;
		}
		/// <summary>
		/// True turns the more button into an exit button by swapping both the sprite and the
		/// button's normal sprite; false restores the settings icon.
		/// </summary>
		public void SetExitButton(bool exit)
		{
			if(exit){
				//the more button becomes the exit button.
				moreTexture.spriteName = exitGraphic; 
				MoreButton.normalSprite = exitGraphic;
			}else{
				moreTexture.spriteName = moreGraphic;
				MoreButton.normalSprite = moreGraphic;
			}
		}
		
		public override void didAppear ()
		{
			base.didAppear();
			this.uiController.allowBackButton = true;
		}
		
		public override void willDisappear ()
		{
			base.willDisappear();
			this.uiController.allowBackButton = false;
		}

		public void HandleMenuButtonClicked()
		{
			this.MenuButtonClickedEvent();
		}
		
		public void HandleSoundFXButtonClicked()
		{
			SoundFXButtonClickedEvent();
			// The icon is read after the event, so it shows whatever state the listeners left in
			// AudioController; normalSprite is copied too so the button keeps the new icon after
			// hover.
			soundTexture.spriteName = AudioController.SfxEnabled ? soundEnabledGraphic : soundDisabledGraphic;
			SoundFXButton.normalSprite = soundTexture.spriteName;
			AnalyticsManager.OnToggleSFX(AudioController.SfxEnabled);
		}
		
		public void HandleMusicButtonClicked()
		{
			MusicButtonClickedEvent();
			musicTexture.spriteName = AudioController.MusicEnabled ? musicEnabledGraphic : musicDisabledGraphic;
			MusicButton.normalSprite = musicTexture.spriteName;
			AnalyticsManager.OnToggleMusic(AudioController.MusicEnabled);
		}
		
		public void HandleInfoButtonClicked()
		{
			InfoButtonClickedEvent();
			TweenAlpha.Begin(howToPlayPopup.gameObject, 0.25f, 1);
			// Analytics receives the level after the last completed one when there is one, and
			// otherwise the last completed level itself.
			MazeInfo level = GameState.Instance.lastCompletedLevel;
			if (level.nextMaze != null)
			{
				level = level.nextMaze;
			}
			AnalyticsManager.OnHowToPlay(level.levelId, GameState.CurrentGameLocation);
		}
		
		public void HandleCloseInfoButtonClicked()
		{
			TweenAlpha.Begin(howToPlayPopup.gameObject, 0.25f, 0);
		}
		
		public void HandleMoreButtonClicked()
		{
			MoreButtonClickedEvent();
		}
		
		public void HandleTouchBlockButtonClicked()
		{
			TouchBlockButtonClickedEvent();
		}
		
		public void ActivateButtonPanel(bool activate)
		{
			// The touch-block button is shown only while the panel is open; opening also syncs the
			// sound and music icons with AudioController.
			TouchBlockButton.gameObject.SetActive (activate);
			if(activate){
				buttonPanel.PlayForward();
				soundTexture.spriteName = AudioController.SfxEnabled ? soundEnabledGraphic : soundDisabledGraphic;
				musicTexture.spriteName = AudioController.MusicEnabled ? musicEnabledGraphic : musicDisabledGraphic;
				SoundFXButton.normalSprite = soundTexture.spriteName;
				MusicButton.normalSprite = musicTexture.spriteName;
			}else{
				buttonPanel.PlayReverse();
			}
		}
		
		public bool GetAllowPause()
		{
			return allowPause;
		}
	}
}
