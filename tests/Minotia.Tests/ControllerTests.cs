using Dalvizo;
using Minotia.Controller;
using Minotia.View;
using MinotiaHost;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Minotia.Tests
{
    /// <summary>Issue 5: the six view controllers at work in the host's scenes, wired by MainMenuNavigationController.</summary>
    public class ControllerTests : HostTests
    {
        /// <summary>Runs frames until view T is on screen, at most max.</summary>
        static T Until<T>(int max) where T : MinotiaView
        {
            for (int i = 0; i < max && Showing<T>() == null; i++) Engine.Frame();
            Assert.True(Showing<T>() != null, typeof(T).Name + " not shown");
            return Showing<T>();
        }

        /// <summary>A new player on the level map (guest play from the title screen).</summary>
        static void Map()
        {
            Launch(150);
            Click("HandlePlayButtonClicked", 60);
        }

        /// <summary>The first level under way: played from its level info (its comic skipped), the start tutorial read.</summary>
        static MazeController Maze()
        {
            Map();
            Click("HandleMazeButtonClicked0", 30);
            Click("HandlePlayButtonClicked", 30);
            if (Showing<ComicView>() != null) Click("HandleSkipButtonPressed", 0);
            for (int i = 0; i < 400 && !Scenes.Click("HandleNext_TextureClicked"); i++) Engine.Frame();
            Engine.Run(30);
            Click("HandleNext_TextureClicked", 30);
            Assert.Equal(Scenes.Maze, Application.loadedLevelName);
            return (MazeController)Resolve<IMazeController>();
        }

        [Fact]
        public void CoinsLabelFollowsTheCoinsAndItsButtonOpensTheStore()
        {
            Map();
            var inventory = Resolve<IInventoryController>();
            inventory.AddItem(inventory.GetCoinData(), 20);
            Engine.Frame();
            Assert.Equal("520", Label(Object.FindObjectOfType<CoinsView>(), "coinsLabel"));

            bool raised = false;
            Resolve<CoinsViewController>().OnButtonClickedEvent += () => raised = true;
            Click("HandleCoinsButtonClicked", 30);
            Assert.True(raised);
            Assert.NotNull(Showing<BuyCurrencyView>());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void StoreQuitReopensThePopupThatSentThePlayerAndAStoreItemGoesToThePopup()
        {
            Map();
            Click("HandleMazeButtonClicked0", 30);
            Click("HandleLeftItem_TextureClicked", 30);
            string item = Label(Until<ItemPurchasePopupView>(1), "Frame_Texture_TitleLabel");
            Click("HandleCoinButtonClicked", 30);
            Assert.NotNull(Showing<BuyCurrencyView>());
            Assert.Null(Showing<ItemPurchasePopupView>());

            Click("HandleQuitButtonClicked", 30);
            Assert.Null(Showing<BuyCurrencyView>());
            Assert.Equal(item, Label(Until<ItemPurchasePopupView>(1), "Frame_Texture_TitleLabel"));

            Click("HandleCoinButtonClicked", 30);
            Click("HandleItemButtonClicked0", 30);
            var popup = Until<ItemPurchasePopupView>(1);
            Assert.Equal("Bag of Coins", Label(popup, "Frame_Texture_TitleLabel"));
            Assert.Equal("$0.99", Label(popup, "MoneyValueLabel"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void WinShowsCongratulationsThenTheWinScreen()
        {
            Maze().EndOfLevel();   // the end zone's call as the player enters the portal
            Until<CongratulationsView>(300);
            Engine.Run(30);
            Assert.NotNull(Showing<CongratulationsView>());
            Until<GameOverWinView>(30);
            Assert.Null(Showing<CongratulationsView>());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void FailureLeadsToTheContinueOfferWhenOutOfTimeElseToRetry()
        {
            Maze();
            Until<FailureView>(60 * 30 + 120);   // the first level's 60 s run out
            Until<GameOverOutOfTimeView>(60);
            Assert.Null(Showing<FailureView>());

            Maze();
            Object.FindObjectOfType<MainMenuNavigationController>().HandleGameOverOutOfLives();
            Until<FailureView>(15);
            Until<GameOverRetryView>(60);
            Assert.Null(Showing<GameOverOutOfTimeView>());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AComicLevelShowsItsComicAndSkipLoadsTheMaze()
        {
            Map();
            Click("HandleMazeButtonClicked0", 30);
            Click("HandlePlayButtonClicked", 60);
            var comic = Until<ComicView>(1);
            Assert.Null(Showing<LoadingView>());
            Assert.Equal("1 OF " + comic.comicPages.Length, Label(comic, "pageIndexLabel"));
            Click("HandleNavigateNextButtonPressed", 10);
            Assert.Equal("2 OF " + comic.comicPages.Length, Label(comic, "pageIndexLabel"));

            Click("HandleSkipButtonPressed", 150);
            Assert.Equal(Scenes.Maze, Application.loadedLevelName);
            Assert.Equal(0, ((MazeController)Resolve<IMazeController>()).GetMazeInfo().levelId);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void OutOfLivesRefillsWithEnoughCoinsElseOpensTheStoreAndClosesToTheMenu()
        {
            Maze();
            var inventory = Resolve<IInventoryController>();
            var outOfLives = Resolve<GameOverOutOfLivesViewController>();
            inventory.SetLives(0);
            inventory.SetCoins(449);
            outOfLives.ActivateController();
            Until<GameOverOutOfLivesView>(30);
            Click("HandleRefillLivesButtonPressed", 30);
            Assert.NotNull(Showing<BuyCurrencyView>());
            Assert.Equal(0, inventory.GetLives());

            Click("HandleQuitButtonClicked", 30);
            inventory.SetCoins(450);
            Click("HandleRefillLivesButtonPressed", 30);
            Assert.Equal(InventoryController.MAX_LIVES, inventory.GetLives());
            Assert.Equal(0, inventory.GetCoins());
            Assert.Null(Showing<GameOverOutOfLivesView>());

            outOfLives.ActivateController();
            Until<GameOverOutOfLivesView>(30);
            Click("HandleCloseButtonPressed", 0);
            Assert.Equal(ViewState.Appearing, Object.FindObjectOfType<LoadingView>().state);
            Until<LevelSelectView>(60);
            Assert.Equal(Scenes.Menu, Application.loadedLevelName);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
