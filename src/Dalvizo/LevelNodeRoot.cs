using UnityEngine;
using System;
using System.Collections.Generic;

using System.Linq;
using Facebook.Unity;

using Minotia;
using Minotia.Analytics;
using Minotia.Services;
using Minotia.View;
using Minotia.ThirdParty.RestKit.Detail.Common;
using Zenject;



namespace Dalvizo{
public class LevelNodeRoot : MinotiaBehaviour
{
	[Inject]
	private ApplicationModel appDataModel;
	[Inject]
	private PlayerLevelDataService playerLevelDataService;
	[Inject]
	private DalvizoFacebookService facebookService;
	public LevelNode firstLevelNode;
	public Transform levelButtonPrefab;
	[SerializeField] private UITexture playerIndicator;

	public event BasicDelegate OnStartEvent;
	public event BasicDelegate OnFinishEvent;
	public event BasicDelegate OnFriendsProgressLoadedEvent;

	[SerializeField]
	public List<LevelNode> nodes = new List<LevelNode>();
	
	[SerializeField, HideInInspector]
	private List<Vector3> previousPositions = new List<Vector3>();

	[HideInInspector, SerializeField]
	private List<MazeDetailsVO> mazeDetails = new List<MazeDetailsVO>();
	
	[SerializeField]
	private float placementSpacing = 1f;
	[SerializeField]
	private float placementNoise = 1f;
	[SerializeField]
	private float placementInitialOffset = 8f;
	[SerializeField]
	private SineWave placementPattern = new SineWave(new Vector2(5f, 5f), 2.5f);

	private Dictionary<int, UIMazeButton> levelToButtonMap = new Dictionary<int, UIMazeButton>();

	private bool updateOnStart;

	private void Start()
	{
		GenerateLevelNodesFromMazes();
		for(int i=0; i<nodes.Count; i++)
		{
			if(i>0 && i%7==0)
			{
				int cnt = i/5;
				int multi = (cnt%7)+1;
				float xval = placementPattern.GetAmplitude().x + Mathf.Abs(Mathf.Sin(i)*2f);

				float temp = i/6;
				bool positive = false;
				if(temp%2==0)
				{
					positive = true;
				}
				float x = xval - cnt*3f % (xval-60);
				if(positive && xval+cnt*3f <= 150)
				{
					x = xval+cnt*3f;
				}

				float y = 200 * Mathf.Abs(Mathf.Cos(cnt * multi)) + 100;
				placementPattern.SetAmplitude(new Vector2(xval,y));
			}
			nodes[i].SetPosition(placementPattern.Evaluate(placementInitialOffset + placementSpacing * i));
		}
		SetMyLocation();

		if(OnStartEvent != null) 
		{
			OnStartEvent();
		}
		appDataModel.OnLoginStatusChangedEvent += HandleOnLoginStatusChangedEvent;
		appDataModel.OnSceneChangedEvent += HandleOnSceneChangedEvent;

		UpdateFriendsOnMap();

		if(updateOnStart)
		{
			UpdateExistingNodes();
		}
		updateOnStart = false;
	}

	private void HandleOnSceneChangedEvent (string s)
	{
		appDataModel.OnLoginStatusChangedEvent -= HandleOnLoginStatusChangedEvent;
	}

	private void HandleOnLoginStatusChangedEvent (UserLoginType type)
	{
		Debug.Log("HandleOnLoginStatusChangedEvent: "+type);
		switch(type)
		{
		case UserLoginType.Facebook:
			UpdateFriendsOnMap();

			Texture2D tex = facebookService.IsLoggedIn ? appDataModel.GetMyPicture() : appDataModel.GetMyPicture(true);
			if(tex != null)
			{
				playerIndicator.mainTexture = tex;
			}
			else
			{
				appDataModel.OnFBPictureLoadedEvent += new TextureDelegate(OnMyPicLoaded);
			}
			GameState.Instance.OnSyncCognitoFinished += UpdateExistingNodes;
			break;
		case UserLoginType.Manual:
		default:
			ClearFriendsProgress();

			Texture2D texx = appDataModel.GetMyPicture(true);
			if(texx != null)
			{
				playerIndicator.mainTexture = texx;
			}
			break;
		}
	}

