/*
 * Four tests walk the start from a fresh engine, each rebuilt from scratch, so no test depends on
 * another's run. Launch or its steps by hand load the title scene; Click then presses a button by
 * its handler name and runs frames so the next screen can come up. Each test checks the loaded
 * scene, the views shown and, except the loading test, that no exception was logged.
 */
using System.Linq;
using Dalvizo;
using Minotia.View;
using MinotiaHost;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Minotia.Tests
{
    /// <summary>The start through the host's scene set-up: title screen, guest play to the level map, a level into the maze.</summary>
    public class StartTests : HostTests
    {
        [Fact]
        public void StartReachesTheTitleScreen()
        {
            Launch(150);
            Assert.Equal(Scenes.Menu, Application.loadedLevelName);
            Assert.NotNull(Showing<LoginView>());
            Assert.Equal(GameState.GameLocation.TITLE_SCREEN, GameState.CurrentGameLocation);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ALoadingLeftUpLateInTheLastSessionLiftsOnTheNextStart()
        {
            // Launch's steps are done by hand so the saved preference can be written between the
            // engine reset and the start.
            Fresh.Engine();
            PlayerPrefs.SetFloat("LOAD_STATE_BAN", 1000f);   // loading began 1000 s into that session, which then ended
            Scenes.Register();
            Scenes.Start();
            Engine.Run(300);
            Assert.NotNull(Showing<LoginView>());
            // Twice the title test's frames: the loading view must be gone from what Scenes.Show()
            // reports by then.
            Assert.DoesNotContain("LoadingView", Scenes.Show());
        }

        [Fact]
        public void PlayAsGuestShowsTheLevelMap()
        {
            Launch(150);
            Click("HandlePlayButtonClicked", 60);
            var map = Showing<LevelSelectView>();
            Assert.NotNull(map);
            // One level-map button for each combined maze entry.
            Assert.Equal(GameState.Instance.allMazeInfo.combinedMazeInfos.Count, map.GetComponentsInChildren<UIMazeButton>().Length);
            Assert.Equal("5", Label(map, "HeartValueLabel"));
            // The coin label must match the inventory's own count, whatever that starts at.
            Assert.Equal(Resolve<IInventoryController>().GetCoins().ToString(), Label(Object.FindObjectOfType<CoinsView>(), "coinsLabel"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PickingALevelBuildsTheMaze()
        {
            Launch(150);
            Click("HandlePlayButtonClicked", 60);
            // The trailing 0 picks the first level, which the levelId check below confirms.
            Click("HandleMazeButtonClicked0", 30);
            Assert.NotNull(Showing<LevelInfoView>());
            Click("HandlePlayButtonClicked", 30);
            Click("HandleSkipButtonPressed", 150);   // the first level's comic
            Assert.Equal(Scenes.Maze, Application.loadedLevelName);
            Assert.NotNull(Showing<HeadsUpDisplayView>());
            var maze = (MazeController)Resolve<IMazeController>();
            Assert.True(maze.IsInitialized());
            Assert.Equal(0, maze.GetMazeInfo().levelId);
            Assert.NotEmpty(maze.tiles);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
