/*
 * Shows a three-row leaderboard for one level. Init records the level and a finish callback.
 * Facebook users whose last friend refresh is old enough get a refresh request and a wait for
 * GameState.OnGetFriendsCompleted; everyone else gets rows built straight from cached data. The
 * build merges friend scores with three fixed entries taken from the maze's star thresholds, keeps
 * the three highest, and fills or reuses grid widgets ranked 3 down to 1. isFetching blocks
 * overlapping Init calls until a build starts. onEnabled makes the grid setup run once per enable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenject;
using System;
using Minotia;
using Dalvizo;
using Minotia.Services;

/// <summary>
/// A pair of an id and a score. The id is a friend id or one of the fixed entry names.
/// </summary>
public class ScoreData
{
	public string fbId;
	public int score;
	
	public ScoreData(string id, int sc)
	{
		fbId = id;
		score = sc;
	}
};

public class UIFriendsLeaderboardController : MonoBehaviour 
{
	[Inject]
	PlayerLevelDataService playerLevelDataService;
	[Inject]
	ApplicationModel			appDataModel;
	[Inject]
	DalvizoFacebookService facebookService;

	public UIFriendLeaderboardWidget fbFriendWidgetPrefab;

	private UIGrid _gridController;
	private UIGrid gridController 
	{
		get
		{
			// Takes the first UIGrid among the children, including inactive ones. It throws if
			// there is none.
			if ( _gridController == null )
				_gridController = transform.GetComponentsInChildren<UIGrid>(true)[0];
			return _gridController;
		}
		set { _gridController = value; }
	}

	private int currLevelId;

	private bool isFetching;

    [SerializeField]
    private Texture dalvizoUserTexture;

    [SerializeField]
    private Texture chloeUserTexture;

    [SerializeField]
    private Texture hadesUserTexture;

	/// <summary>
	/// Each Init replaces this callback, even while a fetch is pending, so only the latest one is
	/// invoked.
	/// </summary>
	private Action onGetLeaderboardFinished;

	// The onEnabled flag is used to ignore a second OnEnable() event
	private bool onEnabled;

	public void Init( int currLevel, Action OnGetLeaderboardFinished = null )
	{
		currLevelId = currLevel;

		onGetLeaderboardFinished = OnGetLeaderboardFinished;

		// A repeated Init during a fetch still updates the level and callback. The pending build
		// reads currLevelId when it runs, so it uses the newest level.
		if (isFetching)
		{
			return;
		}

		isFetching = true;

		//only update friends if a bit of time has passed
		if(appDataModel.User.LoginType == UserLoginType.Facebook && appDataModel.RanGetFriendsSuccessFullyLongEnoughTimeAgo())
		{
			// Removing the handler before adding it keeps exactly one subscription however often
			// Init runs.
			GameState.Instance.OnGetFriendsCompleted -= OnGetPlayerLevelDataComplete;
			GameState.Instance.OnGetFriendsCompleted += OnGetPlayerLevelDataComplete;
			//get friend data first
			playerLevelDataService.GetAllFriendLevelData();
		}
		else
		{
			//if not use existing data
			OnGetPlayerLevelDataComplete();
		}
	}
	
	void OnEnable()
	{
		if ( onEnabled )
			return;
		onEnabled = true;

		// pan.Update refreshes the panel before its view size is read. Each cell takes the full
		// width and a third of the height, so a 600x300 view gives 600x100 cells for three rows.
		gridController = transform.GetComponentsInChildren<UIGrid>(true)[0];
		ClearGrid();
		UIPanel pan = GetComponent<UIPanel>();
		pan.Update();
		gridController.cellWidth = pan.GetViewSize().x;
		gridController.cellHeight = pan.GetViewSize().y/3;
	}

	private void ClearGrid()
	{
		while (gridController.transform.childCount > 0) 
		{
			NGUITools.Destroy(gridController.transform.GetChild(0).gameObject);
			gridController.Reposition ();
		}
	}

	// reset the flags whenever this object is disabled
	private void OnDisable()
	{
		// Resetting both flags means the next enable rebuilds the grid. A fetch interrupted by
		// disabling then cannot block later Init calls.
		onEnabled = isFetching = false;
	}

	public string GetCurrentBestScoreForLevel()
	{
 		// Returns the value of the list's last entry as a string. A null or empty list gives an
 		// empty string.
 		List<KeyValuePair<string, int>> sorted = appDataModel.GetLeaderbordLevelData(currLevelId);

 		if(sorted == null || sorted.Count == 0)
 			return string.Empty;

 		return sorted[sorted.Count - 1].Value.ToString();
	}

	private void OnGetPlayerLevelDataComplete()
	{
		StartCoroutine(OnGetPlayerLevelDataCompleteRoutine());
	}

	private void OnDestroy()
	{
		GameState.Instance.OnGetFriendsCompleted -= OnGetPlayerLevelDataComplete;
	}

	private IEnumerator OnGetPlayerLevelDataCompleteRoutine()
	{
		// The completion can arrive before OnEnable has run. Calling it here sets up the grid, and
		// the later real OnEnable then returns early because onEnabled is set.
		if ( !onEnabled )
		{
			OnEnable();
		}
		
		isFetching = false;

		List<KeyValuePair<string, int>> plyLevelData = appDataModel.GetLeaderbordLevelData(currLevelId);
		// The cached level data must not be null, because ConvertAll is called on it directly.
		List<ScoreData> sorted = plyLevelData.ConvertAll<ScoreData>((x => {return new ScoreData(x.Key, x.Value);}));

		//make a list of all score data for all the friends of the person, get the top three scoring friends and put them in the leaderboard
		var currentMaze = GetMazeInfoWithLevelId( currLevelId );
		sorted.Add( UserDalvizoLevelData( currentMaze ) );
		sorted.Add( UserChloeLevelData( currentMaze ) );
		sorted.Add( UserHadesLevelData( currentMaze ) );

		// SortByScores sorts descending, Reverse makes the order ascending, and removing index 0
		// drops the lowest. Scores 50, 80, 20, 90, 70 become 90, 80, 70, 50, 20, then 20, 50, 70,
		// 80, 90, then 70, 80, 90.
		sorted.Sort( SortByScores ); // sort order

		sorted.Reverse();

		while ( sorted.Count > 3 )
		{
			sorted.RemoveAt(0);
		}

		// The lowest kept score gets rank 3 and the highest rank 1. The break at zero caps the
		// loop at three rows.
		int sortIndex = 3;

		int index = 0;
		foreach(ScoreData data in sorted)
		{
			// New widgets are added while the grid holds fewer than three children. Once three
			// exist, the child at the same position is reused.
			UIFriendLeaderboardWidget friendWidget = (gridController.transform.childCount < 3 ? 
				NGUITools.AddChild(gridController.gameObject, fbFriendWidgetPrefab.gameObject) : gridController.transform.GetChild(index).gameObject ).GetComponent<UIFriendLeaderboardWidget>();
			index++;
			
			friendWidget.gameObject.SetActive(true);
			friendWidget.SetUserId(data.fbId);

			if(facebookService.IsLoggedIn)
			{
				// Rows for other players and fixed entries go here. The logged-in user's own id
				// takes the else branch.
				if(data.fbId != facebookService.UserId)
				{
					var friendData = appDataModel.GetFriendDataByFBId(data.fbId);

					friendWidget.gameObject.name = "Friend_Container";
					// Shows the first word of the friend's name, or "Minion" when there is no
					// friend data.
					friendWidget.userName.text = (friendData != null) ? (friendData.name.Split(' ')[0]) : "Minion";
					friendWidget.userScore.text = data.score.ToString();
					friendWidget.gameObject.SetActive(true);
                    // The three fixed entries show their id as the name and a serialized texture,
                    // overriding the text set just above.
                    if (data.fbId == "Dalvizo") {
                        friendWidget.userName.text = data.fbId;
                        friendWidget.userImage.SetImage(dalvizoUserTexture);
                    } else if (data.fbId == "Chloe") {
                        friendWidget.userName.text = data.fbId;
                        friendWidget.userImage.SetImage(chloeUserTexture);
                    } else if (data.fbId == "Hades") {
                        friendWidget.userName.text = data.fbId;
                        friendWidget.userImage.SetImage(hadesUserTexture);
                    } else {
                        friendWidget.userImage.SetFBId(appDataModel.GetFriendDataByFBId(data.fbId));
                    }
                    friendWidget.userRank.text = sortIndex + ".";
				}
				else
				{
					friendWidget.gameObject.name = "Friend_Container";
					friendWidget.userName.text = "Me";
					friendWidget.userScore.text = data.score.ToString();

					if ( data.fbId == "Dalvizo" )
                    {
						friendWidget.userName.text = data.fbId;
						friendWidget.userImage.SetImage(dalvizoUserTexture);
					}
                    else if ( data.fbId == "Chloe" )
                    {
						friendWidget.userName.text = data.fbId;
						friendWidget.userImage.SetImage(chloeUserTexture);
					}
                    else if ( data.fbId == "Hades" )
                    {
						friendWidget.userName.text = data.fbId;
						friendWidget.userImage.SetImage(hadesUserTexture);
					}
					else
					{
						var tex = appDataModel.GetMyPicture();
						
						if(tex)
						{
							friendWidget.userImage.fbFriendImage.mainTexture = tex;
						}
						else
						{
							friendWidget.userImage.SetDefaultImage();

							// index was already incremented, so values 1, 2 and 3 match the
							// handlers that write to child 0, 1 and 2.
							if(index == 1)
							{
								appDataModel.OnFBPictureLoadedEvent += OnMyPicLoaded1;
							}
							else if(index == 2)
							{
								appDataModel.OnFBPictureLoadedEvent += OnMyPicLoaded2;
							}
							else if(index == 3)
							{
								appDataModel.OnFBPictureLoadedEvent += OnMyPicLoaded3;
							}
						}

						friendWidget.userBackground.spriteName = "Graphic_SmallRowBanner_Selected";
					}

					friendWidget.gameObject.SetActive(true);
					friendWidget.userRank.text = sortIndex + ".";
				}
			}	
			else
			{
				// Without Facebook login, the "Me" row is found by comparing with the id from
				// GetMyFriendData.
				var friendData = appDataModel.GetFriendDataByFBId(data.fbId);

				friendWidget.gameObject.name = "Friend_Container";
				friendWidget.userName.text = (friendData != null) ? (friendData.name.Split(' ')[0]) : "Minion";

				if ( appDataModel.GetMyFriendData() != null && data.fbId == appDataModel.GetMyFriendData().id )
					friendWidget.userName.text = "Me";

				friendWidget.userScore.text = data.score.ToString();
            friendWidget.gameObject.SetActive(true);
            if (data.fbId == "Dalvizo") {
                friendWidget.userName.text = data.fbId;
                friendWidget.userImage.SetImage(dalvizoUserTexture);
            } else if (data.fbId == "Chloe") {
                friendWidget.userName.text = data.fbId;
                friendWidget.userImage.SetImage(chloeUserTexture);
            } else if (data.fbId == "Hades") {
                friendWidget.userName.text = data.fbId;
                friendWidget.userImage.SetImage(hadesUserTexture);
            } else {
                 // An empty id or the user's own id gets the selected banner, and other rows the
                 // plain one.
                 if(string.IsNullOrEmpty(data.fbId) || (appDataModel.GetMyFriendData() != null && data.fbId == appDataModel.GetMyFriendData().id))
				{
					friendWidget.userBackground.spriteName = "Graphic_SmallRowBanner_Selected";
				}
				else
				{
					friendWidget.userBackground.spriteName = "Graphic_SmallRowBanner";
				}
            }
				friendWidget.userRank.text = sortIndex + ".";
			}

			sortIndex--;

			gridController.Reposition();

			if(sortIndex == 0)
				break;
		}

		// The grid is enabled only after all rows are placed.
		gridController.enabled = true;

		if ( onGetLeaderboardFinished != null )
			onGetLeaderboardFinished.Invoke();

		yield break;
	}

	void OnMyPicLoaded1(Texture2D result)
	{
		// The handler unsubscribes itself, so it updates the first row once, with the first
		// picture delivered.
		appDataModel.OnFBPictureLoadedEvent -= OnMyPicLoaded1;	
		gridController.transform.GetChild(0).GetComponent<UIFriendLeaderboardWidget>().userImage.fbFriendImage.mainTexture = result;
	}

	void OnMyPicLoaded2(Texture2D result)
	{
		appDataModel.OnFBPictureLoadedEvent -= OnMyPicLoaded2;	
		gridController.transform.GetChild(1).GetComponent<UIFriendLeaderboardWidget>().userImage.fbFriendImage.mainTexture = result;
	}

	void OnMyPicLoaded3(Texture2D result)
	{
		appDataModel.OnFBPictureLoadedEvent -= OnMyPicLoaded3;	
		gridController.transform.GetChild(2).GetComponent<UIFriendLeaderboardWidget>().userImage.fbFriendImage.mainTexture = result;
	}

	int SortByScores( ScoreData a, ScoreData b )
	{
		// Comparing b to a gives descending order by score.
		return b.score.CompareTo(a.score);
	}

	private ScoreData UserDalvizoLevelData( Dalvizo.MazeInfo maze )
    {
		// Dalvizo, Chloe and Hades take the thresholds at indexes 2, 1 and 0, so starThresholds
		// needs at least three entries.
		int value = maze.starThresholds[2];
		return new ScoreData("Dalvizo", value);
	}

    private ScoreData UserChloeLevelData( Dalvizo.MazeInfo maze ) {
		int value = maze.starThresholds[1];
		return new ScoreData("Chloe", value);
	}

    private ScoreData UserHadesLevelData( Dalvizo.MazeInfo maze ) {
		int value = maze.starThresholds[0];
		return new ScoreData("Hades", value);
	}

	private ScoreData UserMyLevelData( Dalvizo.MazeInfo maze )
	{
		// Reads the saved score under the maze's save key plus "_SCORE", and defaults to 0.
		int value = PlayerPrefs.GetInt( maze.GetSaveKeyName() + "_SCORE", 0 );

		
		return new ScoreData("Me", value);
	}

	private Dalvizo.MazeInfo GetMazeInfoWithLevelId(int id)
	{
		Dalvizo.MazeInfo info = Dalvizo.GameState.GetMazeInfo(id);
		if(info == null)
		{
			// Only logs the error. The null result is still returned to the caller.
			Debug.LogError("Invalid Level Identifier.");
		}

		return info;
	}
}