	private void UpdateFriendsOnMap()
	{
		Debug.Log("UpdateFriendsOnMap");
		if(appDataModel.IfFB())
		{
			appDataModel.OnFriendsLoadedEvent -= UpdateFriendsOnMap;

			if(appDataModel.GetFacebookFriendData() != null)
			{
				SetFriendsProgress();
				appDataModel.OnFriendsProgressLoadedEvent += SetFriendsProgress;
			}
			else
			{
				appDataModel.OnFriendsLoadedEvent += UpdateFriendsOnMap;
			}
		}
	}
	
	public void SetMyLocation()
	{
		Debug.Log("SetMyLocation" );
		int myLevel = appDataModel.GetMyLatestLevelData().GetLastCompletedLevel();
		if(myLevel != -1 && !levelToButtonMap.ContainsKey(myLevel))
		{
			myLevel = levelToButtonMap.Keys.Max();
			DalvizoAlertView.Instance.ShowSingleButtonAlert("NEED TO UPDATE!", "You are farther than this!\n[EE9739]UPDATE FOR MORE LEVELS![-]", SendForUpdates, "OK");
		}
		else if(myLevel == levelToButtonMap.Keys.Max()) // latest
		{
			DalvizoAlertView.Instance.ShowDoubleButtonAlert("CONGRATULATIONS!", "You have successfully conquered every maze!\n[EE9739]CHECK UPDATES FOR MORE LEVELS![-]", SendForUpdates, AllLevelsCompleted, "OK", "CLOSE");
		}

		if(myLevel == -1 || levelToButtonMap.ContainsKey(myLevel))
		{
			bool firstTime = false;

			if(myLevel == -1) {
				firstTime = true;
			}

			UIMazeButton mb = levelToButtonMap[Mathf.Max(0,myLevel)];
			if(!firstTime && mb.MazeDetails.GetMazeInfo().nextMaze != null)
			{
				if(levelToButtonMap.ContainsKey(mb.MazeDetails.GetMazeInfo().nextMaze.levelId))
				{
					mb = levelToButtonMap[mb.MazeDetails.GetMazeInfo().nextMaze.levelId];
				}
			}

			Texture2D tex = facebookService.IsLoggedIn ? appDataModel.GetMyPicture() : appDataModel.GetMyPicture(true);
			if(tex != null)
			{
				playerIndicator.mainTexture = tex;
			}
			else
			{
				appDataModel.OnFBPictureLoadedEvent += new TextureDelegate(OnMyPicLoaded);
			}
			SetPlayerIndicatorPosition(mb.transform.parent.localPosition + 90 * Vector3.down + 60 * Vector3.right);

			float offset = GetComponentInParent<UIDragScrollView>().transform.localPosition.x;
			GetComponentInParent<LevelSelectView>().FocusScrollViewOnPosition(new Vector3(-(mb.transform.parent.localPosition.x + offset), 0, 0));
		}
	}

	public void SendForUpdates()
	{
		Debug.Log("SendForUpdates");
		#if UNITY_EDITOR
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.mazegame");
		#elif UNITY_ANDROID
		Application.OpenURL("market://details?id=com.example.mazegame");
		#elif UNITY_IPHONE
		Application.OpenURL("market://details?id=com.example.mazegame");
		#else
		#endif
	}

	public void AllLevelsCompleted()
	{
		Debug.Log("AllLevelsCompleted");
	}

	public void UpdateMyLocation()
	{
		int myLevel = appDataModel.GetMyLatestLevelData().GetLastCompletedLevel();
		if(myLevel == -1 || levelToButtonMap.ContainsKey(myLevel))
		{
			bool firstTime = false;
			
			if(myLevel == -1) {
				firstTime = true;
			}
			
			UIMazeButton mb = levelToButtonMap[Mathf.Max(0,myLevel)];
			if(!firstTime && mb.MazeDetails.GetMazeInfo().nextMaze != null)
			{
				if(levelToButtonMap.ContainsKey(mb.MazeDetails.GetMazeInfo().nextMaze.levelId))
				{
					mb = levelToButtonMap[mb.MazeDetails.GetMazeInfo().nextMaze.levelId];
				}
			}
			
			SetPlayerIndicatorPosition(mb.transform.parent.localPosition + 90 * Vector3.down + 60 * Vector3.right);
			
			float offset = transform.parent.localPosition.x;
			GetComponentsInParent<LevelSelectView>(true)[0].FocusScrollViewOnPosition(new Vector3(-(mb.transform.parent.localPosition.x + offset), 0, 0));
		}
	}

	private void OnMyPicLoaded (Texture2D result)
	{
		appDataModel.OnFBPictureLoadedEvent -= OnMyPicLoaded;
		playerIndicator.mainTexture = result;
	}

