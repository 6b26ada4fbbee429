/*
 * Declares a callback-based Facebook session wrapper. Login, reauthorization and the invite dialog
 * report failure through a P31Error handler, and profile data and images arrive through their own
 * callbacks. The profile image call takes no error callback.
 */
using Minotia.Social;
using Prime31;
using System;
using UnityEngine;
using Object = UnityEngine.Object;


namespace Minotia.Social {
	public interface IFacebookSDKService {
    	bool IsLoggedIn();
		bool HasPublishPermissions();
		// Setup
		void SetAppVersion(float version);
		void EnableFacebookLogging();
		
		// Session
		void Login(Action handleSessionOpened, Action<P31Error> handleLoginFailed);
		void Reauthorize(Action handleReauthorizeSuccess, Action<P31Error> handleReauthorizeFailed);
		void GetFacebookMe(Action handleGetMe, Action<string> handleGetMeError);
		void GetFacebookProfileImage(string userId, Action<Texture2D> handleGetProfileImage);
		void ShowInviteDialogue(Action<string> handleDialogCompletedWithUrl, Action<P31Error> handleDialogFailedEvent);

		void Logout();
	}
}
