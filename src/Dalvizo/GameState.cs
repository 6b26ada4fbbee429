/*
 * Keeps one persistent object that tracks the screen the game is on and the level to load, holds
 * the loaded maze catalogue, and owns the Cognito credentials, Cognito Sync dataset and DynamoDB
 * client used for cloud saves. Level progress lives as numbered JSON batches in PlayerPrefs.
 * SyncMyData copies these batches into the PlayerInfo dataset and synchronizes it. The sync
 * handlers merge remote batches back by taking the higher score per level, then refresh the
 * per-maze score records. Friend progress is read, and the player's own progress written, through
 * DynamoDB batch requests run as coroutines that wait on flags set by the SDK callbacks and retry
 * with exponential backoff. Callers reach everything through the static Instance, whose Awake runs
 * Init to open the dataset and wire its handlers before any sync.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using Assets.Scripts;
using ClubPenguin;
using UnityToolbag;
using System.Linq;
using Minotia.Services;
using Amazon;
using Amazon.CognitoSync.SyncManager;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using Amazon.Runtime.Internal;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.Model;
using UnityEngine.Analytics;


namespace Dalvizo
{
	/// <summary>
	/// Single persistent MonoBehaviour holding navigation state and the cloud save clients;
	/// Instance and Awake together ensure only one survives.
	/// </summary>
	public class GameState : MonoBehaviour {
		
		/// <summary>
		/// INIT also serves as the "nothing stored" marker that LoadingFinished checks before
		/// applying storedGameLocation.
		/// </summary>
		public enum GameLocation
		{
			INIT,
			TITLE_SCREEN,
			LEVEL_MAP,
			STORE,
			LEVEL_INFO,
			LEVEL_COMPLETE,
			LEVEL_FAILED,
			GAME,
			SETTINGS,
			POST_GAME,
			PRE_GAME,
			CONTINUE_OPTION,
			LIFE_COUNTER,
			LOADING,
			MESSAGES
		}
		/// <summary>
		/// Table name used as the key of every batch get and batch write request built below.
		/// </summary>
		string PLAYER_LEVEL_DATA_ENDPOINT = "PlayerLevelData";
		/// <summary>
		/// Base retry delay: the wait before retry n is (1 &lt;&lt; n) times this value, so 50,
		/// 100, 200 ms and so on up to 6400 ms at n = 7.
		/// </summary>
		int RETRY_MILLISECONDS_INTERVAL = 50;
		/// <summary>
		/// Highest retry index; with the loop conditions in the batch coroutines a request is sent
		/// at most eight times, for indices 0 to 7.
		/// </summary>
		int MAXIMUM_RETRIES = 7;

		/// <summary>
		/// Backing field for Instance; both Awake and the Instance getter assign it, and Unity's
		/// overloaded null test treats a destroyed object as unset.
		/// </summary>
		static GameState _instance;
		
		public GameLocation currentGameLocation;
		/// <summary>
		/// Location requested while isLoading is true; LoadingFinished applies it unless it is
		/// still INIT.
		/// </summary>
		GameLocation storedGameLocation;

		bool isLoading;

		/// <summary>
		/// Receives (old, new) locations; the CurrentGameLocation setter invokes it only when the
		/// value actually changes and no load is in progress.
		/// </summary>
		System.Action<GameLocation, GameLocation> OnChangeGameLocation;
		/// <summary>
		/// One-shot scene-load listeners: OnLevelWasLoaded calls them with the new scene name and
		/// then drops them all.
		/// </summary>
		System.Action<string> OnChangeScene;

		public string currLevelName = "Level 1";
		[Zenject.Inject]
		ApplicationModel appDataModel;
		public System.Action OnReadyForFacebookUpload;				// Called when SyncCognito finishes syncing.
		public event System.Action OnGetFriendsCompleted;			// Called when BatchGet finishes pulling all friend data.
		public event System.Action OnWriteLevelsCompleted;			// Called when BatchPut finishes saving my progress to AWS.
		public System.Action OnSyncCognitoFinished;					// Called when SyncCognito finishes and friendships & syncmanager prep resets.
		public System.Action OnIdentityChangedEvent;
		public event System.Action OnMyDataChangedLocally;			// Called when my local data (from external device) has mereged with remote AWS data (cloud data).

		public AllMazeInfo allMazeInfo;

		public MazeEnvironments currentMazeEnvironment;

		public int currLevelID = 0;

		public TutorialManager tutorialManager;
		public NotificationManager notificationManager;
		public AnalyticsManager analyticsManager;

		#region AWS

		private Amazon.CognitoIdentity.CognitoAWSCredentials _credentials;
		/// <summary>
		/// Created on first access and shared by the sync manager and the DynamoDB client, so
		/// logins added or cleared here affect both.
		/// </summary>
		public Amazon.CognitoIdentity.CognitoAWSCredentials credentials {
			get {
				if (_credentials == null) {
					_credentials = new Amazon.CognitoIdentity.CognitoAWSCredentials (
						"us-east-1:YOUR-IDENTITY-POOL-ID", // Identity pool ID
						RegionEndpoint.USEast1 // Region 
					);
				}
				return _credentials;
			}
		}

		#region CognitoSync
		Amazon.CognitoSync.SyncManager.CognitoSyncManager _syncManager;
		/// <summary>
		/// Built lazily on the shared credentials in the US East 1 region; Init opens the
		/// PlayerInfo dataset through it.
		/// </summary>
		public Amazon.CognitoSync.SyncManager.CognitoSyncManager syncManager {
			get {
				if (_syncManager == null) { 
					_syncManager = new Amazon.CognitoSync.SyncManager.CognitoSyncManager(credentials, 
						new Amazon.CognitoSync.AmazonCognitoSyncConfig {
						RegionEndpoint = RegionEndpoint.USEast1    
					});
				}
				return _syncManager;
			}
		}
		#endregion

		#region DynamoDB
		//Inital client and context.
		Amazon.DynamoDBv2.AmazonDynamoDBClient _client;
		/// <summary>
		/// Lazily created on the shared credentials; the batch get and write coroutines send their
		/// requests through it.
		/// </summary>
		public Amazon.DynamoDBv2.AmazonDynamoDBClient client {
			get {
				if (_client == null) {
					_client = new Amazon.DynamoDBv2.AmazonDynamoDBClient(credentials, RegionEndpoint.USEast1);
				}
				return _client;	
			}
		}

		DynamoDBContext _context;
		/// <summary>
		/// Object-persistence wrapper created lazily around the same client.
		/// </summary>
		public DynamoDBContext context {
			get {
				if (_context == null) {
					_context = new DynamoDBContext(client);
				}
				return _context;
			}
		}
		#endregion

		//LOCAL SAVE DATA.
		public Amazon.CognitoSync.SyncManager.Dataset playerInfo;
		/// <summary>
		/// SyncMyData only calls Synchronize when this differs from its default value or Facebook
		/// reports a login.
		/// </summary>
		public UserLoginType loginType;
		#endregion

		/// <summary>
		/// Resolves the singleton lazily. A single GameState already in the scene is adopted and
		/// renamed. When several exist, all of them are logged, destroyed and replaced by a fresh
		/// object. Creating the object with the component attached runs its Awake at once, which
		/// claims _instance and calls Init before this getter returns.
		/// </summary>
		public static GameState Instance
		{
			get
			{
				if (!_instance)
				{
					var result = FindObjectsOfType(typeof(GameState)) as GameState[];
					if ( result.Length > 0)
					{
						if ( result.Length == 1 )
						{
							_instance = result[0];
							_instance.gameObject.name = "_" + typeof(GameState).ToString();

							return _instance;
						}
						else
						{
							Debug.LogError("You have more than one " + typeof(GameState).Name 
							               + " in the scene. You only need 1, it's a singleton!");
							foreach (GameState go in result)
							{
								// DestroyImmediate removes them within this call, so none of the
								// found objects is reused and control falls through to creating a
								// new one.
								GameObject.DestroyImmediate(go.gameObject);	
							}
						}
					}

					var g = new GameObject("_" + typeof(GameState).ToString(), typeof(GameState));
					_instance = g.GetComponent<GameState>();
					DontDestroyOnLoad(g);
				}
				
				return _instance;
			}
			// Replaces the instance directly, with no scene lookup and no Init call.
			set //unit testing option
			{
				_instance = value;
			}
		}

		/// <summary>
		/// While a load is in progress, writes are parked in storedGameLocation and no listener
		/// fires. Otherwise listeners receive (old, new) before currentGameLocation changes, so
		/// reading the getter inside a listener still returns the old value.
		/// </summary>
		public static GameLocation CurrentGameLocation
		{
			get 
			{
				return Instance.currentGameLocation;
			}
			set
			{
				if (Instance.isLoading)
				{
					Instance.storedGameLocation = value;
				}
				else
				{
					if ((value != Instance.currentGameLocation) && (Instance.OnChangeGameLocation != null))
					{
						Instance.OnChangeGameLocation(Instance.currentGameLocation, value);
					}
					
					Instance.currentGameLocation = value;
				}
			}
		}

		/// <summary>
		/// Retry state for MakeBatchGetRequest, shared between the coroutine and the SDK callback
		/// it starts.
		/// </summary>
		private int currentGetRetry = 0;
		private bool getRetry = false;
        /// <summary>
        /// False while a batch get runs; the SDK callback sets it to end the coroutine's wait, and
        /// a second request started meanwhile exits at once.
        /// </summary>
        public bool batchGetFinished = true;
        /// <summary>
        /// Deadline the get coroutine waits until: 20 seconds per attempt, pulled in to the backoff
        /// delay when the callback asks for a retry.
        /// </summary>
        public DateTime batchGetEnd = DateTime.Now;

        private int currentWriteRetry = 0;
		/// <summary>
		/// Counts responses received during one batch write; logged and reset when the write
		/// coroutine ends.
		/// </summary>
		private int callCount = 0;
		private bool writeRetry = false;
		/// <summary>
		/// Same roles as the batch get flag and deadline, for the write coroutine.
		/// </summary>
		public bool batchWriteFinished = true;
		public DateTime batchWriteEnd = DateTime.Now;

		/// <summary>
		/// Orders mazes by ID and returns the last one in that order whose HasBeenCompleted is
		/// true. With nothing completed, LastOrDefault yields the default pair, and the maze stored
		/// under key 0 is returned, so the catalogue must contain that key or the indexer throws.
		/// </summary>
		public MazeInfo lastCompletedLevel {
			get {									// Sort allMazeInfo dictional by the order in which it was created and added.
				var sortedMazeList = allMazeInfo.combinedMazeInfos.OrderBy(x => x.Key).ToDictionary(x=>x.Key, x => x.Value);
													// Look through sorted data and find the last of the old type where you have finished it.
				var search = sortedMazeList.LastOrDefault(t => t.Value.HasBeenCompleted());

				if(search.Equals(default(KeyValuePair<int, MazeInfo>))){
					return sortedMazeList[0];		// Nothing complete, start at the first one.
				}

				return search.Value;
			}
		}

		/// <summary>
		/// The first GameState to wake becomes the singleton, persists across scene loads and runs
		/// Init. Any later one destroys its own GameObject. The object already recorded as
		/// _instance does nothing here.
		/// </summary>
		public void Awake() {
			if (!_instance) {
				_instance = this;
				DontDestroyOnLoad(gameObject);
				Init ();
			}else if(_instance && _instance != this){
				GameObject.DestroyImmediate(gameObject);
			}
		}
		
		/// <summary>
		/// Order matters: the PlayerInfo dataset must be open and its handlers attached before
		/// SyncMyData or any sync touches playerInfo. The maze catalogue is loaded here so
		/// GetMazeInfo works once Awake has run.
		/// </summary>
		private void Init() {
			Profiler.maxNumberOfSamplesPerFrame = -1;
			GetNewIdentityId();

			credentials.IdentityChangedEvent += (sender, e) => {};

            try {
                // Opens the local copy of the PlayerInfo dataset, creating it if absent; its
                // records hold the JSON level batches.
                playerInfo = syncManager.OpenOrCreateDataset("PlayerInfo");
            } catch (InvalidOperationException e) {
                Debug.LogError(e.Message);
            } catch (Exception e) {
                Debug.LogError(e.Message);
            }

			playerInfo.OnSyncSuccess += HandleSyncSuccess;
			playerInfo.OnSyncFailure += HandleSyncFailure;
			// The conflict, merge and delete handlers are single delegates assigned rather than
			// added, so they replace any handler set earlier.
			playerInfo.OnSyncConflict = HandleSyncConflict;
			playerInfo.OnDatasetMerged = HandleDatasetMerged;
			playerInfo.OnDatasetDeleted = HandleDatasetDeleted;

			LoadAllMazes();

			// Each helper manager is added as a component only when none was assigned beforehand.
			if (tutorialManager == null)
            {
				tutorialManager = gameObject.AddComponent<TutorialManager>();
			}
			if (notificationManager == null)
            {
				notificationManager = gameObject.AddComponent<NotificationManager>();
			}
			if (analyticsManager == null)
            {
				analyticsManager = gameObject.AddComponent<AnalyticsManager>();
			}
		}

		/// <summary>
		/// Starts an asynchronous identity ID request on the shared credentials.
		/// </summary>
		public void GetNewIdentityId() {
			credentials.GetIdentityIdAsync (new AmazonCognitoIdentityCallback<string> (result => {
                    if (result.Exception != null) { }
                    string id = result.Response;
                }), null);
		}

		void Start () {

		}

		/// <summary>
		/// Only logs; it changes no state.
		/// </summary>
		private void OnIdentityChanged(object sender, CognitoAWSCredentials.IdentityChangedArgs e) {
			UnityEngine.Debug.Log("Identity changed---clearing aws");
		}

		#region Scene Management
		/// <summary>
		/// Unity calls this after each scene load. Listeners get the loaded scene's name once and
		/// are then removed, so they must register again for the next load.
		/// </summary>
		void OnLevelWasLoaded(int level)
		{
			// Send to anyone that cares
			if (OnChangeScene != null)
			{
				OnChangeScene(Application.loadedLevelName);
			}
			OnChangeScene = null;
		}

		/// <summary>
		/// Loads the combined maze catalogue asset from Resources; the as cast leaves allMazeInfo
		/// null if the asset is missing or of another type.
		/// </summary>
		private void LoadAllMazes()
		{
            allMazeInfo = Resources.Load("AllMazeInfo/__AllMazeInfo") as AllMazeInfo;
		}

		public void UnloadPreloadedLevel()
		{
			// Asks Unity to release assets that nothing loaded still references.
			Resources.UnloadUnusedAssets(); 
		}

		/// <summary>
		/// Returns null for an ID not in the catalogue rather than throwing.
		/// </summary>
		public static MazeInfo GetMazeInfo(int levelID)
		{
			return Instance.allMazeInfo.combinedMazeInfos.ContainsKey(levelID) ? Instance.allMazeInfo.combinedMazeInfos[levelID] : null;
		}

		/// <summary>
		/// Same lookup, returning the maze's data object instead of its info.
		/// </summary>
		public static MazeData GetMazeData(int levelID)
		{
			return Instance.allMazeInfo.combinedMazeInfos.ContainsKey(levelID) ? Instance.allMazeInfo.combinedMazeInfos[levelID].GetMazeData() : null;
		}

		/// <summary>
		/// Stores the name and ID together; GetLevelIDToLoad and GetCurrentMazeInfo read them back
		/// later.
		/// </summary>
		public static void SetLevelToLoad(string levelName, int levelID) {
			Instance.currLevelName = levelName;
			Instance.currLevelID = levelID;
		}
		
		public static string GetLevelNameToLoad() {			
			return Instance.currLevelName;
		}
		
		public static int GetLevelIDToLoad() {			
			return Instance.currLevelID;
		}

        public static void GetCurrentMazeData()
        {
            int levedId = GetLevelIDToLoad();
			GetMazeData(levedId);
        }
		/// <summary>
		/// Looks up the maze for the ID stored by SetLevelToLoad; null when that ID is not in the
		/// catalogue.
		/// </summary>
		public static MazeInfo GetCurrentMazeInfo()
		{
			int levedId = GetLevelIDToLoad();
			return GetMazeInfo(levedId);
		}

		/// <summary>
		/// Adds a listener; several can be registered at once.
		/// </summary>
		public static void TrackGameLocationChange(System.Action<GameLocation, GameLocation> action)
		{
			Instance.OnChangeGameLocation += action;
		}

		/// <summary>
		/// Removes every location listener, not only one caller's.
		/// </summary>
		public static void UntrackGameLocationChange()
		{
			Instance.OnChangeGameLocation = null;
		}

		public static void TrackSceneChange(System.Action<string> action)
		{
			Instance.OnChangeScene += action;
		}

		/// <summary>
		/// Removes every scene listener, not only one caller's.
		/// </summary>
		public static void UntrackSceneChange()
		{
			Instance.OnChangeScene = null;
		}

		/// <summary>
		/// isLoading is set before the assignment, so the setter parks LOADING in
		/// storedGameLocation instead of applying it. currentGameLocation keeps its old value, and
		/// no listener fires until LoadingFinished.
		/// </summary>
		public static void LoadingStarted()
		{
			Instance.isLoading = true;
			CurrentGameLocation = GameLocation.LOADING;
		}

		/// <summary>
		/// Clears the flag before assigning so the setter applies the stored location and notifies
		/// listeners; INIT in storedGameLocation means there is nothing to apply.
		/// </summary>
		public static void LoadingFinished()
		{
			Instance.isLoading = false;
			if (Instance.storedGameLocation != GameLocation.INIT)
			{
				CurrentGameLocation = Instance.storedGameLocation;
			}
		}
		#endregion
        #region FB Authentication

        /// <summary>
        /// Attaches the current Facebook access token to the shared Cognito credentials under the
        /// Facebook provider name, so the credentials carry that login for later Cognito calls.
        /// </summary>
        public static void AddFacebookTokenToCognito()
        {
			Debug.Log("AddFacebookTokenToCognito");
			Instance.credentials.AddLogin("graph.facebook.com", FB.AccessToken);
        }

        /// <summary>
        /// Removes the Facebook login only when the credentials hold at least one login.
        /// </summary>
        public static void RemoveFacebookTokenFromCognito()
        {
			Debug.Log("RemoveFacebookTokenFromCognito");
            if(Instance.credentials.LoginsCount > 0)
            {
				Instance.credentials.RemoveLogin("graph.facebook.com");
            }
        }

        /// <summary>
        /// Clears the cached identity and credentials, then requests a fresh identity ID.
        /// </summary>
        public static void GetNewCredentials(){
			Instance.credentials.Clear();
			Instance.credentials.GetIdentityIdAsync (new AmazonCognitoIdentityCallback<string> (result => {
                if (result.Exception != null) { }
                string id = result.Response;
            }), null);
        }
        

        #endregion
		#region Cloud Save
		/// <summary>
		/// Copies each locally saved level batch into the PlayerInfo dataset, writing a record only
		/// when the remote value is missing or differs, then synchronizes if the player is logged
		/// in. Batches are read in order, and after batch 0 the loop stops at the first empty one.
		/// For example, with batches 0 and 1 saved and 2 empty, batch 3 onward is never checked.
		/// Pass uploadNow as false to stage the records without syncing.
		/// </summary>
		public static void SyncMyData(bool uploadNow = true) {
            for (int i = 0; i < ApplicationModel.TOTAL_BATCHES; i++) {
                if (!string.IsNullOrEmpty(PlayerPrefs.GetString("JSON_MY_LEVEL_DATA_BATCH_" + i, string.Empty))) {
                    string localJson = PlayerPrefs.GetString("JSON_MY_LEVEL_DATA_BATCH_" + i, string.Empty);
                    string remoteJson = Instance.playerInfo.Get("JSON_MY_LEVEL_DATA_BATCH_" + i);
                    if (remoteJson == null || remoteJson != localJson) {
                        Instance.playerInfo.Put("JSON_MY_LEVEL_DATA_BATCH_" + i, localJson);
                    }
                } else {
                    // Batch 0 is pushed even with no local save; when its PlayerPrefs key is
                    // absent, the JSON of a default PlayerLevelData is used.
                    if (i == 0) {
                        string defaultLocalJson = PlayerPrefs.GetString("JSON_MY_LEVEL_DATA_BATCH_" + i, new PlayerLevelData(string.Empty, 0, "-1_0").ExportJSON());
                        string defaultRemoteJson = Instance.playerInfo.Get("JSON_MY_LEVEL_DATA_BATCH_" + i);
                        if (defaultRemoteJson == null || defaultRemoteJson != defaultLocalJson) {
                            Instance.playerInfo.Put("JSON_MY_LEVEL_DATA_BATCH_" + i, defaultLocalJson);
                        }
                    } else {
                        break;
                    }
                }
            }
            if (uploadNow) {
				// Without a non-default login type or an active Facebook session, the Puts stay in
				// the local dataset until a later sync.
				if( Instance.loginType != default(UserLoginType) || FB.IsLoggedIn ) {
					Instance.playerInfo.Synchronize(); 
				}
			}
        }

        #region SyncData Handlers
		/// <summary>
		/// Only logs; no local data is changed when the dataset is deleted.
		/// </summary>
		bool HandleDatasetDeleted(Dataset dataset) {
            Debug.LogError(dataset.Metadata.DatasetName + " Dataset has been deleted");
            return true;
        }

		/// <summary>
		/// Only logs; no datasets are merged here.
		/// </summary>
		public bool HandleDatasetMerged(Dataset dataset, List<string> datasetNames) {
            Debug.LogError(dataset + " Dataset needs merge");
            return true;
        }

		/// <summary>
		/// Builds one resolved record per conflict. An empty pair gets the default PlayerLevelData
		/// JSON, and a one-sided pair keeps the non-empty side. A two-sided pair is merged level by
		/// level, keeping the higher score. All resolutions are handed to the dataset in a single
		/// Resolve call.
		/// </summary>
		bool HandleSyncConflict(Dataset dataset, List<SyncConflict> conflicts) {
			Debug.Log("OnSyncConflict");
			List<Record> resolved = new List<Record>();
			foreach (SyncConflict conflict in conflicts) {
			    string localJson = conflict.LocalRecord.Value;
				string remoteJson = conflict.RemoteRecord.Value;

				if (string.IsNullOrEmpty(localJson) && string.IsNullOrEmpty(remoteJson)) {
					resolved.Add (conflict.ResolveWithValue (new PlayerLevelData(string.Empty, 0, "-1_0").ExportJSON()));
				} 
				else if (string.IsNullOrEmpty(localJson)) {
					resolved.Add (conflict.ResolveWithRemoteRecord ());
				}
				else if (string.IsNullOrEmpty (remoteJson)) {
					resolved.Add (conflict.ResolveWithLocalRecord ());
				} else {
                    PlayerLevelData localPlayerLevelData = new PlayerLevelData();
                    PlayerLevelData remotePlayerLevelData = new PlayerLevelData();
                    localPlayerLevelData.ImportJSON(localJson);
                    remotePlayerLevelData.ImportJSON(remoteJson);

                    // Example: local {1:300, 2:500}, remote {1:400, 3:100} gives {1:400, 2:500,
                    // 3:100}, and levels 1 and 3 are also passed to UpdateCompletedMazeDetails.
                    SortedDictionary<int, int> remoteScores = remotePlayerLevelData.LevelScores();
                    foreach (KeyValuePair<int, int> levelScore in remoteScores) {
                        int levelID = levelScore.Key;
                        int score = levelScore.Value;
                        if (localPlayerLevelData.LevelScores().ContainsKey(levelID)) {
                            if (localPlayerLevelData.GetScoreForLevel(levelID) < score) {
                                localPlayerLevelData.SetScoreForLevel(levelID, score);
                                UpdateCompletedMazeDetails(levelID, score);
                            } else if (levelID == -1) {
                                localPlayerLevelData.SetScoreForLevel(levelID, score);
                            }
                        } else {
                            localPlayerLevelData.SetScoreForLevel(levelID, score);
                            UpdateCompletedMazeDetails(levelID, score);
                        }
                    }
				    string jsonData = localPlayerLevelData.ExportJSON();
					resolved.Add (conflict.ResolveWithValue(jsonData));
				}
	    	}

			dataset.Resolve (resolved);
			return true;
		}
            
		/// <summary>
		/// After a successful sync of PlayerInfo, each non-empty remote batch is written back to
		/// PlayerPrefs, merged with the local copy when they differ, and its scores are applied to
		/// the per-maze records. If any batch differed, OnMyDataChangedLocally fires and SyncMyData
		/// pushes the merged data and syncs again, returning before the finish callbacks. Those
		/// fire only on a pass where every batch already matched, or for another dataset.
		/// </summary>
		void HandleSyncSuccess(object sender, SyncSuccessEvent e) {
            Dataset dataset = sender as Dataset;
            if (dataset.Metadata != null) {
                Debug.Log("Successfully synced for dataset: " + dataset.Metadata);
            } else {
                Debug.Log("Successfully synced for dataset");
            }
            bool rerun = false;
			if (dataset == playerInfo) {
                for (int i = 0; i < ApplicationModel.TOTAL_BATCHES; i++) {
                    if (!string.IsNullOrEmpty(playerInfo.Get("JSON_MY_LEVEL_DATA_BATCH_" + i))) {
                        string saveData;
                        if (playerInfo.Get("JSON_MY_LEVEL_DATA_BATCH_" + i) != PlayerPrefs.GetString("JSON_MY_LEVEL_DATA_BATCH_" + i, i + "_0")) {
                            rerun = true;
                            saveData = MergePlayerLevelDataJSON(PlayerPrefs.GetString("JSON_MY_LEVEL_DATA_BATCH_" + i, i + "_0"), playerInfo.Get("JSON_MY_LEVEL_DATA_BATCH_" + i));
                        } else {
                            saveData = dataset.Get("JSON_MY_LEVEL_DATA_BATCH_" + i);
                        }
                        PlayerPrefs.SetString("JSON_MY_LEVEL_DATA_BATCH_" + i, saveData);
                        PlayerLevelData temp = new PlayerLevelData();
                        temp.ImportJSON(saveData);
                        UpdateCompletedBatchDetails(temp);
                    } else {
                        // Stops at the first empty remote batch, matching how SyncMyData walks the
                        // local batches.
                        break;
                    }
                }

                // Persists every written batch before any rerun starts, so the next SyncMyData
                // reads the merged values.
                PlayerPrefs.Save();
                if (rerun) {
                    Debug.Log("Rerunning Sync because of discrepancies.");
                    if(OnMyDataChangedLocally != null) {
						OnMyDataChangedLocally();
					}
                    SyncMyData();
                    return;
                }
            }
            
            // Records the time of this successful sync under a PlayerPrefs key.
            PlayerPrefs.SetString("LAST_GET_FRIENDS_RUN", System.DateTime.Now.ToString());

			// Finish callbacks run through the main-thread queue and are cleared after one call,
			// so listeners must subscribe again before each sync.
			UnityRequestQueue.Instance.ExecuteOnMainThread(() => {
                if (OnSyncCognitoFinished != null) {
                    OnSyncCognitoFinished();
                }
                OnSyncCognitoFinished = null;

                if(OnReadyForFacebookUpload != null) {
					OnReadyForFacebookUpload();
				}
				OnReadyForFacebookUpload = null;
            });
        }

		/// <summary>
		/// Logs the failure and releases OnSyncCognitoFinished listeners once through the
		/// main-thread queue. OnReadyForFacebookUpload is left set, so it still waits for a later
		/// successful sync.
		/// </summary>
		void HandleSyncFailure(object sender, SyncFailureEvent e) {
			Dataset dataset = sender as Dataset;

			Debug.LogError("Sync failed for dataset : " + dataset.Metadata.DatasetName);
			Debug.LogException(e.Exception);

			UnityRequestQueue.Instance.ExecuteOnMainThread (() => {
                Debug.Log("OnSyncCognitoFinished");
                if (OnSyncCognitoFinished != null) {
                    OnSyncCognitoFinished();
                }
                OnSyncCognitoFinished = null;
			});
		}
        #endregion
        #region Merge and Update Helpers
		
		/// <summary>
		/// Returns the local data with each remote level folded in: the higher score wins, missing
		/// levels are copied, and level -1 always takes the remote value. Example: local {1:300,
		/// 2:500, -1:7}, remote {1:400, 2:450, 3:100, -1:2} gives {1:400, 2:500, 3:100, -1:2}.
		/// Unlike the conflict handler, it leaves the per-maze records alone; HandleSyncSuccess
		/// applies those afterward from the merged batch.
		/// </summary>
		public string MergePlayerLevelDataJSON(string localJson, string remoteJson) {
			PlayerLevelData localPlayerLevelData = new PlayerLevelData();
			PlayerLevelData remotePlayerLevelData = new PlayerLevelData();
			localPlayerLevelData.ImportJSON(localJson);
			remotePlayerLevelData.ImportJSON(remoteJson);

			SortedDictionary<int, int> remoteScores = remotePlayerLevelData.LevelScores();
			foreach (KeyValuePair<int, int> levelScore in remoteScores) {
				int levelID = levelScore.Key;
				int score = levelScore.Value;
				if (localPlayerLevelData.LevelScores().ContainsKey(levelID)) {
					if (localPlayerLevelData.GetScoreForLevel(levelID) < score) {
						localPlayerLevelData.SetScoreForLevel(levelID, score);
                    } else if (levelID == -1) {
						localPlayerLevelData.SetScoreForLevel(levelID, score);
					}
				} else {
					localPlayerLevelData.SetScoreForLevel(levelID, score);
				}
			}
			return localPlayerLevelData.ExportJSON();
		}

		/// <summary>
		/// Raises a maze's saved score only when the new one is strictly higher than what is
		/// stored, treating a missing record as the maze's calculated lowest score. The star
		/// rating, the completed flag and the in-memory scoreTotal follow it. Level -1 and IDs
		/// absent from the catalogue are skipped. Example: stored 300 with incoming 450 writes all
		/// three keys; incoming 300 changes nothing.
		/// </summary>
		private void UpdateCompletedMazeDetails(int level, int score)
		{
			if (level == -1){
				return;
			}
			MazeInfo info = GetMazeInfo(level);
			if (info == null){
				return;
			}
			if (PlayerPrefs.GetInt(info.GetSaveKeyName() + "_SCORE", info.GetCalculatedLowestScore()) < score)
			{
				PlayerPrefs.SetInt(info.GetSaveKeyName() + "_SCORE", score);
				PlayerPrefs.SetInt(info.GetSaveKeyName() + "_STAR_RATING", info.GetStarsForScore(score));
				PlayerPrefs.SetInt(info.GetSaveKeyName() + "_COMPLETED", 1);
				PlayerPrefs.Save();

				info.scoreTotal = score;
			}
		}

		/// <summary>
		/// Applies every level score in one decoded batch to the per-maze records.
		/// </summary>
		private void UpdateCompletedBatchDetails(PlayerLevelData data) {
			SortedDictionary<int, int> remoteScores = data.LevelScores();
			foreach (KeyValuePair<int, int> levelScore in remoteScores) {
				UpdateCompletedMazeDetails(level: levelScore.Key, score: levelScore.Value);
			}
		}
        #endregion

        #region Friend Data Access
        /// <summary>
        /// Builds a single BatchGetItem request holding one key per (friend ID, batch ID) pair and
        /// hands it to the retrying coroutine. Keys are grouped by batch, with all friends for
        /// batch 0 first; with 2 friends and TOTAL_BATCHES at 3 there would be 6 keys. ConvertAll
        /// runs its lambda immediately, so each group captures the batchId value current at that
        /// moment.
        /// </summary>
        public void PerformBatchGetFriendsOperation(List<string> friendIds, Action<bool, List<PlayerLevelDataVO>> userCallback, PlayerLevelDataService service) {
            int batchId = 0;
			BatchGetItemRequest keysRequest = new BatchGetItemRequest() {
                RequestItems = new Dictionary<string, KeysAndAttributes>() {
                    {
                        PLAYER_LEVEL_DATA_ENDPOINT,
                        new KeysAndAttributes() {
                            Keys = friendIds.ConvertAll<Dictionary<string , AttributeValue>>( (x) => new Dictionary<string , AttributeValue>() {
                                {"fbId", new AttributeValue() { S = x }},
                                {"batchId", new AttributeValue() { N = batchId.ToString() }}
                            })
                        }
                    }
                }
            };
            batchId++;
            while(batchId < ApplicationModel.TOTAL_BATCHES){
                KeysAndAttributes tempKeysAndAttributes = keysRequest.RequestItems[PLAYER_LEVEL_DATA_ENDPOINT];
                List<Dictionary<string, AttributeValue>> tempBatchIdList = friendIds.ConvertAll<Dictionary<string , AttributeValue>>( (x) => new Dictionary<string , AttributeValue>() {
                    {"fbId", new AttributeValue() { S = x }},
                    {"batchId", new AttributeValue() { N = batchId.ToString() }}
                });
                tempKeysAndAttributes.Keys.AddRange(tempBatchIdList);
                keysRequest.RequestItems[PLAYER_LEVEL_DATA_ENDPOINT] = tempKeysAndAttributes;
                
                batchId++;
            }

            StartCoroutine(MakeBatchGetRequest(keysRequest, userCallback, service));
        }
        
        /// <summary>
        /// Coroutine that sends the request, then yields each frame until the SDK callback sets
        /// batchGetFinished or batchGetEnd passes. A retryable error or unprocessed keys make the
        /// callback set getRetry and pull the deadline in to the backoff delay, so the wait ends
        /// then and the loop resends with a higher retry index. If no callback arrives within 20
        /// seconds, the loop continues only when getRetry is still set from an earlier attempt.
        /// </summary>
        IEnumerator MakeBatchGetRequest(BatchGetItemRequest request, Action<bool, List<PlayerLevelDataVO>> userCallback, PlayerLevelDataService service ) {  
            // A call made while another batch get is running returns without sending anything or
            // calling userCallback.
            if(!batchGetFinished){
                yield break;
            }

			BatchGetItemResponse response = null;
			// Declared outside the loop, so friends decoded from a partial response are kept when
			// the unprocessed keys are requested again.
			List<PlayerLevelDataVO> newAllData = new List<PlayerLevelDataVO>();
            batchGetFinished = false;
			currentGetRetry = 0;
			getRetry = false;

            do {
                batchGetEnd = DateTime.Now.AddSeconds(20);
                Debug.Log("Making MakeBatchGetRequest request, attempt: " + currentGetRetry);
                GameState.Instance.client.BatchGetItemAsync(request, (result) => {
                  	if(result.Exception != null) {
						// Exception types are compared exactly, so a subclass not named here falls
						// to the last branch and is not retried. Throughput, internal server and
						// generic service errors retry; client errors do not.
						if (result.Exception.GetType() == typeof(Amazon.DynamoDBv2.Model.ProvisionedThroughputExceededException)) {
						   	getRetry = true;
						} else if (result.Exception.GetType() == typeof(Amazon.DynamoDBv2.Model.InternalServerErrorException)) {
						   	getRetry = true;
						   	Amazon.DynamoDBv2.Model.InternalServerErrorException e = result.Exception as Amazon.DynamoDBv2.Model.InternalServerErrorException;
						   	Debug.LogWarning("Serviceside BatchRead Fail--" 
						   	                 + "\nError Message: " + e.Message
						   	                 + "\nHTTP Status Code: " + e.StatusCode
						   	                 + "\nAWS Error Code: " + e.ErrorCode
						   	                 + "\nError Type: " + e.ErrorType
						   	                 + "\nRequest ID: " + e.RequestId);
						} else if (result.Exception.GetType() == typeof(Amazon.Runtime.AmazonServiceException)) {
						   	getRetry = true;
						   	Amazon.Runtime.AmazonServiceException e = result.Exception as Amazon.Runtime.AmazonServiceException;
						   	Debug.LogWarning("AmazonServiceException BatchRead Fail: "
						   	                 + "\nError Message: " + e.Message
						   	                 + "\nHTTP Status Code: " + e.StatusCode
						   	                 + "\nAWS Error Code: " + e.ErrorCode
						   	                 + "\nError Type: " + e.ErrorType
						   	                 + "\nRequest ID: " + e.RequestId);
						} else if ( result.Exception.GetType() == typeof(Amazon.Runtime.AmazonClientException) ) {
						   	getRetry = false;
						   	Amazon.Runtime.AmazonClientException e = result.Exception as Amazon.Runtime.AmazonClientException;
						   	Debug.LogError("AmazonClientException BatchRead Fail: " + result.Exception.Message);
						} else {
						   	getRetry = false;
						   	Debug.LogError("Clientside BatchRead Fail--"
						   	               + "Error Message(" + result.Exception.GetType() + "): "
						   	               + result.Exception.Message);
						}

						if (getRetry) {
						   	// Backoff before the next attempt: retry index 0 waits 50 ms, index 3
						   	// waits 400 ms.
						   	batchGetEnd = DateTime.Now.AddMilliseconds((1 << currentGetRetry) * RETRY_MILLISECONDS_INTERVAL);
						   	// On the last allowed attempt, completion is reported with true and no
						   	// data, and setting batchGetFinished ends the wait.
						   	if(currentGetRetry >= MAXIMUM_RETRIES){
								if( OnGetFriendsCompleted != null ) {
									OnGetFriendsCompleted();
								}
								OnGetFriendsCompleted = null;
								if( userCallback != null ){
								   	userCallback(true, null);
								} 
						   		batchGetFinished = true;
						   		return;
							}else{
						   		return;
							}
						}
					}

                    // A non-retryable error also falls through to this point; when it carries no
                    // response, the null check below reports failure and ends the wait.
                    getRetry = false;
					response = result.Response;
					// True as the first callback argument marks failure; the completion path below
					// passes false with the validated data.
					if( response == null ){
						Debug.Log("Batch get reponse is null");
						if( OnGetFriendsCompleted != null ) {
							OnGetFriendsCompleted();
						}
						OnGetFriendsCompleted = null;
						if( userCallback != null ){
	                        userCallback(true, null);
						} 
                        batchGetFinished = true;
						return;
					}
					Debug.Log("Batch response is successfully received.");

					var responses = response.Responses; // attribute list in the response.
                    foreach (KeyValuePair<string, List<Dictionary<string,AttributeValue>>> table in responses) {
                        List<Dictionary<string,AttributeValue>> attributeList = table.Value;
                        Debug.Log("Items retrieved from table: " + table.Key);
                        
                        foreach (Dictionary<string,AttributeValue> item in attributeList){
                            PlayerLevelData data = DecodeTableResult(item);
                            if(data != null){
								// Rows are grouped per friend by fbId, and each row is stored at
								// its batchId position through AddAtIndex.
								int index = newAllData.FindIndex(x => x.GetFBID() == data.fbId);
								if(index < 0){
									newAllData.Add(new PlayerLevelDataVO() { allData = AddAtIndex(null, data.batchId, data) });
								}else{
									newAllData[index].allData = AddAtIndex(newAllData[index].allData, data.batchId, data);
								}
                            }else{
                                Debug.LogError("Error processing a friends data.");
                            }
                        }
					}

                    // If there are unprocessed results, we store them here and jack them back up in the next iteration
                    var unprocessedKeys = response.UnprocessedKeys;
                    foreach (KeyValuePair<string, KeysAndAttributes> table in unprocessedKeys){
						Debug.LogWarning("UnprocessedKey: " + table.Key);
						foreach (Dictionary<string,AttributeValue> item in table.Value.Keys)
						{
							DecodeTableResult(item);
						}
					}
                    // Replacing RequestItems makes the next attempt ask only for the keys DynamoDB
                    // did not return.
                    request.RequestItems = unprocessedKeys;

					// The service receives the accumulated list after every response, including
					// partial ones.
					service.SetFriends(newAllData);

                    // Unprocessed keys are retried with backoff until the retry index reaches
                    // MAXIMUM_RETRIES; after that, the data gathered so far is validated and
                    // reported with false.
                    if (unprocessedKeys.Count > 0 && currentGetRetry < MAXIMUM_RETRIES) {
                        getRetry = true;
                        batchGetEnd = DateTime.Now.AddMilliseconds((1 << currentGetRetry) * RETRY_MILLISECONDS_INTERVAL);
                        return;
                    } else {
						if( OnGetFriendsCompleted != null ) {
							OnGetFriendsCompleted();
						}
						OnGetFriendsCompleted = null;
						if( userCallback != null ){
	                        userCallback(false, ValidateFriendData(newAllData));
						} 
                    }
                    batchGetFinished = true;
					return;
                }, null);

                // The deadline here is either the 20-second timeout or the backoff time set by the
                // callback.
                while(!batchGetFinished && DateTime.Now < batchGetEnd){
					yield return null;
				}
				
				if(getRetry){
					currentGetRetry++;
				}
            } while(getRetry && currentGetRetry <= MAXIMUM_RETRIES);
            
            // Resets the shared state so the next batch get can start.
            currentGetRetry = 0;
            getRetry = false;
            batchGetFinished = true;

            yield break;
        }
        #endregion
    	#region Save Progress
		/// <summary>
		/// Builds one BatchWriteItem request holding a PutRequest per element of myData.allData,
		/// using the list index as batchId and that element's encodedData as the payload, then
		/// starts the retrying write coroutine. allData must hold at least one element, because
		/// index 0 is read unconditionally. Example: three batches give puts for batchId 0, 1 and 2
		/// under the same fbId.
		/// </summary>
		public void PerformBatchWriteProgressOpertation(PlayerLevelDataVO myData, Action<bool> userCallback, PlayerLevelDataService service) {
			int batchId = 0;
			
       		BatchWriteItemRequest request = new BatchWriteItemRequest {
                ReturnConsumedCapacity = "TOTAL",
                RequestItems = new Dictionary<string, List<WriteRequest>>() {
                    {
                        PLAYER_LEVEL_DATA_ENDPOINT,
                        new List<WriteRequest>() {
                            new WriteRequest() {
                                PutRequest = new PutRequest() {
                                    Item = new  Dictionary<string , AttributeValue>() {
                                        {"fbId", new AttributeValue() { S = myData.GetFBID() }},
                                        {"batchId", new AttributeValue() { N = batchId.ToString() }},
                                        {"encodedData", new AttributeValue() { S = myData.allData[batchId].encodedData }}
                                    }
                                }
                            }
                        }
                    }
                }
            };
            batchId++;
			while(batchId < myData.allData.Count){
				List<WriteRequest> tempWriteList = request.RequestItems[PLAYER_LEVEL_DATA_ENDPOINT];
				tempWriteList.Add(new WriteRequest() {
					PutRequest = new PutRequest() {
						Item = new  Dictionary<string , AttributeValue>() {
							 {"fbId", new AttributeValue() { S = myData.GetFBID() }},
							 {"batchId", new AttributeValue() { N = batchId.ToString() }},
							 {"encodedData", new AttributeValue() { S = myData.allData[batchId].encodedData }}
						 }
					 }
				});
				
				request.RequestItems[PLAYER_LEVEL_DATA_ENDPOINT] = tempWriteList;
				
				batchId++;
			}

            StartCoroutine(MakeBatchWriteRequest(request, userCallback, service));
		}
		
		/// <summary>
		/// Uses the same wait-and-retry scheme as MakeBatchGetRequest. The callback sets writeRetry
		/// and shortens batchWriteEnd after throughput, internal server or generic service errors,
		/// or when items remain unprocessed. Each later attempt resends only the unprocessed puts.
		/// </summary>
		IEnumerator MakeBatchWriteRequest(BatchWriteItemRequest request, Action<bool> userCallback, PlayerLevelDataService service) {
            // A call made while another batch write is running returns without sending anything or
            // calling userCallback.
            if (!batchWriteFinished){
                yield break;
            }

			BatchWriteItemResponse response = null;
			batchWriteFinished = false;
			currentWriteRetry = 0;
			writeRetry = false;
			callCount = 0;

			do {
				batchWriteEnd = DateTime.Now.AddSeconds(20);
				Debug.Log("Making PerformBatchWriteProgressOpertation request");
				GameState.Instance.client.BatchWriteItemAsync(request, (result) => {
					if(result.Exception != null){
						if (result.Exception.GetType() == typeof(Amazon.DynamoDBv2.Model.ProvisionedThroughputExceededException)) {
							writeRetry = true;
						} else if (result.Exception.GetType() == typeof(Amazon.DynamoDBv2.Model.InternalServerErrorException)) {
							writeRetry = true;
							Amazon.DynamoDBv2.Model.InternalServerErrorException e = result.Exception as Amazon.DynamoDBv2.Model.InternalServerErrorException;
							Debug.LogWarning("Serviceside BatchWrite Fail--" 
							                 + "\nError Message: " + e.Message
							                 + "\nHTTP Status Code: " + e.StatusCode
							                 + "\nAWS Error Code: " + e.ErrorCode
							                 + "\nError Type: " + e.ErrorType
							                 + "\nRequest ID: " + e.RequestId);
						} else if (result.Exception.GetType() == typeof(Amazon.DynamoDBv2.Model.ItemCollectionSizeLimitExceededException)) {
							// Oversized item collections are not retried; the error then reaches
							// the null-response check below.
							writeRetry = false;
							//Indicates that the item cannot be updated because it exceeds the size limits, and that the write request for this item will be dropped.
							Debug.LogError ("Clientside BatchWrite Too Large Fail--"
							                + "Error Message(" + result.Exception.GetType () + "): "
							                + result.Exception.Message);
						} else if (result.Exception.GetType() == typeof(Amazon.Runtime.AmazonServiceException)) {
							writeRetry = true;
							Amazon.Runtime.AmazonServiceException e = result.Exception as Amazon.Runtime.AmazonServiceException;
							Debug.LogWarning("AmazonServiceException BatchWrite Fail: "
							                 + "\nError Message: " + e.Message
							                 + "\nHTTP Status Code: " + e.StatusCode
							                 + "\nAWS Error Code: " + e.ErrorCode
							                 + "\nError Type: " + e.ErrorType
							                 + "\nRequest ID: " + e.RequestId);
						} else if ( result.Exception.GetType() == typeof(Amazon.Runtime.AmazonClientException) ) {
							writeRetry = false;
							Amazon.Runtime.AmazonClientException e = result.Exception as Amazon.Runtime.AmazonClientException;
							Debug.LogError("AmazonClientException BatchWrite Fail: " + result.Exception.Message);
						} else {
							writeRetry = false;
							Debug.LogError("Clientside BatchWrite Fail--"
							               + "Error Message(" + result.Exception.GetType() + "): "
							               + result.Exception.Message);
						}

						if(writeRetry){
							batchWriteEnd = DateTime.Now.AddMilliseconds((1 << currentWriteRetry) * RETRY_MILLISECONDS_INTERVAL);
							// On the last allowed attempt, completion is reported with true as the
							// failure flag and batchWriteFinished ends the wait.
							if(currentWriteRetry >= MAXIMUM_RETRIES){
								if( OnWriteLevelsCompleted != null ) {
									OnWriteLevelsCompleted();
								}
								OnWriteLevelsCompleted = null;
								if( userCallback != null ){
									userCallback(true);
								}
						   		batchWriteFinished = true;
                        		return;
							}else{
								return;
							}
						}
					}

					writeRetry = false;
					response = result.Response;
					if( response == null ){
						Debug.Log("Batch write response is null");
						if( OnWriteLevelsCompleted != null ) {
							OnWriteLevelsCompleted();
						}
						OnWriteLevelsCompleted = null;
						if( userCallback != null ){
							userCallback(true);
						}
                        return;
					}
					Debug.Log("Batch response is successfully received.");

					callCount++;
					
					// parse out the consumed capacity of the request
					List <ConsumedCapacity> totalConsumedCapacityList = response.ConsumedCapacity;
					Dictionary<string, List<WriteRequest>> unprocessedItems = response.UnprocessedItems;

					Debug.Log("Per-table consumed capacity");

					foreach (ConsumedCapacity consumedCapacity in  totalConsumedCapacityList) {
						Debug.Log(consumedCapacity.TableName + " - " + consumedCapacity.CapacityUnits);
					}
					
					Debug.Log("Unprocessed");
					foreach (KeyValuePair<string, List<WriteRequest>> table in unprocessedItems) {
						Debug.Log(table.Key + " - " + table.Value.Count);
					}
					
					// The next attempt sends only the puts DynamoDB did not process.
					request.RequestItems = unprocessedItems;
					
					// If items remain unprocessed after the last retry index, completion is still
					// reported with false.
					if (unprocessedItems.Count > 0 && currentWriteRetry < MAXIMUM_RETRIES) {
						writeRetry = true;
						batchWriteEnd = DateTime.Now.AddMilliseconds((1 << currentWriteRetry) * RETRY_MILLISECONDS_INTERVAL);
						return;
					} else {
						if( OnWriteLevelsCompleted != null ) {
							OnWriteLevelsCompleted();
						}
						OnWriteLevelsCompleted = null;
						if( userCallback != null ){
							userCallback(false);
						}
					}
					
					batchWriteFinished = true;
					
                }, null);
                
                while(!batchWriteFinished && DateTime.Now < batchWriteEnd){
                    yield return null;
                }

                if(writeRetry){
                    currentWriteRetry++;
                }
            } while (writeRetry && currentWriteRetry <= MAXIMUM_RETRIES);

			Debug.Log("Total # of batch write API calls made: " + callCount);
			currentWriteRetry = 0;
			callCount = 0;
			writeRetry = false;
			batchWriteFinished = true;
        }

		#endregion
		#region Save Packet Encoding/Decoding
        /// <summary>
        /// Fills a PlayerLevelData from one DynamoDB row by attribute name, logging and ignoring
        /// unknown attributes. A row missing fbId or encodedData yields null. A batchId that is not
        /// an integer string makes Int32.Parse throw.
        /// </summary>
        private PlayerLevelData DecodeTableResult(Dictionary<string, AttributeValue> attributeList) {
            PlayerLevelData playerLevelData = new PlayerLevelData();
            foreach (KeyValuePair<string, AttributeValue> attribute in attributeList) {
                String attributeName = attribute.Key;
                AttributeValue value = attribute.Value;
                switch (attributeName) {
                    case "fbId":
                        playerLevelData.fbId = value.S;
                        break;

                    case "batchId":
                        playerLevelData.batchId = Int32.Parse(value.N);
                        break;

                    case "encodedData":
                        playerLevelData.encodedData = value.S;
                        break;
						
                    default: 
                        Debug.LogError("invalid attributename: " + attributeName);
                        break;
                }
			}
            
            if(string.IsNullOrEmpty(playerLevelData.fbId) || string.IsNullOrEmpty(playerLevelData.encodedData)){
                return null;
            }
            
            Debug.Log("DecodeTableResult: " + playerLevelData.ToString());
            
            return playerLevelData;
        }

        /// <summary>
        /// Places data at index, creating the list with one null slot if needed and padding with
        /// nulls until the index exists. Example: a null list with index 2 gives [null, null,
        /// data]; an existing [a] with index 0 has a replaced.
        /// </summary>
        private List<PlayerLevelData> AddAtIndex(List<PlayerLevelData> list, int index, PlayerLevelData data)
        {
            if(list == null){
                list = new List<PlayerLevelData>() { null };
            }
            while(index > list.Count - 1){
                list.Add(null);
            }
            list[index] = data;
            return list;
        }
		
        /// <summary>
        /// Walks each friend's batch list backwards, dropping nulls until a non-null entry has
        /// followed a dropped null. Every entry met after that point is logged, and a null there
        /// marks the friend invalid. Example: [A, null, B, null, null] drops the last two, keeps
        /// [A, null, B] and sets isValid false, while [A, B] is left unchanged and valid.
        /// </summary>
        private List<PlayerLevelDataVO> ValidateFriendData(List<PlayerLevelDataVO> allFriendData){
            foreach (PlayerLevelDataVO friendData in allFriendData) {
                bool foundNull = false;
                bool missedNull = false;
                bool validOverall = true;
                
                for (int i = friendData.allData.Count - 1; i >= 0; i--)
                {
                    // Walking backwards, trailing empty items are expected and removed.
                    // Once a valid result is found after an empty one, we should no longer see an empty result.
                    // If we see a null after that, 
                    // that means there is an error in friend data.
                    
                    if(friendData.allData[i] == null) {
                        if(missedNull) {
                            Debug.LogError("ALERT: Error in FriendData (fbId:" + friendData.GetFBID() + " batchId:" + i + ")");
                            friendData.isValid = validOverall = false;
                        } else {
                            foundNull = true;
                            friendData.allData.RemoveAt(i);
                        }
                    } else {
                        if(missedNull) {
                            Debug.LogError("ALERT: Error in FriendData (fbId:" + friendData.GetFBID() + " batchId:" + i + ")");
                        } else if(foundNull) {
                            missedNull = true;
                        }
                    }
                }
                // isValid is set true only when no interior null was found; otherwise it keeps the
                // false set inside the loop.
                if(validOverall) {
                    friendData.isValid = true;
                }
            }
            return allFriendData;
        }
        #endregion
		#endregion
	}
}
