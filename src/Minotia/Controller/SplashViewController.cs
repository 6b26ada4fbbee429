/*
 * Splash screen controller that shows its view on activation and then hands control to the next
 * screen, based on how the user last logged in. An unknown login goes to the login controller, and
 * a manual login goes to level select. Zenject injects the dependencies into fields, and
 * Initialize must be called before ActivateController so that mView is set.
 */
using Minotia.Services;
using Minotia.View;
using Minotia;
using UnityEngine;
using Zenject;

namespace Minotia.Controller
{
    public class SplashViewController : MinotiaViewController
    {
        [Inject] private LoginViewController loginVC;
        [Inject] private LevelSelectViewController levelSelectVC;
        [Inject] private ApplicationModel appModel;
        
        private SplashView mView;
        public override MinotiaView view
        {
            get { return mView; }
        }

        public override MinotiaViewController Initialize(MinotiaView _view)
        {
            mView = _view as SplashView;
            return this;
        }

        public override void ActivateController()
        {
            Debug.Log("activated splash");
            mView.SetAsView();

            // A login type with no case here leaves only the splash view shown.
            switch (appModel.User.LoginType)
            {
                case UserLoginType.Unknown:
                    Debug.Log("no login data yet");
                    loginVC.ActivateController();
                    break;
                case UserLoginType.Facebook:
                    AttemptAutomaticLoginWithFacebook();
                    break;
                case UserLoginType.Manual:
                    levelSelectVC.ActivateController();
                    break;
            }
        }

        /// <summary>
        /// The Facebook path ends at the login controller, the same screen as the Unknown case.
        /// </summary>
        private void AttemptAutomaticLoginWithFacebook()
        {
            loginVC.ActivateController();
        }

    }
}
