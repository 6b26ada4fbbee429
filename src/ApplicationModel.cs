/*
 * Holds the game's player, friend and level-score data, moves it between memory, PlayerPrefs and a
 * JSON file, and relays login, scene, state and minigame changes as events. ApplicationModel owns
 * one DataContainer. Initialize, run after injection, fills it through LoadAllData. Later callers
 * write it back through SaveAllData, which expects the load to have already built its lists and
 * objects. Each player's scores live in PlayerLevelData batches split at the LEVELS_BATCH bounds,
 * each holding an encoded "level_score#level_score" string; PlayerLevelDataVO routes a level id to
 * its batch. Friend lists and friend scores sit under per-friend PlayerPrefs keys and are merged
 * into ascending leaderboards.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using MiniJSON;
using Zenject;

using Dalvizo;
using Dalvizo.Settings;

using FriendData = Minotia.FriendData;

public class ApplicationModel : MinotiaModel {
	/// <summary>
	/// Sets how many score batches LoadMyPlayerData and LoadMyFriendsPlayerData probe in
	/// PlayerPrefs, and which bound HIGHEST_LEVEL_ID reports; with 1, only batch 0 is ever read
	/// back from storage.
	/// </summary>
	public static int TOTAL_BATCHES = 1;

	/// <summary>
	/// Exclusive upper level-id bounds of each batch: ids below 35 go to batch 0, 35 to 59 to batch
	/// 1, and 60 to 84 to batch 2. The same comparisons recur in GetMazeEnvironmentForLevel,
	/// CheckNeedNewBatchData and PlayerLevelDataVO, so changing one value moves every split.
	/// </summary>
	public static int LEVELS_BATCH_0 = 35;
	public static int LEVELS_BATCH_1 = 60;
	public static int LEVELS_BATCH_2 = 85;

	public static int HIGHEST_LEVEL_ID {

		get {

			// Maps the batch count to the last id of the last playable batch: 1 gives 34, 2 gives
			// 59, 3 gives 84; any other count falls back to 34.
			if(TOTAL_BATCHES == 1) {
				return LEVELS_BATCH_0-1;
			}
			else if(TOTAL_BATCHES == 2) {
				return LEVELS_BATCH_1-1;
			}
			else if(TOTAL_BATCHES == 3) {
				return LEVELS_BATCH_2-1;
			}
	
			return LEVELS_BATCH_0-1;
		}
		
	}

	/// <summary>
	/// Uses the same batch bounds: level 10 is Forest and 40 is Snow, while 70, anything from 85 up
	/// and negative ids all come out as Forest.
	/// </summary>
	public static MazeEnvironments GetMazeEnvironmentForLevel(int levelId) {
		if(levelId < LEVELS_BATCH_0) {
			return MazeEnvironments.Forest;
		}
		else if(levelId < LEVELS_BATCH_1) {
			return MazeEnvironments.Snow;
		}
		else if(levelId < LEVELS_BATCH_2) {
			return MazeEnvironments.Forest;
		}

		return MazeEnvironments.Forest;
	}

	/// <summary>
	/// Grows the player's batch list when levelID crosses a batch bound. The checks run in order
	/// against the current Count, so level 70 with only batch 0 present adds batch 1 and then batch
	/// 2 in one call. New batches reuse batch 0's FB ID and start with empty encodedData.
	/// SaveAllData then persists everything, so the container must already be loaded.
	/// </summary>
	public void CheckNeedNewBatchData(int levelID) {
	
		if(levelID >= LEVELS_BATCH_0 && appDataContainer.myPlayerLevelData.allData.Count < 2) {
			appDataContainer.myPlayerLevelData.allData.Add(new PlayerLevelData(appDataContainer.myPlayerLevelData.GetFBID(), 1, string.Empty));
		}

		if(levelID >= LEVELS_BATCH_1 && appDataContainer.myPlayerLevelData.allData.Count < 3) {
			appDataContainer.myPlayerLevelData.allData.Add(new PlayerLevelData(appDataContainer.myPlayerLevelData.GetFBID(), 2, string.Empty));
		}

		SaveAllData();
	}

	UserData user;
	/// <summary>
	/// Created lazily, so a read never returns null; if the setter stores null, the next read makes
	/// a fresh UserData.
	/// </summary>
	public UserData User
	{
		get
		{
			if(user == null) {
				user = new UserData();
			}
			return user;
		}
		set
		{
			user = value;
		}
	}

	/// <summary>
	/// PlayerPrefs key under which OnPlayerLoginComplete stores the JSON-encoded user.
	/// </summary>
	private string PLAYER_LOGIN_PREFS = "CurrentUserLogin";

	public event BasicDelegate OnFriendsProgressLoadedEvent;
	public event BasicDelegate OnFriendsLoadedEvent;
	public event BasicDelegate OnMyProgressLoadedEvent;
	public event StringDelegate OnFBUsernameLoadedEvent;
	public event TextureDelegate OnFBPictureLoadedEvent;
	public event LoginTypeDelegate OnLoginStatusChangedEvent;
	public event StringDelegate OnSceneChangedEvent;
	public event BasicDelegate OnPlayerSyncCompleteEvent;
	public event StateChangeDelegate OnStateChangeEvent;
	public event MinigameChangeDelegate OnMinigameActivateEvent;

	public class ParseError
	{
		public string code;
		public string error;
	}

	/// <summary>
	/// Starts with a slash because DeleteAllData appends it straight to
	/// Application.persistentDataPath.
	/// </summary>
	private string DATA_MODEL_FILENAME = "/dalvizo_data_model.json";

	public ApplicationModel() {

	}

	/// <summary>
	/// Zenject calls this after injection. User is loaded first so its LoginType can be copied into
	/// GameState. The data container is loaded before the GameState subscriptions; from then on,
	/// those subscriptions reload it through LoadAllData whenever local data changes or the Cognito
	/// sync finishes.
	/// </summary>
	[PostInject]
	public void Initialize() {

		Debug.Log("app model init");

		if(User.LoadClassDataFromDisk()) {
			Debug.Log("Loaded local user");
		}


		LoadMyPlayerLevelData();

		GameState.Instance.loginType = User.LoginType;
		User.OnLoginStatusChanged += HandleOnLoginStatusChanged;
		GameState.Instance.OnMyDataChangedLocally += LoadAllData;
		GameState.Instance.OnSyncCognitoFinished += LoadAllData;

		GameState.TrackSceneChange(HandleOnSceneChanged);

		NotificationManager.GameLaunched();
	}

	void HandleOnSceneChanged (string sceneName)
	{
		if(OnSceneChangedEvent != null) {
			OnSceneChangedEvent(sceneName);
		}
	}

	void HandleOnLoginStatusChanged (UserLoginType type)
	{
		// Updates GameState before forwarding the event, so listeners already see the new login
		// type there.
		GameState.Instance.loginType = type;
		if (OnLoginStatusChangedEvent != null) {
			OnLoginStatusChangedEvent(type);
		}
	}

	//For Gameplay
	public bool IfFB(System.Action actionOnOK = null)
	{
		if (!FB.IsLoggedIn) {
			return false;
		}
		return true;
	}

	public bool RanGetFriendsSuccessFullyLongEnoughTimeAgo()
	{
		DateTime lastTimeGetFriendsRan;
		DateTime blank = new DateTime();

		// When no run has been stored, or it cannot be read, the default DateTime is used, which
		// makes the hour gap large enough to return true.
		string parsedDate = PlayerPrefs.GetString("LAST_GET_FRIENDS_RUN",blank.ToString());

		DateTime.TryParse(parsedDate, out lastTimeGetFriendsRan);


		// The gap is truncated to whole hours: a run 59 minutes ago gives 0 and false, while 61
		// minutes gives 1 and true. A stored time in the future gives a negative gap and also
		// false.
		int hourDiff = (int)(DateTime.Now - lastTimeGetFriendsRan).TotalHours;


		if(hourDiff > 0) {
			return true;
		}
		return false;
	}

	public void OnPlayerLoginComplete() {
		// Encodes the backing field rather than the User property, so no UserData is created here.
		PlayerPrefs.SetString(PLAYER_LOGIN_PREFS, Minotia.Json.JsonSerializer.Encode(user));
	}

    public void OnPlayerSyncComplete() {
		Debug.Log("OnPlayerSyncComplete");
		if(OnPlayerSyncCompleteEvent != null) {
			OnPlayerSyncCompleteEvent();
		}
    }

	/// <summary>
	/// Copies the inventory's coin and life counts onto User for either outcome; nothing is saved
	/// here.
	/// </summary>
	public void OnMazeEnd(IInventoryController inventory, bool success) {
		User.currency = inventory.GetCoins();
		User.lives = inventory.GetLives();
	}

	public PlayerLevelDataVO GetMyLatestLevelData() {

		return appDataContainer.myPlayerLevelData;
	}

	/// <summary>
	/// Returns null before the container's batch list is loaded. After that,
	/// GetCorrectPlayerLevelData picks the batch, and it throws if that batch has not been added
	/// yet.
	/// </summary>
	public PlayerLevelData GetMyPlayerLevelDataByLevel(int levelId) {

		if(appDataContainer.myPlayerLevelData == null) {
			return null;
		}

		return appDataContainer.myPlayerLevelData.GetCorrectPlayerLevelData(levelId);
	}

	public List<KeyValuePair<string, int>> GetLeaderbordLevelData(int level) {
		return appDataContainer.GetLeaderboardLevelData(level);
	}

	public PlayerLevelDataVO GetMyLevelData() {
		return appDataContainer.myPlayerLevelData;
	}

	/// <summary>
	/// With useDefault left true, the bundled default profile texture is always returned. Only
	/// false looks at the stored picture, giving null when any link on the way is missing.
	/// </summary>
	public Texture2D GetMyPicture(bool useDefault = true) {
		

		if(useDefault) {
			return Resources.Load("Graphic_Profile_Default_NonAtlas") as Texture2D;
		}

		if(appDataContainer == null || appDataContainer.myfriendData == null || appDataContainer.myfriendData.picture == null) {
			return null;
		}

		return appDataContainer.myfriendData.picture;
		
	}

	public void UpdateFBIDOnData(string fbId) {
		appDataContainer.myPlayerLevelData.ResetFBID(fbId);
	}

	/// <summary>
	/// The score goes into the matching batch string first, then the whole container is written
	/// locally, and only then does GameState.SyncMyData receive the upload flag. The batch for
	/// levelId must already exist in allData, as CheckNeedNewBatchData arranges, or indexing
	/// throws.
	/// </summary>
	public void SaveMyPlayerLevelData(int levelId, int score, bool uploadNow = true) {

		appDataContainer.myPlayerLevelData.SetScoreForLevel(levelId, score);

		SaveAllData();
		GameState.SyncMyData(uploadNow);
	}
	
	public PlayerLevelDataVO LoadMyPlayerLevelData() {

		LoadAllData();
		return appDataContainer.myPlayerLevelData;
	}

	/// <summary>
	/// Null when no friend list is loaded or no entry has that id; with duplicate ids, Find returns
	/// the first.
	/// </summary>
	public FriendData GetFriendDataByFBId(string fbId) {

		if(appDataContainer.friendData == null) {
			return null;
		}

		return appDataContainer.friendData.friendData.Find(o => o.id == fbId);
	}

	public FriendData GetMyFriendData() {

		if(appDataContainer.myfriendData == null) {
			return null;
		}

		return appDataContainer.myfriendData;
	}

	public void SetMyFriendData(FriendData data) {
		appDataContainer.myfriendData = data;
	}

	public List<PlayerLevelDataVO> GetFriendsLevelData() {
		return appDataContainer.friendPlayerLevelData;
	}

	public void SetFriendsLevelData(List<PlayerLevelDataVO> data) {
		appDataContainer.friendPlayerLevelData = data;
	}

	public void OnFriendsProgressLoaded() {

		appDataContainer.SaveMyFriendsPlayerData();

		if(OnFriendsProgressLoadedEvent != null) {
			OnFriendsProgressLoadedEvent();
		}
	}

	public void OnMyProgressLoaded() {		
		appDataContainer.SaveMyPlayerData();
		
		if(OnMyProgressLoadedEvent != null) {
			OnMyProgressLoadedEvent();
		}
	}

	public bool NeedToLoadFriends() {
		if(appDataContainer == null || appDataContainer.friendData == null || appDataContainer.friendData.friendData == null) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// True when any part of the own profile is still missing: no entry, an empty name, or no
	/// picture.
	/// </summary>
	public bool NeedToLoadUserDetails()
	{
		if(appDataContainer == null || 
		   appDataContainer.myfriendData == null || 
		   string.IsNullOrEmpty(appDataContainer.myfriendData.name) ||
		   appDataContainer.myfriendData.picture == null) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Replaces the whole friend list with a copy of the given one (null gives an empty list),
	/// writes the ids to PlayerPrefs, then raises OnFriendsLoadedEvent.
	/// </summary>
	public void OnFacebookGetFriendsComplete(List<FriendData> friends) {

		appDataContainer.friendData = new FriendDataVO(friends);
		appDataContainer.SaveFriendIds();
		Debug.Log("Logging Friends: "+appDataContainer.friendData.ToString());
		if(OnFriendsLoadedEvent != null) {
			OnFriendsLoadedEvent();
		}

	}

	public FriendDataVO GetFacebookFriendData() {
		
		return appDataContainer.friendData;
	}

	public string GetNameByFBID(string id) {

		// Needs friendData loaded; an unknown id yields an empty string rather than null.
		FriendData found = appDataContainer.friendData.friendData.Find(x => x.id == id);

		if(found != null) {
			return found.name;
		}

		return string.Empty;
	}	
	
	/// <summary>
	/// Each part goes to its own PlayerPrefs keys, then the container itself goes to disk. Every
	/// part must be non-null, which LoadAllData guarantees by building them, so call this only
	/// after a load.
	/// </summary>
	public void SaveAllData() {

		appDataContainer.SaveMyFriendsPlayerData();
		appDataContainer.SaveFriendIds();
		appDataContainer.SaveMyFriendData();
		appDataContainer.SaveMyPlayerData();

		appDataContainer.SaveClassDataToDisk();
	}
	
	/// <summary>
	/// Single store for this model: LoadAllData refills its fields in place, while
	/// LoadFromLocalDatabase can swap the whole object.
	/// </summary>
	DataContainer appDataContainer = new DataContainer();

	string DATABASE_LOCAL = "database";

	void LoadFromLocalDatabase() {
		//Shouldn't get hit anymore, but if we ever go to fresh(no data ever) start, we want this so we can initialize the beginner data.
		
		TextAsset textAsset = Resources.Load<TextAsset>(DATABASE_LOCAL);
		
		if(textAsset != null) {
			// Replaces the whole container when the resource exists; when it is missing, the
			// current container stays.
			appDataContainer = Minotia.Json.JsonSerializer.Decode<DataContainer>(textAsset.ToString());
		
			Debug.Log("Successfully loaded local data");
		}

	}

	/// <summary>
	/// Removes only the JSON file; PlayerPrefs keys written by the Save methods remain and are read
	/// again by LoadAllData.
	/// </summary>
	public void DeleteAllData() {
		string datamodelfile = Application.persistentDataPath+DATA_MODEL_FILENAME;
		if(File.Exists(datamodelfile)) {
			File.Delete(datamodelfile);
		}
	}
	
	/// <summary>
	/// LoadFriendsIds must run before LoadMyFriendsPlayerData, which reads friendData.friendData
	/// and would throw on a null friendData. The player, friend-id and friend-score loaders build
	/// new objects, so repeated calls replace data rather than append to it.
	/// </summary>
	public void LoadAllData() {

		Debug.Log ("LoadAllData");
		
		appDataContainer.LoadClassDataFromDisk();
		appDataContainer.LoadMyPlayerData();
		appDataContainer.LoadMyFriendData();
		appDataContainer.LoadFriendsIds();
		appDataContainer.LoadMyFriendsPlayerData();
	}

	public void OnFBNameReceived(string result) {

		// Null or empty names are ignored. Otherwise the own-profile entry is created or updated
		// with FB.UserId and the name, saved to PlayerPrefs, and the event fires.
		if(!string.IsNullOrEmpty(result)) {

			if(appDataContainer.myfriendData == null) {
				appDataContainer.myfriendData = new FriendData(){id=FB.UserId, name=result};

			}
			else {
				appDataContainer.myfriendData.id = FB.UserId;
				appDataContainer.myfriendData.name = result;
			}
			
			appDataContainer.SaveMyFriendData();
			
			if(OnFBUsernameLoadedEvent != null) {
				OnFBUsernameLoadedEvent(result);
			}
		}

	}

	public void OnFBPictureReceived(Texture2D result) {

		// A null texture is ignored. Otherwise it follows the same create-or-update path as the
		// name, with no SaveMyFriendData call here, and then the event fires.
		if(result != null) {

	
			if(appDataContainer.myfriendData == null) {
				appDataContainer.myfriendData = new FriendData(){id=FB.UserId, picture=result};
			}
			else {
				appDataContainer.myfriendData.id = FB.UserId;
				appDataContainer.myfriendData.picture = result;
			}
	
			if(OnFBPictureLoadedEvent != null) {
				OnFBPictureLoadedEvent(result);
			}

		}
	}



	// =============================================================
	// STATES

	[SerializeField]
	AppState mState;

	[SerializeField]
	AppState mPreviousState;

	public AppState State {
		get { return mState; }
		protected set{ 
			mState = value;
		}
	}
	
	public AppState previousState {
		get { return mPreviousState; }
		protected set{ 
			mPreviousState = value;
		}
	}

	/// <summary>
	/// previousState is recorded before the change, and the event fires only after both values are
	/// set, so listeners can read either one. Setting the current state again still fires and makes
	/// previousState equal to it.
	/// </summary>
	public void SetState(AppState _state) {

		previousState = State;
		State = _state;
		
		if (OnStateChangeEvent != null) {
			OnStateChangeEvent(State);
		}
	}
	// =============================================================
	// ACTIVE GAME 

	[SerializeField]
	MinigameType mActiveGame;
	
	[SerializeField]
	MinigameType mPreviouslyActiveGame;

	public MinigameType ActiveGame
	{
		get { return mActiveGame; }
		protected set{ 
			mActiveGame = value;
		}
	}
	
	public MinigameType PreviouslyActiveGame
	{
		get { return mPreviouslyActiveGame; }
		protected set{ 
			mPreviouslyActiveGame = value;
		}
	}
	
	/// <summary>
	/// Same ordering as SetState: the old game moves to PreviouslyActiveGame before the new one is
	/// set and announced.
	/// </summary>
	public void SetActiveGame(MinigameType _game) {

		PreviouslyActiveGame = ActiveGame;
		ActiveGame = _game;
		// dispatch an update
		if (OnMinigameActivateEvent != null) {
			OnMinigameActivateEvent(ActiveGame);
		}
	}
}


public class UserData : MinotiaVO
{
	public event LoginTypeDelegate OnLoginStatusChanged;

	private UserLoginType loginType = UserLoginType.Unknown;
	/// <summary>
	/// Unknown means "not read yet": the first get reads PlayerPrefs, casting -1 to UserLoginType
	/// when nothing is stored. The setter always writes and saves, but raises OnLoginStatusChanged
	/// only when the value differs from the cached one.
	/// </summary>
	public UserLoginType LoginType {
		get {

			if(loginType == UserLoginType.Unknown) {
				loginType = (UserLoginType)PlayerPrefs.GetInt("UserDataUserLoginType", -1);
			}

			return loginType;
		}
		set {
			PlayerPrefs.SetInt("UserDataUserLoginType", (int)value);
			PlayerPrefs.Save();
			bool invokeEvent = false;
			if(loginType != value) {
				invokeEvent = true;
			}
			loginType = value;
			if(invokeEvent && OnLoginStatusChanged != null) {
				OnLoginStatusChanged(value);
			}
		}
	}

	public int currency;
	public int lives = 3;

	public UserData() {
		currency = 0;
		lives = 3;
	}


}

//Lets make this something sendable/storable. This is our basic container for all data w o cognito,
//and what we subsequently save/load locally. It is broken down into two parts.

[Serializable]
public class DataContainer : MinotiaVO{

	/// <summary>
	/// The two [NonSerialized] fields are persisted through their own PlayerPrefs keys by
	/// SaveMyFriendData and SaveFriendIds.
	/// </summary>
	[NonSerialized]
	public FriendData myfriendData;
	public PlayerLevelDataVO myPlayerLevelData;

	[NonSerialized]
	public FriendDataVO friendData;
	public List<PlayerLevelDataVO> friendPlayerLevelData;

	public DataContainer() {

	}
	
	/// <summary>
	/// Writes one PlayerPrefs entry per batch, keyed by batchId; batch 2 goes to
	/// "JSON_MY_LEVEL_DATA_BATCH_2" and overwrites any earlier value there.
	/// </summary>
	public void SaveMyPlayerData() {

		foreach(PlayerLevelData data in myPlayerLevelData.allData) {
			string json = data.ExportJSON();
			PlayerPrefs.SetString("JSON_MY_LEVEL_DATA_BATCH_"+data.batchId, json);
		}

	}
	
	/// <summary>
	/// First counts consecutive stored batches from 0 up to TOTAL_BATCHES, stopping at the first
	/// gap, then imports that many. If batch 0 is missing, nothing is read; a fresh batch 0 holding
	/// "-1_0" (level -1, score 0) is created and saved at once, so a new player always has one
	/// batch.
	/// </summary>
	public PlayerLevelDataVO LoadMyPlayerData() {
		myPlayerLevelData = new PlayerLevelDataVO();
		
		int loadedBatches = 0;
		
		for(int index = 0; index < ApplicationModel.TOTAL_BATCHES; index++) {
			string player_level_data = PlayerPrefs.GetString("JSON_MY_LEVEL_DATA_BATCH_"+index, string.Empty);
			
			if(!string.IsNullOrEmpty(player_level_data)) {
				loadedBatches++;
			}
			else{
				break;
			}
		}
		
		if(loadedBatches == 0) {
			myPlayerLevelData.allData = new List<PlayerLevelData>(){new PlayerLevelData(){fbId=string.Empty,batchId=0,encodedData="-1_0"}};
			
			SaveMyPlayerData();
		}
		else {
			for(int i = 0; i < loadedBatches; i++) {
				
				
				string player_level_data = PlayerPrefs.GetString("JSON_MY_LEVEL_DATA_BATCH_"+i, string.Empty);
				
				
				if(!string.IsNullOrEmpty(player_level_data)) {
					PlayerLevelData data = new PlayerLevelData();
					
					data.ImportJSON(player_level_data);
					
					myPlayerLevelData.allData.Add(data);

				}
			}
		}
		return myPlayerLevelData;
	}

	/// <summary>
	/// Every field must be non-null here, since each one is dereferenced.
	/// </summary>
	public override string ToString () {
		string tmp = "Data Container:\n";
		tmp += myfriendData.ToString() + "\n\n";
		tmp += myPlayerLevelData.ToString() + "\n\n";
		tmp += friendData.ToString() + "\n\n";

		foreach(PlayerLevelDataVO data in friendPlayerLevelData) {
			tmp += data.ToString() + "\n";
		}
		return tmp;
	}


	/// <summary>
	/// Keys come from each batch's own fbId and batchId, for example "JSON_FRIEND_" + fbId +
	/// "_LEVEL_DATA_BATCH_0".
	/// </summary>
	public void SaveMyFriendsPlayerData() {
		foreach(PlayerLevelDataVO data in friendPlayerLevelData) {
			foreach(PlayerLevelData pdata in data.allData) {
				string json = pdata.ExportJSON();

				PlayerPrefs.SetString("JSON_FRIEND_"+pdata.fbId+"_LEVEL_DATA_BATCH_"+pdata.batchId, json);
			}
		}
	}

	/// <summary>
	/// Reuses the in-memory friend list when it has entries and otherwise reloads ids from
	/// PlayerPrefs; friendData itself must not be null. Each friend gets one PlayerLevelDataVO even
	/// when nothing is stored, so the result has one entry per friend in list order, some with an
	/// empty allData.
	/// </summary>
	public List<PlayerLevelDataVO> LoadMyFriendsPlayerData() {

		friendPlayerLevelData = new List<PlayerLevelDataVO>();

		FriendDataVO friendIdStorage = (friendData.friendData == null || friendData.friendData.Count == 0) ? LoadFriendsIds() : friendData;
		
		foreach(FriendData friend in friendIdStorage.friendData) {
			
			
			
			string fb_id = friend.id;
			
			
			PlayerLevelDataVO friendDataVO = new PlayerLevelDataVO();
			
			int loadedBatches = 0;
			
			for(int index = 0; index < ApplicationModel.TOTAL_BATCHES; index++) {
				string player_level_data = PlayerPrefs.GetString("JSON_FRIEND_"+fb_id+"_LEVEL_DATA_BATCH_"+index, string.Empty);
				if(!string.IsNullOrEmpty(player_level_data)) {
					loadedBatches++;
				}	
				else {
					break;
				}
			}

			for(int i = 0; i < loadedBatches; i++) {
				string player_level_data = PlayerPrefs.GetString("JSON_FRIEND_"+fb_id+"_LEVEL_DATA_BATCH_"+i, string.Empty);

				
				if(!string.IsNullOrEmpty(player_level_data)) {
					PlayerLevelData data = new PlayerLevelData();
					
					data.ImportJSON(player_level_data);
					
					friendDataVO.allData.Add(data);
				}
			}
			
			friendPlayerLevelData.Add(friendDataVO);
			
		}
		return friendPlayerLevelData;
	}
	
	/// <summary>
	/// Builds an ascending leaderboard. With my score at 12 and a friend's at 9, the result is
	/// [(friend, 9), (me, 12)]. Players whose score is -1 for the level are left out.
	/// Dictionary.Add throws if two players report the same FB ID.
	/// </summary>
	public List<KeyValuePair<string, int>> GetLeaderboardLevelData(int levelId) {
		
		//Stored FBid, time
		Dictionary<string, int> fbIdsToTimes = new Dictionary<string, int>();
		
		int myTime = myPlayerLevelData.GetScoreForLevel(levelId);
		if(myTime != -1) {
			fbIdsToTimes.Add(myPlayerLevelData.GetFBID(), myTime);
		}
		
		foreach(PlayerLevelDataVO data in friendPlayerLevelData) {
			int theirTime = data.GetScoreForLevel(levelId);
			if(theirTime != -1) {
				fbIdsToTimes.Add(data.GetFBID(), theirTime);
			}
		}
		
		List<KeyValuePair<string, int>> sortedList = fbIdsToTimes.ToList();
		// List.Sort is not stable, so equal times can come back in either order.
		sortedList.Sort((firstPair,nextPair) => {
			return firstPair.Value.CompareTo(nextPair.Value);
		}
		);
		
		return sortedList;
		
	}

	/// <summary>
	/// friendData must be non-null; LoadFriendsIds or OnFacebookGetFriendsComplete sets it.
	/// </summary>
	public void SaveFriendIds() {
		string json = friendData.ExportJSON();
		
		PlayerPrefs.SetString("JSON_MY_FRIEND_IDS", json);
	}

	/// <summary>
	/// Always starts from a new empty list, so a missing key yields zero friends rather than
	/// keeping the previous ones.
	/// </summary>
	public FriendDataVO LoadFriendsIds() {

		friendData = new FriendDataVO();

		string friend_ids = PlayerPrefs.GetString("JSON_MY_FRIEND_IDS", string.Empty);
		
		if(!string.IsNullOrEmpty(friend_ids)) {
			friendData.ImportJSON(friend_ids);
		}

		return friendData;
	}

	public void SaveMyFriendData() {
		string json = myfriendData.ExportJSON();
		
		PlayerPrefs.SetString("JSON_MY_FRIENDDATA", json);
	}
	
	/// <summary>
	/// Unlike the other loaders, this keeps the existing object and overlays the stored values onto
	/// it.
	/// </summary>
	public FriendData LoadMyFriendData() {
		
		if(myfriendData == null) {
			myfriendData = new FriendData();
		}
		
		string friend_data = PlayerPrefs.GetString("JSON_MY_FRIENDDATA", string.Empty);
		
		if(!string.IsNullOrEmpty(friend_data)) {
			myfriendData.ImportJSON(friend_data);
		}

		return myfriendData;
	}
}

[Serializable]
public class FriendDataVO{
	public List<FriendData> friendData = new List<FriendData>();

	public FriendDataVO() {}
	
	/// <summary>
	/// Copies the list, so later changes to the caller's list do not reach this one; null becomes
	/// an empty list.
	/// </summary>
	public FriendDataVO(List<FriendData> friends) {

		
		if(friends == null) {
			friendData = new List<FriendData>();
		}
		else {
			friendData = new List<FriendData>(friends);
		}
	}
	
	public List<string> friendIds {
		get {
			return friendData.Select(x=>x.id).ToList();
		}
	}
	
	public override string ToString ()
	{
		string returned = "Total Friends: "+friendData.Count+"\n";
		for(int i = 0; i < friendData.Count; i++) {
			returned += "\t"+friendData[i].ToString()+"\n";
		}
		return returned;
	}
	/// <summary>
	/// Each friend is first exported to its own JSON string, and the list of strings is serialised
	/// again. ImportJSON therefore casts each item back to string before decoding it.
	/// </summary>
	public string ExportJSON() {
		
		List<string> fullData = friendData.ConvertAll(x=>x.ExportJSON());
		
		string returned = Json.Serialize(fullData);
		
		return returned;
	}
	
	/// <summary>
	/// Clears before refilling, so an import replaces the list. Input that is not a JSON array
	/// leaves dict null, and the loop then throws.
	/// </summary>
	public void ImportJSON(string json) {
		
		var dict = Json.Deserialize(json) as List<object>;
		
		if(friendData == null) {
			friendData = new List<FriendData>();
		}
		
		friendData.Clear();
		
		for(int i = 0; i < dict.Count; i++) {
			FriendData data = new FriendData();
			data.ImportJSON((string)dict[i]);
			
			friendData.Add(data);
		}
		
	}
}

/// <summary>
/// DynamoDB mapping: fbId is the hash key and batchId the range key, so a player has one row per
/// batch.
/// </summary>
[Amazon.DynamoDBv2.DataModel.DynamoDBTable("PlayerLevelData")]
[Serializable]
public class PlayerLevelData {
	
	[Amazon.DynamoDBv2.DataModel.DynamoDBHashKey]
	public string fbId;
	[Amazon.DynamoDBv2.DataModel.DynamoDBRangeKey]
	public int batchId;
	
	//Put all levels and their scores in encdoed data, different batches will only have 25 levels in them.
	//Formatted like: "1_6#2_7#3_8"
	[Amazon.DynamoDBv2.DataModel.DynamoDBProperty]
	public string encodedData;
	
	public PlayerLevelData() {
		fbId = string.Empty;
		batchId = 0;
		encodedData = string.Empty;
	}
	
	public PlayerLevelData(string fb, int batch, string data) {
		fbId = fb;
		batchId = batch;
		encodedData = data;
	}
	
	/// <summary>
	/// Inverse of ToString: each line keeps the text after ": ", so "fbId: 42" gives "42". The
	/// header line has no ": ", so IndexOf returns -1 and Substring(1) keeps it as an ignored first
	/// part. Any line count other than four throws FormatException, and a non-numeric batchId
	/// throws from Convert.
	/// </summary>
	public static PlayerLevelData Parse(string s) {
		var parts = s.Split('\n').Select(i => i.Substring(i.IndexOf(": ") + 2)).ToArray();
		if (parts.Length != 4)
			throw new System.FormatException("Invalid format.");
		return new PlayerLevelData
		{
			fbId = parts[1],
			batchId = Convert.ToInt32(parts[2]),
			encodedData = parts[3]
		};
	}
	
	/// <summary>
	/// Parses encodedData on every call: "1_6#2_7" gives {1:6, 2:7}, ordered by level id. An empty
	/// batch 0 is first rewritten to "-1_0" and yields {-1:0}. An empty later batch splits into one
	/// empty piece, logs a warning and returns an empty map. A repeated level id makes Add throw,
	/// and bad numbers make int.Parse throw.
	/// </summary>
	public SortedDictionary<int,int> LevelScores() {
		SortedDictionary<int,int> returned = new SortedDictionary<int, int>();
		
		if(string.IsNullOrEmpty(encodedData) && batchId == 0) {
			encodedData = "-1_0";
		}
		
		string[] levelObjs = encodedData.Split('#');
		
		foreach(string str in levelObjs) {
			if(string.IsNullOrEmpty(str)) {
				Debug.LogWarning("Error reading from encodedData: "+encodedData+"\nIf above is empty, is probably in need of making a new batch, which will be handled after.");
			}
			else
			{
				returned.Add(int.Parse(str.Substring(0, str.IndexOf("_"))), int.Parse(str.Substring(str.IndexOf("_")+1)));
			}
		}
		
		return returned;
	}
	
	public void ResetFBID(string newID) {
		fbId = newID;
	}
	
	/// <summary>
	/// Returns the highest level id with a score. An empty batch 1 or 2 returns the last id of the
	/// previous batch (34 or 59). An empty batch 0 never reaches the switch, because LevelScores
	/// fills it with "-1_0", so the result there is -1.
	/// </summary>
	public int GetLastCompletedLevel() {
		if(LevelScores().Count == 0) {
			switch(batchId) {
				//This uses highest levelID, which is one off and should be the lowest ID in the next bucket.
				case 1:
					return ApplicationModel.LEVELS_BATCH_0-1;
				case 2:
					return ApplicationModel.LEVELS_BATCH_1-1;
				default:
					return -1;
			}
		}
		
		
		return LevelScores().Keys.Max();
	}
	
	/// <summary>
	/// -1 is the not-completed marker that GetLeaderboardLevelData filters on.
	/// </summary>
	public int GetScoreForLevel(int levelId) {
		if(LevelScores().ContainsKey(levelId)) {
			return LevelScores()[levelId];
		}
		
		Debug.LogWarning("Level Id: "+levelId+" is not completed. Returning -1.");
		return -1;
	}
	
	/// <summary>
	/// Rewrites encodedData in place, and the new score always replaces the old one. With
	/// "1_6#2_7", setting level 2 to 5 gives "1_6#2_5", and setting level 3 to 9 gives
	/// "1_6#2_7#3_9". An empty string simply becomes "3_9".
	/// </summary>
	public void SetScoreForLevel(int levelId, int score) {
		if(LevelScores().ContainsKey(levelId)) {
			//Query data to find where this level is currently set to a score
			List<string> testList = ArrayHelpers.ToList(encodedData.Split('#'));
			
			//Change the score to be the compared score
			int indexToReplace = testList.FindIndex(x => x.StartsWith(levelId.ToString() + '_'));

			if (indexToReplace == -1) {
				testList.Add(levelId + "_" + score);
			} else {
				testList[indexToReplace] = levelId.ToString() + "_" + score;
			}
			
			//Reconstruct encoded data in the correct format
			string tmp = string.Empty;
			for(int index = 0; index < testList.Count; index++) {
				if(index == 0) {
					tmp += testList[index];
				}
				else
				{
					tmp += "#"+testList[index];
				}
			}
			
			encodedData = tmp;
			
		}
		else if(string.IsNullOrEmpty(encodedData)) {
			encodedData = levelId+"_"+score;
		}
		else {
			encodedData += "#"+levelId+"_"+score;
		}
	}
	
	public override string ToString() {
		return "[PlayerLevelData]:\nfbId: "+fbId+"\nbatchId: "+batchId+"\nencodedData: "+encodedData;
	}
	
	/// <summary>
	/// Stored as a three-string JSON array [fbId, batchId, encodedData], with batchId as text;
	/// ImportJSON depends on that order and those types.
	/// </summary>
	public string ExportJSON() {
		List<string> test = new List<string>(){fbId, batchId.ToString(), encodedData};
		string returned = Json.Serialize(test);
		
		return returned;
	}
	
	public void ImportJSON(string json) {
		
		var dict = Json.Deserialize(json) as List<object>;
		
		// Arrays of any other length are logged and leave the fields unchanged.
		if(dict.Count != 3) {
			Debug.LogError("ERROR IMPORTING JSON FOR PLAYERLEVELDATA, WRONG FORMAT: "+json);
			return;
		}
		
		fbId = (string)dict[0];
		batchId = Convert.ToInt32((string)dict[1]);
		encodedData = (string)dict[2];
		
	}
}


[Serializable]
public class PlayerLevelDataVO {

	[NonSerialized]
	public bool isValid;
	
	/// <summary>
	/// Batches are indexed by list position, not batchId: index 0 holds levels below 35, index 1
	/// those below 60, and index 2 those below 85, in the order CheckNeedNewBatchData appends them.
	/// </summary>
	[NonSerialized]
	public List<PlayerLevelData> allData = new List<PlayerLevelData>();
	
	
	public PlayerLevelDataVO() {
		
	}
	
	/// <summary>
	/// Batch 0's id stands for the whole player; the result is null when no batch is loaded.
	/// </summary>
	public string GetFBID() {
		if(allData.Count == 0) {
			return null;
		}
		return allData[0].fbId;
	}
	
	public void ResetFBID(string newID) {
		foreach(PlayerLevelData data in allData) {
			data.ResetFBID(newID);
		}
	}
	
	/// <summary>
	/// Reads progress from the last batch only.
	/// </summary>
	public int GetLastCompletedLevel() {
		if(allData.Count == 0) {
			return -1;
		}
		return allData[allData.Count-1].GetLastCompletedLevel();
	}
	
	/// <summary>
	/// Routes by bound: level 40 reads allData[1], or returns -1 if that batch is absent. Ids of 85
	/// and above log an error and return -1, while negative ids fall into batch 0.
	/// </summary>
	public int GetScoreForLevel(int levelId) {
		if(levelId < ApplicationModel.LEVELS_BATCH_0) {
			if(allData.Count < 1) {
				return -1;
			}
			return allData[0].GetScoreForLevel(levelId);
		}
		else if (levelId < ApplicationModel.LEVELS_BATCH_1) {
			if(allData.Count < 2) {
				return -1;
			}
			return allData[1].GetScoreForLevel(levelId);
		}
		else if (levelId < ApplicationModel.LEVELS_BATCH_2) {
			if(allData.Count < 3) {
				return -1;
			}
			return allData[2].GetScoreForLevel(levelId);
		}
		
		Debug.LogError("Level Id: "+levelId+" doesn't exist in this level data. Returning -1.");
		return -1;
	}
	
	/// <summary>
	/// Unlike GetScoreForLevel there is no Count check, so the target batch must already exist or
	/// indexing throws.
	/// </summary>
	public void SetScoreForLevel(int levelId, int score) {
		if(levelId < ApplicationModel.LEVELS_BATCH_0) {
			allData[0].SetScoreForLevel(levelId, score);
		}
		else if (levelId < ApplicationModel.LEVELS_BATCH_1) {
			allData[1].SetScoreForLevel(levelId, score);
		}
		else if (levelId < ApplicationModel.LEVELS_BATCH_2) {
			allData[2].SetScoreForLevel(levelId, score);
		}else {
			Debug.LogError("Level Id: "+levelId+" doesn't exist in this level data. Not setting anything.");
			return;
		}
	}
	
	/// <summary>
	/// Also has no Count check; ids of 85 and above log an error and return null.
	/// </summary>
	public PlayerLevelData GetCorrectPlayerLevelData(int levelId) {
		if(levelId < ApplicationModel.LEVELS_BATCH_0) {
			return allData[0];
		}
		
		else if (levelId < ApplicationModel.LEVELS_BATCH_1) {
			return allData[1];
		}
		
		else if (levelId < ApplicationModel.LEVELS_BATCH_2) {
			return allData[2];
		}
		
		Debug.LogError("Level Id: "+levelId+" doesn't exist in for any PlayerLevelData. Returning null.");
		return null;
	}
	
	public override string ToString() {
		string returned = "[PlayerLevelDataVO]:\n";
		for(int index = 0; index < allData.Count; index++) {
			returned += "\t"+allData[index].ToString()+"\n";
		}
		return returned;
	}
	
	/// <summary>
	/// Uses the same two-level encoding as FriendDataVO.ExportJSON: a JSON array of per-batch JSON
	/// strings.
	/// </summary>
	public string ExportJSON() {
		List<string> fullData = allData.ConvertAll(x=>x.ExportJSON());
		
		string returned = Json.Serialize(fullData);
		
		return returned;
	}
	
	public void ImportJSON(string json) {
		
		var dict = Json.Deserialize(json) as List<object>;
		
		if(allData == null) {
			allData = new List<PlayerLevelData>();
		}
		
		// Clears first, so an import replaces all batches instead of appending to them.
		allData.Clear();
		
		for(int i = 0; i < dict.Count; i++) {
			PlayerLevelData data = new PlayerLevelData();
			data.ImportJSON((string)dict[i]);
			
			allData.Add(data);
		}
		
	}
	
}

/// <summary>
/// Plain holder of string fields; only fbFriendId and levelId appear in ToString.
/// </summary>
public class PlayerProgress
{
	public string objectId, 
	createdAt, 
	updatedAt,
	fbFriendId,
	levelId;

	public override string ToString ()
	{
		return string.Format ("[PlayerProgress]: "+fbFriendId+", "+levelId);
	}
}
