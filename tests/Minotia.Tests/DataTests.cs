/*
 * Checks that the level catalogue, loaded by the game's own state, matches its data and that the
 * menus give the level rewards it names. The first test checks ids, links, goals and items, then
 * builds each distinct maze file once through MazeTests.Play. It renders every data tile and every
 * built tile into the same text so that the two lists can be compared whole. The other two tests
 * drive the menus or a level with Launch, Click and Play, and read the results back through
 * Resolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalvizo;
using Minotia.View;
using MinotiaHost;
using UnityEngine;
using Xunit;
using Goal = Dalvizo.MazeData.LevelGoal;
using Object = UnityEngine.Object;

namespace Minotia.Tests
{
    /// <summary>The catalogue and its levels, loaded and built by the game's own code.
    /// The catalogue runs to the last level the tutorials name, with their goals, items and rewards.</summary>
    public class DataTests : HostTests
    {
        /// <summary>
        /// Keeps only x and z, each rounded to a whole number, so (3.2, 0.5, 6.8) becomes "3,7".
        /// </summary>
        static string Cell(Vector3 p) => Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.z);
        /// <summary>
        /// Gives a leading space and the word only when the flag is set, so unset flags add nothing
        /// to the text.
        /// </summary>
        static string Has(bool on, string what) => on ? " " + what : "";

        /// <summary>A tile as its data describes it, and as the maze built it.</summary>
        static string Described(MazeData d, int i) => Cell(d.positions[i]) + " " + d.tileTypes[i] + " " + d.colorIds[i]
            + Has(d.startZones[i], "start@" + Cell(d.positions[i])) + Has(d.endZones[i], "end@" + Cell(d.positions[i]))
            + Has(d.isGateTile[i], "gate") + Has(d.isStoneTile[i], "stone") + Has(d.isTimeCapsuleTile[i], "capsule") + Has(d.isHadesCoinTile[i], "token")
            + Has(d.artifactLocations[i], "key") + Has(d.thunderboltLocations[i], "bolt") + Has(d.bossLocations[i], "boss") + Has(d.chestLocations[i], "chest");

        static string Built(Tile t) => Cell(t.transform.position) + " " + t.Type + " " + t.colorId
            + Has(t.startZone, "start@" + (t.startZone ? Cell(t.startZone.transform.position) : "")) + Has(t.endZone, "end@" + (t.endZone ? Cell(t.endZone.transform.position) : ""))
            + Has(t.gate, "gate") + Has(t.stone, "stone") + Has(t.timeCapsule, "capsule") + Has(t.hadesCoin, "token")
            + Has(t.artifactLocation, "key") + Has(t.thunderboltLocation, "bolt") + Has(t.bossLocation, "boss") + Has(t.chestLocation, "chest");

        [Fact]
        public void EveryLevelOfTheCatalogueLoadsAndBuildsAsItsDataSays()
        {
            Fresh.Engine();
            var levels = GameState.Instance.allMazeInfo.combinedMazeInfos;
            // Requires the keys to be exactly 0 through 75, with no gaps or extras.
            Assert.Equal(Enumerable.Range(0, 76), levels.Keys.OrderBy(k => k));
            // Level 0 gets -1 as its previous id from levelId - 1, and only level 75 has -1 as its
            // next id.
            Assert.All(levels.Values, l => Assert.Equal((l.levelId - 1, l.levelId < 75 ? l.levelId + 1 : -1), (l.previousMazeID, l.nextMazeID)));
            // Every goal value is used by some level, and no level uses a value outside the enum.
            Assert.Equal(Enum.GetValues<Goal>(), levels.Values.Select(l => l.levelGoal).Distinct().OrderBy(g => g));
            Assert.Equal((Goal.FindAllKeys, Goal.DefeatTheBoss), (levels[7].levelGoal, levels[9].levelGoal));   // the tutorials' new kinds of level
            foreach (var (id, item) in new[] { (11, "Hermes' Elixir"), (13, "Midas Touch"), (16, "Aphrodite's Desire"), (37, "Heightened Senses"), (46, "Ariadne's String"), (75, "Eye Of Plutus") })
                Assert.Contains(item, levels[id].itemsForMazeName);   // the item its level info gives and selects

            // Later levels that share a maze file are checked only for matching goal and counts,
            // not rebuilt.
            var built = new Dictionary<string, MazeInfo>();   // each maze file built once, by its first level
            for (int id = 0; id < levels.Count; id++)
            {
                if (built.TryGetValue(levels[id].GetMazeData().name, out var first))
                {
                    Assert.Equal((first.levelGoal, first.keyCount, first.bossCount, first.numHadesCoins), (levels[id].levelGoal, levels[id].keyCount, levels[id].bossCount, levels[id].numHadesCoins));
                    continue;
                }
                // With begin false, Play stops once the maze is initialized or after 5 seconds
                // (150 frames).
                var maze = MazeTests.Play(id, begin: false);   // the maze scene builds GameState's current level
                var info = built[levels[id].GetMazeData().name] = GameState.GetMazeInfo(id);
                var data = info.GetMazeData();
                Assert.True(maze.IsInitialized(), info.name + " built and preloaded");
                Assert.Equal(data.name, maze.GetMazeData().name);

                // Compares tile by tile in order, so a wrong count, order or flag each fails the
                // test.
                Assert.Equal(Enumerable.Range(0, data.tileCount).Select(i => Described(data, i)), maze.tiles.Select(Built));
                var boxes = Object.FindObjectsOfType<BoxCollider>();
                // Each data collider needs some box with an exact matching position, centre and
                // size; one box may match several entries.
                for (int i = 0; i < data.colliderCount; i++)
                    Assert.Contains(boxes, b => b.transform.position == data.colliderPositions[i] && b.center == data.colliderCenters[i] && b.size == data.colliderSizes[i]);

                var goal = info.levelGoal;
                bool keys = goal == Goal.FindAllKeys || goal == Goal.FindAllKeysWithTimeCapsules, boss = goal == Goal.DefeatTheBoss;
                // Key goals expect keyCount artefacts, the teleporting goal exactly one, and every
                // other goal none.
                Assert.Equal(keys ? info.keyCount : goal == Goal.FindTeleportingArtefact ? 1 : 0, Object.FindObjectsOfType<Artefact>().Length);
                Assert.Equal(boss ? info.bossCount : 0, maze.GetBosses().Count);
                // The expected bolt count is the number of set flags in the data, and it is
                // expected only on boss levels.
                Assert.Equal(boss ? data.thunderboltLocations.Count(l => l) : 0, Object.FindObjectsOfType<Thunderbolt>().Length);
                Assert.Equal(info.numHadesCoins, maze.GetHadesCoins().Count);
                Assert.Empty(Engine.Exceptions);
            }
        }

        [Fact]
        public void TheMapListsEveryLevelAndLevelId11sInfoGivesThreeHermesElixirsThenTheRatingRequest()
        {
            Launch(150);
            PlayerPrefs.SetInt("MAZE_11_COMPLETED", 1);   // level id 10, before id 11, done
            Click("HandlePlayButtonClicked", 100);
            // The map's highest level label reads "76", one per level.
            Assert.Contains("nameLabel: \"76\"", Scenes.Show());

            Click("HandleMazeButtonClicked11", 60);
            Assert.Contains("select Hermes' Elixir", Label(Object.FindObjectOfType<DalvizoAlertView>(), "AlertBodyWindowLabel"));
            Click("HandleNext_TextureClicked", 60);
            Click("HandleNext_TextureClicked", 60);   // the reward's OK

            Assert.Equal(3, Resolve<IInventoryController>().GetHermesElixirCount());
            Assert.Equal("market://details?id=", Assert.Single(Engine.OpenedURLs));   // the rating dialog answered "SURE!"
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void CompletingLevelId9EndsTheTutorialsWith1500Coins()
        {
            var maze = MazeTests.Play(9);
            var inventory = Resolve<IInventoryController>();
            foreach (var token in maze.GetHadesCoins().ToList()) token.Trigger(maze.GetPlayer(), inventory, maze);
            maze.EndOfLevel();
            // Runs at most 400 frames waiting for the win view, then 30 more so it can settle.
            for (int i = 0; i < 400 && Showing<GameOverWinView>() == null; i++) Engine.Frame();
            Engine.Run(30);
            int coins = inventory.GetCoins();

            Click("HandleNext_TextureClicked", 30);   // "You beat the tutorial levels! Here's 1500 coins!"

            Assert.Equal(coins + 1500, inventory.GetCoins());
            Assert.Empty(Engine.Exceptions);
        }
    }
}
