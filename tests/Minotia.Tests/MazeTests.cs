using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dalvizo;
using Minotia.Controller;
using Minotia.View;
using MinotiaHost;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;
using Object = UnityEngine.Object;

namespace Minotia.Tests
{
    /// <summary>The maze's actors at work in the real levels, built and played through the host's maze scene.
    /// Time capsules, the teleporting key's first spot, one win per exit, a power-up pressed twice, pause and PLAY, the stone's orbiter.</summary>
    public class MazeTests : HostTests
    {
        MazeController maze;
        Player Player => maze.GetPlayer();

        /// <summary>The level as the level map starts it: the maze scene built, the goal shown, and play begun.</summary>
        internal static MazeController Play(int level, bool begin = true)
        {
            Fresh.Engine();
            Game.NewAppRun(typeof(Minotia.Pool.Pool));   // pooled copies go with the engine reset
            Scenes.Register();
            GameState.SetLevelToLoad(GameState.GetMazeInfo(level).name, level);
            Engine.LoadScene(Scenes.Maze);
            var maze = (MazeController)Resolve<IMazeController>();
            bool started = false;
            int calm = 0;   // frames in a row with the player in control: the tutorial alerts answered
            maze.OnMazeStartEvent += () => started = true;
            Run(maze, begin ? 20 : 5, () => begin ? (calm = started && maze.CanControlPlayer() ? calm + 1 : 0) > 10 : maze.IsInitialized());
            return maze;
        }

        /// <summary>Runs frames for up to that long or until done, answering each tutorial alert (which pauses play) as a player does.</summary>
        static void Run(MazeController maze, float seconds, Func<bool> done = null)
        {
            for (int i = 0; i < seconds * 30 && !(done != null && done()); i++)
            {
                if (maze.IsPaused() && !Scenes.Click("HandleNext_TextureClicked")) Scenes.Click("HandleClose_TextureClicked");
                Engine.Frame();
            }
        }

        void Run(float seconds, Func<bool> done = null) => Run(maze, seconds, done);

        /// <summary>Holds the joystick toward a way on the ground, through the camera's view as the player sees it.</summary>
        static void Hold(Vector3 aim)
        {
            var ahead = Camera.main.transform.forward;
            aim.y = ahead.y = 0f;
            aim.Normalize(); ahead.Normalize();
            Scenes.Stick(Vector3.Dot(aim, Vector3.Cross(Vector3.up, ahead)), Vector3.Dot(aim, ahead));
        }

        /// <summary>Steers along the maze's own path to the target; lets go there or when done.</summary>
        void WalkTo(Func<Vector3> target, float seconds, Func<bool> done)
        {
            Run(seconds, () =>
            {
                var path = maze.ReturnPath(Player.Position, target());
                var aim = (path.Count > 1 ? path[1] : target()) - Player.Position;
                aim.y = 0f;
                if (done() || aim.magnitude < 0.1f) { Scenes.Stick(0, 0); return true; }
                Hold(aim);
                return false;
            });
        }

        static float Flat(Vector3 a, Vector3 b) { a.y = b.y = 0f; return Vector3.Distance(a, b); }
        static string Cells(IEnumerable<Vector3> path) => string.Join(" ", path.Select(p => Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.z)));
        static bool Logged(string name) => Analytics.Events.Any(e => e.name == name);

