/*
 * Runs the side menu. The view raises button events, and this controller opens or closes the
 * button panel, pauses or resumes the game through gameManager, and toggles audio. The more button
 * either quits the maze, returns to the login view, or opens settings. Initialize must run before
 * any other member, because mView is null until then; it subscribes the view's button events,
 * registers for game-location changes and starts with the panel closed. The activated flag records
 * whether the panel is open and decides which branch the menu button takes, while
 * HandleSceneChange keeps isExitButton in step with the current location.
 */
using UnityEngine;
using Minotia.View;
using Minotia;
using Dalvizo;

namespace Minotia.Controller
{
	public class SideMenuViewController : MinotiaViewController
	{
		public SettingsViewController settingsViewController;
		public PauseViewController pauseViewController;
		public LoadingViewController loadingViewController;
		public LoginViewController loginViewController;
		public IGameManager gameManager;
		/// <summary>
		/// Tracks whether the menu button itself is shown, through DisplaySideMenuButton and
		/// HideSideMenuButton; it is separate from activated, which tracks the button panel.
		/// </summary>
		public bool IsActive { get{ return isActive; } }
		
		public IMazeController mazeController;
		
		/// <summary>
		/// When true, opening the menu pauses a running game; it is set only through SetPauseMenu.
		/// </summary>
		private bool isPauseMenu;
		/// <summary>
		/// Chooses what the more button does: exit when true, open settings when false.
		/// </summary>
		private bool isExitButton = false;
		private SideMenuView mView;
		public override MinotiaView view { get { return mView; } }

		private bool activated;
		private bool isActive = false;

	    public override MinotiaViewController Initialize( MinotiaView _view )
		{
			mView = _view as SideMenuView;

			// Hook up handlers
			mView.MenuButtonClickedEvent += HandleMenuButtonClickedEvent;
			mView.SoundFXButtonClickedEvent += HandleSoundFXButtonClickedEvent;
			mView.MusicButtonClickedEvent += HandleMusicButtonClickedEvent;
			mView.InfoButtonClickedEvent += HandleInfoButtonClickedEvent;
			mView.CloseInfoButtonClickedEvent += HandleCloseInfoButtonClickedEvent;
			mView.MoreButtonClickedEvent += HandleMoreButtonClickedEvent;
			mView.TouchBlockButtonClickedEvent += HandleTouchBlockButtonClickedEvent;
			GameState.TrackGameLocationChange(HandleSceneChange);
			// Starting with the panel closed means the first menu button click takes the opening
			// branch.
			DeactivateController();
			return this;
		}

		/// <summary>
		/// On the title screen the more button acts as settings; any other destination turns it
		/// into an exit button, so moving to the maze sets isExitButton to true.
		/// </summary>
		public void HandleSceneChange( GameState.GameLocation fromLocation, GameState.GameLocation toLocation )
		{
			if (toLocation == GameState.GameLocation.TITLE_SCREEN)
			{
				mView.SetExitButton(false);
				isExitButton = false;
			}
			else
			{
				mView.SetExitButton(true);
				isExitButton = true;
			}
		}   

		public void DisplaySideMenuButton()
		{
			// The game object is switched on before Display, so a menu that was deactivated
			// earlier becomes visible again.
			mView.gameObject.SetActive(true);
			mView.Display();
			isActive = true;
		}
		
		public void HideSideMenuButton()
		{
			mView.Hide();
			isActive = false;
		}

		/// <summary>
		/// Stores the flag for later menu openings and passes it to the view.
		/// </summary>
		public void SetPauseMenu(bool state)
		{
			isPauseMenu = state;
			mView.SetPauseMenu(state);
		}
		
		public override void ActivateController()
		{
			// Activate button panel
			activated = true;
			mView.ActivateButtonPanel(activated);
		}		
		
		private void DeactivateController()
		{
			// Deactivate button panel
			activated = false;
			mView.ActivateButtonPanel(activated);
		}

	    public void HandlePauseButtonPushed()
	    {
			pauseViewController.view.gameObject.SetActive(true);
			pauseViewController.view.GetComponent<PauseView>().Show();
	    }	

