/*
 * Each test starts the host game, drives it by clicking named buttons and running frames, then
 * checks the views on screen, the inventory, the game state or the sounds playing. Until, Map and
 * Maze are the shared set-up steps: Map reaches the level map as a new player, and Maze goes on
 * from there into the first level's maze past its comic and start tutorial. Game services are
 * reached through Resolve, so tests read and change the same controller instances the views use.
 * Each test ends by asserting that Engine.Exceptions is empty, which catches failures that were
 * logged rather than thrown.
 */
using System.Collections.Generic;
using System.Linq;
using Dalvizo;
using Minotia.Controller;
using Minotia.View;
using MinotiaHost;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Minotia.Tests
{
    /// <summary>The six view controllers at work in the host's scenes, wired by MainMenuNavigationController.
    /// The scene's values they rest on: level info's stars, the item popup's and out-of-time buttons, the map's
    /// friend markers, the HUD's highlight ring, music and sounds.</summary>
    public class ControllerTests : HostTests
    {
        /// <summary>Runs frames until view T is on screen, at most max.</summary>
        static T Until<T>(int max) where T : MinotiaView
        {
            // Stops as soon as the view shows, so with max 1 a view already showing costs no frame
            // and one that is not gets exactly one frame to appear.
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
            // Presses the tutorial's Next button as soon as it can be clicked, running one frame
            // per failed try for up to 400 frames; the second press after 30 more frames is what
            // lands the test in the maze scene.
            for (int i = 0; i < 400 && !Scenes.Click("HandleNext_TextureClicked"); i++) Engine.Frame();
            Engine.Run(30);
            Click("HandleNext_TextureClicked", 30);
            Assert.Equal(Scenes.Maze, Application.loadedLevelName);
            // Cast to the concrete controller because the tests need members the interface lacks,
            // such as GetPlayer, GetMazeInfo and EndOfLevel.
            return (MazeController)Resolve<IMazeController>();
        }

        [Fact]
        public void AWonLevelsInfoShowsItsStarsGoalAndItems()
        {
            Launch(150);
            // The level results are written after launch but before the map and level info are
            // opened, so the view reads them when it is built.
            PlayerPrefs.SetInt("MAZE_1_COMPLETED", 1);
            PlayerPrefs.SetInt("MAZE_1_SCORE", 50000);
            PlayerPrefs.SetInt("MAZE_1_STAR_RATING", 2);
            Click("HandlePlayButtonClicked", 60);
            Click("HandleMazeButtonClicked0", 30);
            var info = Until<LevelInfoView>(1);
            // Inactive sprites are included so unlit stars count too: a rating of 2 must show the
            // first two stars and hide the third.
            Assert.Equal(new[] { true, true, false }, info.GetComponentsInChildren<UISprite>(true).Where(s => s.name.StartsWith("Star")).Select(s => s.gameObject.activeSelf));
            Assert.Equal("FIND THE PORTAL", Label(info, "gameTypeLabel"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PopupBuysWithCoinsAndGivesOneAdItemADay()
        {
            Map();
            var inventory = Resolve<IInventoryController>();
            Click("HandleMazeButtonClicked0", 30);
            Click("HandleLeftItem_TextureClicked", 30);
            var popup = Until<ItemPurchasePopupView>(1);
            var item = popup.GetItemData();
            // Taken before buying; the assert below expects, for example, 500 coins and a price of
            // 100 to leave 400, and the owned count to rise by the item's purchasedAmount.
            int coins = inventory.GetCoins(), count = inventory.GetCount(item);
            Click("HandleBuyButtonClicked", 30);
            Assert.Equal("Powerup PURCHASED!", Label(popup, "Frame_Texture_TitleLabel"));
            Assert.Equal((coins - item.price, count + item.purchasedAmount), (inventory.GetCoins(), inventory.GetCount(item)));
            Assert.Equal("OK", popup.GetComponentsInChildren<UILabel>().Single(l => l.transform.parent.name == "HandleUseButtonClicked").text);
            // After a purchase neither the buy nor the ad button may still be clickable; both
            // calls must return false.
            Assert.False(Scenes.Click("HandleBuyButtonClicked") || Scenes.Click("HandleAdButtonClicked"));

            Click("HandleUseButtonClicked", 30);
            Click("HandleMediumItem_TextureClicked", 30);
            Click("HandleAdButtonClicked", 30);
            // A count of exactly 1 shows that the ad gave one unit of an item the new player did
            // not own.
            Assert.Equal(1, inventory.GetCount(Until<ItemPurchasePopupView>(1).GetItemData()));
            Click("HandleUseButtonClicked", 30);
            Click("HandleRightItem_TextureClicked", 30);
            Assert.NotNull(Until<ItemPurchasePopupView>(1));
            // With the day's ad item already taken, the third item's popup still opens but offers
            // no ad button.
            Assert.False(Scenes.Click("HandleAdButtonClicked"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AFriendsProgressShowsTheirMarkerAndPictureOnTheLevelTheyReached()
        {
            Map();
            var app = Resolve<ApplicationModel>();
            app.OnFacebookGetFriendsComplete(new List<FriendData> { new FriendData { id = "2000", name = "Chloe" } });
            // The level data uses the same id as the friend list entry, which is how the map ties
            // the progress to that friend.
            app.SetFriendsLevelData(new List<PlayerLevelDataVO> { new PlayerLevelDataVO { allData = { new PlayerLevelData("2000", 0, "0_41000") } } });
            Object.FindObjectOfType<LevelNodeRoot>().SetFriendsProgress();
            // The marker is looked up under the map button whose maze has levelId 1; it must be
            // active and carry a picture texture.
            var marker = Object.FindObjectsOfType<UIMazeButton>().Single(b => b.MazeDetails.GetMazeInfo().levelId == 1).transform.Find("Friend1");
            Assert.True(marker.gameObject.activeSelf);
            Assert.NotNull(marker.GetComponent<UITexture>().mainTexture);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void MenuAndMazePlayTheirTracksClicksAndCoinsTheirSoundsAndMutingSilencesTheMusic()
        {
            Map();
            Assert.Contains("track1", Scenes.Playing());
            // Only two frames are run so the click sound is checked while it is still listed as
            // playing.
            Click("HandleMenuButtonClicked", 2);
            Assert.Contains("ButtonClick", Scenes.Playing());
            Click("HandleMusicButtonClicked", 30);
            Assert.DoesNotContain("track1", Scenes.Playing());

            var maze = Maze();
            Assert.Contains("track2", Scenes.Playing());
            var inventory = Resolve<IInventoryController>();
            // A coin pickup is spawned right on the player and given the inventory and maze, so
            // the player collects it within the two frames that follow.
            Minotia.Pool.Pool.Spawn(inventory.GetCoinData().pickupPrefab, maze.GetPlayer().Position, Quaternion.identity).Inject(inventory, maze);
            Engine.Run(2);
            Assert.Contains("CollectSound", Scenes.Playing());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheHudsHighlightRingTakesTheSizeOfItsItemsIcon()
        {
            Maze();
            // Inactive rings are included because the fourth one is hidden until its item alert
            // turns it on.
            var ring = Object.FindObjectOfType<HeadsUpDisplayView>().GetComponentsInChildren<CircleHighlightSettings>(true)[3];
            Object.FindObjectOfType<HeadsUpDisplayView>().ActivateItemAlert(4);   // the Athena's Way tutorial's OK
            Engine.Frame();
            Assert.True(ring.gameObject.activeInHierarchy);
            Assert.Equal(96f, ring.circleSize);
            // The particle range is expected at 80 percent of the ring size: 96 times 0.8 gives
            // 76.8, compared to three decimal places.
            Assert.Equal(96f * 0.8f, ring.moveParticle.m_Range, 3);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void CoinsLabelFollowsTheCoinsAndItsButtonOpensTheStore()
        {
            Map();
            var inventory = Resolve<IInventoryController>();
            inventory.AddItem(inventory.GetCoinData(), 20);
            Engine.Frame();
            // The label must follow the inventory one frame later: the new player's starting coins
            // plus the 20 added give 520.
            Assert.Equal("520", Label(Object.FindObjectOfType<CoinsView>(), "coinsLabel"));

            bool raised = false;
            // Subscribed before the click so the test can see the controller raised its event,
            // separately from the store opening.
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
            // The popup's title is kept so the popup reopened after quitting the store can be
            // checked as the same item's.
            string item = Label(Until<ItemPurchasePopupView>(1), "Frame_Texture_TitleLabel");
            Click("HandleCoinButtonClicked", 30);
            Assert.NotNull(Showing<BuyCurrencyView>());
            // Going to the store closes the item popup rather than leaving it under the store.
            Assert.Null(Showing<ItemPurchasePopupView>());

            Click("HandleQuitButtonClicked", 30);
            Assert.Null(Showing<BuyCurrencyView>());
            Assert.Equal(item, Label(Until<ItemPurchasePopupView>(1), "Frame_Texture_TitleLabel"));

            Click("HandleCoinButtonClicked", 30);
            // The first store item opens the same purchase popup, filled with that item's title
            // and real money price.
            Click("HandleItemButtonClicked0", 30);
            var popup = Until<ItemPurchasePopupView>(1);
            Assert.Equal("Bag of Coins", Label(popup, "Frame_Texture_TitleLabel"));
            Assert.Equal("$0.99", Label(popup, "MoneyValueLabel"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheHudsPopupClosedResumesTheGameAndLeftForTheStoreKeepsItPaused()
        {
            Maze();
            var game = Resolve<IGameManager>();
            // Quitting that popup must resume play, while leaving it for the store must keep the
            // game paused; the second click runs no frames, so the pause is checked at once.
            Click("HandleKronosBlessingButtonPushed", 30);   // none owned: the HUD pauses and opens the popup
            Click("HandleQuitButtonClicked", 30);
            Assert.False(game.IsPaused());
            Click("HandleKronosBlessingButtonPushed", 30);
            Click("HandleCoinButtonClicked", 0);
            Assert.True(game.IsPaused());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void WinShowsCongratulationsThenTheWinScreen()
        {
            Maze().EndOfLevel();   // the end zone's call as the player enters the portal
            Until<CongratulationsView>(300);
            // The congratulations view must last at least 30 more frames before the win screen
            // replaces it.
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
            // Waits up to 1,920 frames, enough for the level's time to run out with a margin
            // before the failure view.
            Until<FailureView>(60 * 30 + 120);   // the first level's 60 s run out
            Until<GameOverOutOfTimeView>(60);
            Assert.Null(Showing<FailureView>());
            int coins = Resolve<IInventoryController>().GetCoins();
            Click("HandleWatchVideoForExtraTime", 30);   // the ad, watched, gives 30 s
            Assert.Null(Showing<GameOverOutOfTimeView>());
            var maze = Resolve<IMazeController>();
            // The range allows for the frames run after the click, so a little less than the full
            // 30 s may remain.
            Assert.InRange(maze.GetTargetTime() - maze.GetCurrentTime(), 28f, 30f);
            // The extra time from the ad must cost no coins.
            Assert.Equal(coins, Resolve<IInventoryController>().GetCoins());

            Maze();
            // Out of lives instead of out of time must lead from the failure view to the retry
            // screen, never the continue offer.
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
            // The page label counts from 1 against the comic's total pages and moves on by one per
            // Next press.
            Assert.Equal("1 OF " + comic.comicPages.Length, Label(comic, "pageIndexLabel"));
            Click("HandleNavigateNextButtonPressed", 10);
            Assert.Equal("2 OF " + comic.comicPages.Length, Label(comic, "pageIndexLabel"));

            Click("HandleSkipButtonPressed", 150);
            Assert.Equal(Scenes.Maze, Application.loadedLevelName);
            // Skipping the comic loads the level whose button was clicked, the one with levelId 0.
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
            // 449 coins is one short, so the refill opens the store and the lives stay at 0.
            inventory.SetCoins(449);
            outOfLives.ActivateController();
            Until<GameOverOutOfLivesView>(30);
            Click("HandleRefillLivesButtonPressed", 30);
            Assert.NotNull(Showing<BuyCurrencyView>());
            Assert.Equal(0, inventory.GetLives());

            Click("HandleQuitButtonClicked", 30);
            inventory.SetCoins(450);
            Click("HandleRefillLivesButtonPressed", 30);
            // With 450 the refill fills the lives to the maximum and leaves 0 coins, so a refill
            // costs exactly 450 here.
            Assert.Equal(InventoryController.MAX_LIVES, inventory.GetLives());
            Assert.Equal(0, inventory.GetCoins());
            Assert.Null(Showing<GameOverOutOfLivesView>());

            outOfLives.ActivateController();
            Until<GameOverOutOfLivesView>(30);
            Click("HandleCloseButtonPressed", 0);
            // Closing runs no frames, so the loading view must already be appearing at once,
            // before the menu scene shows the level select.
            Assert.Equal(ViewState.Appearing, Object.FindObjectOfType<LoadingView>().state);
            Until<LevelSelectView>(60);
            Assert.Equal(Scenes.Menu, Application.loadedLevelName);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
