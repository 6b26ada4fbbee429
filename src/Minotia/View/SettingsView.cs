/*
 * Backs the settings modal: it shows the notification preference held by NotificationManager, lets
 * the player toggle it, and fades an about popup in and out. Most button presses are raised as
 * events for a controller. Appearing marks the location as SETTINGS, and disappearing sets it to
 * TITLE_SCREEN.
 */
using UnityEngine;
using Dalvizo;

namespace Minotia.View
{
	public class SettingsView : MinotiaView 
	{
		const string NOTIFICATION_ON = "NOTIFICATIONS ON";
		const string NOTIFICATION_OFF = "NOTIFICATIONS OFF";

		public event BasicDelegate CloseButtonClickedEvent;
		public event BasicDelegate RestorePurchasesButtonClickedEvent;
		public event BasicDelegate NotificationsButtonClickedEvent;
		public event BasicDelegate AboutButtonClickedEvent;
		public event BasicDelegate CloseAboutButtonClickedEvent;

		bool notificationsEnabled = false;

		[SerializeField]
		UILabel notificationTextLabel;

		[SerializeField]
		UILabel notificationIconLabel;

		[SerializeField]
		UIWidget aboutPopup;

		//Constructor
		public SettingsView(){}

		//Show the modal window.
		public void Show()
		{
			TransitionController.transitionIn(this);
		}
		
		//Hide the modal window.
		public void Hide()
		{
			TransitionController.transitionOut(this);
		}

		public override void willAppear ()
		{
			base.willAppear ();
			// The label is refreshed from the stored preference each time the view is about to
			// appear.
			SetNotifications(NotificationManager.GetUserNotificationEnabledPreference());
		}

		public override void didAppear ()
		{
			AnalyticsManager.OnSettings();
			GameState.CurrentGameLocation = GameState.GameLocation.SETTINGS;
			base.didAppear ();
			this.uiController.allowBackButton = true;
		}

		public override void willDisappear ()
		{
			base.willDisappear ();
			this.uiController.allowBackButton = false;
		}

		public override void didDisappear ()
		{
			base.didDisappear ();
			GameState.CurrentGameLocation = GameState.GameLocation.TITLE_SCREEN;
		}

		void Update()
		{
			if(GameState.CurrentGameLocation != GameState.GameLocation.SETTINGS){
				return;
			}
		}

		public void CloseButtonClicked()
		{
			this.CloseButtonClickedEvent();
		}

		public void RestorePurchasesButtonClicked()
		{
			this.RestorePurchasesButtonClickedEvent();
		}


		public void NotificationsButtonClicked()
		{
			// Listeners are told before the preference flips.
			NotificationsButtonClickedEvent ();
			ToggleNotifications ();
		}

		public void AboutButtonClicked()
		{
			AnalyticsManager.OnAbout ();
			this.AboutButtonClickedEvent();
			// The about popup fades to full alpha over a quarter second, and
			// CloseAboutButtonClicked fades it back to zero.
			TweenAlpha.Begin(aboutPopup.gameObject, 0.25f, 1);
		}

		public void CloseAboutButtonClicked()
		{
			this.CloseAboutButtonClickedEvent();
			TweenAlpha.Begin(aboutPopup.gameObject, 0.25f, 0);
		}

		public void ToggleNotifications()
		{
			if(NotificationManager.GetUserNotificationEnabledPreference()){
				NotificationManager.TurnOffNotifications();
			}else{
				NotificationManager.TurnOnNotifications();
			}
			// The display reads the preference back after the change instead of negating the old
			// value, so it shows what NotificationManager actually stored.
			SetNotifications (NotificationManager.GetUserNotificationEnabledPreference ());
		}


		public void SetNotifications(bool state)
		{
			// On shows a red icon with NOTIFICATIONS ON, and off shows a grey icon with
			// NOTIFICATIONS OFF.
			notificationIconLabel.color = state ? Color.red : Color.grey;

			notificationTextLabel.text = state ? NOTIFICATION_ON : NOTIFICATION_OFF;

		}
	}
}
