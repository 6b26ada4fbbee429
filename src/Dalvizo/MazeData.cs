/*
 * A ScriptableObject asset that stores one maze level: its settings and prefab references, and a
 * snapshot of its tiles and world colliders. SaveData flattens a list of Tile components into many
 * parallel lists that share a tile index, and the box colliders into a second group of parallel
 * lists. It also gathers the distinct random-path ids and alternative path sets, and a table that
 * maps colours to ColorId values. The colour-definition methods keep that table to at most one
 * entry per colour when it is filled through AddColorDefinition. GetMazeInfo builds a MazeInfo for
 * this asset once and caches it, and the previous and next maze lookups go through it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dalvizo {
	[System.Serializable]
	public class MazeData : ScriptableObject {
		/// <summary>
		/// Short goal labels, long goal descriptions and victory blurbs, one of each for four
		/// goals; the bracketed markup inside them is kept exactly as written.
		/// </summary>
		public const string
			GOAL_FIND_ALL_KEYS = "COLLECT THE KEYS",
			GOAL_FIND_MOVING_KEY = "COLLECT MOVING KEY",
			GOAL_FIND_EXIT_IN_TIME = "FIND THE PORTAL",
			GOAL_DESTROY_THE_BOSS = "BEAT THE ENEMY",
			LONG_GOAL_FIND_ALL_KEYS = "[EE9739]FIND[-] AND [EE9739]COLLECT[-] ALL OF THE [EE9739]KEYS[-] AND REACH THE EXIT [EE9739]PORTAL[-] BEFORE THE TIME RUNS OUT.",
			LONG_GOAL_FIND_MOVING_KEY = "[EE9739]FIND[-] AND [EE9739]COLLECT[-] THE [EE9739]TELEPORTING KEY[-] AND REACH THE EXIT [EE9739]PORTAL[-] BEFORE THE TIME RUNS OUT.",
			LONG_GOAL_FIND_EXIT_IN_TIME = "[EE9739]FIND[-] THE EXIT [EE9739]PORTAL[-] BEFORE THE TIME RUNS OUT.",
			LONG_GOAL_DESTROY_THE_BOSS = "[EE9739]FIND[-] AND [EE9739]COLLECT[-] ALL [EE9739]HADES TOKENS[-] TO PAY THE TOLL AND CROSS TO THE PORTAL [EE9739]BEFORE THE ENEMY GETS YOU[-]! [EE9739]FIGHT ENEMIES OFF[-] WITH THE HELP OF [EE9739]ZEUS' THUNDERBOLTS[-].",
			VICTORY_BLURB_FIND_ALL_KEYS = "[EE9739]COMPLETED![-]\nKeys tend to find themselves anyway...",
			VICTORY_BLURB_FIND_MOVING_KEY = "GOOD JOB GRABBING THAT AGILE ARTEFACT AND GETTING TO THE PORTAL BEFORE THE TIME RAN OUT.",
			VICTORY_BLURB_FIND_EXIT_IN_TIME = "[EE9739]COMPLETED![-]\nGood job not kicking the bucket...",
			VICTORY_BLURB_DESTROY_THE_BOSS = "[EE9739]COMPLETED![-]\nYou were almost breakfast...";
		public	int
			levelId = -1;
		public	string
			descriptiveName = "Maze";
		public	List<AltPathColorSet>
			altPaths;
		public List<StoneGateColorSet> mStoneGatePairs;
		public GameObject
			startZone,
			endZone,
			artifactLocationPrefab,
			chestLocationPrefab,
			gatePrefab,
			stonePrefab,
			bossLocationPrefab,
			thunderboltLocationPrefab,
			coinPrefab,
			chestPrefab,
			artefactPrefab,
			teleportingArtefactPrefab,
			thunderboltPrefab,
			hadesCoinPrefab,
			timeCapsulePrefab,
			tilePrefab;
		/// <summary>
		/// Hidden in the inspector but still public, so Unity serializes it with the asset.
		/// </summary>
		[HideInInspector]
		public Color
			primaryPath = Color.black;
		public	int
			tileCount = 0,
			keyCount  = 0,
			bossCount = 0;
		public	GameObject
			colliderPrefab;
		public	int
			colliderCount = 0;
		public	LevelGoal
			levelGoal = LevelGoal.FindExitInTime;
		public	ItemList
			coinList,
			treasureList;
		public	ItemChest
			chestItem;
		public	GameObject
			environmentEffect,
			floorPrefab;
		/// <summary>
		/// The per-tile lists from here on are filled together by SaveData. Entry i of each list
		/// describes the same tile, so their counts all equal tileCount after a save.
		/// </summary>
		public	List<TileType>
			tileTypes = new List<TileType>();
		public	List<ColorId>
			colorIds = new List<ColorId>();
		public	List<Quaternion>
			rotations = new List<Quaternion>();
		public	List<Vector3>
			positions = new List<Vector3>();
		public	List<Color>
			colors = new List<Color>();
		public	List<ArtifactLocation>
			artifactLocations = new List<ArtifactLocation>();
		public	List<BossLocation>
			bossLocations = new List<BossLocation>();
		public	List<ChestLocation>
			chestLocations = new List<ChestLocation>();
		public	List<ThunderboltLocation>
			thunderboltLocations = new List<ThunderboltLocation>();
		public	List<bool>
			isRandomPaths = new List<bool>();
		public	List<int>
			randomPathIds = new List<int>();
		public	List<bool>
			isAltPaths = new List<bool>();
		public	List<int>
			altPathSetIds = new List<int>(),
			altPathIds    = new List<int>();
		public	List<ResonanceStone>
			stones = new List<ResonanceStone>();
		public 	List<TimeCapsule>
			timeCapsules = new List<TimeCapsule>();
		public	List<HadesCoin>
			hadesCoins = new List<HadesCoin>();
		public	List<Boss>
			bosses = new List<Boss>();
		public	List<Gate>
			gates = new List<Gate>();
		/// <summary>
		/// Property view over the serialized mStoneGatePairs field; reading or setting it uses that
		/// same list.
		/// </summary>
		public List<StoneGateColorSet> stoneGatePairs { get { return mStoneGatePairs; } set { mStoneGatePairs = value; } }
		public	List<int>
			stoneGateIds = new List<int>();
		public	List<StartZone>
			startZones = new List<StartZone>();
		public	List<EndZone>
			endZones = new List<EndZone>();
		public	List<Quaternion>
			linkedGameObjectRotations = new List<Quaternion>();
		/// <summary>
		/// Distinct random-path ids in first-seen order, while randomPathIds keeps one id per tile.
		/// </summary>
		public	List<int>
			m_randomPaths = new List<int>();
		/// <summary>
		/// One entry per alternative path set, each holding the distinct path ids seen for that
		/// set.
		/// </summary>
		public	List<AltPathSetId>
			m_altPaths = new List<AltPathSetId>();
		public  List<bool>
			isGateTile = new List<bool>(),
			isStoneTile = new List<bool>(),
			isTimeCapsuleTile = new List<bool>(),
			isHadesCoinTile = new List<bool>();
		public	List<Vector3>
			colliderPositions = new List<Vector3>();
		public	List<Quaternion>
			colliderRotations = new List<Quaternion>();
		public	List<Vector3>
			colliderSizes = new List<Vector3>(),
			colliderCenters = new List<Vector3>(),
			colliderScales = new List<Vector3>();
		public	List<GameObject>
			islands = new List<GameObject>();
		public List<Vector3> islandPositions = new List<Vector3>();
		public List<Quaternion> islandRotations = new List<Quaternion>();
		public	MazeData
			previousMaze { get { return GetMazeInfo().previousMaze.GetMazeData(); } }
		public	MazeData
			nextMaze { get { return GetMazeInfo().nextMaze.GetMazeData(); } }
		public	float
			targetTime = 120f;
		public List<ColorDefinition> colorDefinitions = new List<ColorDefinition>();
		public	int
			chestCount = 1,
			pickupCount = 1;
		/// <summary>
		/// Both arrays are created with three slots.
		/// </summary>
		public	ItemData[]
			itemsForMaze = new ItemData[3];
		public	int[]
			starThresholds = new int[3];
		public	int
			scoreTotal = 10000;

		public enum LevelGoal { FindExitInTime, FindAllKeys, FindTeleportingArtefact, FindExitInTimeWithTimeCapsules, FindAllKeysWithTimeCapsules, DefeatTheBoss }

		/// <summary>
		/// Empties every list that SaveData fills, so a second save does not append to the first.
		/// The lists SaveData does not fill, such as islands and bosses, are left as they are.
		/// </summary>
		void ClearLists () {
			tileTypes.Clear();
			colorIds.Clear();
			positions.Clear();
			rotations.Clear();
			colors.Clear();
			artifactLocations.Clear();
			timeCapsules.Clear();
			hadesCoins.Clear();
			thunderboltLocations.Clear();
			bossLocations.Clear();
			isRandomPaths.Clear();
			randomPathIds.Clear();
			isAltPaths.Clear();
			altPathSetIds.Clear();
			altPathIds.Clear();
			stones.Clear();
			gates.Clear();
			stoneGateIds.Clear();
			startZones.Clear();
			endZones.Clear();
			linkedGameObjectRotations.Clear();
			m_randomPaths.Clear();
			m_altPaths.Clear();
			colliderPositions.Clear();
			colliderRotations.Clear();
			colliderScales.Clear();
			colliderSizes.Clear();
			colliderCenters.Clear();
			chestLocations.Clear();
			colorDefinitions.Clear();
			isStoneTile.Clear();
			isGateTile.Clear();
			isTimeCapsuleTile.Clear();
			isHadesCoinTile.Clear();
		}

		public	AllMazeInfo allMazeInfo;
		/// <summary>
		/// Private and without SerializeField, so Unity does not store it with the asset;
		/// GetMazeInfo rebuilds it when it is null.
		/// </summary>
		MazeInfo mazeInfo;

		public 	bool startsGameUnlocked;

		public	Light
			mainLight;
		public	Vector3
			lightRotation;

		/// <summary>
		/// Rebuilds the whole snapshot: it clears the lists, copies each tile's data at the tile's
		/// index, then clamps the counts and records the colliders.
		/// </summary>
		public void SaveData (List<Tile> _tiles, List<Transform> _worldColliders) {
			ClearLists();
			tileCount = _tiles.Count;
			colliderCount = _worldColliders.Count;
			for(int i = 0; i < _tiles.Count; i++) {
				Tile tile = _tiles[i];
				colorIds.Add(tile.colorId);
				tileTypes.Add(tile.Type);
				positions.Add(tile.transform.position);
				rotations.Add(tile.transform.rotation);
				colors.Add(tile.color);
				artifactLocations.Add(tile.artifactLocation);
				thunderboltLocations.Add(tile.thunderboltLocation);
				bossLocations.Add(tile.bossLocation);
				isRandomPaths.Add(tile.randomPath);
				randomPathIds.Add(tile.randomPathId);
				chestLocations.Add(tile.chestLocation);
				// Linear search, so each id is stored once. For tile ids 3, 1, 3 the list becomes
				// [3, 1].
				if ( ! m_randomPaths.Contains(tile.randomPathId) ) {
					m_randomPaths.Add(tile.randomPathId);
				}
				isAltPaths.Add(tile.altPath);
				// Finds the set entry for this tile's altSetId, then checks whether its path id is
				// already listed. Tiles (set 2, path 0), (2, 1), (2, 0) give one entry, id 2, with
				// pathIds [0, 1].
				if (tile.altPath) {
					bool found = false;
					int idx = -1;
					bool foundPath = false;
					for (int j = 0; j < m_altPaths.Count; j++) {
						if (m_altPaths[j].id == tile.altSetId) {
							found = true;
							idx = j;
							for (int k = 0; k < m_altPaths[j].pathIds.Count; k++) {
								if (m_altPaths[j].pathIds[k] == tile.altPathId) {
									foundPath = true;
									break;
								}
							}
							break;
						}
					}
					if ( ! found ) {
						m_altPaths.Add(new AltPathSetId(tile.altSetId, tile.altPathId));
					} else {
						if ( ! foundPath ) {
							m_altPaths[idx].pathIds.Add(tile.altPathId);
						}
					}
				}
				altPathSetIds.Add(tile.altSetId);
				altPathIds.Add(tile.altPathId);
				stones.Add(tile.stone);
				gates.Add(tile.gate);
				timeCapsules.Add(tile.timeCapsule);
				hadesCoins.Add(tile.hadesCoin);
				// Null checks are stored as flags next to the references themselves.
				isGateTile.Add(tile.gate != null);
				isStoneTile.Add(tile.stone != null);
				isTimeCapsuleTile.Add(tile.timeCapsule != null);
				isHadesCoinTile.Add(tile.hadesCoin != null);
				stoneGateIds.Add(tile.stoneGateId);
				startZones.Add(tile.startZone);
				endZones.Add(tile.endZone);
				linkedGameObjectRotations.Add(tile.linkedGameObjectRotation);
				// Builds the colour table as the tiles are read, with AddColorDefinition's rules
				// for duplicates. A later tile with the same colour and a real id relabels the
				// earlier entry.
				AddColorDefinition(new ColorDefinition(tile.color, tile.colorId));
			}
			// keyCount is capped by the number of per-tile artifact entries, which equals the tile
			// count, and then raised to at least 1. keyCount 5 with 3 tiles gives 3; zero tiles
			// gives 1. bossCount follows the same steps.
			if (keyCount > artifactLocations.Count) keyCount = artifactLocations.Count;
			if (keyCount < 1) keyCount = 1;
			if (bossCount > bossLocations.Count) bossCount = bossLocations.Count;
			if (bossCount < 1) bossCount = 1;
			for (int i = 0; i < _worldColliders.Count; i++) {
				colliderPositions.Add(_worldColliders[i].position);
				colliderRotations.Add(_worldColliders[i].rotation);
				colliderScales.Add(_worldColliders[i].localScale);
				// Each collider transform must carry a BoxCollider; its size and center are read
				// from that component.
				colliderSizes.Add(_worldColliders[i].GetComponent<BoxCollider>().size);
				colliderCenters.Add(_worldColliders[i].GetComponent<BoxCollider>().center);
			}
		}

		/// <summary>
		/// Keeps at most one entry per colour. If the colour is already listed, a real id replaces
		/// the stored id, and ColorId.Unknown leaves the entry as it is. Only an unseen colour adds
		/// a new entry.
		/// </summary>
		public void AddColorDefinition (ColorDefinition definition) {
			if (colorDefinitions.Count == 0) {
				colorDefinitions.Add(definition); return;
			}
			// ColorDefinition is a class, so changing colorId on c updates the stored entry in
			// place.
			foreach(var c in colorDefinitions) {
				if (c.colorId == definition.colorId && c.color == definition.color) {
					return;
				} else if (c.color == definition.color && definition.colorId != ColorId.Unknown) {
					c.colorId = definition.colorId;
					return;
				} else if (c.color == definition.color && definition.colorId == ColorId.Unknown) {
					return;
				}
			}
			colorDefinitions.Add(definition);
		}

		/// <summary>
		/// Removes only the first entry with the given colour. The loop stops right after Remove,
		/// before the enumerator moves on.
		/// </summary>
		public void RemoveColorDefinition (Color color) {
			if (colorDefinitions.Count == 0) {
				return;
			}
			foreach(var c in colorDefinitions) {
				if (c.color == color) {
					colorDefinitions.Remove(c);
					break;	
				}
			}
		}

		/// <summary>
		/// Returns the colour of the first entry with this id, in list order. If none matches it
		/// logs a warning and returns black, which looks the same as an entry whose colour is
		/// black.
		/// </summary>
		public Color ColorMatchingId (ColorId id) {
			foreach(var c in colorDefinitions) {
				if (c.colorId == id) {
					return c.color;
				}
			}
			Debug.LogWarning("ColorDefinition matching " + id + " for " + this + " hasn't been defined. ");
			return Color.black;
		}

		/// <summary>
		/// Without allowMultiple, the first entry with this id gets the new colour and nothing is
		/// added. With allowMultiple, the loop only stops on an exact id and colour match. The
		/// method then passes the pair to AddColorDefinition, which ignores an exact duplicate and
		/// may relabel an existing entry of that colour.
		/// </summary>
		public void SetColorUsingId (ColorId id, Color color, bool allowMultiple = false) {
			foreach(var c in colorDefinitions) {
				if (c.colorId == id && !allowMultiple) {
					c.color = color;
					return;
				} else if (c.colorId == id && c.color == color && allowMultiple) {
					break;
				}
			}
			AddColorDefinition(new ColorDefinition(color, id));
		}

		/// <summary>
		/// The same as SetColorUsingId with the roles swapped. Without allowMultiple, the first
		/// entry with this colour takes the new id.
		/// </summary>
		public void SetIdUsingColor (ColorId id, Color color, bool allowMultiple = false) {
			foreach(var c in colorDefinitions) {
				if (c.color == color && !allowMultiple) {
					c.colorId = id;
					return;
				} else if (c.colorId == id && c.color == color && allowMultiple) {
					break;
				}
			}
			AddColorDefinition(new ColorDefinition(color, id));
		}

		/// <summary>
		/// Adds the definition only if its colour is unseen. Unlike AddColorDefinition, it never
		/// changes the id of an existing entry.
		/// </summary>
		public void DefineNewColorDefinition (ColorDefinition definition) {
			foreach(var c in colorDefinitions) {
				if (c.color == definition.color) {
					return;
				}
			}
			colorDefinitions.Add(definition);
		}

		/// <summary>
		/// Creates the MazeInfo on first use and reuses it afterwards; forceRedo replaces it with a
		/// new one built from this asset.
		/// </summary>
		public MazeInfo GetMazeInfo (bool forceRedo = false) {
			if (forceRedo || mazeInfo == null) mazeInfo = new MazeInfo(this);
			return mazeInfo;
		}
	}

	[System.Serializable]
	public class AltPathColorSet {
		/// <summary>
		/// NonSerialized, so this flag is not saved with the asset and returns to false when the
		/// data is loaded.
		/// </summary>
		[System.NonSerialized]
		public bool
			foldout = false;
		public List<Color>
			pathColor = new List<Color>();

		public AltPathColorSet () {
			pathColor = new List<Color>();
		}
	}

	[System.Serializable]
	public class StoneGateColorSet {
		[System.NonSerialized]
		public bool
			foldout = false;
		public	GameObject
			stoneGo,
			gateGo;
		public Tile
			affiliatedStoneTile,
			affiliatedGateTile;
		public	int
			id;
		public	Color
			stone = Color.black,
			gate = Color.black;
	}

	[System.Serializable]
	public class AltPathSetId {

		public	int
			id;
		public	List<int>
			pathIds = new List<int>();

		/// <summary>
		/// A new set starts with the single path id of the tile that first named it.
		/// </summary>
		public AltPathSetId (int setId, int pathId) {
			id = setId;
			pathIds = new List<int>();
			pathIds.Add(pathId);
		}
	}

	[System.Serializable]
	public class ColorDefinition {
		[System.NonSerialized]
		public bool
			foldout = false;
		public	ColorId
			colorId = ColorId.Unknown;
		public	Color
			color = Color.black;

		/// <summary>
		/// The parameterless constructor sets Unknown again, the same value the field initializer
		/// gives.
		/// </summary>
		public ColorDefinition () {
			color = Color.black;
			colorId = ColorId.Unknown;
		}
		/// <summary>
		/// Sets both fields from the arguments; callers in MazeData pass ColorId.Unknown when only
		/// the colour is known.
		/// </summary>
		public ColorDefinition (Color col, ColorId id) {
			color = col;
			colorId = id;
		}
	}
}
