/*
 * Builds and runs one maze level in the scene named "02 - Maze". Initialize finds the player and
 * follower, reads the current maze settings and calls ConstructMaze. ConstructMaze spawns tiles,
 * blockers, collectibles, goal objects, chests and pathfinding nodes from the maze data's per-tile
 * arrays, then starts a coroutine on the player that briefly spawns and despawns the level's
 * assets before calling Restart. Each frame, Tick advances the level timer, ends the level once
 * time runs past the target, steers the teleporting-artefact follower and drops random coins.
 * Collectibles report back through the Collect methods, which raise the score and fire events;
 * EndOfLevel and the coroutines after it work out stars, bonus coins and saved results.
 */
using Minotia.Pool;
using Minotia.Services;
using Minotia.View;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Dalvizo
{
    public class MazeController : GameManager, IInitializable, ITickable, IGameManager, IMazeController
    {
        /// <summary>
        /// Base distances in world units. The Get…Distance methods multiply them by
        /// triggerDistanceModifier. The bonus catch box under the end zone is sized from the
        /// unscaled despawn distance.
        /// </summary>
        private const float PLAYER_TILE_TRIGGER_DISTANCE = 2.5f;
        private const float OBJECT_SPAWN_DISTANCE = 5f;
        private const float OBJECT_DESPAWN_DISTANCE = 10f;
        /// <summary>
        /// Base camera size. SetCameraOrthographicSizeModifier sets the main camera to this value
        /// times the modifier, so a modifier of 2 gives a size of 6.
        /// </summary>
        private const float CAMERA_ORTHOGRAPHIC_SIZE = 3f;

        /// <summary>
        /// Points added to score per collection. Key goals add SCORE_KEY per key, the
        /// teleporting-artefact goal adds SCORE_ARTEFACT instead, and a win adds SCORE_PORTAL once.
        /// The rest are added per time capsule, thunderbolt and Hades coin; GetScore adds a
        /// remaining-time bonus on top.
        /// </summary>
        private const int SCORE_KEY = 10000;
        private const int SCORE_ARTEFACT = 25000;
        private const int SCORE_PORTAL = 15000;
        private const int SCORE_TIME_CAPSULE = 1250;
        private const int SCORE_THUNDERBOLT = 20000;
        private const int SCORE_HADES_COIN = 2500;

        #region Events
        /// <summary>
        /// Each raise site checks for a null handler first, so an event with no subscribers is
        /// skipped. The int and float arguments carry the running key count, bonus coin total,
        /// Hades coin count or remaining seconds.
        /// </summary>
        public event BasicDelegate OnMazeDataLoadedEvent;
        public event BasicDelegate OnGameOverWinEvent;
        public event FloatDelegate OnEnteredPortalEvent;
        public event IntDelegate OnBonusShownEvent;
        public event BasicDelegate OnGameOverOutOfLivesEvent;
        public event BasicDelegate OnGameOverOutOfTimeEvent;
        public event IntDelegate OnCollectKeyEvent;
        public event BasicDelegate OnCoinCollectedEvent;
        public event BasicDelegate OnArtefactCollectedEvent;
        public event BasicDelegate OnTimeCapsuleCollectedEvent;
        public event BasicDelegate OnThunderboltCollectedEvent;
        public event IntDelegate OnHadesCoinCollectedEvent;
        public event BasicDelegate OnGameQuitEvent;
        public event BasicDelegate OnArtefactObjectPositionChangedEvent;
        public event BasicDelegate OnArtefactCameraPositionChangedEvent;
        public event BasicDelegate OnMazeStartEvent;
        public event BasicDelegate OnMazeRestartEvent;
        #endregion

        #region Properties
        /// <summary>
        /// Returns the main camera's position. PreloadAssetsAndRestart first moves the camera to
        /// (0, 200, 0), so the temporary preload objects appear there rather than inside the maze.
        /// </summary>
        private Vector3 preloadGameObjectLocation
        {
            // Hopefully high enough above the play area a player won't be normally...
            get { return Camera.main.transform.position; }
        }
        #endregion

        #region Zenject
        /// <summary>
        /// The pathfinder receives this controller and later the node map. The inventory is handed
        /// to every spawned collectible. The app model, level data service and social service are
        /// only used when a level is won or ended.
        /// </summary>
        [Inject] private IPathfindingPath path;
        [Inject] private IInventoryController inventoryController;
        [Inject] private ApplicationModel appModel;
        [Inject] private PlayerLevelDataService playerLevelDataService;
        [Inject] private DalvizoFacebookService facebookService;
        #endregion

        #region View Variables
        /// <summary>
        /// Set by Initialize from GameState. mazeInfo holds the per-level settings (goal, counts,
        /// target time, save key); mazeData holds the per-tile arrays that ConstructMaze indexes by
        /// tile number.
        /// </summary>
        public MazeData mazeData;
        public MazeInfo mazeInfo;

        /// <summary>
        /// Filled while spawning: startZone and endZone hold the last start and end zone spawned.
        /// artefactFollower is created on demand for the teleporting-artefact goal when none is
        /// assigned.
        /// </summary>
        public Transform startZone;
        public Transform endZone;
        public Transform artefactFollower;

        /// <summary>
        /// Point the artefact follower is currently moving toward; ArtefactUpdate rewrites it at
        /// each step.
        /// </summary>
        private Vector3 followerDestination;
        /// <summary>
        /// Artefact location that the follower and compass point at. It is chosen in ConstructMaze
        /// and again at the end of every reveal cycle. It stays null on goals that do not gather
        /// artefact locations.
        /// </summary>
        private ArtifactLocation currentArtefact;

        // UI / Level
        public float timer;
        /// <summary>
        /// actualTimer only grows while playing. timer, the one compared against targetTime, can
        /// also be pushed back by AddTime or set to the limit by ForceLoss. Analytics report
        /// actualTimer, while scoring and stars use timer.
        /// </summary>
        public float actualTimer;
        /// <summary>
        /// Running counters, raised only by CollectKey, CollectHadesCoin and CollectCoin.
        /// </summary>
        public int collectedKeys;
        public int collectedHadesCoins;
        public int requiredKeys;
        public int collectedCoins;

        /// <summary>
        /// Cached count of artefact locations. A value of 0 means "not counted yet", so
        /// GetArtefactsCount searches the scene again on every call while it stays 0.
        /// </summary>
        private int artefactsReference;
        /// <summary>
        /// Time spent lingering at the revealed artefact and then hidden. ArtefactUpdate caps each
        /// of them at half of artefactMoveTime.
        /// </summary>
        private float artefactMoveTimer;
        private float artefactHideTimer;
        /// <summary>
        /// Counts down in CoinUpdate; a random coin spawns once it falls below zero.
        /// </summary>
        private float randomCoinSpawnTimer;
        /// <summary>
        /// Player transform that the artefact follower returns to; it is only set for the
        /// teleporting-artefact goal.
        /// </summary>
        private Transform pcTransform;
        /// <summary>
        /// Index into artefactWaypoints of the waypoint the follower is heading for; it resets to 0
        /// for each new artefact.
        /// </summary>
        private int pathfindingIndex;

        private Player player;
        private Follower follower;
        /// <summary>
        /// True when the player brought item one, two or three into the maze. ConstructMaze loads
        /// these from the PlayerPrefs keys ADD_ITEM_n. Each flag is cleared together with its saved
        /// key when the item is used or consumed.
        /// </summary>
        private bool addItem1;
        private bool addItem2;
        private bool addItem3;
        /// <summary>
        /// Set once QuitGame has killed the player, so a repeated quit does not kill again.
        /// Initialize and Restart clear it.
        /// </summary>
        private bool hasLostLife;
        /// <summary>
        /// True while the current artefact is being revealed. ArtefactUpdate raises the artefact
        /// position event only while it is set, and GetShowingMinimap exposes it.
        /// </summary>
        private bool showMinimap;
        /// <summary>
        /// Set by the first Restart, so the hide-and-announce step inside Restart runs once per
        /// controller.
        /// </summary>
        private bool didInit;

        /// <summary>
        /// Set on a win in EndOfLevel; every later EndOfLevel call returns before doing anything
        /// else.
        /// </summary>
        private bool isLevelComplete;

        // Scoring
        private int score;
        /// <summary>
        /// Result of the last ConvertTimeToBonusCoins call. BurstOutBonusCoins later splits it into
        /// coin pickups.
        /// </summary>
        private int bonusCoins;

        /// <summary>
        /// True when the maze had not been completed before the current EndOfLevel; it selects the
        /// larger bonus formula.
        /// </summary>
        private bool firstTime;

        /// <summary>
        /// mazeAttempt is the saved count of how often this maze has been built. attempt and
        /// adAttempt count retries in this run. Analytics receive attempt + adAttempt - 1, so 1 and
        /// 0 report 0.
        /// </summary>
        public int mazeAttempt;
        public int adAttempt;
        public int attempt = 1;

        /// <summary>
        /// Set when the win routine starts, so a QuitGame after winning does not kill the player.
        /// </summary>
        private bool didWin;
        #endregion

        #region Lists
        /// <summary>
        /// Scene objects spawned by ConstructMaze and exposed through getters. requirementTiles are
        /// all unlocked together once enough Hades coins are collected.
        /// </summary>
        public List<Gate> gates = new List<Gate>();
        public List<ResonanceStone> stones = new List<ResonanceStone>();
        public List<TimeCapsule> timeCapsules = new List<TimeCapsule>();
        public List<HadesCoin> hadesCoins = new List<HadesCoin>();
        public List<Boss> bosses = new List<Boss>();
        public List<Tile> requirementTiles = new List<Tile>();

        /// <summary>
        /// randomOns holds one on/off coin flip per random-path set. pathFromSets holds the chosen
        /// path id per alt-path set. inactiveTiles holds the tile indices that were replaced by
        /// blockers.
        /// </summary>
        private List<bool> randomOns = new List<bool>();
        private List<int> pathFromSets = new List<int>();
        private List<int> inactiveTiles = new List<int>();
        /// <summary>
        /// One pathfinding node per active tile, in spawn order; this list is handed to the
        /// pathfinder as its map.
        /// </summary>
        public List<PathfindingNode> nodes = new List<PathfindingNode>();

        /// <summary>
        /// Waypoints from the follower to the current artefact; only used in UsePathfinding mode.
        /// </summary>
        private List<Vector3> artefactWaypoints = new List<Vector3>();
        /// <summary>
        /// artefacts holds every artefact location found in the scene. thunderbolts and
        /// bossLocations are only gathered for the boss goal.
        /// </summary>
        private List<ArtifactLocation> artefacts = new List<ArtifactLocation>();
        private List<ThunderboltLocation> thunderbolts = new List<ThunderboltLocation>();
        private List<BossLocation> bossLocations = new List<BossLocation>();
        #endregion

        #region Modifiers
        /// <summary>
        /// Scale factors applied by power-ups. Both default to 1, which leaves the base constants
        /// unchanged.
        /// </summary>
        private float triggerDistanceModifier = 1f;
        private float cameraOrthoSizeModifier = 1f;

        // power up modifiers
        public int extraChloeMultiplier = 1;
        /// <summary>
        /// Multiplies the random-coin interval. SetRandomCoinProbability sets it to 1/f, so a
        /// larger f means shorter waits between coins.
        /// </summary>
        public float randomCoinLikeliness = 1f;
        #endregion

        #region Sandbox Camera Logic
        // Sandbox stuff (should be remove)
        private Vector3 followerVelocity = Vector3.one;
        /// <summary>
        /// Follower tuning. Accuracy is the arrival radius in units. Smooth time is used as the
        /// largest step per ArtefactUpdate call and is not scaled by frame time. artefactMoveTime
        /// is split into equal linger and hidden halves.
        /// </summary>
        public float followerPathfindingAccuracy = 0.5f;
        public float followerPathfindingSmoothTime = 0.3f;
        public float artefactMoveTime = 10f;
        /// <summary>
        /// True while the follower is travelling to the artefact. It is cleared on arrival and set
        /// again for each new artefact.
        /// </summary>
        private bool cameraLeadsToArtefact = true;

        /// <summary>
        /// For free camera logic. should probably add a new integration instead of copying this stuff.
        /// </summary>
        private List<ChestLocation> chestLocations = new List<ChestLocation>();

        /// <summary>
        /// UsePathfinding walks the follower along the pathfinder's waypoints. RegularTranslation
        /// moves it straight to the artefact and then back to the player.
        /// </summary>
        public enum CameraPathingLogic { UsePathfinding, RegularTranslation };

        public CameraPathingLogic cameraPathingLogic = CameraPathingLogic.RegularTranslation;

        // Randomness
        private System.Random rand = new System.Random();

        /// <summary>
        /// Active tiles in spawn order; SpawnRandomCoin picks a random entry from this list.
        /// </summary>
        public List<Tile> tiles = new List<Tile>();

        public List<Island> islands = new List<Island>();

        /// <summary>
        /// powerUpTileList holds chest-coloured tiles that receive an item pickup. chestTileList
        /// holds the surplus tiles, which may receive a chest instead.
        /// </summary>
        public List<Tile> powerUpTileList = new List<Tile>();
        public List<Tile> chestTileList = new List<Tile>();
        #endregion

        #region Keys And Artefact Logic
        /// <summary>
        /// Seconds allowed for the level; ConstructMaze overwrites it from mazeInfo.
        /// </summary>
        public float targetTime = 60f; // in seconds
        /// <summary>
        /// Columns registered through AddKeyCollumn, in registration order.
        /// </summary>
        private List<KeyCollumn> keyCollumns = new List<KeyCollumn>();
        #endregion

        #region Collectible Power Ups Logic
        // Collectible Power Ups Logic
        private float percentChanceItem = 0.05f;
        /// <summary>
        /// Pickups spawned by BurstCoinsRoutine, later triggered one by one in
        /// IncrementallyAddCoinsRoutine.
        /// </summary>
        private List<ItemPickup> bonusItems = new List<ItemPickup>();
        #endregion

        #region Public Maze Controller Functionality
        #region Maze Data

        public MazeData GetMazeData()
        {
            return mazeData;
        }

        public MazeInfo GetMazeInfo()
        {
            return mazeInfo;
        }

        public Player GetPlayer()
        {
            return player;
        }

        public List<Boss> GetBosses()
        {
            return bosses;
        }

        /// <summary>
        /// Returns null when there are no bosses. Otherwise it keeps the closest boss seen so far;
        /// on a tie the earlier list entry wins. Both distances are recomputed on each comparison.
        /// </summary>
        public Boss GetNearestBoss(Vector3 pt)
        {
            if (bosses.Count < 1)
                return null;

            Boss nearest = bosses[0];
            for (int i = 0; i < bosses.Count; i++)
            {
                float dist = Vector3.Distance(pt, bosses[i].transform.position);
                if (dist < Vector3.Distance(pt, nearest.transform.position))
                {
                    nearest = bosses[i];
                }
            }
            return nearest;
        }

        public Follower GetFollower()
        {
            return follower;
        }

        public int GetMazeAttempts()
        {
            return mazeAttempt;
        }
        #endregion

        #region Lifecycle Functions

        /// <summary>
        /// Entry point from the dependency container. It does nothing outside the maze scene, so
        /// the same binding can exist in other scenes.
        /// </summary>
        public void Initialize()
        {
            if (Application.loadedLevelName != "02 - Maze")
                return;

            hasLostLife = false;

            player = FindObjectOfType<Player>();
            follower = FindObjectOfType<Follower>();

            // The pathfinder must receive this controller before ConstructMaze hands it the node
            // map.
            path.Inject(this);

            mazeInfo = GameState.GetCurrentMazeInfo();
            mazeData = mazeInfo.GetMazeData();
            ConstructMaze();
        }

        // Populate the maze from mazeData
        public void ConstructMaze()
        {
            // The build runs in a fixed order. First blockers and zones, then islands, then tiles
            // with their objects and nodes. Then neighbour links, colliders, node links and the
            // pathfinding map, followed by goal objects, key columns, items and chests, floor and
            // light. Later steps rely on earlier ones: the player is placed at startZone, boss
            // spawns read the tile set on each boss location, and key columns read the chosen key
            // locations.
            Debug.Log("Loaded Maze: " + mazeData.name);

            if (OnMazeDataLoadedEvent != null)
                OnMazeDataLoadedEvent();

            #region Attempt and Reset
            // Counts builds of this maze in PlayerPrefs under the save key plus "_ATTEMPT". A
            // first play reads 0 and stores 1.
            mazeAttempt = PlayerPrefs.GetInt(mazeInfo.GetSaveKeyName() + "_ATTEMPT", 0);
            mazeAttempt++;
            PlayerPrefs.SetInt(mazeInfo.GetSaveKeyName() + "_ATTEMPT", mazeAttempt);

            attempt = 1;
            targetTime = mazeInfo.targetTime;
            #endregion

            gates = new List<Gate>();
            pathFromSets = new List<int>();
            inactiveTiles = new List<int>();
            nodes = new List<PathfindingNode>();
            chestLocations = new List<ChestLocation>();

            // Reseeds the shared random source from the current time, so path choices, random
            // coins and coin tiles differ between builds.
            DateTime d = DateTime.Now;
            rand = new System.Random((int)d.ToBinary());
            int chestCountInt = mazeInfo.chestCount;

            // A stored value of exactly 1 means the item was brought; any other value, or a
            // missing key, means it was not.
            addItem1 = PlayerPrefs.GetInt("ADD_ITEM_1", 0) == 1;
            addItem2 = PlayerPrefs.GetInt("ADD_ITEM_2", 0) == 1;
            addItem3 = PlayerPrefs.GetInt("ADD_ITEM_3", 0) == 1;

            // The alert view reports back to this controller, so this must be set before any alert
            // is shown.
            DalvizoAlertView.Instance.gameManager = this;

            #region Mazegeneration/Spawning
            #region Preparing Random Paths
            for (int i = 0; i < mazeData.m_randomPaths.Count; i++)
            {
                // Each random-path set is switched off with roughly even odds. Off sets become
                // blockers in the loop below.
                if (rand.Next(100) < 50)
                    randomOns.Add(false);
                else
                    randomOns.Add(true);
            }
            #endregion


            #region Preparing Alternatve Paths
            for (int i = 0; i < mazeData.m_altPaths.Count; i++)
            {
                // Chooses one path id per alt-path set. The check below compares a tile's altPathId
                // with these chosen values.
                pathFromSets.Add(mazeData.m_altPaths[i].pathIds[rand.Next(0, mazeData.m_altPaths[i].pathIds.Count)]);
            }
            #endregion

            #region Spawn Both Alt and Random Paths
            // A tile that sits on a random path switched off, or on an alt path whose id was not
            // chosen, gets a collider blocker instead of a floor. Its index goes into
            // inactiveTiles, and every later loop skips it.
            for (int i = 0; i < mazeData.tileCount; i++)
            {
                if (mazeData.isRandomPaths[i])
                {
                    if (!randomOns[mazeData.randomPathIds[i]])
                    {
                        // Scaled to 1.1 × 1.1 × 3 so the blocker slightly overlaps its neighbours
                        // and stands tall enough to block movement.
                        Transform inactiveTile1 = Pool.Spawn(mazeData.colliderPrefab.transform, mazeData.positions[i], mazeData.rotations[i], true);
                        inactiveTile1.localScale = new Vector3(1.1f, 1.1f, 3);
                        inactiveTiles.Add(i);
                    }
                }

                if (mazeData.isAltPaths[i])
                {
                    if (!pathFromSets.Contains(mazeData.altPathIds[i]))
                    {
                        Transform inactiveTile2 = Pool.Spawn(mazeData.colliderPrefab.transform, mazeData.positions[i], mazeData.rotations[i], true);
                        inactiveTile2.localScale = new Vector3(1.1f, 1.1f, 3);
                        inactiveTiles.Add(i);
                    }
                }

                // Start and end zones are only placed on tiles that stayed active. The zone sits
                // half a unit above the tile and uses the linked-object rotation.
                if (!inactiveTiles.Contains(i))
                {
                    if (mazeData.startZones[i] != null)
                    {
                        // First spawn a tile
                        Pool.Spawn(mazeData.tilePrefab.transform, mazeData.positions[i], mazeData.rotations[i], true);

                        // Next spawn a start zone
                        startZone = Pool.Spawn(mazeData.startZones[i].transform, mazeData.positions[i] + new Vector3(0f, 0.5f, 0f), mazeData.linkedGameObjectRotations[i], true);
                    }
                    if (mazeData.endZones[i] != null)
                    {
                        // First spawn a tile
                        Pool.Spawn(mazeData.tilePrefab.transform, mazeData.positions[i], mazeData.rotations[i], true);

                        // Next spawn an end zone
                        endZone = Pool.Spawn(mazeData.endZones[i].transform, mazeData.positions[i] + new Vector3(0f, 0.5f, 0f), mazeData.linkedGameObjectRotations[i], true);
                        // The end zone needs both references set before Init runs.
                        endZone.GetComponent<EndZone>().mazeController = this;
                        endZone.GetComponent<EndZone>().gameManager = this;
                        endZone.GetComponent<EndZone>().Init();
                    }
                }
            }
            #endregion

            #region Spawn Islands

            if (mazeData.islands.Count > 0)
            {
                for (int i = 0; i < mazeData.islands.Count; i++)
                {
                    // A null island entry only logs an error; the remaining islands still spawn.
                    if (!mazeData.islands[i])
                    {
                        Debug.LogError("Unity Limitation Exception: You'll have to assign the island prefabs manually on the maze asset like a chump.");
                    }
                    else
                    {
                        GameObject islandObj = Pool.Spawn(mazeData.islands[i].transform, mazeData.islandPositions[i], mazeData.islandRotations[i], true).gameObject;
                        islands.Add(islandObj.GetComponent<Island>());
                    }
                }
            }
            #endregion

            #region Spawn Tiles with Items
            // Second pass over active tiles. It spawns the walkable Tile and attaches whatever the
            // per-tile flags and colour id call for. Lists such as stones, gates and nodes are
            // filled in this tile order.
            for (int i = 0; i < mazeData.tileCount; i++)
            {
                if (!inactiveTiles.Contains(i))
                {
                    Transform obj = Pool.Spawn(mazeData.tilePrefab.transform, mazeData.positions[i], mazeData.rotations[i], true);
                    Tile tile = obj.GetComponent<Tile>();
                    tile.Inject(this, inventoryController);
                    tile.colorId = mazeData.colorIds[i];
                    tile.Type = mazeData.tileTypes[i];

                    // Stones sit 0.75 units above the tile. keyGateId links each stone to the gate
                    // sharing the same id.
                    if (mazeData.isStoneTile[i])
                    {
                        if (mazeData.stonePrefab != null)
                        {
                            Transform newStone = Pool.Spawn(mazeData.stonePrefab.transform, mazeData.positions[i] + new Vector3(0f, 0.75f, 0f), mazeData.linkedGameObjectRotations[i], true);
                            ResonanceStone stone = newStone.GetComponent<ResonanceStone>();
                            stones.Add(stone);
                            stone.Inject(inventoryController, this);
                            stone.keyGateId = mazeData.stoneGateIds[i];
                            tile.stone = stone;

                            // Change the stone's color to match the ID
                            foreach (StoneGateColorSet pair in mazeData.stoneGatePairs)
                            {
                                // Gives the stone the colour of every pair whose stone colour
                                // equals this tile's colour.
                                if (pair.stone == mazeData.colors[i])
                                    stone.UpdateColor(pair.stone);
                            }
                        }
                        else
                        {
                            Debug.LogWarning("Stone in maze data is missing!  Have you set up your prefabs?");
                        }
                    }

                    if (mazeData.isGateTile[i])
                    {
                        if (mazeData.gatePrefab != null)
                        {
                            var euler = mazeData.linkedGameObjectRotations[i].eulerAngles;

                            // Gates are tilted −90° about X and turned 90° past the linked
                            // rotation's yaw, so a linked yaw of 0 gives a gate yaw of 90.
                            Transform newGateTr = Pool.Spawn(mazeData.gatePrefab.transform, mazeData.positions[i], Quaternion.Euler(new Vector3(-90f, euler.y + 90f, 0f)), true);
                            Gate newGate = newGateTr.GetComponent<Gate>();
                            newGate.Inject(this);
                            newGate.stoneGatePairId = mazeData.stoneGateIds[i];
                            gates.Add(newGate);

                            tile.gate = newGate;

                            // Change the gate's color to match the ID
                            foreach (StoneGateColorSet pair in mazeData.stoneGatePairs)
                            {
                                // A matching gate takes its pair's stone colour, so a gate and its
                                // stone are shown in the same colour.
                                if (pair.gate == mazeData.colors[i])
                                    newGate.SetColor(pair.stone);
                            }
                        }
                        else
                        {
                            Debug.LogWarning("Gate in maze data is missing!  Have you set up your prefabs?");
                        }
                    }

                    // The time-capsule and Hades-coin flag lists may be shorter than tileCount.
                    // Any index past their end counts as false.
                    if (mazeData.isTimeCapsuleTile.Count >= i + 1 && mazeData.isTimeCapsuleTile[i])
                    {
                        if (mazeData.timeCapsulePrefab != null)
                        {
                            Transform newCapsule = Pool.Spawn(mazeData.timeCapsulePrefab.transform, mazeData.positions[i] + new Vector3(0f, 0.75f, 0f), mazeData.linkedGameObjectRotations[i], true);
                            TimeCapsule capsule = newCapsule.GetComponent<TimeCapsule>();
                            timeCapsules.Add(capsule);
                            capsule.Inject(inventoryController, this);
                            tile.timeCapsule = capsule;
                        }
                        else
                        {
                            Debug.LogWarning("Time Capsule in maze data is missing!  Have you set up your prefabs?");
                        }
                    }

                    if (mazeData.isHadesCoinTile.Count >= i + 1 && mazeData.isHadesCoinTile[i])
                    {
                        if (mazeData.hadesCoinPrefab != null)
                        {
                            Transform newCoin = Pool.Spawn(mazeData.hadesCoinPrefab.transform, mazeData.positions[i] + new Vector3(0f, 0.75f, 0f), mazeData.linkedGameObjectRotations[i], true);
                            HadesCoin coin = newCoin.GetComponent<HadesCoin>();
                            hadesCoins.Add(coin);
                            coin.Inject(inventoryController, this);
                            tile.hadesCoin = coin;
                        }
                    }

                    // The start and end tiles point at the last zone spawned, so each needs a
                    // matching zone in the first loop.
                    if (tile.colorId == ColorId.Start)
                    {
                        tile.startZone = startZone.GetComponent<StartZone>();
                    }

                    if (tile.colorId == ColorId.End)
                    {
                        tile.endZone = endZone.GetComponent<EndZone>();
                    }

                    if (tile.colorId == ColorId.ArtifactLocation)
                    {
                        if (mazeData.artifactLocations[i] != null)
                        {
                            Transform artifact = Pool.Spawn(mazeData.artifactLocations[i].transform, mazeData.positions[i] + new Vector3(0f, 0.75f, 0f), mazeData.linkedGameObjectRotations[i], true);
                            ArtifactLocation location = artifact.GetComponent<ArtifactLocation>();
                            tile.artifactLocation = location;
                        }
                        else
                        {
                            Debug.LogWarning("Artefact in maze data is missing!  Have you set up your prefabs?");
                        }
                    }

                    // Requirement tiles start locked and are collected so CollectHadesCoin can
                    // unlock them all at once.
                    if (tile.colorId == ColorId.RequirementTile)
                    {
                        tile.ActivateRequirement();
                        requirementTiles.Add(tile);
                    }

                    if (tile.colorId == ColorId.ThunderboltLocation)
                    {
                        if (mazeData.thunderboltLocations[i] != null)
                        {
                            Transform bolt = Pool.Spawn(mazeData.thunderboltLocations[i].transform, mazeData.positions[i] + new Vector3(0f, 0.75f, 0f), mazeData.linkedGameObjectRotations[i], true);
                            ThunderboltLocation loc = bolt.GetComponent<ThunderboltLocation>();
                            tile.thunderboltLocation = loc;
                        }
                        else
                        {
                            Debug.LogWarning("Thunderbolt Location in maze data is missing!  Have you set up your prefabs?");
                        }
                    }

                    if (tile.colorId == ColorId.BossLocation)
                    {
                        if (mazeData.bossLocations[i] != null)
                        {
                            Transform boss = Pool.Spawn(mazeData.bossLocations[i].transform, mazeData.positions[i] + new Vector3(0f, 0.75f, 0f), mazeData.linkedGameObjectRotations[i], true);
                            BossLocation loc = boss.GetComponent<BossLocation>();
                            tile.bossLocation = loc;
                            // The boss spawn below places each boss at loc.mTile's position, so
                            // this back-reference must be set here.
                            loc.mTile = tile;
                        }
                        else
                        {
                            Debug.LogWarning("Boss Location in maze data is missing!  Have you set up your prefabs?");
                        }
                    }

                    if (tile.colorId == ColorId.Chest)
                    {
                        if (mazeData.chestLocations[i] != null)
                        {
                            Transform cl = Pool.Spawn(mazeData.chestLocations[i].transform, mazeData.positions[i], mazeData.linkedGameObjectRotations[i], true);
                            ChestLocation location = cl.GetComponent<ChestLocation>();
                            tile.chestLocation = location;
                        }
                        else
                        {
                            Debug.LogWarning("Chest in maze data is missing!  Have you set up your prefabs?");
                        }
                    }

                    // A dead-end tile with no chest, coin, gate, stone, artefact or zone is marked
                    // as holding a hidden coin.
                    if (tile.Type == TileType.EndTop || tile.Type == TileType.EndRight || tile.Type == TileType.EndLeft || tile.Type == TileType.EndBottom)
                    {
                        if (!tile.chestLocation && !tile.coinReference && !tile.gate && !tile.stone && !tile.artifactLocation && !tile.endZone && !tile.startZone)
                        {
                            tile.hiddenCoin = true;
                        }
                    }

                    // Each active tile gets a waypoint 0.125 units above its centre. The node
                    // mirrors the tile's gate and stone so the pathfinder can see them.
                    Transform pathfindingPoint = new GameObject("Pathfinding Waypoint", typeof(PathfindingNode)).transform;
                    pathfindingPoint.position = mazeData.positions[i] + Vector3.up * 0.125f;
                    PathfindingNode node = pathfindingPoint.GetComponent<PathfindingNode>();
                    node.position = pathfindingPoint.transform.position;
                    node.gate = tile.gate;
                    node.stone = tile.stone;
                    nodes.Add(node);

                    tiles.Add(tile);
                }
            }
            #endregion
            #region Reconnecting the Tiles Together
            //Now Let's connect each tile together

            foreach (Tile tile in tiles)
            {
                // Links the four neighbours by grid coordinate: east is x − 1, west x + 1, south y
                // − 1, north y + 1. A missing neighbour stays null. Each lookup scans the whole
                // list, so linking costs grows with the square of the tile count.
                tile.eastTile = tiles.Find(x => x.x == tile.x - 1 && x.y == tile.y);
                tile.westTile = tiles.Find(x => x.x == tile.x + 1 && x.y == tile.y);
                tile.southTile = tiles.Find(x => x.x == tile.x && x.y == tile.y - 1);
                tile.northTile = tiles.Find(x => x.x == tile.x && x.y == tile.y + 1);
            }
            #endregion
            #region Add Colliders For The Whole Maze
            // Static colliders for the maze walls, each with its own centre and size taken from
            // the data.
            for (int i = 0; i < mazeData.colliderCount; i++)
            {
                Transform box = Pool.Spawn(mazeData.colliderPrefab.transform, mazeData.colliderPositions[i], Quaternion.identity, true);
                var collider = box.GetComponent<BoxCollider>();
                collider.center = mazeData.colliderCenters[i];
                collider.size = mazeData.colliderSizes[i];
            }
            #endregion
            #region Creating Pathfinding Mesh
            for (int i = 0; i < nodes.Count; i++)
            {
                for (int j = 0; j < nodes.Count; j++)
                {
                    // Two nodes are linked when they are exactly 1 unit apart. On a unit grid at
                    // the same height this means orthogonal neighbours only; diagonals at about
                    // 1.41 are not linked.
                    if ((j != i) && (Vector3.Distance(nodes[i].transform.position, nodes[j].transform.position) == 1))
                    {
                        nodes[i].neighbors.Add(nodes[j]);
                    }
                }
            }
            #endregion
            #region Push The Pathfinding Map
            // Player stands 0.45 units below the start zone's centre, facing the same way as the
            // zone.
            path.AddMap(nodes);

            player.transform.position = startZone.position - Vector3.up * 0.45f;
            player.transform.rotation = startZone.rotation;
            #endregion
            #endregion

            #region Artefact Connectivity

            // Goals that use artefact locations collect every location in the scene and pick the
            // first target for the follower.
            switch (mazeInfo.levelGoal)
            {
                case MazeData.LevelGoal.DefeatTheBoss:
                    break;
                case MazeData.LevelGoal.FindAllKeys:
                case MazeData.LevelGoal.FindTeleportingArtefact:
                case MazeData.LevelGoal.FindAllKeysWithTimeCapsules:
                    artefacts = ArrayHelpers.ToList(FindObjectsOfType<ArtifactLocation>());
                    currentArtefact = GetRandomArtefact();
                    break;
                case MazeData.LevelGoal.FindExitInTime:
                default:
                    break;
            }

            // Indices chosen below are reused after this switch: key columns are wired from
            // chosenLocations in the order they were drawn.
            List<int> availableLocations = new List<int>();
            List<int> chosenLocations = new List<int>();

            switch (mazeInfo.levelGoal)
            {
                case MazeData.LevelGoal.DefeatTheBoss:
                    // Spawn prefabs in thunderbolt locations
                    thunderbolts = ArrayHelpers.ToList(FindObjectsOfType<ThunderboltLocation>());
                    foreach (ThunderboltLocation loc in thunderbolts)
                    {
                        // Each thunderbolt location gets its own thunderbolt prefab instance at
                        // the location's position.
                        loc.bolt = Pool.Spawn(mazeData.thunderboltPrefab.transform, loc.transform.position, Quaternion.identity, true).gameObject;
                        loc.thunderbolt = loc.bolt.GetComponent<Thunderbolt>();
                        loc.Inject(inventoryController, this);
                    }

                    // Spawn prefabs in boss locations
                    bossLocations = ArrayHelpers.ToList(FindObjectsOfType<BossLocation>());
                    int numBosses = mazeInfo.bossCount;

                    for (int i = 0; i < bossLocations.Count; i++)
                    {
                        availableLocations.Add(i);
                    }

                    // Draws bossCount distinct location indices without replacement. The scene
                    // needs at least bossCount boss locations, and mazeData.bosses needs at least
                    // bossCount prefabs, because the n-th chosen location gets prefab n.
                    for (int i = 0; i < numBosses; ++i)
                    {
                        int idx = UnityEngine.Random.Range(0, availableLocations.Count);

                        chosenLocations.Add(IListExtensions.PopAt(availableLocations, idx));
                    }

                    int bossIdx = 0;
                    foreach (int idx in chosenLocations)
                    {
                        BossLocation loc = bossLocations[idx];
                        loc.boss = Pool.Spawn(mazeData.bosses[bossIdx].transform, loc.mTile.transform.position, Quaternion.identity, true).gameObject;
                        loc.behavior = loc.boss.GetComponent<Boss>();
                        loc.Inject(inventoryController, this);

                        showMinimap = false;
                        bossIdx++;
                        bosses.Add(loc.behavior);
                    }
                    break;
                case MazeData.LevelGoal.FindTeleportingArtefact:
                    // A single artefact is spawned out of sight at y = −666 and shared by every
                    // location. Each reveal moves that same object to the current location.
                    GameObject teleportDummy = Pool.Spawn(mazeData.teleportingArtefactPrefab.transform, new Vector3(0f, -666f, 0f), Quaternion.identity, true).gameObject;
                    foreach (ArtifactLocation location in artefacts)
                    {
                        location.key = teleportDummy; // teleporting key, actually
                        location.artefact = location.key.GetComponent<Artefact>();
                        location.Inject(inventoryController, this);
                        location.artefact.isArtefact = true;
                    }
                    break;
                case MazeData.LevelGoal.FindAllKeys:
                case MazeData.LevelGoal.FindAllKeysWithTimeCapsules:

                    // Picks keyCount distinct artefact locations at random, and only those get a
                    // key. For example, 6 locations and keyCount 3 leave 3 locations empty.
                    int numKeys = mazeInfo.keyCount;

                    // Create list of indices to select from
                    for (int i = 0; i < artefacts.Count; i++)
                    {
                        availableLocations.Add(i);
                    }

                    // Get and remove numKeys random indices from list
                    for (int i = 0; i < numKeys; ++i)
                    {
                        int idx = UnityEngine.Random.Range(0, availableLocations.Count);
                        chosenLocations.Add(IListExtensions.PopAt(availableLocations, idx));
                    }

                    foreach (int idx in chosenLocations)
                    {
                        ArtifactLocation location = artefacts[idx];
                        location.key = Pool.Spawn(mazeData.artefactPrefab.transform, location.transform.position, Quaternion.identity, true).gameObject;
                        location.artefact = location.key.GetComponent<Artefact>();
                        location.Inject(inventoryController, this);

                        showMinimap = false;
                    }
                    break;
                case MazeData.LevelGoal.FindExitInTime:
                default:
                    showMinimap = false;
                    break;
            }

            switch (mazeInfo.levelGoal)
            {
                case MazeData.LevelGoal.DefeatTheBoss:
                    break;
                case MazeData.LevelGoal.FindAllKeys:
                case MazeData.LevelGoal.FindTeleportingArtefact:
                case MazeData.LevelGoal.FindAllKeysWithTimeCapsules:
                    // Starts the follower heading to the first chosen artefact. Only the
                    // teleporting goal reveals it at once, by setting the minimap flag.
                    followerDestination = currentArtefact.transform.position;

                    if (mazeInfo.levelGoal == MazeData.LevelGoal.FindTeleportingArtefact)
                    {
                        pcTransform = player.transform;
                        if (!artefactFollower) artefactFollower = new GameObject("Artefact Follower").transform;
                        showMinimap = true;
                    }
                    else
                    {
                        showMinimap = false;
                    }
                    break;
                case MazeData.LevelGoal.FindExitInTime:
                default:
                    break;
            }
            #endregion

            // Wire up key collumns.
            KeyCollumn[] collumns = FindObjectsOfType<KeyCollumn>();
            // Key columns take the keys in the order they were drawn. On any other goal the
            // columns are hidden instead.
            int kk = 0;
            // Key columns take the artefacts of the chosen key locations, in the order they were
            // chosen. There must be at least as many keys as columns.
            foreach (KeyCollumn col in collumns)
            {
                if (mazeInfo.levelGoal == MazeData.LevelGoal.FindAllKeys || mazeInfo.levelGoal == MazeData.LevelGoal.FindAllKeysWithTimeCapsules)
                {
                    col.mazeController = this;
                    col.SetKey(artefacts[chosenLocations[kk]].artefact);
                    kk++;
                }
                else
                {
                    col.gameObject.SetActive(false);
                }
            }

            #region Special Tiles

            #region Check For Power Up Tile
            powerUpTileList = new List<Tile>();
            chestTileList = new List<Tile>();

            // Gathers every chest-coloured tile in the scene into the power-up list.
            Tile[] gatherTiles = FindObjectsOfType<Tile>();
            foreach (Tile tile in gatherTiles)
            {
                // Check tile if chest or not
                if (tile.colorId == ColorId.Chest)
                {
                    // Add to tile to the powerUptile list (consumables)
                    powerUpTileList.Add(tile);
                }
            }

            // Moves random chest tiles out until pickupCount remain. For example, 7 chest tiles
            // and pickupCount 4 leave 3 tiles for chests.
            while (powerUpTileList.Count > mazeData.pickupCount)
            {
                Tile t = powerUpTileList.RandomElement();
                chestTileList.Add(t);
                powerUpTileList.Remove(t);
            }

            #endregion

            #region Distribute Items
            List<ItemData> items = new List<ItemData>();
            foreach (ItemData data in mazeData.treasureList.itemData)
            {
                items.Add(data);
            }

            // Draws item types without replacement from a copy of the treasure list. When the copy
            // runs out, it draws from the full list with repeats. With 3 item types and 5 tiles,
            // the first 3 tiles get different items and the last 2 get random ones.
            for (int i = 0, c = powerUpTileList.Count; i < c; ++i)
            {
                Tile tile = powerUpTileList[i];
                bool chooseRandom = items.Count == 0;
                var itemData = chooseRandom ? mazeData.treasureList.itemData.RandomElement() : items.RandomElement();

                var itemPickup = Pool.Spawn(itemData.pickupPrefab, tile.transform.position + new Vector3(0f, 0.75f, 0f), tile.linkedGameObjectRotation, true);
                // Currency pickups get a despawn time of 0.
                if (itemPickup.itemData.isCurrency)
                    itemPickup.SetDespawnTime(0f);
                itemPickup.Inject(this.inventoryController, this);
                tile.SetPickupItem(itemPickup);
                // Assumes every chest-coloured tile received a chest location during the tile
                // pass.
                tile.chestLocation.item = itemPickup;

                if (!chooseRandom)
                    items.Remove(itemData);
            }

            // Places at most chestCount chests, each on a different surplus tile.
            for (int i = 0; (chestTileList.Count > 0 && i < chestCountInt); ++i)
            {
                Tile t = chestTileList.RandomElement();
                ItemChest itemChest = Pool.Spawn(mazeData.chestItem, t.transform.position, Quaternion.identity, true);

                // Update chest rotation to match orientation
                float eulerY = Mathf.Abs(t.transform.eulerAngles.y);

                // Rounds the tile yaw plus 90 to 90 or 180. A tile yaw of 0 gives 90; 90 gives
                // 180; 270 gives 360, which also becomes 180.
                eulerY += 90f;
                if (eulerY > 135f)
                {
                    eulerY = 180f;
                }
                else
                {
                    eulerY = 90f;
                }
                itemChest.transform.eulerAngles = new Vector3(0f, eulerY, 0f);

                itemChest.inventoryController = this.inventoryController;
                t.SetPickupItem(itemChest);

                chestTileList.Remove(t);
            }

            #endregion

            #endregion

            #region Spawn Floor & Lighting
            // The floor and main light are optional; both are spawned at the origin.
            if (mazeData.floorPrefab)
            {
                Pool.Spawn(mazeData.floorPrefab.transform, Vector3.zero, Quaternion.identity, true);
            }

            if (mazeData.mainLight)
            {
                Pool.Spawn(mazeData.mainLight.transform, Vector3.zero, Quaternion.Euler(mazeData.lightRotation), true);
            }
            #endregion

            // Finally update the path
            path.AddMap(nodes);
            CalculatePath(startZone.position);

            // Clears the level timers and the cached artefact count so the first Tick starts from
            // zero.
            timer = 0f;
            actualTimer = 0f;
            artefactsReference = 0;
            timer = 0f;

            // IF YOU REMOVE THIS IT CAN CAUSE CRASHES
            player.StartCoroutine(PreloadAssetsAndRestart());
        }

        // This will prevent crashing.  It will preemptively load the controllers with all the assets before restarting.
        private IEnumerator PreloadAssetsAndRestart()
        {
            // Works in batches: it spawns a group of pooled assets at the camera, waits about 0.1
            // s, then despawns them all before the next group. Groups are islands, the first gate,
            // treasure items, maze items and environment effect, chest contents, coins,
            // goal-specific objects and time capsules. The coroutine runs on the player component,
            // so it stops if that object is disabled or destroyed.
            Camera cam = Camera.main;

            IsometricCameraFollow camFollow = cam.GetComponent<IsometricCameraFollow>();

            // Camera following is off for the whole preload, and the camera sits at (0, 200, 0).
            // It is only switched back on after the player has been restored.
            camFollow.enabled = false;
            cam.transform.position = new Vector3(0, 200, 0);

            List<Component> preloadAssets = new List<Component>();

            // Load islands first.
            foreach (var island in mazeData.islands)
            {
                if (island)
                {
                    // Child islands and particle systems inside each island prefab are spawned
                    // separately, in addition to the prefab itself.
                    preloadAssets.Add(Pool.Spawn(island.transform, preloadGameObjectLocation, island.transform.rotation));
                    var miniIslands = island.GetComponentsInChildren<Island>();
                    for (int i = 0; i < miniIslands.Length; i++)
                        preloadAssets.Add(Pool.Spawn(miniIslands[i].transform, preloadGameObjectLocation, miniIslands[i].transform.rotation));
                    var islandParticles = island.GetComponentsInChildren<ParticleSystem>();
                    for (int i = 0; i < islandParticles.Length; i++)
                        preloadAssets.Add(Pool.Spawn(islandParticles[i].transform, preloadGameObjectLocation, islandParticles[i].transform.rotation));
                }
            }

            // Short pause
            yield return new WaitForSeconds(0.1f);

            // Clear out.
            for (int i = 0; i < preloadAssets.Count; i++)
                Pool.Despawn(preloadAssets[i], 0f);


            preloadAssets.Clear();

            // Wake up the gates first.
            if (gates.Count > 0 && gates[0] != null)
            {
                // Only the first gate is used as a sample, since every gate comes from the same
                // prefab.
                preloadAssets.Add(Pool.Spawn(gates[0], preloadGameObjectLocation, gates[0].transform.rotation));
            }

            yield return null;
            // Clear out.
            for (int i = 0; i < preloadAssets.Count; i++)
                Pool.Despawn(preloadAssets[i], 0f);

            preloadAssets.Clear();

            // Next go through chest items.
            foreach (var treasureItem in mazeData.treasureList.itemData)
            {
                if (treasureItem)
                {
                    if (treasureItem.chestObject)
                        preloadAssets.Add(Pool.Spawn(treasureItem.chestObject.transform, preloadGameObjectLocation, treasureItem.chestObject.transform.rotation));
                    if (treasureItem.activeParticle != null && treasureItem.activeParticle.particle != null)
                        preloadAssets.Add(Pool.Spawn(treasureItem.activeParticle.particle, preloadGameObjectLocation, treasureItem.activeParticle.particle.transform.rotation));
                    if (treasureItem.applyParticle != null && treasureItem.applyParticle.particle != null)
                        preloadAssets.Add(Pool.Spawn(treasureItem.applyParticle.particle, preloadGameObjectLocation, treasureItem.applyParticle.particle.transform.rotation));
                    if (treasureItem.removeParticle != null && treasureItem.removeParticle.particle != null)
                        preloadAssets.Add(Pool.Spawn(treasureItem.removeParticle.particle, preloadGameObjectLocation, treasureItem.removeParticle.particle.transform.rotation));
                    if (treasureItem.specialObject)
                        preloadAssets.Add(Pool.Spawn(treasureItem.specialObject.transform, preloadGameObjectLocation, treasureItem.specialObject.transform.rotation));
                    if (treasureItem.impactObject)
                        preloadAssets.Add(Pool.Spawn(treasureItem.impactObject.transform, preloadGameObjectLocation, treasureItem.impactObject.transform.rotation));
                }
            }

            // Another short pause
            yield return new WaitForSeconds(0.1f);

            // Clear out.
            for (int i = 0; i < preloadAssets.Count; i++)
                Pool.Despawn(preloadAssets[i], 0f);

            preloadAssets.Clear();

            // Spawn in items for the maze.
            foreach (var mazeItem in mazeData.itemsForMaze)
            {
                if (mazeItem)
                {
                    if (mazeItem.chestObject)
                        preloadAssets.Add(Pool.Spawn(mazeItem.chestObject.transform, preloadGameObjectLocation, mazeItem.chestObject.transform.rotation));
                    if (mazeItem.activeParticle != null && mazeItem.activeParticle.particle != null)
                        preloadAssets.Add(Pool.Spawn(mazeItem.activeParticle.particle, preloadGameObjectLocation, mazeItem.activeParticle.particle.transform.rotation));
                    if (mazeItem.applyParticle != null && mazeItem.applyParticle.particle != null)
                        preloadAssets.Add(Pool.Spawn(mazeItem.applyParticle.particle, preloadGameObjectLocation, mazeItem.applyParticle.particle.transform.rotation));
                    if (mazeItem.removeParticle != null && mazeItem.removeParticle.particle != null)
                        preloadAssets.Add(Pool.Spawn(mazeItem.removeParticle.particle, preloadGameObjectLocation, mazeItem.removeParticle.particle.transform.rotation));
                    if (mazeItem.specialObject)
                        preloadAssets.Add(Pool.Spawn(mazeItem.specialObject.transform, preloadGameObjectLocation, mazeItem.specialObject.transform.rotation));
                    if (mazeItem.impactObject)
                        preloadAssets.Add(Pool.Spawn(mazeItem.impactObject.transform, preloadGameObjectLocation, mazeItem.impactObject.transform.rotation));
                }
            }

            if (mazeData.environmentEffect)
            {
                preloadAssets.Add(Pool.Spawn(mazeData.environmentEffect.transform, preloadGameObjectLocation, mazeData.environmentEffect.transform.rotation));
            }

            // Another short pause
            yield return new WaitForSeconds(0.1f);

            // Clear out.
            for (int i = 0; i < preloadAssets.Count; i++)
                Pool.Despawn(preloadAssets[i], 0f);

            preloadAssets.Clear();

            // Spawn in items in chests.
            if (mazeData.chestItem && mazeData.chestItem.itemList)
            {
                foreach (var chestItem in mazeData.chestItem.itemList.itemData)
                {
                    if (chestItem)
                    {
                        if (chestItem.chestObject)
                            preloadAssets.Add(Pool.Spawn(chestItem.chestObject.transform, preloadGameObjectLocation, chestItem.chestObject.transform.rotation));
                        if (chestItem.activeParticle != null && chestItem.activeParticle.particle != null)
                            preloadAssets.Add(Pool.Spawn(chestItem.activeParticle.particle, preloadGameObjectLocation, chestItem.activeParticle.particle.transform.rotation));
                        if (chestItem.applyParticle != null && chestItem.applyParticle.particle != null)
                            preloadAssets.Add(Pool.Spawn(chestItem.applyParticle.particle, preloadGameObjectLocation, chestItem.applyParticle.particle.transform.rotation));
                        if (chestItem.removeParticle != null && chestItem.removeParticle.particle != null)
                            preloadAssets.Add(Pool.Spawn(chestItem.removeParticle.particle, preloadGameObjectLocation, chestItem.removeParticle.particle.transform.rotation));
                        if (chestItem.specialObject)
                            preloadAssets.Add(Pool.Spawn(chestItem.specialObject.transform, preloadGameObjectLocation, chestItem.specialObject.transform.rotation));
                        if (chestItem.impactObject)
                            preloadAssets.Add(Pool.Spawn(chestItem.impactObject.transform, preloadGameObjectLocation, chestItem.impactObject.transform.rotation));
                    }
                }
            }

            // Another short pause
            yield return new WaitForSeconds(0.1f);

            // Clear out.
            for (int i = 0; i < preloadAssets.Count; i++)
                Pool.Despawn(preloadAssets[i], 0f);

            preloadAssets.Clear();

            // Spawn in coins.
            if (mazeData.coinList)
            {
                foreach (var coinItem in mazeData.coinList.itemData)
                {
                    if (coinItem)
                    {
                        if (coinItem.chestObject)
                            preloadAssets.Add(Pool.Spawn(coinItem.chestObject.transform, preloadGameObjectLocation, coinItem.chestObject.transform.rotation));
                        if (coinItem.activeParticle != null && coinItem.activeParticle.particle != null)
                            preloadAssets.Add(Pool.Spawn(coinItem.activeParticle.particle, preloadGameObjectLocation, coinItem.activeParticle.particle.transform.rotation));
                        if (coinItem.applyParticle != null && coinItem.applyParticle.particle != null)
                            preloadAssets.Add(Pool.Spawn(coinItem.applyParticle.particle, preloadGameObjectLocation, coinItem.applyParticle.particle.transform.rotation));
                        if (coinItem.removeParticle != null && coinItem.removeParticle.particle != null)
                            preloadAssets.Add(Pool.Spawn(coinItem.removeParticle.particle, preloadGameObjectLocation, coinItem.removeParticle.particle.transform.rotation));
                        if (coinItem.specialObject)
                            preloadAssets.Add(Pool.Spawn(coinItem.specialObject.transform, preloadGameObjectLocation, coinItem.specialObject.transform.rotation));
                        if (coinItem.impactObject)
                            preloadAssets.Add(Pool.Spawn(coinItem.impactObject.transform, preloadGameObjectLocation, coinItem.impactObject.transform.rotation));
                    }
                }
            }

            // Just refresh having coins in your inventory already.
            var coinsInGameState = new List<ItemData>() { inventoryController.GetCoinData(), inventoryController.Get10CoinData(), inventoryController.Get50CoinData() };
            // The three coin types the inventory knows are preloaded as well, because bonus coins
            // are spawned from them at the end of the level.
            foreach (var coinItem in coinsInGameState)
            {
                if (coinItem)
                {
                    if (coinItem.chestObject)
                        preloadAssets.Add(Pool.Spawn(coinItem.chestObject.transform, preloadGameObjectLocation, coinItem.chestObject.transform.rotation));
                    if (coinItem.activeParticle != null && coinItem.activeParticle.particle != null)
                        preloadAssets.Add(Pool.Spawn(coinItem.activeParticle.particle, preloadGameObjectLocation, coinItem.activeParticle.particle.transform.rotation));
                    if (coinItem.applyParticle != null && coinItem.applyParticle.particle != null)
                        preloadAssets.Add(Pool.Spawn(coinItem.applyParticle.particle, preloadGameObjectLocation, coinItem.applyParticle.particle.transform.rotation));
                    if (coinItem.removeParticle != null && coinItem.removeParticle.particle != null)
                        preloadAssets.Add(Pool.Spawn(coinItem.removeParticle.particle, preloadGameObjectLocation, coinItem.removeParticle.particle.transform.rotation));
                    if (coinItem.specialObject)
                        preloadAssets.Add(Pool.Spawn(coinItem.specialObject.transform, preloadGameObjectLocation, coinItem.specialObject.transform.rotation));
                    if (coinItem.impactObject)
                        preloadAssets.Add(Pool.Spawn(coinItem.impactObject.transform, preloadGameObjectLocation, coinItem.impactObject.transform.rotation));
                }
            }

            // One last pause
            yield return new WaitForSeconds(0.1f);

            // Clear out.
            for (int i = 0; i < preloadAssets.Count; i++)
                Pool.Despawn(preloadAssets[i], 0f);

            preloadAssets.Clear();

            // This switch reads the goal from mazeData, while ConstructMaze reads it from
            // mazeInfo.
            switch (mazeData.levelGoal)
            {
                case MazeData.LevelGoal.DefeatTheBoss:
                    foreach (var boss in mazeData.bosses)
                    {
                        if (boss)
                            preloadAssets.Add(Pool.Spawn(boss, preloadGameObjectLocation, boss.transform.rotation));
                    }

                    if (hadesCoins.Count > 0 && hadesCoins[0] != null)
                        preloadAssets.Add(Pool.Spawn(hadesCoins[0], preloadGameObjectLocation, hadesCoins[0].transform.rotation));

                    if (thunderbolts.Count > 0 && thunderbolts[0] != null && thunderbolts[0].thunderbolt != null)
                        preloadAssets.Add(Pool.Spawn(thunderbolts[0].thunderbolt, preloadGameObjectLocation, thunderbolts[0].thunderbolt.transform.rotation));

                    if (requirementTiles.Count > 0 && requirementTiles[0] != null && requirementTiles[0].requirementEffect != null && requirementTiles[0].requirementEffect.particle != null)
                        preloadAssets.Add(Pool.Spawn(requirementTiles[0].requirementEffect.particle, preloadGameObjectLocation, requirementTiles[0].requirementEffect.particle.transform.rotation));
                    break;
                case MazeData.LevelGoal.FindAllKeys:
                case MazeData.LevelGoal.FindAllKeysWithTimeCapsules:
                    // Spawns one sample key: the first location that actually holds one.
                    if (artefacts.Count > 0 && mazeData.keyCount > 0)
                    {
                        for (int i = 0; i < artefacts.Count; i++)
                        {
                            ArtifactLocation loc = artefacts[i];
                            if (loc != null && loc.artefact != null)
                            {
                                preloadAssets.Add(Pool.Spawn(loc.artefact, preloadGameObjectLocation, loc.artefact.transform.rotation));
                                break;
                            }
                        }
                    }
                    break;
                case MazeData.LevelGoal.FindExitInTime:
                    break;
            }

            // Time capsules are preloaded only for the two goals that use them, again using the
            // first instance.
            if (mazeData.levelGoal == MazeData.LevelGoal.FindAllKeysWithTimeCapsules || mazeData.levelGoal == MazeData.LevelGoal.FindExitInTimeWithTimeCapsules)
            {
                if (timeCapsules.Count > 0 && timeCapsules[0] != null)
                {
                    preloadAssets.Add(Pool.Spawn(timeCapsules[0], preloadGameObjectLocation, timeCapsules[0].transform.rotation));
                }
            }

            // One last pause
            yield return new WaitForSeconds(0.1f);

            // Clear out.
            for (int i = 0; i < preloadAssets.Count; i++)
                Pool.Despawn(preloadAssets[i], 0f);

            preloadAssets.Clear();

            // WORK AROUND FOR PARTICLE EFFECT PRELOADING ISSUE.
            // Prevent camera from following the player since we're reinstantiating him.
            Vector3 originalPlayerLocation = player.transform.position;
            // Moves the player and follower to the preload point for one frame, then puts them
            // back at their recorded positions.
            player.transform.position = preloadGameObjectLocation;
            Vector3 originalFollowerLocation = follower.transform.position;
            follower.transform.position = preloadGameObjectLocation;

            // Wait for one frame (it's annoying...)
            yield return null;

            // Set everything back
            player.transform.position = originalPlayerLocation;
            follower.transform.position = originalFollowerLocation;
            camFollow.enabled = true;
            yield return null;
            // Clear out.
            for (int i = 0; i < preloadAssets.Count; i++)
                Pool.Despawn(preloadAssets[i], 0f);

            preloadAssets.Clear();

            // Restart runs only after every batch has been despawned and the camera follow is back
            // on.
            GameState.Instance.UnloadPreloadedLevel();

            // Let's rock.
            Restart();
        }

        /// <summary>
        /// Runs every frame. Both timers advance only while playing and not paused.
        /// </summary>
        public void Tick()
        {
            if (Application.loadedLevelName != "02 - Maze")
                return;

            if (IsPlayingGame() && !IsPaused())
            {
                timer += Time.deltaTime;
                actualTimer += Time.deltaTime;
            }

            // The comparison is strict, so time equal to targetTime is not yet a loss; the check
            // only applies while playing.
            if (timer > targetTime && IsPlayingGame())
            {
                EndOfLevel();
            }

            if (mazeInfo != null && mazeInfo.levelGoal == MazeData.LevelGoal.FindTeleportingArtefact && IsPlayingGame())
            {
                // Random coins spawn only during play.
                ArtefactUpdate();
            }

            if (IsPlayingGame())
            {
                CoinUpdate();
            }
        }
        #endregion

        #region Spawn Distance Functionality
        /// <summary>
        /// With a modifier of 1.5 these return 3.75, 7.5 and 15.
        /// </summary>
        public float GetPlayerTileTriggerDistance()
        {
            return PLAYER_TILE_TRIGGER_DISTANCE * triggerDistanceModifier;
        }
        public float GetObjectSpawnDistance()
        {
            return OBJECT_SPAWN_DISTANCE * triggerDistanceModifier;
        }
        public float GetObjectDespawnDistance()
        {
            return OBJECT_DESPAWN_DISTANCE * triggerDistanceModifier;
        }
        #endregion

        #region Camera Ortho Size Functionality
        /// <summary>
        /// SpawnRandomCoin reads this value: a multiplier of 1 or less asks the coin list for one
        /// kind of pickup, and a higher one asks for the other.
        /// </summary>
        public void SetChloeCoinMultiplier(int num)
        {
            extraChloeMultiplier = num;
        }

        public int GetChloeCoinMultiplier()
        {
            return extraChloeMultiplier;
        }
        public void SetGlobalTriggerDistanceModifier(float mod)
        {
            triggerDistanceModifier = mod;
        }

        /// <summary>
        /// Applies the new size to the main camera at once.
        /// </summary>
        public void SetCameraOrthographicSizeModifier(float mod)
        {
            cameraOrthoSizeModifier = mod;
            Camera.main.orthographicSize = CAMERA_ORTHOGRAPHIC_SIZE * cameraOrthoSizeModifier;
        }

        public float GetCameraOrthographicSizeModifier()
        {
            return cameraOrthoSizeModifier;
        }
        #endregion

        #region Free Camera Logic
        /// <summary>
        /// Logs and returns null when there are no locations. With more than one location, it keeps
        /// drawing until it finds one that differs from currentArtefact and is not blocked. At
        /// least one such location must exist.
        /// </summary>
        public ArtifactLocation GetRandomArtefact()
        {
            if (artefacts.Count == 0)
            {
                Debug.LogError("There are no artifact locations in an artifact maze type. Returning null.");
                return null;
            }
            System.Random rand = new System.Random();
            int idx = rand.Next(0, artefacts.Count - 1);
            var newArtefact = artefacts[idx];
            if (artefacts.Count > 1)
            {
                while (newArtefact == currentArtefact || newArtefact.blocked)
                {
                    idx = rand.Next(0, artefacts.Count);
                    newArtefact = artefacts[idx];
                }
            }

            return newArtefact;
        }


        /// <summary>
        /// Runs one step of the reveal cycle each frame. The follower travels to the artefact,
        /// lingers for half of artefactMoveTime, and in RegularTranslation mode returns to the
        /// player. The artefact then stays hidden for another half, after which a new artefact is
        /// picked and the cycle restarts. With artefactMoveTime 10, that is 5 s lingering and 5 s
        /// hidden. Once enough keys are held, it only fires the camera event and stops.
        /// </summary>
        public void ArtefactUpdate()
        {
            // Check if game over.
            if (GetCollectedKeyCount() >= GetArtefactsCount())
            {
                if (OnArtefactCameraPositionChangedEvent != null)
                    OnArtefactCameraPositionChangedEvent();

                showMinimap = false;
                return;
            }

            if (cameraPathingLogic == CameraPathingLogic.UsePathfinding)
            {
                // Pathfinding mode steps toward the current waypoint. It advances to the next
                // waypoint once within the accuracy radius, clamped at the last one, and keeps
                // going until the final waypoint is reached.
                if (cameraLeadsToArtefact && Vector3.Distance(artefactFollower.position, artefactWaypoints[artefactWaypoints.Count - 1]) > followerPathfindingAccuracy)
                {
                    followerDestination = artefactWaypoints[pathfindingIndex];

                    artefactFollower.position = Vector3.MoveTowards(artefactFollower.position, followerDestination, followerPathfindingSmoothTime);

                    // Update to next 
                    if (Vector3.Distance(artefactFollower.position, artefactWaypoints[pathfindingIndex]) < followerPathfindingAccuracy)
                        pathfindingIndex = Mathf.Clamp(pathfindingIndex + 1, 0, artefactWaypoints.Count - 1);
                    return;
                }
                else
                {
                    // Else.
                    cameraLeadsToArtefact = false;

                    if (artefactMoveTimer < artefactMoveTime / 2f)
                    {
                        artefactMoveTimer += Time.deltaTime;
                        return;
                    }
                }
            }

            else if (cameraPathingLogic == CameraPathingLogic.RegularTranslation)
            {
                //Go towards the artefact.
                if (cameraLeadsToArtefact && Vector3.Distance(artefactFollower.position, currentArtefact.transform.position) > followerPathfindingAccuracy)
                {
                    // Straight-line mode moves the follower by at most
                    // followerPathfindingSmoothTime per call toward the artefact.
                    followerDestination = currentArtefact.transform.position;

                    artefactFollower.position = Vector3.MoveTowards(artefactFollower.position, followerDestination, followerPathfindingSmoothTime);
                    return;
                }
                else
                {
                    // Else.
                    cameraLeadsToArtefact = false;

                    if (artefactMoveTimer < artefactMoveTime / 2f)
                    {
                        artefactMoveTimer += Time.deltaTime;
                        return;
                    }

                    //Go back to the player
                    if (!cameraLeadsToArtefact && Vector3.Distance(artefactFollower.position, pcTransform.position) > followerPathfindingAccuracy)
                    {
                        // After lingering, the follower returns to the player. The hidden phase
                        // below starts only once it is back within the accuracy radius.
                        followerDestination = pcTransform.position;

                        artefactFollower.position = Vector3.MoveTowards(artefactFollower.position, followerDestination, followerPathfindingSmoothTime);
                        return;
                    }
                }
            }

            // Fires once per cycle: the flag is cleared right after.
            if (showMinimap && OnArtefactObjectPositionChangedEvent != null)
                OnArtefactObjectPositionChangedEvent();

            showMinimap = false;

            // Hidden phase. Nothing moves until artefactHideTimer reaches half of
            // artefactMoveTime.
            if (artefactHideTimer < artefactMoveTime / 2f)
            {
                artefactHideTimer += Time.deltaTime;
                return;
            }

            if (OnArtefactCameraPositionChangedEvent != null)
                OnArtefactCameraPositionChangedEvent();

            // Reset everything (according to play test look)
            currentArtefact = GetRandomArtefact();

            // Each new cycle re-plans the waypoints from where the follower is now, moves the
            // artefact to its new spot, and resets both timers. Finally it snaps the follower back
            // to the player.
            followerDestination = currentArtefact.transform.position;
            artefactWaypoints = path.FindPath(artefactFollower.position, followerDestination);

            currentArtefact.artefact.MoveToLocation(currentArtefact.transform.position, false);

            pathfindingIndex = 0;

            showMinimap = true;

            artefactHideTimer = 0f;
            artefactMoveTimer = 0f;
            cameraLeadsToArtefact = true;

            artefactFollower.position = pcTransform.position;
        }
        #endregion

        #region Collectible Stuff
        /// <summary>
        /// Sets the interval factor to 1/f and zeroes the countdown, so a coin spawns within the
        /// next couple of frames. f = 2 gives waits of 2.5 to 12 seconds.
        /// </summary>
        public void SetRandomCoinProbability(float f)
        {
            randomCoinLikeliness = 1f / f;
            randomCoinSpawnTimer = 0f;
        }
        public void CoinUpdate()
        {
            if (randomCoinSpawnTimer < 0f)
            {
                // rand.Next(5, 25) returns 5 to 24. At a factor of 1 this means one coin every 5
                // to 24 seconds.
                randomCoinSpawnTimer = rand.Next(5, 25) * randomCoinLikeliness;
                SpawnRandomCoin();
            }

            randomCoinSpawnTimer -= Time.deltaTime;
        }

        /// <summary>
        /// Places a coin pickup 0.75 units above a random active tile. If the pickup has a positive
        /// despawn time, the tile is told to remove it after that delay.
        /// </summary>
        public void SpawnRandomCoin()
        {
            if (!IsPlayingGame())
                return;

            var tileIdx = rand.Next(0, tiles.Count);
            var pickup = Pool.Spawn(mazeData.coinList.GetItemPickup(GetChloeCoinMultiplier() <= 1), tiles[tileIdx].transform.position + new Vector3(0f, 0.75f, 0f), Quaternion.identity, true);
            if (pickup != null)
            {
                pickup.Inject(inventoryController, this);
                tiles[tileIdx].SetPickupItem(pickup);
                if (pickup.GetDespawnTime() > 0f)
                    tiles[tileIdx].RemovePickupItem(pickup.GetDespawnTime());
            }
        }
        #endregion

        #region Level Modifier Functionality
        /// <summary>
        /// Reaching the artefact target only ends play through EndGame. Scoring and results go
        /// through EndOfLevel.
        /// </summary>
        public void GotAllArtefacts()
        {
            EndGame();
        }

        /// <summary>
        /// Searches the whole scene each call rather than the stones list, and returns the first
        /// stone with the id. Returns null when none matches.
        /// </summary>
        public ResonanceStone FindStoneMatchingID(int id)
        {
            // There's hundreds of these!
            ResonanceStone[] stones = FindObjectsOfType<ResonanceStone>();
            foreach (ResonanceStone stone in stones)
            {
                if (stone.keyGateId == id)
                {
                    return stone;
                }
            }
            return null;
        }

        /// <summary>
        /// Draws the route from start to the end zone into the first LineRenderer in the scene, one
        /// vertex per path point. Does nothing when there is no end zone.
        /// </summary>
        public void CalculatePath(Vector3 start)
        {
            if (!endZone)
                return;

            var pathVector = path.FindPath(start, endZone.position);
            var pathLineRenderer = FindObjectOfType<LineRenderer>();
            pathLineRenderer.SetVertexCount(pathVector.Count);

            int i = 0;
            foreach (Vector3 pt in pathVector)
            {
                pathLineRenderer.SetPosition(i, pt);
                i++;
            }
        }

        public List<Vector3> ReturnPath(Vector3 start, Vector3 end)
        {
            var pathVector = path.FindPath(start, end);
            return pathVector;
        }

        /// <summary>
        /// True only once timer is strictly past targetTime.
        /// </summary>
        public bool TimedOut()
        {
            return timer > targetTime;
        }

        /// <summary>
        /// The teleporting goal always counts as 1, because a single artefact is collected. Other
        /// goals count every artefact location in the scene, not only the ones given a key.
        /// SetArtefactsCount can override this count.
        /// </summary>
        public int GetArtefactsCount()
        {
            if (GetMazeData().levelGoal == MazeData.LevelGoal.FindTeleportingArtefact)
                return 1;

            if (artefactsReference == 0)
            {
                ArtifactLocation[] locations = FindObjectsOfType<ArtifactLocation>();
                artefactsReference = locations.Length;
            }
            return artefactsReference;
        }

        public int GetKeyCount()
        {
            return mazeInfo.keyCount;
        }

        public int GetHadesCoinCount()
        {
            return mazeInfo.numHadesCoins;
        }

        public int GetBossCount()
        {
            return mazeInfo.bossCount;
        }

        public void SetArtefactsCount(int count)
        {
            artefactsReference = count;
        }

        public List<PathfindingNode> GetPathfindingNodes()
        {
            return nodes;
        }

        public PathfindingNode GetPathfindingNodeWithIndex(int i)
        {
            return nodes[i];
        }

        public List<Gate> GetGates()
        {
            return gates;
        }

        public List<ResonanceStone> GetStones()
        {
            return stones;
        }

        public List<TimeCapsule> GetTimeCapsules()
        {
            return timeCapsules;
        }

        public List<HadesCoin> GetHadesCoins()
        {
            return hadesCoins;
        }

        public Transform GetEndZone()
        {
            return endZone;
        }

        public Transform GetStartZone()
        {
            return startZone;
        }

        /// <summary>
        /// Only advances the count and notifies. Points for a key are added separately by
        /// CollectArtefact.
        /// </summary>
        public void CollectKey()
        {
            collectedKeys++;
            if (OnCollectKeyEvent != null)
                OnCollectKeyEvent(collectedKeys);
        }

        /// <summary>
        /// Subtracts from timer, which adds remaining time. With timer 40, AddTime(10) leaves 30. A
        /// negative value shortens the time instead.
        /// </summary>
        public void AddTime(float t)
        {
            timer -= t;
        }

        public int GetCollectedKeyCount()
        {
            return collectedKeys;
        }

        public int GetCollectedHadesCoinCount()
        {
            return collectedHadesCoins;
        }

        public float GetTargetTime()
        {
            return targetTime;
        }

        public float GetCurrentTime()
        {
            return timer;
        }

        public float GetActualTimeTaken()
        {
            return actualTimer;
        }

        public int GetCollectedCoinCount()
        {
            return collectedCoins;
        }

        /// <summary>
        /// Rounded to whole seconds. Remaining time goes negative after a timeout. With target 60
        /// and timer 12.6: taken gives "13", and remaining gives "47".
        /// </summary>
        public string GetFormattedTime(bool taken = false)
        {
            string t = taken ? timer.ToString("0") : (targetTime - timer).ToString("0");
            return t;
        }

        /// <summary>
        /// Kills the player and logs the failure at once, then waits 1.5 s before raising the
        /// out-of-time event.
        /// </summary>
        public IEnumerator RanOutOfTimeRoutine()
        {
            player.Kill();
            AnalyticsManager.OnLevelFailed(mazeInfo.levelId, mazeAttempt, mazeInfo.levelGoal, GetActualTimeTaken(), this.GetCollectedCoinCount(), this.attempt + this.adAttempt - 1);

            yield return new WaitForSeconds(1.5f);

            if (OnGameOverOutOfTimeEvent != null)
                OnGameOverOutOfTimeEvent();
        }

        /// <summary>
        /// Sets timer equal to targetTime. Tick's strict check then ends the level on the next
        /// unpaused playing frame that adds any time.
        /// </summary>
        public void ForceLoss()
        {
            timer = targetTime;
        }

        /// <summary>
        /// Called by Tick on timeout and from outside on reaching the goal. It decides win or loss
        /// from TimedOut alone. EndGame runs first, so brought items are consumed either way. A win
        /// adds SCORE_PORTAL, adds a life, saves the best result, posts the score, starts the
        /// portal routine and unlocks the next maze.
        /// </summary>
        public void EndOfLevel()
        {
            // Evaluated before the guard so the bonus formula knows whether this was the first
            // completion.
            firstTime = !mazeInfo.HasBeenCompleted();

            if (isLevelComplete)
                return;

            if (Application.loadedLevelName != "02 - Maze")
                return;

            EndGame();

            // The success argument is the inverse of the timeout check.
            appModel.OnMazeEnd(inventoryController, !TimedOut());

            if (TimedOut())
            {
                player.StartCoroutine(RanOutOfTimeRoutine());
            }
            else
            {
                score += SCORE_PORTAL;
                isLevelComplete = true;
                inventoryController.AddLife();

                // Save maze data
                if (PlayerPrefs.GetInt(mazeInfo.GetSaveKeyName() + "_SCORE", mazeInfo.GetCalculatedLowestScore()) < GetScore())
                {
                    // Only overwrites saved results when the new score beats the stored one. A
                    // missing stored score counts as the maze's lowest calculated score. The time,
                    // star rating and completed flag are saved together with the score.
                    PlayerPrefs.SetInt(mazeInfo.GetSaveKeyName() + "_SCORE", GetScore());
                    PlayerPrefs.SetFloat(mazeInfo.GetSaveKeyName() + "_TIME_TAKEN", GetCurrentTime());
                    PlayerPrefs.SetFloat(mazeInfo.GetSaveKeyName() + "_TARGET_TIME", GetTargetTime());
                    PlayerPrefs.SetInt(mazeInfo.GetSaveKeyName() + "_STAR_RATING", GetStarRating());
                    PlayerPrefs.SetInt(mazeInfo.GetSaveKeyName() + "_COMPLETED", 1);
                    PlayerPrefs.Save();
                }

                AnalyticsManager.OnLevelComplete(mazeInfo.levelId, mazeAttempt, mazeInfo.levelGoal, GetActualTimeTaken(), GetScore(), GetStarRating(), GetCollectedCoinCount(), this.attempt + this.adAttempt - 1);

                // Post player maze data
                //  Defaults to user id
                if (appModel.User.LoginType == UserLoginType.Facebook && !string.IsNullOrEmpty(facebookService.UserId))
                {
                    // Scores are stored under the social user id when logged in that way and the
                    // id is present; otherwise under the local id.
                    playerLevelDataService.UpdatePlayerLevelDataScoreWithId(facebookService.UserId, mazeInfo.levelId, GetScore());
                }
                // Guest userid
                else
                {
                    playerLevelDataService.UpdatePlayerLevelDataScoreWithId(facebookService.LocalId, mazeInfo.levelId, GetScore());
                }

                player.StartCoroutine(WinGameRoutine());

                // Begin unlocking the next level
                if (mazeInfo.nextMaze != null)
                    mazeInfo.nextMaze.SetUnlockState(true);
            }
        }

        /// <summary>
        /// First completion: floor(remaining) / 3 × (2 + 3 × stars), at least 10. For 30.7 s
        /// remaining with 2 stars, that is 10 × 8 = 80. Repeat completions: floor(remaining) / 10,
        /// at least 1, so 30.7 s gives 3. Stars come from the current timer.
        /// </summary>
        public int ConvertTimeToBonusCoins(float remainingTime)
        {
            int bonus = 0;
            if (firstTime)
            {
                bonus = (Mathf.FloorToInt(remainingTime) / 3) * (2 + (GetStarRating() * 3));
                bonus = Mathf.Max(bonus, 10);
            }
            else
            {
                bonus = Mathf.FloorToInt(remainingTime) / 10;
                bonus = Mathf.Max(bonus, 1);
            }

            bonusCoins = bonus;

            return bonusCoins;
        }

        /// <summary>
        /// Collects the pickups that BurstOutBonusCoins spawned, so it must run after that routine
        /// has filled bonusItems.
        /// </summary>
        public void GrantBonusCoins()
        {
            player.StartCoroutine(IncrementallyAddCoinsRoutine());
        }

        /// <summary>
        /// Adds a 10 × 1 × 10 box collider one unit below the end zone, then bursts bonusCoins.
        /// That value must already be set by ConvertTimeToBonusCoins.
        /// </summary>
        public void BurstOutBonusCoins(Vector3 jumpLocation)
        {
            GameObject catchBox = endZone.CreateChild("BonusCatcher");
            catchBox.transform.localPosition = new Vector3(0f, -1f, 0f);
            BoxCollider catchCollider = catchBox.AddComponent<BoxCollider>();
            catchCollider.size = new Vector3(OBJECT_DESPAWN_DISTANCE, 1f, OBJECT_DESPAWN_DISTANCE);

            player.StartCoroutine(BurstCoinsRoutine(bonusCoins, jumpLocation));
        }

        /// <summary>
        /// Splits the total into coins greedily, largest first: 80 becomes 50, 10, 10, 10, and 123
        /// becomes 50, 50, 10, 10, 1, 1, 1. Each coin is a physical pickup flung from the end zone.
        /// There is a 5% chance of an extra random treasure pickup. After a 1 s pause, the bonus
        /// event fires with the full count.
        /// </summary>
        private IEnumerator BurstCoinsRoutine(int numCoins, Vector3 jumpLocation)
        {
            bonusItems = new List<ItemPickup>();

            int count = numCoins;
            while (count > 0)
            {
                // Figure out how many coins should be bursted
                int coinSubtractAmount = 1;
                // Each pass takes 50, 10 or 1 from the remainder, so the loop always ends.
                if (count - 50 >= 0)
                    coinSubtractAmount = 50;
                else if (count - 10 >= 0)
                    coinSubtractAmount = 10;
                else if (count - 1 >= 0)
                    coinSubtractAmount = 1;

                // Burst the appropriate coin value.
                ItemPickup postSpawnCoin = null;
                switch (coinSubtractAmount)
                {
                    case 50:
                        postSpawnCoin = inventoryController.Get50CoinData().pickupPrefab;
                        break;
                    case 10:
                        postSpawnCoin = inventoryController.Get10CoinData().pickupPrefab;
                        break;
                    case 1:
                    default:
                        postSpawnCoin = inventoryController.GetCoinData().pickupPrefab;
                        break;
                }

                if (postSpawnCoin != null)
                {
                    var pickup = Pool.Spawn(postSpawnCoin, endZone.position + new Vector3(0f, 0.5f, 0f), Quaternion.identity, true);
                    pickup.Inject(inventoryController, this);
                    bonusItems.Add(pickup);

                    // Jump a little bit around.
                    pickup.gameObject.layer = Layers.BONUSITEMS;
                    // Turning the trigger off and adding a Rigidbody makes the coin bounce
                    // physically. A drag of 2 slows it quickly.
                    pickup.GetComponent<Collider>().isTrigger = false;
                    var rbody = pickup.gameObject.AddComponent<Rigidbody>();
                    rbody.drag = 2f;
                    // The direction runs from the jump point to the end zone, jittered by ±0.2 on
                    // X and Z. Negative X and Z factors flip it back toward the jump point, and Y
                    // gets 100 to 500 upward.
                    Vector3 forceDirection = (endZone.position - jumpLocation).normalized;
                    forceDirection += new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), 0f, UnityEngine.Random.Range(-0.2f, 0.2f));
                    Vector3 forceV = Vector3.Scale(forceDirection, new Vector3(UnityEngine.Random.Range(-400f, -200f), UnityEngine.Random.Range(100f, 500f), UnityEngine.Random.Range(-400f, -200f)));
                    rbody.AddForce(forceV);
                }

                count -= coinSubtractAmount;
            }

            AnalyticsManager.OnBonusCoinsAwarded(mazeInfo.levelId, mazeAttempt, numCoins, this.firstTime);

            ItemPickup postSpawnPowerup = null;
            // The power-up is only tried when the treasure list has entries. It heads to screen
            // space with particles muted and is marked to go into the inventory.
            if (UnityEngine.Random.Range(0f, 1f) < percentChanceItem && mazeData.treasureList != null && mazeData.treasureList.itemData.Count > 0)
            {
                yield return new WaitForSeconds(1f);
                postSpawnPowerup = mazeData.treasureList.itemData[UnityEngine.Random.Range(0, mazeData.treasureList.itemData.Count)].pickupPrefab;
                var pickup = Pool.Spawn(postSpawnPowerup, endZone.position + new Vector3(0f, 0.5f, 0f), Quaternion.identity, true);
                pickup.Inject(inventoryController, this);
                bonusItems.Add(pickup);
                pickup.SetMoveToScreenSpace(true);
                if (pickup.GetComponent<ParticleSystem>() != null)
                    pickup.GetComponent<ParticleSystem>().enableEmission = false;
                pickup.addToInventory = true;

                // Jump a little bit around.
                pickup.gameObject.layer = Layers.BONUSITEMS;
                pickup.GetComponent<Collider>().isTrigger = false;
                var rbody = pickup.gameObject.AddComponent<Rigidbody>();
                rbody.drag = 2f;
                Vector3 forceDirection = (endZone.position - jumpLocation).normalized;
                forceDirection += new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), 0f, UnityEngine.Random.Range(-0.2f, 0.2f));
                Vector3 forceV = Vector3.Scale(forceDirection, new Vector3(UnityEngine.Random.Range(-400f, -200f), UnityEngine.Random.Range(100f, 500f), UnityEngine.Random.Range(-400f, -200f)));
                rbody.AddForce(forceV);

                AnalyticsManager.OnBonusPowerupAwarded(mazeInfo.levelId, mazeAttempt, pickup.itemData.descriptiveName, this.firstTime);
            }

            yield return new WaitForSeconds(1f);

            if (OnBonusShownEvent != null)
                OnBonusShownEvent(numCoins);
        }

        /// <summary>
        /// Triggers each bonus pickup for the player 0.1 s apart, waits 0.5 s, logs the unlock,
        /// then raises the win event.
        /// </summary>
        private IEnumerator IncrementallyAddCoinsRoutine()
        {
            foreach (var item in bonusItems)
            {
                item.Trigger(player, inventoryController, this, false);
                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitForSeconds(0.5f);

            AnalyticsManager.OnLevelUnlock(mazeInfo.levelId, inventoryController.GetCoins());

            if (OnGameOverWinEvent != null)
                OnGameOverWinEvent();
        }

        /// <summary>
        /// Gives the newly added column the artefact at its position in the artefacts list, clamped
        /// to the artefact count. With 3 locations, the fifth column gets index 2.
        /// </summary>
        public void AddKeyCollumn(KeyCollumn collumn)
        {
            keyCollumns.Add(collumn);
            Artefact a = artefacts[Mathf.Clamp(keyCollumns.Count - 1, 0, GetArtefactsCount() - 1)].artefact;
            keyCollumns[keyCollumns.Count - 1].SetKey(a);
        }

        /// <summary>
        /// Returns 0 without maze info. The index must exist in starThresholds; the star methods
        /// use 0 to 2.
        /// </summary>
        public int GetStarThreshold(int index)
        {
            return mazeInfo != null ? mazeInfo.starThresholds[index] : 0;
        }

        /// <summary>
        /// Maps a score threshold onto a fraction of targetTime: 1 − (threshold − lowest) /
        /// (highest − lowest). With lowest 10000, highest 50000 and threshold 40000, this gives 1 −
        /// 0.75 = 0.25.
        /// </summary>
        public float GetStarThresholdPercentage(int index)
        {
            return mazeInfo != null ? (1f - (((mazeInfo.starThresholds[index] - mazeInfo.GetCalculatedLowestScore()) * 1f) / ((mazeInfo.GetCalculatedHighestScore() - mazeInfo.GetCalculatedLowestScore()) * 1f))) : 0f;
        }

        // Return number of stars (0-3)
        public int GetStarRating()
        {
            // Checks the strictest tier first. With target 60 and fractions 0.25, 0.5 and 0.75 for
            // indices 2, 1 and 0, a timer of 20 misses 15 but beats 30, so it returns 2.
            if (timer < targetTime * GetStarThresholdPercentage(2))
            {
                return 3;
            }
            else if (timer < targetTime * GetStarThresholdPercentage(1))
            {
                return 2;
            }
            else if (timer < targetTime * GetStarThresholdPercentage(0))
            {
                return 1;
            }
            return 0;
        }

        public int GetScore()
        {
            // Adds whole remaining seconds times MazeInfo.SCORE_TIMESEC to the collected points.
            // Clamping the timer keeps the bonus between 0 and the full target, and the result
            // never drops below 0.
            int s = score + Mathf.FloorToInt((GetTargetTime() - Mathf.Clamp(GetCurrentTime(), 0f, GetTargetTime())) * MazeInfo.SCORE_TIMESEC);
            return Mathf.Max(s, 0);
        }

        public int GetAttempt()
        {
            return attempt;
        }

        public int GetAdAttempt()
        {
            return adAttempt;
        }

        public void IncreaseAttempt(int amount = 1)
        {
            attempt += amount;
        }

        public void IncreaseAdAttempt(int amount = 1)
        {
            adAttempt += amount;
        }

        /// <summary>
        /// A dead player is resurrected and the restart event fires. A living player costs a life
        /// instead. Either way control comes back, except on the very first call from preloading,
        /// which hides the player and follower and stops play until BeginMazeAnimation runs.
        /// </summary>
        public override void Restart()
        {
            base.Restart();

            if (player.IsDead())
            {
                if (OnMazeRestartEvent != null)
                    OnMazeRestartEvent();
                player.Resurrect();
            }
            else
            {
                inventoryController.RemoveLife();
            }
            player.SetCanControl(true);
            hasLostLife = false;

            // First time start.
            if (!didInit)
            {
                // Runs after SetCanControl(true), so its SetCanControl(false) wins on the first
                // call.
                RestartRoutine();
                didInit = true;

                AnalyticsManager.OnLevelStart(mazeInfo.levelId, mazeAttempt, mazeInfo.levelGoal, DidBringItemOne() ? GetItemOne().descriptiveName : "None",
                    DidBringItemTwo() ? GetItemTwo().descriptiveName : "None",
                    DidBringItemThree() ? GetItemThree().descriptiveName : "None");
            }
        }

        public bool CanControlPlayer()
        {
            return player == null ? false : player.GetCanControl();
        }

        private void RestartRoutine()
        {
            // Turn off geometry
            player.ShowGeometry(false);
            player.SetCanControl(false);
            follower.ShowGeometry(false);
            SetIsPlayingGame(false);
        }

        public bool IsInitialized()
        {
            return didInit;
        }

        /// <summary>
        /// The reveal runs as a coroutine on the player; play only starts when it finishes.
        /// </summary>
        public void BeginMazeAnimation()
        {
            player.StartCoroutine(BeginRoutine());
        }

        private IEnumerator BeginRoutine()
        {
            // Objects travel to their spots before revealing the player.
            startZone.GetComponent<StartZone>().TriggerPortalOpen();
            yield return new WaitForSeconds(0.8f);
            // On the teleporting goal, the artefact is first shown 2 units in front of the start
            // zone for 1.5 s, then moved back to its real location.
            switch (mazeInfo.levelGoal)
            {
                case MazeData.LevelGoal.FindTeleportingArtefact:
                    ArtifactLocation aLoc = currentArtefact;
                    aLoc.artefact.MoveToLocation(startZone.position + Vector3.up * 0.2f + startZone.forward * 2f, true);
                    yield return new WaitForSeconds(1.5f);
                    aLoc.artefact.MoveToLocation(aLoc.transform.position, false);
                    break;
            }
            player.ShowGeometry(true);
            player.ExitPortal();

            // Prep follower for animation, then show it.
            follower.transform.position = player.transform.position - player.transform.forward;
            // The follower is placed one unit behind the player, facing the same way, before it
            // becomes visible.
            follower.transform.eulerAngles = player.transform.eulerAngles;

            yield return new WaitForSeconds(1.5f);
            follower.ShowGeometry(true);
            player.SetCanControl(true);
            SetIsPlayingGame(true);
            TutorialManager.TriggerEvent(GameEvent.LEVEL_START, false, GameState.Instance.currLevelID);

            CheckItemsForTutorials();

            if (OnMazeStartEvent != null)
                OnMazeStartEvent();
        }

        private void CheckItemsForTutorials()
        {
            if (DidBringItemOne())
                TutorialManager.TriggerEvent(GameEvent.ITEM_AVAILABLE, true, GetItemOne().descriptiveName);

            if (DidBringItemTwo())
                TutorialManager.TriggerEvent(GameEvent.ITEM_AVAILABLE, true, GetItemTwo().descriptiveName);

            if (DidBringItemThree())
                TutorialManager.TriggerEvent(GameEvent.ITEM_AVAILABLE, true, GetItemThree().descriptiveName);
        }

        /// <summary>
        /// Remaining time is clamped to 0 through targetTime before it is converted to bonus coins
        /// and passed on with the portal event, 1.5 s after the player enters the portal.
        /// </summary>
        private IEnumerator WinGameRoutine()
        {
            float remainingTime = Mathf.Clamp(targetTime - timer, 0f, targetTime);
            didWin = true;
            player.SetCanControl(false);

            ConvertTimeToBonusCoins(remainingTime);
            player.EnterPortal();
            yield return new WaitForSeconds(1.5f);

            player.ShowGeometry(false);
            follower.Disappear();

            if (OnEnteredPortalEvent != null)
                OnEnteredPortalEvent(remainingTime);
        }
        #endregion

        #region Overrides of Maze Controller
        /// <summary>
        /// Pausing and resuming also toggle player control. Tick stops the timers while IsPaused is
        /// true.
        /// </summary>
        public override void PauseGame()
        {
            base.PauseGame();
            player.SetCanControl(false);
        }

        public override void ResumeGame()
        {
            base.ResumeGame();

            player.SetCanControl(true);
        }

        /// <summary>
        /// Quitting before a win costs a life by killing the player, at most once per attempt. Then
        /// any brought items still flagged are removed from the inventory and their saved flags are
        /// cleared.
        /// </summary>
        public override void QuitGame()
        {
            base.QuitGame();

            // Lose a life if you try to quit
            if (!hasLostLife && !didWin)
            {
                player.Kill();
                hasLostLife = true;
            }

            // Items already consumed by EndGame or by use have their flags cleared, so they are
            // not removed twice.
            if (DidBringItemOne())
            {
                inventoryController.RemoveItem(GetItemOne(), 1);
                addItem1 = false;
                PlayerPrefs.SetInt("ADD_ITEM_1", 0);
                PlayerPrefs.Save();
            }

            if (DidBringItemTwo())
            {
                inventoryController.RemoveItem(GetItemTwo(), 1);
                addItem2 = false;
                PlayerPrefs.SetInt("ADD_ITEM_2", 0);
                PlayerPrefs.Save();
            }

            if (DidBringItemThree())
            {
                inventoryController.RemoveItem(GetItemThree(), 1);
                addItem3 = false;
                PlayerPrefs.SetInt("ADD_ITEM_3", 0);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Logs the quit and raises the quit event. It does not call QuitGame itself.
        /// </summary>
        public void TriggerManualQuitEvent()
        {
            AnalyticsManager.OnLevelQuit(mazeInfo.levelId, mazeAttempt, mazeInfo.levelGoal, GetActualTimeTaken(), GetCollectedCoinCount(), this.attempt + this.adAttempt - 1);

            if (OnGameQuitEvent != null)
                OnGameQuitEvent();
        }

        /// <summary>
        /// Ends play, takes control away and consumes every brought item still flagged. This runs
        /// on both wins and timeouts through EndOfLevel.
        /// </summary>
        public override void EndGame()
        {
            base.EndGame();
            player.SetCanControl(false);

            if (DidBringItemOne())
            {
                inventoryController.RemoveItem(GetItemOne(), 1);
                addItem1 = false;
                PlayerPrefs.SetInt("ADD_ITEM_1", 0);
                PlayerPrefs.Save();
            }

            if (DidBringItemTwo())
            {
                inventoryController.RemoveItem(GetItemTwo(), 1);
                addItem2 = false;
                PlayerPrefs.SetInt("ADD_ITEM_2", 0);
                PlayerPrefs.Save();
            }

            if (DidBringItemThree())
            {
                inventoryController.RemoveItem(GetItemThree(), 1);
                addItem3 = false;
                PlayerPrefs.SetInt("ADD_ITEM_3", 0);
                PlayerPrefs.Save();
            }
        }
        #endregion

        #region Item One Functionality
        /// <summary>
        /// The brought items are the first three entries of the maze's itemsForMaze list, matched
        /// to the ADD_ITEM_1 to 3 keys.
        /// </summary>
        public bool DidBringItemOne()
        {
            return addItem1;
        }

        public ItemData GetItemOne()
        {
            return mazeData.itemsForMaze[0];
        }

        /// <summary>
        /// Does nothing unless the item was brought. Otherwise it fires the item's effect, removes
        /// one from the inventory, and clears both the flag and its saved key, so the item works
        /// once per maze.
        /// </summary>
        public void UseItemOne(bool silent = false)
        {
            if (DidBringItemOne())
            {
                GetItemOne().pickupPrefab.Trigger(this.GetPlayer(), inventoryController, this, silent);
                inventoryController.RemoveItem(GetItemOne(), 1);
                addItem1 = false;
                AnalyticsManager.OnPowerupUsed(mazeInfo.levelId, mazeAttempt, GetItemOne().descriptiveName);

                PlayerPrefs.SetInt("ADD_ITEM_1", 0);
                PlayerPrefs.Save();
            }
        }
        #endregion

        #region Item Two Functionality
        public bool DidBringItemTwo()
        {
            return addItem2;
        }

        public ItemData GetItemTwo()
        {
            return mazeData.itemsForMaze[1];
        }

        public void UseItemTwo(bool silent = false)
        {
            if (DidBringItemTwo())
            {
                GetItemTwo().pickupPrefab.Trigger(this.GetPlayer(), inventoryController, this, silent);
                inventoryController.RemoveItem(GetItemTwo(), 1);
                addItem2 = false;
                AnalyticsManager.OnPowerupUsed(mazeInfo.levelId, mazeAttempt, GetItemTwo().descriptiveName);

                PlayerPrefs.SetInt("ADD_ITEM_2", 0);
                PlayerPrefs.Save();
            }
        }
        #endregion

        #region Item Three Functionality
        public bool DidBringItemThree()
        {
            return addItem3;
        }

        public ItemData GetItemThree()
        {
            return mazeData.itemsForMaze[2];
        }

        public void UseItemThree(bool silent = false)
        {
            if (DidBringItemThree())
            {
                GetItemThree().pickupPrefab.Trigger(this.GetPlayer(), inventoryController, this, silent);
                inventoryController.RemoveItem(GetItemThree(), 1);
                addItem3 = false;
                AnalyticsManager.OnPowerupUsed(mazeInfo.levelId, mazeAttempt, GetItemThree().descriptiveName);

                PlayerPrefs.SetInt("ADD_ITEM_3", 0);
                PlayerPrefs.Save();
            }
        }
        #endregion

        #region Item from use button
        /// <summary>
        /// Unlike the brought items, this depends only on the inventory count; each use fires the
        /// effect and removes one.
        /// </summary>
        public void UseItemAthenasWay()
        {
            if (inventoryController.GetAthenasWayCount() > 0)
            {
                inventoryController.GetAthenasWayData().pickupPrefab.Trigger(this.GetPlayer(), inventoryController, this);
                inventoryController.RemoveItem(inventoryController.GetAthenasWayData(), 1);
                AnalyticsManager.OnPowerupUsed(mazeInfo.levelId, mazeAttempt, inventoryController.GetAthenasWayData().descriptiveName);
            }
        }

        public void UseItemKronosBlessing()
        {
            if (inventoryController.GetKronosBlessingCount() > 0)
            {
                inventoryController.GetKronosBlessingData().pickupPrefab.Trigger(this.GetPlayer(), inventoryController, this);
                inventoryController.RemoveItem(inventoryController.GetKronosBlessingData(), 1);
                AnalyticsManager.OnPowerupUsed(mazeInfo.levelId, mazeAttempt, inventoryController.GetKronosBlessingData().descriptiveName);
            }
        }
        #endregion

        #region Passive Collectible Items Functionality

        /// <summary>
        /// Adds amount to the coin counter and notifies listeners without arguments.
        /// </summary>
        public void CollectCoin(int amount = 1)
        {
            collectedCoins += amount;
            if (OnCoinCollectedEvent != null)
                OnCoinCollectedEvent();
        }

        /// <summary>
        /// One collection is worth SCORE_ARTEFACT on the teleporting goal and SCORE_KEY on other
        /// goals.
        /// </summary>
        public void CollectArtefact()
        {
            score += GetMazeData().levelGoal == MazeData.LevelGoal.FindTeleportingArtefact ? SCORE_ARTEFACT : SCORE_KEY;
            if (OnArtefactCollectedEvent != null)
                OnArtefactCollectedEvent();
        }

        public void CollectHadesCoin()
        {
            collectedHadesCoins++;
            score += SCORE_HADES_COIN;

            // Once the count reaches the maze's Hades coin total, every requirement tile is
            // unlocked and a sound plays. Because the check is "at least", each further coin
            // repeats both.
            if (GetCollectedHadesCoinCount() >= GetHadesCoinCount())
            {
                foreach (Tile tile in requirementTiles)
                {
                    tile.RequirementMet();
                }

                MusicDispenser.PlayRequirementMetSound();
            }

            if (OnHadesCoinCollectedEvent != null)
                OnHadesCoinCollectedEvent(collectedHadesCoins);

            if (OnArtefactCollectedEvent != null)
                OnArtefactCollectedEvent();
        }

        public void CollectThunderbolt()
        {
            score += SCORE_THUNDERBOLT;
            if (OnThunderboltCollectedEvent != null)
                OnThunderboltCollectedEvent();
        }

        public void CollectTimeCapsule()
        {
            score += SCORE_TIME_CAPSULE;
            if (OnTimeCapsuleCollectedEvent != null)
                OnTimeCapsuleCollectedEvent();
        }
        #endregion

        #region Alert
        /// <summary>
        /// Forwards the arguments unchanged to the shared alert view.
        /// </summary>
        public void ShowSingleAlertBox(string arg1, string arg2, Action arg3, string arg4)
        {
            DalvizoAlertView.Instance.ShowSingleButtonAlert(arg1, arg2, arg3, arg4);
        }

        public void ShowDoubleAlertBox(string arg1, string arg2, Action arg3, Action arg4, string arg5, string arg6)
        {
            DalvizoAlertView.Instance.ShowDoubleButtonAlert(arg1, arg2, arg3, arg4, arg5, arg6);
        }
        #endregion
        #endregion

        #region Properties
        public bool GetShowingMinimap()
        {
            return showMinimap;
        }

        public bool IsLevelComplete()
        {
            return isLevelComplete;
        }
        #endregion

        #region Compass Functionality
        /// <summary>
        /// Uses the origin's own facing as the reference direction.
        /// </summary>
        public string CompassHeading(Transform origin, Transform target)
        {
            return CompassHeading(origin, origin, target);
        }

        public string CompassHeading(Transform origin, Transform direction, Transform target)
        {


            // Ignores height: the facing, origin and target are flattened onto the XZ plane before
            // measuring the angle.
            Vector3 dir = new Vector3(direction.forward.x, 0f, direction.forward.z);
            Vector3 origPoint = new Vector3(origin.position.x, 0f, origin.position.z);
            Vector3 artPoint = new Vector3(target.position.x, 0f, target.position.z);

            // Signed angle in the XZ plane: targets to the left (negative cross y) come out
            // negative. Vector3.Angle only returns 0..180, so the branches for ±337.5 and the
            // upper ranges cannot be reached.
            float angle = Vector3.Cross(dir, (artPoint - origPoint).normalized).y < 0f ? -Vector3.Angle(dir, (artPoint - origPoint)) : Vector3.Angle(dir, (artPoint - origPoint).normalized);

            // Sorts the angle into eight 45° sectors centred on the facing. Straight ahead is
            // "North". A target directly to the right measures +90 and gives "East", and one
            // behind-left at −135 gives "South-West".
            if ((angle >= -22.5f && angle < 22.5f) || (angle >= 337.5f && angle < 360f))
            {
                return "North";
            }
            else if ((angle >= 22.5f && angle < 67.5f) || (angle >= -337.5f && angle < -292.5f))
            {
                return "North-East";
            }
            else if ((angle >= 67.5f && angle < 112.5f) || (angle >= -292.5f && angle < -247.5f))
            {
                return "East";
            }
            else if ((angle >= 112.5f && angle < 157.5f) || (angle >= -247.5f && angle < -202.5f))
            {
                return "South-East";
            }
            else if ((angle >= 157.5f && angle < 202.5f) || (angle >= -202.5f && angle < -157.5f))
            {
                return "South";
            }
            else if ((angle >= 202.5f && angle < 247.5f) || (angle >= -157.5f && angle < -112.5f))
            {
                return "South-West";
            }
            else if ((angle >= 247.5f && angle < 292.5f) || (angle >= -112.5f && angle < -67.5f))
            {
                return "West";
            }
            else if ((angle >= 292.5f && angle < 337.5f) || (angle >= -67.5f && angle < -22.5f))
            {
                return "North-West";
            }
            else
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// Heading from the player to the current artefact, measured against the camera's facing.
        /// It needs a current artefact, which only the artefact goals set.
        /// </summary>
        public string GetPlayerToArtefactHeading()
        {
            return CompassHeading(GetPlayer().transform, Camera.main.transform, currentArtefact.transform);
        }

        #endregion
    }
}
