/*
 * Wraps the loading screen view: Initialize must run first to cast the view and subscribe
 * ViewDidAppear, which shows the side menu button each time the loading screen appears. Other
 * controllers start loading through StartLoading, which passes the tip flag and minimum load time
 * on, with -1 when no time is given.
 */
using UnityEngine;
using Minotia.View;
using Zenject;
using Dalvizo;

namespace Minotia.Controller
{
    public class LoadingViewController : MinotiaViewController
    {
        private LoadingView mView;

        [Inject]
        public SideMenuViewController sideMenuViewController;

        public override MinotiaView view { get { return mView; } }

        public override MinotiaViewController Initialize(MinotiaView _view)
        {
            mView = _view as LoadingView;
            mView.ViewDidAppearEvent += ViewDidAppear;
            return this;
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            sideMenuViewController.DisplaySideMenuButton();
        }

        public override void ActivateController()
        {

        }

        public void SetMazeInfo(MazeInfo mazeInfo)
        {
            mView.SetMazeInfo(mazeInfo);
        }

        public void StartLoading(bool tip = false, float minLoadTime = -1)
        {
            mView.StartLoading(tip, minLoadTime);
        }

    }
}
