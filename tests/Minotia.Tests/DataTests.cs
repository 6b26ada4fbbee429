using System;
using System.Linq;
using Dalvizo;
using Minotia.View;
using UnityEngine;
using Xunit;
using Goal = Dalvizo.MazeData.LevelGoal;
using Object = UnityEngine.Object;

namespace Minotia.Tests
{
    /// <summary>Issue 7: the catalogue and its levels, loaded and built by the game's own code.</summary>
    public class DataTests : HostTests
    {
        static string Cell(Vector3 p) => Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.z);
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
            Assert.Equal(Enumerable.Range(0, levels.Count), levels.Keys.OrderBy(k => k));
            Assert.Equal(Enum.GetValues<Goal>().OrderBy(g => g), levels.Values.Select(l => l.levelGoal).OrderBy(g => g));   // one level a goal

            for (int id = 0; id < levels.Count; id++)
            {
                var maze = MazeTests.Play(id, begin: false);   // the maze scene builds GameState's current level
                var info = GameState.GetMazeInfo(id);
                var data = info.GetMazeData();
                Assert.True(maze.IsInitialized(), info.name + " built and preloaded");
                Assert.Equal(data.name, maze.GetMazeData().name);

                Assert.Equal(Enumerable.Range(0, data.tileCount).Select(i => Described(data, i)), maze.tiles.Select(Built));
                var boxes = Object.FindObjectsOfType<BoxCollider>();
                for (int i = 0; i < data.colliderCount; i++)
                    Assert.Contains(boxes, b => b.transform.position == data.colliderPositions[i] && b.center == data.colliderCenters[i] && b.size == data.colliderSizes[i]);

                var goal = info.levelGoal;
                bool keys = goal == Goal.FindAllKeys || goal == Goal.FindAllKeysWithTimeCapsules, boss = goal == Goal.DefeatTheBoss;
                Assert.Equal(keys ? info.keyCount : goal == Goal.FindTeleportingArtefact ? 1 : 0, Object.FindObjectsOfType<Artefact>().Length);
                Assert.Equal(boss ? info.bossCount : 0, maze.GetBosses().Count);
                Assert.Equal(boss ? data.thunderboltLocations.Count(l => l) : 0, Object.FindObjectsOfType<Thunderbolt>().Length);
                Assert.Equal(info.numHadesCoins, maze.GetHadesCoins().Count);
                Assert.Empty(Engine.Exceptions);
            }
        }
    }
}
