/*
 * Backs the title screen. The play and Facebook buttons each log analytics calls and then raise an
 * event for a listener. The Facebook button's label reads LOGOUT or CONNECT, following the current
 * login state.
 */
using UnityEngine;
using Dalvizo;

namespace Minotia.View
{
	public class LoginView : MinotiaView 
	{
		public event BasicDelegate PlayButtonClickedEvent;
		public event BasicDelegate PlayFacebookButtonClickedEvent;
		
		[SerializeField] private UIButton PlayButton;
		[SerializeField] private UIButton PlayFacebookButton;
		[SerializeField] private UILabel Play_Button_LabelLabel;
		[SerializeField] private UILabel PlayFacebook_Button_LabelLabel;

		public DalvizoFacebookService facebook;

		public override void willAppear ()
		{
			// This runs the base will-appear step before the label is set.
			base.willAppear ();
			PlayFacebook_Button_LabelLabel.text = facebook.IsLoggedIn ? "LOGOUT" : "CONNECT";
		}

		public override void didAppear ()
		{
			base.didAppear ();
			uiController.allowBackButton = true;
			GameState.CurrentGameLocation = GameState.GameLocation.TITLE_SCREEN;
		}

		public override void willDisappear ()
		{
		    base.willDisappear ();
		    uiController.allowBackButton = false;
		}

        /// <summary>
        /// Uses the same label rule as willAppear; call it to refresh the label while the screen is
        /// already shown.
        /// </summary>
        public void OnLoginStateChanged()
		{
			PlayFacebook_Button_LabelLabel.text = facebook.IsLoggedIn ? "LOGOUT" : "CONNECT";
		}

		public void HandlePlayButtonClicked()
		{
			AnalyticsManager.OnTitleScreenPlay();
			// Once didAppear has run, CurrentGameLocation is TITLE_SCREEN here, so that is the
			// location passed to analytics.
			AnalyticsManager.OnPlayClicked(GameState.CurrentGameLocation);
			PlayButtonClickedEvent ();
		}

		public void HandlePlayFacebookButtonClicked()
		{
			AnalyticsManager.OnTitleScreenFB();  
			PlayFacebookButtonClickedEvent ();
		}

		public void SetPlay_Button_LabelLabel(string labelText)
		{
			Play_Button_LabelLabel.text = labelText;
		}

		public void SetPlayFacebook_Button_LabelLabel(string labelText)
		{
			PlayFacebook_Button_LabelLabel.text = labelText;
		}
	}
}
