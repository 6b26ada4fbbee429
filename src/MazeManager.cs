/*
 * Builds a maze level from a MazeData asset and runs its play loop. Init must be called first: it
 * rolls which optional and alternative paths are open and spawns colliders, islands, tiles with
 * their stones, gates, chests, coins and waypoint nodes from per-tile parallel arrays. It then
 * links adjacent nodes for the pathfinder, places the player, sets up artefacts and starts Timer.
 * ArtefactUpdate moves a follower between the player and a randomly chosen artefact. Timer ends
 * the game on timeout or once collectedKeys reaches ArtefactsCount.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Dalvizo;
using Dalvizo.Lib;
using System;
using Minotia.Pool;
using System.Xml.Serialization;

[Obsolete("This class is no longer used, instead implement MazeController via Zenject wherever you need it.")]
public class MazeManager : MonoBehaviour
{

	/// <summary>
	/// Assigned only in Init; until then it is null and PlayerTileTriggerDistance returns 0.
	/// </summary>
	[Obsolete("Don't use this anymore, inject MazeController via Zenject.")]
	public static MazeManager instance;

	public MazeData[] mazeData;

	/// <summary>
	/// Not serialized, so it resets to 0 on load; Timer ends the game once it equals
	/// ArtefactsCount.
	/// </summary>
	[System.NonSerialized] public int collectedKeys;
	public int requiredKeys;

	/// <summary>
	/// Init resets it to 0, and every mazeData lookup and CurrentMaze index by it.
	/// </summary>
	public int mazeIndex;


	/// <summary>
	/// Set by Init from a tile that has a start zone prefab; if several tiles have one, the last
	/// wins.
	/// </summary>
	[HideInInspector] public Transform startZone;
	[HideInInspector] public Transform endZone;

	/// <summary>
	/// Spawned once per active tile and must carry a WaypointNode component.
	/// </summary>
	public WaypointNode waypointPrefab;

	/// <summary>
	/// Receives the node graph in Init and answers FindPath queries for the follower and the route
	/// line.
	/// </summary>
	public WaypointPathfinder path;

	public Transform artefactFollower;
	/// <summary>
	/// Distance below which the follower counts as having reached a waypoint or target.
	/// </summary>
	public float followerPathfindingAccuracy = 0.5f;
	/// <summary>
	/// Used as the maximum step per frame in MoveTowards, not as a time, e.g. 0.3 moves at most 0.3
	/// units per frame.
	/// </summary>
	public float followerPathfindingSmoothTime = 0.3f;
	/// <summary>
	/// Half of it is waited after the follower arrives, and the other half while the follower is
	/// hidden.
	/// </summary>
	public float artefactMoveTime = 10f;
	Vector3 followerDestination;
	private Vector3 followerVelocity = Vector3.one;
	/// <summary>
	/// The artefact currently shown; RandomArtefact avoids picking it again when there is more than
	/// one.
	/// </summary>
	private ArtifactLocation currentArtefact;

	[HideInInspector] public List<Gate> gates = new List<Gate>();
	/// <summary>
	/// One flag per random path group, where true means the group is open; indexed by
	/// randomPathIds.
	/// </summary>
	private List<bool> randomOns = new List<bool>();
	/// <summary>
	/// For each alternative path set, the index of the single path that stays open.
	/// </summary>
	private List<int> pathFromSets = new List<int>();
	/// <summary>
	/// Indices of tiles closed by the path rolls; these get a collider instead of a tile.
	/// </summary>
	private List<int> inactiveTiles = new List<int>();
	System.Random rand = new System.Random();

	/// <summary>
	/// Seconds since Init, advanced by Timer.
	/// </summary>
	public float timer = 0;
	[SerializeField] private float playerTileTriggerDistance = 5f;
	[SerializeField] public float spawnDistance = 5f, despawnDistance = 10f;

	/// <summary>
	/// Cached count for ArtefactsCount; 0 means it has not been counted yet.
	/// </summary>
	private int artefactsReference = 0;

	/// <summary>
	/// Waypoint nodes in tile order; Init links neighbours by exact unit distance.
	/// </summary>
	public List<WaypointNode> nodes = new List<WaypointNode>();

	/// <summary>
	/// Chooses how ArtefactUpdate moves the follower: along pathfinder waypoints or straight at its
	/// target.
	/// </summary>
	public CameraPathingLogic cameraPathingLogic = CameraPathingLogic.RegularTranslation;
	public enum CameraPathingLogic{
		UsePathfinding,
		RegularTranslation
	}
	/// <summary>
	/// Route from the follower to the current artefact, recomputed whenever a new artefact is
	/// chosen.
	/// </summary>
	private List<Vector3> artefactWaypoints = new List<Vector3>();

	private List<Dalvizo.ArtifactLocation> artefacts = new List<Dalvizo.ArtifactLocation>();
	private List<ChestLocation> chestLocations = new List<ChestLocation>();

	public List<Dalvizo.Tile> tiles = new List<Dalvizo.Tile>();
	public List<Dalvizo.Island> islands = new List<Dalvizo.Island>();

	/// <summary>
	/// Time limit in seconds, copied from the first maze in Init; Timer and TimedOut compare timer
	/// against it.
	/// </summary>
	public float targetTime = 60f;

	/// <summary>
	/// Static access to the serialized trigger distance through instance; the setter does nothing.
	/// </summary>
	public static float PlayerTileTriggerDistance
	{
		get
		{
			if(instance == null) return 0;
			return instance.playerTileTriggerDistance;
		}
		protected set{}
	}

	public void Init()
	{
		instance = this;
		mazeIndex = 0;
		// targetTime and chestCount read mazeData[0]; since mazeIndex was just set to 0, that is
		// the same maze.
		targetTime = mazeData[0].targetTime;
		gates = new List<Gate>();
		pathFromSets = new List<int>();
		inactiveTiles = new List<int>();
		nodes = new List<WaypointNode>();
		chestLocations = new List<ChestLocation>();
		// Reseeds from the current time's binary form cast to int, so the path rolls usually
		// differ between runs.
		rand = new System.Random((int)System.DateTime.Now.ToBinary());

		// Caps how many chest items are placed; it goes down by one for each chest placed.
		int chestCount = mazeData[0].chestCount;
		
		for(int i = 0; i < mazeData[mazeIndex].m_randomPaths.Count; i++)
		{
			// Next(100) returns 0 to 99, so values 0 to 49 close the path: a 50% chance each.
			if(rand.Next(100) < 50)
			{
				randomOns.Add(false);
			}
			else{
				randomOns.Add(true);
			}
		}
		
		for(int i = 0; i < mazeData[mazeIndex].m_altPaths.Count; i++)
		{
			// Next's upper bound is exclusive, so with 3 paths the pick is 0, 1 or 2.
			pathFromSets.Add(rand.Next(0,mazeData[mazeIndex].m_altPaths[i].pathIds.Count));
		}

		for (int i = 0; i < mazeData[mazeIndex].tileCount; i++)
		{
			// A tile on a closed random path gets a collider scaled 1.1 by 1.1 by 3 and is marked
			// inactive.
			if(mazeData[mazeIndex].isRandomPaths[i])
			{
				if(!randomOns[mazeData[mazeIndex].randomPathIds[i]])
				{
					var collider = Pool.Spawn<Transform>(mazeData[mazeIndex].colliderPrefab.transform, mazeData[mazeIndex].positions[i], mazeData[mazeIndex].rotations[i]);
					collider.localScale = new Vector3(1.1f, 1.1f, 3);
					inactiveTiles.Add(i);
				}
			}

			if(mazeData[mazeIndex].isAltPaths[i])
			{
				// Keeps the tile only if its path id equals its set's roll, e.g. a roll of 1 keeps
				// tiles with altPathIds 1 and blocks 0 and 2.
				if(mazeData[mazeIndex].altPathIds[i] != pathFromSets[mazeData[mazeIndex].altPathSetIds[i]])
				{
					var collider = Pool.Spawn<Transform>(mazeData[mazeIndex].colliderPrefab.transform, mazeData[mazeIndex].positions[i], mazeData[mazeIndex].rotations[i]);
					collider.localScale = new Vector3(1.1f, 1.1f, 3);
					inactiveTiles.Add(i);
				}
			}
			
			
			// Zone tiles spawn a tile prefab, with the zone object placed 0.5 units above it.
			if(!inactiveTiles.Contains(i))
			{
				if(mazeData[mazeIndex].startZones[i] != null)
				{
					Pool.Spawn<Transform>(mazeData[mazeIndex].tilePrefab.transform, mazeData[mazeIndex].positions[i], mazeData[mazeIndex].rotations[i]);
					startZone = Pool.Spawn<Transform>(mazeData[mazeIndex].startZones[i].transform, mazeData[mazeIndex].positions[i] + new Vector3(0,0.5f,0), mazeData[mazeIndex].linkedGameObjectRotations[i]);
				}
				if(mazeData[mazeIndex].endZones[i] != null)
				{
					Pool.Spawn<Transform>(mazeData[mazeIndex].tilePrefab.transform, mazeData[mazeIndex].positions[i], mazeData[mazeIndex].rotations[i]);
					endZone = Pool.Spawn<Transform>(mazeData[mazeIndex].endZones[i].transform, mazeData[mazeIndex].positions[i] + new Vector3(0,0.5f,0), mazeData[mazeIndex].linkedGameObjectRotations[i]);
				}
			}
		}

		// Add islands first as we want the tiles above them
		if(mazeData[mazeIndex].islands.Count > 0){
			for(int i = 0; i < mazeData[mazeIndex].islands.Count; i++)
			{
				// A missing island prefab is logged and skipped, so the remaining islands still
				// spawn.
				if(!mazeData[mazeIndex].islands[i]) { Debug.LogError("Unity Limitation Exception: You'll have to assign the island prefabs manually on the maze asset like a chump."); continue;}

				var island = Pool.Spawn<Transform>(mazeData[mazeIndex].islands[i].transform, mazeData[mazeIndex].islandPositions[i], mazeData[mazeIndex].islandRotations[i]).gameObject;
				islands.Add(island.GetComponent<Dalvizo.Island>());
			}
		}
		
		// Add the tiles now after the islands are spawned if there are any
		for(int i = 0; i < mazeData[mazeIndex].tileCount; i++)
		{
			// Second pass: each active tile gets its tile object, then an optional stone, gate,
			// artefact, chest or coin, then a waypoint.
			if(!inactiveTiles.Contains(i))
			{
				var go = Pool.Spawn<Transform>(mazeData[mazeIndex].tilePrefab.transform, mazeData[mazeIndex].positions[i], mazeData[mazeIndex].rotations[i]);
				var tile = go.GetComponent<Dalvizo.Tile>();
				
				tile.colorId = mazeData[mazeIndex].colorIds[i];
				tile.Type = mazeData[mazeIndex].tileTypes[i];

				// A stone needs both the tile flag and a stone prefab; its keyGateId ties it to
				// the gate with the same id.
				if(mazeData[mazeIndex].isStoneTile[i] && mazeData[mazeIndex].stonePrefab != null)
				{
					var stoneGameObject = Pool.Spawn<Transform>(mazeData[mazeIndex].stonePrefab.transform, mazeData[mazeIndex].positions[i] + new Vector3(0,0.75f,0), mazeData[mazeIndex].linkedGameObjectRotations[i]);
					var stone = stoneGameObject.GetComponent<ResonanceStone>();
					stone.keyGateId = mazeData[mazeIndex].stoneGateIds[i];
					tile.stone = stone;
					
					foreach(var pair in mazeData[mazeIndex].stoneGatePairs)
					{
						// The stone is coloured only when its tile colour equals a pair's stone
						// colour, and it takes that same colour.
						if(pair.stone == mazeData[mazeIndex].colors[i])
						{
							stone.GetComponent<Renderer>().material.color = pair.stone;
						}
					}		
				}
				if(mazeData[mazeIndex].isGateTile[i] && mazeData[mazeIndex].gatePrefab != null)
				{
					var gameObjAngles = mazeData[mazeIndex].linkedGameObjectRotations[i].eulerAngles;
					// The gate's yaw is the tile's linked yaw plus 90, e.g. a linked yaw of 0
					// gives 90, tilted -90 on x.
					var gGO = Pool.Spawn<Transform>(mazeData[mazeIndex].gatePrefab.transform, mazeData[mazeIndex].positions[i], Quaternion.Euler(new Vector3(-90,gameObjAngles.y+90,0)));
					var gate = gGO.GetComponent<Gate>();
					gate.stoneGatePairId = mazeData[mazeIndex].stoneGateIds[i];
					gates.Add(gate);
					tile.gate = gate;

					foreach(var pair in mazeData[mazeIndex].stoneGatePairs)
					{
						// A gate whose tile colour equals a pair's gate colour takes that pair's
						// stone colour, so it matches its stone.
						if(pair.gate == mazeData[mazeIndex].colors[i])
						{
							gate.SetColor(pair.stone);
						}
					}		
				}

                // Add artefacts Ahead of walls
                if(mazeData[mazeIndex].artifactLocations[i] != null)
                {
                    // Artefact locations spawn 0.75 units above the tile; Init finds them again
                    // later with FindObjectsOfType.
                    var artefact = Pool.Spawn<Transform>(mazeData[mazeIndex].artifactLocations[i].transform, mazeData[mazeIndex].positions[i] + new Vector3(0,0.75f,0), mazeData[mazeIndex].linkedGameObjectRotations[i]);
                }

				// Chest handling needs both the Chest colour id and a chest location prefab for
				// the tile.
				if(tile.colorId == ColorId.Chest && mazeData[mazeIndex].chestLocations[i] != null)
				{
					var cGO = Pool.Spawn<Transform>(mazeData[mazeIndex].chestLocations[i].transform, mazeData[mazeIndex].positions[i], mazeData[mazeIndex].linkedGameObjectRotations[i]);
					var cLoc = cGO.GetComponent<ChestLocation>();

					// A chest item is placed while chestCount remains and a chest item asset
					// exists; otherwise the location may get a treasure pickup.
					if(tile.CanPlaceItem() && cLoc.CanSpawnChest && chestCount > 0 && mazeData[mazeIndex].chestItem)
					{
						var item = Pool.Spawn<ItemChest>(mazeData[mazeIndex].chestItem, mazeData[mazeIndex].positions[i], mazeData[mazeIndex].linkedGameObjectRotations[i]);
						tile.SetPickupItem(item);
						chestCount--;
					}
					else if(tile.CanPlaceItem() && cLoc.CanSpawnChest)
					{
						if(mazeData[mazeIndex].treasureList.itemData.Count > 0){
							cLoc.item = Pool.Spawn<ItemPickup>(mazeData[mazeIndex].treasureList.GetItemPickup(false), mazeData[mazeIndex].positions[i] + new Vector3(0,0.75f,0), mazeData[mazeIndex].linkedGameObjectRotations[i]);
						}
						// Only this branch links the chest location to the tile, so tiles that got
						// a chest item leave chestLocation unset.
						tile.chestLocation = cLoc;
					}
				}

				// If this is the end of a dead end path, then add a coin!
				if( (tile.Type == TileType.EndTop || tile.Type == TileType.EndRight || tile.Type == TileType.EndLeft || tile.Type == TileType.EndBottom))
				{
					// A dead-end tile with no other feature gets a coin pickup spawned 0.75 units
					// above it.
					if(!tile.chestLocation && !tile.coinReference && !tile.gate && !tile.stone && !tile.artifactLocation && !tile.endZone && !tile.startZone){
						Pool.Spawn<ItemPickup>(mazeData[mazeIndex].coinList.GetItemPickup(false), mazeData[mazeIndex].positions[i] + new Vector3(0,0.75f,0), Quaternion.identity);
					}
				}
				// A standard tile with no other feature stores a coin pickup reference from the
				// coin list; no coin is spawned here.
				if(tile.colorId == ColorId.StandardTile)
				{
					if(!tile.chestLocation && !tile.coinReference && !tile.gate && !tile.stone && !tile.artifactLocation && !tile.endZone && !tile.startZone){
						tile.coinReference = mazeData[mazeIndex].coinList.GetItemPickup(false).GetComponent<ItemPickup>();
					}
				}

				// The waypoint sits 0.125 units above the tile and carries the tile's gate and
				// stone for the pathfinder.
				var waypoint = Pool.Spawn<Transform>(waypointPrefab.transform, mazeData[mazeIndex].positions[i] + Vector3.up * 0.125f, Quaternion.identity);
				var node = waypoint.GetComponent<WaypointNode>();
				node.position = waypoint.position;
				node.gate = tile.gate;
				node.stone = tile.stone;
				nodes.Add(node);
			}
		}
		
		// Extra colliders from the maze data use their stored scales.
		for(int i = 0; i < mazeData[mazeIndex].colliderCount; i++)
		{
			Transform go;
			go = Pool.Spawn<Transform>(mazeData[mazeIndex].colliderPrefab.transform, mazeData[mazeIndex].colliderPositions[i], mazeData[mazeIndex].colliderRotations[i]);
			go.localScale = mazeData[mazeIndex].colliderScales[i];
		}

		// Find waypoint path
		for(int x = 0; x < nodes.Count; x++)
		{
			for(int y = 0; y < nodes.Count; y++)
			{
				if(y != x)
				{
					// Nodes are neighbours only at exactly 1 unit apart, so tiles must sit on a
					// unit grid; every ordered pair is checked.
					if(Vector3.Distance(nodes[x].transform.position, nodes[y].transform.position) == 1)
					{
						nodes[x].neighbors.Add(nodes[y]);
					}
				}
			}
		}

		path.AddMap(nodes);
			
		// Needs a Player in the scene; the player is placed 2 units above the start zone and takes
		// its rotation.
		var player = UnityEngine.Object.FindObjectOfType<Dalvizo.Player>();
		player.transform.position = startZone.position + (Vector3.up*2f);
		player.transform.rotation = startZone.rotation;

		if(mazeData[mazeIndex].levelGoal != MazeData.LevelGoal.None) // if we are not in the menu
		{
			// Collects every ArtifactLocation in the scene, including those spawned above, and
			// picks the first one to show at random.
			artefacts = UnityEngine.Object.FindObjectsOfType<Dalvizo.ArtifactLocation>().ToList();
			currentArtefact = RandomArtefact;
			
			foreach (var artefact in artefacts) 
			{
				// Each location keeps the spawned key object in key.
				artefact.key = Pool.Spawn<Transform>(mazeData[mazeIndex].artefactPrefab.transform, artefact.transform.position, Quaternion.identity).gameObject;
				
				// In teleporting mode every artefact is flagged and hidden; only the current one
				// is shown further down.
				if(mazeData[mazeIndex].levelGoal == MazeData.LevelGoal.FindTeleportingArtefact)
				{
					artefact.key.GetComponent<Dalvizo.Artefact>().isArtefact = true;
					artefact.HideArtefact();
				}
				else{
                    artefactFollower.gameObject.SetActive(false);
				}
			}
			
			followerDestination = currentArtefact.transform.position;
			// Initial follower route from its current position to the chosen artefact.
			artefactWaypoints = path.FindPath(artefactFollower.position, followerDestination);

			if(mazeData[mazeIndex].levelGoal == MazeData.LevelGoal.FindTeleportingArtefact)
			{
                currentArtefact.ShowArtefact();

				StopCoroutine("ArtefactUpdate"); // in case we already had one
				StartCoroutine("ArtefactUpdate");

			}
			else{
				artefactFollower.gameObject.SetActive(false);
			}
		}
		else{
            artefactFollower.gameObject.SetActive(false);
		}

		path.AddMap(nodes);
		// Draws the route from the start zone to the end zone into this object's LineRenderer.
		CalculatePath(startZone.position);
		
		this.timer = 0;
		// Clearing the cache makes ArtefactsCount recount the artefact locations of the new level.
		artefactsReference = 0;

		// Restarting by name keeps only one Timer running.
		StopCoroutine("Timer");
		StartCoroutine("Timer");
	}


    /// <summary>
    /// Redraws until the pick differs from currentArtefact when there are two or more artefacts;
    /// with one, returns it. Needs at least one artefact.
    /// </summary>
    public ArtifactLocation RandomArtefact
    {   
        get
        {
            System.Random r = new System.Random();
            int min = 0;
            int max = artefacts.Count;
            int idx = r.Next(min, max);
            ArtifactLocation tmp = artefacts[idx];
            
            if(artefacts.Count > 1)
            {
                while(tmp == currentArtefact)
                {
                    idx = r.Next(min, artefacts.Count);
                    tmp = artefacts[idx];
                    
                }
            }
            return tmp;
        }
    }


	/// <summary>
	/// Loops forever: snaps the follower to the player, moves it to the current artefact, waits,
	/// hides it, then switches to a new random artefact and shows the follower again.
	/// </summary>
	public IEnumerator ArtefactUpdate()
	{
		int pathfindingIndex = 0;

		Transform pcTransform = GameObject.FindObjectOfType<Player>().transform;

		while(true)
		{
			artefactFollower.transform.position = pcTransform.position;

			if(cameraPathingLogic == CameraPathingLogic.UsePathfinding)
			{
				// Steps through the waypoints until the follower is within accuracy of the last
				// one; the clamp keeps the index on the final waypoint.
				while(Vector3.Distance(artefactFollower.transform.position, artefactWaypoints[artefactWaypoints.Count-1]) > followerPathfindingAccuracy)
				{
					followerDestination = artefactWaypoints[pathfindingIndex];
					artefactFollower.transform.position = Vector3.MoveTowards(artefactFollower.transform.position, followerDestination, followerPathfindingSmoothTime);
					if(Vector3.Distance(artefactFollower.transform.position, artefactWaypoints[pathfindingIndex]) < followerPathfindingAccuracy)
					{
						pathfindingIndex = Mathf.Clamp(pathfindingIndex + 1, 0, artefactWaypoints.Count - 1);
					}
					yield return null;
				}
				yield return new WaitForSeconds(artefactMoveTime/2);
			}
			else if(cameraPathingLogic == CameraPathingLogic.RegularTranslation)
			{
				// Moves straight to the artefact and waits there for half of artefactMoveTime.
				while(Vector3.Distance(artefactFollower.transform.position, currentArtefact.transform.position) > followerPathfindingAccuracy)
				{
					followerDestination = currentArtefact.transform.position;
					artefactFollower.transform.position = Vector3.MoveTowards(artefactFollower.transform.position, followerDestination, followerPathfindingSmoothTime);
					yield return null;
				}
				yield return new WaitForSeconds(artefactMoveTime/2);

				// Then returns straight to the player.
				while(Vector3.Distance(artefactFollower.transform.position, pcTransform.position) > followerPathfindingAccuracy)
				{
					followerDestination = pcTransform.position;
					artefactFollower.transform.position = Vector3.MoveTowards(artefactFollower.transform.position, followerDestination, followerPathfindingSmoothTime);
					yield return null;
				}
			}

			// The follower stays hidden for the other half of artefactMoveTime before the next
			// artefact is picked.
			artefactFollower.gameObject.SetActive(false);		

			yield return new WaitForSeconds(artefactMoveTime/2);


			currentArtefact.HideArtefact();
			currentArtefact = RandomArtefact;
			followerDestination = currentArtefact.transform.position;
			// The new route starts from wherever the follower is now.
			artefactWaypoints = path.FindPath(artefactFollower.position, followerDestination);
			currentArtefact.ShowArtefact();
			pathfindingIndex = 0;

			artefactFollower.gameObject.SetActive(true);

			yield return null;


		}
	}



	/// <summary>
	/// Stops the follower loop before ending the game.
	/// </summary>
	public void GotAllArtefacts()
	{
		StopCoroutine("ArtefactUpdate");
		EndGame();
	}



	// Will only store and return one on ID so don't use duplicate keys/gates
	public ResonanceStone FindStoneMatchingID(int ID)
	{
		// Scans every ResonanceStone in the scene and returns the first one with this id, or null
		// if none matches.
		var keys = UnityEngine.Object.FindObjectsOfType<ResonanceStone>();
		foreach(var k in keys)
		{
			if(k.keyGateId == ID)
			{
				return k;
			}
		}
		
		return null;
	}
	
	public void CalculatePath(Vector3 start)
	{
		// Without an end zone there is no route to draw, so the line is left unchanged.
		if(!endZone) return;
		List<Vector3> path2 = path.FindPath(start, endZone.position);
		LineRenderer line = this.gameObject.GetComponent<LineRenderer>();
		
		// Sizes the line to the path, then writes each point in order.
		line.SetVertexCount(path2.Count);
		int i = 0;
		foreach(Vector3 v in path2)
		{
			line.SetPosition(i, v);
			i++;
		}
	}
	
	/// <summary>
	/// Returns the pathfinder's route between any two points without drawing it.
	/// </summary>
	public List<Vector3> ReturnPath(Vector3 start, Vector3 end)
	{
		List<Vector3> path2 = path.FindPath(start, end);
		return path2;
	}

	public void OnEnable()
	{	}
	
	public void OnDisable()
	{	}

	public void EndGame()
	{
		if(TimedOut)
		{
		}
		else
		{
		}
	}

	public MazeData CurrentMaze
	{
		get{
			return mazeData[mazeIndex];
		}
	}

	/// <summary>
	/// Adds the frame time each frame. Past targetTime it ends the game; before that, when
	/// collectedKeys equals ArtefactsCount, it calls GotAllArtefacts. E.g. with targetTime 60, a
	/// timer of 60.01 ends the game.
	/// </summary>
	public IEnumerator Timer()
	{
		while(true)
		{
			timer += Time.deltaTime;
			if(timer > targetTime)
			{
				EndGame();
				yield break;
			}
			if(timer < targetTime && collectedKeys == ArtefactsCount)
			{
				GotAllArtefacts();
				yield break;
			}
			// Resumes at the end of each frame, so timer grows by one deltaTime per frame.
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// True only when timer strictly exceeds targetTime; being exactly equal is not a timeout.
	/// </summary>
	public bool TimedOut
	{
		get{
			return timer > targetTime;
		}
	}

	public int ArtefactsCount
	{
		get{
			// Teleporting mode counts as one artefact; other modes count the ArtifactLocation
			// objects in the scene once and cache the number.
			if(CurrentMaze.levelGoal == MazeData.LevelGoal.FindTeleportingArtefact)
			{
				return 1;
			}
			else
			{
				// If the scene has none, the count stays 0 and the search repeats on every read.
				if(artefactsReference == 0)
				{
					var p = GameObject.FindObjectsOfType<Dalvizo.ArtifactLocation>();
					artefactsReference = p.Length;
				}
				return artefactsReference;
			}
		}
		// Overrides the cached count directly.
		set{
			artefactsReference = value;
		}
	}


}