	public void EnumerateNodes()
	{
		if(firstLevelNode == null)
		{
			nodes.Clear();
			previousPositions.Clear();
			LevelNode[] childNodes = GetComponentsInChildren<LevelNode>();
			for(int i=0; i<childNodes.Length; i++){
				nodes.Add(childNodes[i]);
				previousPositions.Add(childNodes[i].transform.localPosition);
			}
			Debug.LogWarning("No first level node was assigned on the root in the inspector, please assign one for optimal results.");
		}
		else{
			nodes.Clear();
			previousPositions.Clear();
			LevelNode node = firstLevelNode;
			while(node != null)
			{
				if(nodes.Contains(node)) break;
				nodes.Add(node);
				previousPositions.Add(node.transform.localPosition);
				node = node.GetNextLevelNode();
			}
		}
	}

	public void AddLevelNode()
	{
		AddLevelNode(nodes.Count > 0 ? nodes[nodes.Count-1].transform.localPosition : Vector3.zero, null);
	}

	public void AddLevelNode(Vector3 position, LevelNode linked = null)
	{
		GameObject child = new GameObject();
		child.layer = gameObject.layer;
		UIWidget widget = child.AddComponent<UIWidget>();
		child.transform.parent = transform;
		child.transform.localPosition = position;
		LevelNode node = child.AddComponent<LevelNode>();
		child.name = "Node";
		node.SetLevelNodeRoot(this);
		node.SetNextLevelNode(linked);

		if(firstLevelNode == null) {
			firstLevelNode = node;
		}
		nodes.Add(node);
	}

	public List<LevelNode> GetNodes()
	{
		return nodes;
	}

	public int GetNodeCount()
	{
		return nodes.Count;
	}

	public LevelNode GetNodeAtIndex(int index)
	{
		return nodes[index];
	}

	public LevelNode GetUnlinkedNode()
	{
		EnumerateNodes();

		foreach(LevelNode node in nodes)
		{
			bool isLinked = false;
			foreach(LevelNode other in nodes)
			{
				if(other.GetNextLevelNode() == node)
				{
					isLinked = true;
				}
			}
			
			if(!isLinked)
			{
				return node;
			}
		}
		return null;
	}

	public void DestroyExistingNodes()
	{
		previousPositions.Clear();
		foreach(LevelNode node in nodes)
		{
			previousPositions.Add(node.transform.localPosition);
		}
		while(nodes.Count > 0)
		{
			DestroyImmediate(nodes[0].gameObject);
			nodes.RemoveAt(0);
		}
		nodes.Clear();
		
		firstLevelNode = null;
	}

	public int SortByName(LevelNode a, LevelNode b) 
	{
		return System.String.Compare(a.gameObject.name, b.gameObject.name);
	}

	public void GenerateLevelNodesFromMazes()
	{
		DestroyExistingNodes();
		mazeDetails.Clear();

		foreach(KeyValuePair<int,MazeInfo> kvp in GameState.Instance.allMazeInfo.combinedMazeInfos)
		{
			mazeDetails.Add(new MazeDetailsVO(kvp.Value, PlayerPrefs.GetFloat(kvp.Value.GetSaveKeyName() + "_TIME_TAKEN", 0), PlayerPrefs.GetInt(kvp.Value.GetSaveKeyName() + "_SCORE", 0), PlayerPrefs.GetInt(kvp.Value.GetSaveKeyName() + "_STAR_RATING", 0), false));
		}

		for(int i=0; i<mazeDetails.Count; i++)
		{
			if(i < previousPositions.Count)
				AddLevelNode(previousPositions[i], null);
			else
				AddLevelNode(i>0 ? nodes[i-1].transform.localPosition + new Vector3(32,0,0) : Vector3.zero, null);
		}

		levelToButtonMap.Clear();
		for(int i=0; i<nodes.Count; i++)
		{
			UIMazeButton mazeButton = NGUITools.AddChild(nodes[i].gameObject, levelButtonPrefab.gameObject).GetComponent<UIMazeButton>();
			mazeButton.SetMazeDetailsVO(mazeDetails[i]);
			mazeButton.gameObject.name = levelButtonPrefab.name + i.ToString();

			mazeButton.gameObject.SetActive(true);

			int levelID = mazeDetails[i].GetMazeInfo().levelId;
			nodes[i].gameObject.name = "Node " + levelID.ToString("D5");
			nodes[i].mazeButton = mazeButton;
			levelToButtonMap.Add(levelID, mazeButton);
		}
		nodes.Sort(SortByName);

		for(int i=0; i<nodes.Count; i++)
		{
			nodes[i].SetNextLevelNode((i<nodes.Count-1) ? nodes[i+1] : null);
		}

		if(OnFinishEvent != null) 
		{
			OnFinishEvent();
		}
	}