		/// <summary>
		/// Switches the pause view's object on and then calls Hide, so hiding goes through
		/// PauseView's own logic.
		/// </summary>
		public void HandleResumeButtonPushed()
	    {
			pauseViewController.view.gameObject.SetActive(true);
			pauseViewController.view.GetComponent<PauseView>().Hide();
	    }		

	    private void HandleMenuButtonClickedEvent()
	    {
			// Once the maze level is complete, the menu button does nothing.
			if (mazeController.IsLevelComplete()) {
				return;
			}

			// Closing hides the panel and the pause view, resumes the game if it is paused and
			// logs the close. Opening shows the panel and pauses only when isPauseMenu is set,
			// then shows the pause view only if the game ended up paused. A non-pause menu over a
			// running game therefore shows no pause view.
			if (activated)
			{
				// Hide Button Panel
				DeactivateController();
				
				// Hide Pause Button
				HandleResumeButtonPushed();
				
				// Resume Game
				if (gameManager.IsPaused())
					gameManager.ResumeGame();

				//Analytics
				AnalyticsManager.OnCloseMenu(GameState.CurrentGameLocation);
			}
			else
			{
				// Show Button Panel
				ActivateController();

				// Pause Game
				if (!gameManager.IsPaused() && isPauseMenu)
					gameManager.PauseGame();

				// Show Pause Button
				if (gameManager.IsPaused())
					HandlePauseButtonPushed();

				//Analytics
				AnalyticsManager.OnOpenMenu(GameState.CurrentGameLocation);
			}
	    }

		// TouchBlock close button
		private void HandleTouchBlockButtonClickedEvent()
		{
			// Hide Button Panel
			DeactivateController();

			// Resume Game
			if (gameManager.IsPaused())
				gameManager.ResumeGame();
			
			// On this close path the pause view is hidden after resuming; the menu-button close
			// path hides it before resuming.
			HandleResumeButtonPushed();

			//Analytics
			AnalyticsManager.OnCloseMenu(GameState.CurrentGameLocation);
		}
	    
	    /// <summary>
	    /// Toggles by reading the current setting and passing its inverse.
	    /// </summary>
	    private void HandleSoundFXButtonClickedEvent()
	    {
			AudioController.EnableSfx(!AudioController.SfxEnabled);
	    }
	    
	    private void HandleMusicButtonClickedEvent()
	    {
			AudioController.EnableMusic(!AudioController.MusicEnabled);
	    }
	    
	    private void HandleInfoButtonClickedEvent()
	    {
	    }	  
	    
	    private void HandleCloseInfoButtonClickedEvent()
	    {
	    }	    
	    
	    /// <summary>
	    /// The exit branch quits the maze directly when the maze scene is loaded; otherwise it goes
	    /// to the login view. The settings branch closes the panel and opens settings.
	    /// </summary>
	    private void HandleMoreButtonClickedEvent()
	    {
			if (isExitButton)
			{
				// if we're quitting during the maze games we need to do some extra stuff
				if (Application.loadedLevelName == "02 - Maze")
				{
					// Time.timeScale is set back to 1 before the pause view and menu are hidden
					// and the quit event is fired.
					Time.timeScale = 1;
	                pauseViewController.view.GetComponent<PauseView>().Hide();
					mView.Hide();
					mazeController.TriggerManualQuitEvent();
					return;
				}
				
				// Load Loading Screen
				loadingViewController.view.GetComponent<LoadingView>().StartLoading(false);
				// The loading view is started and then stopped straight away, with null arguments.
				loadingViewController.view.GetComponent<LoadingView>().StopLoading(null, null);
				// Go to login screen...
				loginViewController.view.SetAsView();
				// Reuses the menu button handler: if the panel is open this closes it and resumes
				// the game, but it returns early if the level is complete.
				HandleMenuButtonClickedEvent();
			}
			else
			{
		        // Hide Button Panel
		        DeactivateController();
		        
		        // ActivateMore...
		        if (settingsViewController != null)
		        {
					// Settings open only when a settings controller is assigned; the panel is
					// closed either way.
					settingsViewController.view.GetComponent<SettingsView>().Show();
				}
			}
	    }
	}
}
