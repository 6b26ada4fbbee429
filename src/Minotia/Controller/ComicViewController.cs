using UnityEngine;
using Minotia.View;
using Dalvizo;

namespace Minotia.Controller
{
    /// <summary>
    /// Controller for the story comic played before a comic level. The view pages through the
    /// comic itself; skipping, or playing from the last page, loads the level as the level info
    /// screen does.
    /// </summary>
    public class ComicViewController : MinotiaViewController
    {
        /// <summary>
        /// The view holds a single comic, which tells the story before the first level.
        /// </summary>
        private const int COMIC_LEVEL_ID = 0;

        public IGameManager gameManager;
        public SceneController sceneController;
        public LoadingViewController loadingViewController;
        public SideMenuViewController sideMenuViewController;
        public CoinsViewController coinsViewController;

        private ComicView mView;

        private MazeInfo mazeInfo;

        public override MinotiaView view { get { return mView; } }

        public override MinotiaViewController Initialize(MinotiaView _view)
        {
            mView = _view as ComicView;
            mView.OnNavigatePreviousEvent += HandleNavigatePreviousEvent;
            mView.OnNavigateNextEvent += HandleNavigateNextEvent;
            mView.OnSkipEvent += HandleSkipEvent;
            mView.ViewWillAppearEvent += ViewWillAppear;
            mView.ViewDidAppearEvent += ViewDidAppear;
            return this;
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            coinsViewController.HideCoinButton();
            sideMenuViewController.HideSideMenuButton();
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            // Lifts the loading screen the level info screen put up over the change to the comic.
            // The loading screen shows the side menu button when it appears, so the button is
            // hidden again once it has gone.
            loadingViewController.view.GetComponent<LoadingView>().StopLoading(null, sideMenuViewController.HideSideMenuButton);
        }

        public override void ActivateController()
        {

        }

        /// <summary>
        /// Keeps the maze to load once the comic ends.
        /// </summary>
        public void ActivateController(MazeInfo mazeInfo)
        {
            this.mazeInfo = mazeInfo;
        }

        public bool IsComicLevel(int levelId)
        {
            return levelId == COMIC_LEVEL_ID && mView.comicPages.Length > 0;
        }

        void HandleNavigatePreviousEvent()
        {

        }

        void HandleNavigateNextEvent()
        {

        }

        void HandleSkipEvent()
        {
            if (view.state != ViewState.On)
            {

                return;
            }

            // The tip and a minimum of 3 seconds are used only when coming from outside the maze
            // scene, as on the level info screen.
            if (Application.loadedLevelName != "02 - Maze")
            {
                loadingViewController.StartLoading(true, 3);
            }
            else
            {
                loadingViewController.StartLoading(false);
            }

            loadingViewController.view.ViewDidAppearEvent += LoadTheMaze;
        }

        public void LoadTheMaze()
        {
            GameState.SetLevelToLoad(mazeInfo.name, mazeInfo.levelId);

            // Replaying from inside the maze scene clears the pool before the same scene is
            // reloaded.
            if (Application.loadedLevelName == "02 - Maze")
            {
                Pool.Pool.Cleanup();
            }

            sceneController.LogActivity(true);
            sceneController.LoadSceneStandard("02 - Maze");
        }
    }
}