	public void UpdateExistingNodes()
	{
		if(this == null || nodes == null || nodes.Count <= 0 || nodes[0] == null)
		{
			Debug.LogWarning("Update On Start");
			updateOnStart = true;
			return;
		}
		Debug.Log("UpdateExistingNodes");

		GameState.Instance.OnSyncCognitoFinished -= UpdateExistingNodes;

		foreach(KeyValuePair<int,MazeInfo> kvp in GameState.Instance.allMazeInfo.combinedMazeInfos)
		{
			mazeDetails[GetMazeDetailsIndexByLevelID(kvp.Key)] = new MazeDetailsVO(kvp.Value, PlayerPrefs.GetFloat(kvp.Value.GetSaveKeyName() + "_TIME_TAKEN", 0), PlayerPrefs.GetInt(kvp.Value.GetSaveKeyName() + "_SCORE", 0), PlayerPrefs.GetInt(kvp.Value.GetSaveKeyName() + "_STAR_RATING", 0), false);
		}

		for(int i=0; i<nodes.Count; i++)
		{
			UIMazeButton mb = nodes[i].mazeButton;
			mb.SetMazeDetailsVO(mazeDetails[GetMazeDetailsIndexByLevelID(int.Parse(mb.MazeDetails.GetMazeID()))]);
			mb.ResetDetails();
		}
		UpdateMyLocation();
	}

	private int GetMazeDetailsIndexByLevelID(int levelID)
	{
		return mazeDetails.FindIndex(x => int.Parse(x.GetMazeID()) == levelID);
	}

	public float GetDistanceFromFirstToLast()
	{
		return Vector3.Distance(nodes[0].transform.localPosition, nodes[ nodes.Count-1 ].transform.localPosition);
	}

	public void SetPlayerIndicatorPosition(Vector3 pos)
	{
		playerIndicator.transform.localPosition = pos;
	}
	
	public void SetFriendsProgress()
	{
		Debug.Log("SetFriendsProgress");
		appDataModel.OnFriendsProgressLoadedEvent -= SetFriendsProgress;
		
		List<PlayerLevelDataVO> friendsLevelData = appDataModel.GetFriendsLevelData();
		foreach(PlayerLevelDataVO playerLevel in friendsLevelData)
		{
			if(playerLevel.allData.Count==0)
			{
				continue;
			}
			string fbId = playerLevel.GetFBID();
			FriendData fi = appDataModel.GetFriendDataByFBId(fbId);
			
			int nextLevelId;
			int lastcomleteID = playerLevel.GetLastCompletedLevel();
			if(lastcomleteID == -1)
			{
				nextLevelId = 0;
			}
			else
			{
				if(GameState.GetMazeInfo(lastcomleteID) == null)
				{
					continue;
				}
				nextLevelId = GameState.GetMazeInfo( lastcomleteID ).nextMazeID;
			}
			if(nextLevelId > ApplicationModel.HIGHEST_LEVEL_ID) {
				nextLevelId = ApplicationModel.HIGHEST_LEVEL_ID;
			}

			if(!levelToButtonMap.ContainsKey(nextLevelId))
			{
				continue;
			}

			UIMazeButton mb = levelToButtonMap[nextLevelId];
			mb.SetFriendIndicator(fbId);
			LoadImage(fi, mb);
		}
	}

	public void ClearFriendsProgress()
	{
		if(levelToButtonMap != null)
		{
			foreach(UIMazeButton mb in levelToButtonMap.Values)
			{
				mb.DisableFriendIndicator("null");
			}
		}
	}

	// Loads the friend's picture into the button
	private void LoadImage(FriendData friendData, UIMazeButton mb) {
		if(friendData != null)
		{
			if(friendData.picture == null)
			{
				friendData.PictureLoadCompleteEvent += new Action<string,FriendData>(mb.OnFriendPictureLoaded);
				friendData.LoadPicture("small");
			}
			else
			{
				mb.SetFriendImage(1, friendData.picture);
				mb.OnFriendPictureLoaded(null,friendData);
			}
		}
	}
}
}