        [Fact]
        public void PathGoesAroundWallsAndThroughTheGateOnlyOnceItsStoneIsCollected()
        {
            maze = Play(1);   // Maze 2 (FindAllKeys): the exit lies past a gate; its stone is on the way
            var line = Object.FindObjectOfType<LineRenderer>();   // CalculatePath draws the way to the exit on it
            Func<string> drawn = () => Cells(Enumerable.Range(0, line.positionCount).Select(line.GetPosition));

            // Locked gate at 4,3: the way stops at the reachable node nearest the exit, short of the wall at 3,2.
            Assert.Equal("1,7 2,7 3,7 3,6 3,5 2,5 1,5 1,4 1,3 2,3 3,3", drawn());

            var stone = maze.GetStones()[0].transform.position;
            Player.transform.position = new Vector3(stone.x, Player.Position.y, stone.z);
            Run(0.5f);

            Assert.False(maze.GetGates()[0].isLocked);
            var orbiting = Player.stonesInPossession.Single();   // the stone's effect circles the player in its gate's colour
            Assert.Equal(Player.stoneOrbiter.transform, orbiting.Value.parent);
            Assert.Equal(orbiting.Key, orbiting.Value.GetComponent<Renderer>().material.GetColor("_BaseColor"));
            Assert.Equal("1,5 1,4 1,3 2,3 3,3 4,3 5,3 6,3 7,3 7,2 7,1 6,1 5,1 4,1 3,1", drawn());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void JoystickMovesThePlayerAlongTheScreenUntilAWallStopsIt()
        {
            maze = Play(1);
            var start = Player.Position;   // 1.5,7 on the top row, closed by a wall from x 3.5
            Func<bool> east = () => { Hold(Vector3.right); return false; };   // up-right on the screen: along the row
            Run(0.3f, east);
            Assert.InRange(Player.Position.x - start.x, 0.5f, 1f);
            Assert.Equal(start.z, Player.Position.z, 2);

            Run(1.5f, east);
            Assert.Equal(3.5f - 0.25f, Player.Position.x, 2);   // against the wall, less the player's radius
            Assert.Equal(start.z, Player.Position.z, 2);
            Scenes.Stick(0, 0);
            Run(0.1f);
            Assert.Equal(Vector3.zero, Player.GetComponent<Rigidbody>().velocity);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AthenasWayLeadsTheFollowerAlongThePathToTheExitThenItComesBack()
        {
            maze = Play(0);   // Maze 1 (FindExitInTime)
            var inventory = Resolve<IInventoryController>();
            inventory.AddItem(inventory.GetAthenasWayData(), 1);
            var follower = maze.GetFollower().transform;
            var way = maze.ReturnPath(follower.position, maze.GetEndZone().position);

            Assert.True(Scenes.Click("HandleAthenasWayButtonPushed"));
            int reached = 0;
            Run(12, () => (reached += Flat(follower.position, way[Math.Min(reached, way.Count - 1)]) < 0.01f ? 1 : 0) == way.Count);
            Assert.Equal(way.Count, reached);   // every node of the way, in order, up to the exit
            Assert.True(Flat(follower.position, maze.GetEndZone().position) < 0.01f);
            Assert.Equal(0, inventory.GetAthenasWayCount());

            Run(15, () => Flat(follower.position, Player.Position) <= 1.01f);
            Assert.True(Flat(follower.position, Player.Position) <= 1.01f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BossCatchingThePlayerEndsTheRunInFailure()
        {
            maze = Play(5);   // Maze 6 (DefeatTheBoss): the boss starts at the far end of the top row
            var boss = maze.GetBosses()[0].transform;
            var home = Object.FindObjectOfType<BossLocation>().transform.position;
            Run(20, Player.IsDead);

            Assert.True(Player.IsDead());
            Assert.True(Flat(boss.position, Player.Position) < 0.6f);
            Assert.True(maze.TimedOut() && !maze.IsLevelComplete());
            Assert.True(Logged("OnKilledByBoss"));
            Run(3, () => Showing<FailureView>() != null);
            Assert.NotNull(Showing<FailureView>());

            Run(3, () => Showing<GameOverOutOfTimeView>() != null);   // then the offer to play on for coins
            Assert.True(Scenes.Click("HandlePlayOnButtonPressed"));
            Assert.False(Player.IsDead() || maze.TimedOut());
            Assert.True(Flat(boss.position, home) < 0.01f);   // the restart sent the boss back to its spawn tile
            Run(1);
            Assert.True(Flat(boss.position, home) > 0.3f);   // and it hunts again
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BossStopsAtTheRiverUntilItsTokensAreCollected()
        {
            maze = Play(5);   // the river tile at 3,3 is the only way down to the exit's rows
            var boss = maze.GetBosses()[0].transform;
            Player.transform.position = new Vector3(5f, Player.Position.y, 2f);
            Run(10);
            Assert.False(Player.IsDead());
            Assert.True(Flat(boss.position, new Vector3(3f, 0f, 4f)) < 0.01f);   // waiting on the bank

            var inventory = Resolve<IInventoryController>();
            foreach (var coin in maze.GetHadesCoins().ToList()) coin.Trigger(Player, inventory, maze);
            Run(10, Player.IsDead);
            Assert.True(Player.IsDead());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BossTouchedAfterAThunderboltIsDefeated()
        {
            maze = Play(5);
            var boss = maze.GetBosses()[0];
            bool bolt = false;
            maze.OnThunderboltCollectedEvent += () => bolt = true;
            WalkTo(() => Object.FindObjectOfType<Thunderbolt>().transform.position, 3, () => bolt);
            Assert.True(bolt);

            var weak = boss.transform.position;
            WalkTo(() => boss.transform.position, 9, () => !boss.gameObject.activeSelf);

            Assert.False(boss.gameObject.activeSelf);   // back in the pool
            Assert.Empty(maze.GetBosses());
            Assert.Equal(weak, boss.transform.position);   // weakened, it stood still
            Assert.True(Logged("OnBossKill"));
            Assert.False(Player.IsDead() || maze.TimedOut());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ReachingTheExitInTimeWinsTheLevel()
        {
            maze = Play(0);
            var inventory = Resolve<IInventoryController>();
            int coins = inventory.GetCoins();
            WalkTo(() => maze.GetEndZone().position, 15, maze.IsLevelComplete);
            Assert.True(maze.IsLevelComplete());

            Run(10, () => Showing<CongratulationsView>() != null);   // the jump, the bonus burst, the HUD's bonus, then the win
            Assert.NotNull(Showing<CongratulationsView>());
            Assert.True(maze.GetMazeInfo().HasBeenCompleted() && maze.GetMazeInfo().nextMaze.HasBeenUnlocked());
            Assert.True(inventory.GetCoins() > coins);
            Assert.Equal(true, Analytics.Events.Single(e => e.name == "OnBonusCoinsAwarded").data["first_completion"]);   // the jump's arc entered the exit once
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TimeCapsuleAddsKronosBlessingsTime()
        {
            maze = Play(3);   // Maze 4 (FindExitInTimeWithTimeCapsules)
            var capsule = maze.GetTimeCapsules()[0].transform.position;
            float time = maze.GetCurrentTime();
            Player.transform.position = new Vector3(capsule.x, Player.Position.y, capsule.z);
            Run(2);   // the pickup, then the follower's cast
            Assert.Equal(time + 2 - 60, maze.GetCurrentTime(), 1);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TeleportingKeyStartsWhereTheCompassPoints()
        {
            maze = Play(2);   // Maze 3 (FindTeleportingArtefact): three spots, each in another heading from the start
            Run(3);
            var key = Object.FindObjectOfType<Artefact>().transform;
            Assert.Equal(maze.CompassHeading(Player.transform, Camera.main.transform, key), maze.GetPlayerToArtefactHeading());
        }

        [Fact]
        public void HudCompassNamesTheSideOfTheScreenTheKeyLiesOn()
        {
            maze = Play(2);   // Maze 3: all three spots lie to the right of the camera's view from the start
            Run(3);
            var toKey = Object.FindObjectOfType<Artefact>().transform.position - Player.Position;
            string side = Vector3.Dot(toKey, Camera.main.transform.right) > 0f ? "East" : "West";
            Assert.EndsWith(side, Label(Showing<HeadsUpDisplayView>(), "directionLabel"));
        }

        [Fact]
        public void InventoryStartsAfterTheDeviceLanguageChanged()
        {
            Game.Scene();
            var culture = CultureInfo.CurrentCulture;
            // The last life was lost in a session in English; the next launch runs in German.
            PlayerPrefs.SetString("LAST_LIFE", new DateTime(2025, 12, 24, 18, 30, 0).ToString(new CultureInfo("en-US")));
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var inventory = Game.Scene(relaunch: true).Resolve<IInventoryController>();
                Assert.Empty(Engine.Exceptions);
                Assert.Equal(500, inventory.GetCoins());
                Assert.Equal(InventoryController.MAX_LIVES, inventory.GetLives());
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void PowerUpPressedAgainDuringItsCastStillGivesEachItsEffect()
        {
            maze = Play(0);
            var inventory = Resolve<IInventoryController>();
            inventory.AddItem(inventory.GetKronosBlessingData(), 2);
            float time = maze.GetCurrentTime();
            Assert.True(Scenes.Click("HandleKronosBlessingButtonPushed"));
            Run(0.5f);
            Assert.True(Scenes.Click("HandleKronosBlessingButtonPushed"));
            Run(1.5f);
            Assert.Equal(time + 2 - 120, maze.GetCurrentTime(), 1);
            Assert.Equal(0, inventory.GetKronosBlessingCount());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void HudPauseStopsTheClockAndPlayResumesIt()
        {
            maze = Play(0);
            Assert.True(Scenes.Click("HandlePauseButtonPushed"));
            float time = maze.GetCurrentTime();
            Run(1);
            Assert.NotNull(Showing<PauseView>());
            Assert.Equal(time, maze.GetCurrentTime());

            Assert.True(Scenes.Click("HandleResumeButtonPushed"));
            Run(1);
            Assert.Null(Showing<PauseView>());
            Assert.NotNull(Showing<HeadsUpDisplayView>());
            Assert.Equal(time + 1, maze.GetCurrentTime(), 1);

            Assert.True(Scenes.Click("HandleMenuButtonClicked"));   // the side menu pauses and shows the view without pushing it
            Run(1);
            Assert.True(Scenes.Click("HandleResumeButtonPushed"));
            Run(1);
            Assert.Null(Showing<PauseView>());
            Assert.False(maze.IsPaused());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PauseQuitAsksToConfirmFirst()
        {
            maze = Play(0);
            Assert.True(Scenes.Click("HandlePauseButtonPushed"));
            Run(1);
            Assert.True(Scenes.Click("HandleQuitButtonPushed"));
            Assert.Equal("ARE YOU SURE YOU WANT TO QUIT?", Label(Showing<PauseView>(), "titleLabel"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void GameOverRetryWithLivesLeftPlaysTheMazeAgain()
        {
            maze = Play(0);
            var retry = new UIGameOverRetryViewController { mazeController = maze, gameManager = maze,
                inventoryController = Resolve<IInventoryController>(), sceneController = Resolve<SceneController>() };
            retry.HandleRetryButtonPressedEvent();
            Assert.Equal(Scenes.Maze, Application.loadedLevelName);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
