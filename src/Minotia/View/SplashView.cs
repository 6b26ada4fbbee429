/*
 * Splash screen view that enables the back button while shown and disables it when leaving.
 */
using UnityEngine;

namespace Minotia.View
{
	public class SplashView : MinotiaView {

		public SplashView(){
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
	}
}
