/*
 * Holds a serializable summary of a MazeData asset. The constructor copies its scalar settings,
 * counts the non-null entries in each location list, and flattens the first three maze items into
 * parallel name and ID arrays. Neighbouring mazes are stored as level ids and resolved lazily,
 * during play, through GameState's combinedMazeInfos. Player progress (unlock, completion, score,
 * time, stars) lives in PlayerPrefs under keys built from GetSaveKeyName. The full MazeData can be
 * reloaded from Resources under "Mazes/" either at once or through a coroutine hosted on
 * GameState.Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Dalvizo {
  [Serializable]
  public class MazeInfo {

    private const int SCORE_TIME_CAPSULE = 1250;
    private const int SCORE_THUNDERBOLT = 20000;
    private const int SCORE_HADES_COIN = 2500;

    public string name;

    public int levelId = -1;

    public string descriptiveName = "Maze";

    public int tileCount;

    public int keyCount;

    public int bossCount;

    public int numArtifactLocations;

    public int numThunderboltLocations;

    public int numBossLocations;

    public int numChestLocations;

    public int numStones;

    public int numGates;

    public int numTimeCapsules;

    public int numHadesCoins;

    public MazeData.LevelGoal levelGoal;

    public string[] itemsForMazeName;

    public string[] itemsForMazeUnibillID;

    /// <summary>
    /// The essential star thresholds.
    /// Star 1 == [0], 2 == [1], 3 == [2]
    /// </summary>
    public int[] starThresholds;

    private MazeInfo _previousMaze;

    public float targetTime = 120f;

    public int chestCount = 1;

    public int pickupCount = 1;

    /// <summary>
    /// These score values are public static and mutable, so one change affects every maze's
    /// calculated scores.
    /// </summary>
    public static int SCORE_KEY = 10000;

    public static int SCORE_ARTIFACT = 25000;

    public static int SCORE_FINISH = 15000;

    public static int SCORE_TIMESEC = 1000;

    public int scoreTotal = 10000;

    /// <summary>
    /// -1 means there is no neighbour; the previousMaze and nextMaze getters skip the lookup for
    /// it.
    /// </summary>
    public int previousMazeID = -1;

    public int nextMazeID = -1;

    /// <summary>
    /// Resolved and cached on first read, but only while Application.isPlaying; outside play mode
    /// only a value given to the setter is returned. During play, if combinedMazeInfos no longer
    /// holds previousMazeID, the cache is cleared and null is returned. A value set directly is
    /// therefore dropped when its id is -1 or missing.
    /// </summary>
    public MazeInfo previousMaze {
      get {
        if ( _previousMaze == null ) {
          if ( Application.isPlaying ) {
            if ( ( previousMazeID != -1 ) && ( GameState.Instance.allMazeInfo.combinedMazeInfos.ContainsKey( previousMazeID ) ) ) {
              _previousMaze = GameState.Instance.allMazeInfo.combinedMazeInfos[previousMazeID];
            }
          }
        }
        if ( _previousMaze != null ) {
          if ( Application.isPlaying ) {
            // Protect against assigning entries after loading a new maze data set.
            if ( !GameState.Instance.allMazeInfo.combinedMazeInfos.ContainsKey( previousMazeID ) ) {
              _previousMaze = null;
            }
          }
        }
        return _previousMaze;
      }
      set {
        _previousMaze = value;
      }
    }

    private MazeInfo _nextMaze;

    /// <summary>
    /// Works like previousMaze, keyed by nextMazeID against the same combinedMazeInfos dictionary.
    /// </summary>
    public MazeInfo nextMaze {
      get {
        if ( _nextMaze == null ) {
          if ( Application.isPlaying ) {
            if ( ( nextMazeID != -1 ) && ( GameState.Instance.allMazeInfo.combinedMazeInfos.ContainsKey( nextMazeID ) ) ) {
              _nextMaze = GameState.Instance.allMazeInfo.combinedMazeInfos[nextMazeID];
            }
          }
        }
        if ( _nextMaze != null ) {
          if ( Application.isPlaying ) {
            // Protect against assigning entries after loading a new maze data set.
            if ( !GameState.Instance.allMazeInfo.combinedMazeInfos.ContainsKey( nextMazeID ) ) {
              _nextMaze = null;
            }
          }
        }
        return _nextMaze;
      }
      set {
        _nextMaze = value;
      }
    }

    public bool startsGameUnlocked;

    /// <summary>
    /// itemsForMaze must have at least three slots, or indexing throws. Every location list must be
    /// non-null, because FindAll is called on each. starThresholds shares the asset's array rather
    /// than copying it.
    /// </summary>
    public MazeInfo( MazeData data ) {
      name = data.name;
      levelId = data.levelId;
      descriptiveName = data.descriptiveName;
      tileCount = data.tileCount;
      keyCount = data.keyCount;
      bossCount = data.bossCount;
      // Null slots in the lists are left out, so a list holding [a, null, b] gives a count of 2.
      numArtifactLocations = data.artifactLocations.FindAll( delegate( ArtifactLocation n ) { return n != null; } ).Count;
      numThunderboltLocations = data.thunderboltLocations.FindAll( delegate( ThunderboltLocation n ) { return n != null; } ).Count;
      numBossLocations = data.bossLocations.FindAll( delegate( BossLocation n ) { return n != null; } ).Count;
      numChestLocations = data.chestLocations.FindAll( delegate( ChestLocation n ) { return n != null; } ).Count;
      numStones = data.stones.FindAll( delegate( ResonanceStone n ) { return n != null; } ).Count;
      numGates = data.gates.FindAll( delegate( Gate n ) { return n != null; } ).Count;
      numTimeCapsules = data.timeCapsules.FindAll( delegate( TimeCapsule n ) { return n != null; } ).Count;
      numHadesCoins = data.hadesCoins.FindAll( delegate( HadesCoin n ) { return n != null; } ).Count;
      levelGoal = data.levelGoal;
      targetTime = data.targetTime;
      chestCount = data.chestCount;
      pickupCount = data.pickupCount;
      itemsForMazeName = new string[] {
        data.itemsForMaze[0] == null ? null : data.itemsForMaze[0].descriptiveName,
        data.itemsForMaze[1] == null ? null : data.itemsForMaze[1].descriptiveName,
        data.itemsForMaze[2] == null ? null : data.itemsForMaze[2].descriptiveName
      };
      itemsForMazeUnibillID = new string[] {
        data.itemsForMaze[0] == null ? null : data.itemsForMaze[0].uniBillId,
        data.itemsForMaze[1] == null ? null : data.itemsForMaze[1].uniBillId,
        data.itemsForMaze[2] == null ? null : data.itemsForMaze[2].uniBillId
      };
      starThresholds = data.starThresholds;
      scoreTotal = data.scoreTotal;
      // A missing neighbour becomes -1, the value the lazy getters treat as no neighbour.
      previousMazeID = data.previousMaze == null ? -1 : data.previousMaze.levelId;
      nextMazeID = data.nextMaze == null ? -1 : data.nextMaze.levelId;
      startsGameUnlocked = data.startsGameUnlocked;
    }

    #region Serialisation Information
    /// <summary>
    /// Loads synchronously. It returns null when no asset exists at that path or the asset is not a
    /// MazeData.
    /// </summary>
    public MazeData GetMazeData() {
      MazeData data = Resources.Load( "Mazes/" + name, typeof( MazeData ) ) as MazeData;
      return data;
    }

    public void GetMazeDataAsync( System.Action<MazeData> onCompletion = null ) {
      LoadMazeData( onCompletion );
    }

    /// <summary>
    /// True while an AsyncLoad coroutine started by this instance is running, so a new request can
    /// stop it first.
    /// </summary>
    private bool storingMaze = false;

    private IEnumerator mazeLoadCoroutine;

    /// <summary>
    /// A load that is stopped never calls its callback, so only the latest caller hears back. The
    /// coroutine runs on GameState.Instance, so it lives only as long as that object.
    /// </summary>
    private void LoadMazeData( System.Action<MazeData> onCompletion = null ) {
      // Stops the loading if already in progress.
      if ( storingMaze == true ) {
        GameState.Instance.StopCoroutine( mazeLoadCoroutine );
        storingMaze = false;
      }

      mazeLoadCoroutine = AsyncLoad( name, onCompletion );
      GameState.Instance.StartCoroutine( mazeLoadCoroutine );
    }

    /// <summary>
    /// storingMaze is cleared before each callback, so a callback that starts another load does not
    /// stop a coroutine that is already ending.
    /// </summary>
    private IEnumerator AsyncLoad( string mazeName, System.Action<MazeData> onCompletion = null ) {
      storingMaze = true;

      ResourceRequest request = Resources.LoadAsync( "Mazes/" + mazeName, typeof( MazeData ) );

      // Wait for completion...
      yield return request;

      // Something has gone wrong.
      if ( request == null || request.asset == null ) {
        // On failure the callback gets null, so every onCompletion must handle a null MazeData.
        storingMaze = false;
        if ( onCompletion != null ) {
          onCompletion( null );
        }
        yield break;
      }

      storingMaze = false;
      if ( onCompletion != null ) {
        onCompletion( request.asset as MazeData );
      }

    }
    #endregion

    /// <summary>
    /// For example, a maze named "Dark Hall" gives "DARK_HALL", which all the PlayerPrefs keys
    /// below use as their prefix.
    /// </summary>
    public string GetSaveKeyName() {
      return this.name.ToUpper().Replace( " ", "_" );
    }

    /// <summary>
    /// The two keys goals share one text, as do the two portal goals; goal values not listed here
    /// fall back to "UNDEFINED".
    /// </summary>
    public string GetGoalDescription() {
      switch ( this.levelGoal ) {
        case MazeData.LevelGoal.FindAllKeys:
          return "COLLECT THE KEYS";
        case MazeData.LevelGoal.FindTeleportingArtefact:
          return "COLLECT MOVING KEY";
        case MazeData.LevelGoal.FindExitInTime:
          return "FIND THE PORTAL";
        case MazeData.LevelGoal.FindAllKeysWithTimeCapsules:
          return "COLLECT THE KEYS";
        case MazeData.LevelGoal.FindExitInTimeWithTimeCapsules:
          return "FIND THE PORTAL";
        case MazeData.LevelGoal.DefeatTheBoss:
          return "BEAT THE ENEMY";
        default:
          return "UNDEFINED";
      }
    }

    public string GetGoalLongDescription() {
      switch ( this.levelGoal ) {
        case MazeData.LevelGoal.FindAllKeys:
          return "[EE9739]FIND[-] AND [EE9739]COLLECT[-] ALL OF THE [EE9739]KEYS[-] AND REACH THE EXIT [EE9739]PORTAL[-] BEFORE THE TIME RUNS OUT.";
        case MazeData.LevelGoal.FindTeleportingArtefact:
          return "[EE9739]FIND[-] AND [EE9739]COLLECT[-] THE [EE9739]TELEPORTING KEY[-] AND REACH THE EXIT [EE9739]PORTAL[-] BEFORE THE TIME RUNS OUT.";
        case MazeData.LevelGoal.FindExitInTime:
          return "[EE9739]FIND[-] THE EXIT [EE9739]PORTAL[-] BEFORE THE TIME RUNS OUT.";
        case MazeData.LevelGoal.FindAllKeysWithTimeCapsules:
          return "[EE9739]FIND[-] AND [EE9739]COLLECT[-] ALL OF THE [EE9739]KEYS[-] AND REACH THE EXIT [EE9739]PORTAL[-] BEFORE THE TIME RUNS OUT.";
        case MazeData.LevelGoal.FindExitInTimeWithTimeCapsules:
          return "[EE9739]FIND[-] THE EXIT [EE9739]PORTAL[-] BEFORE THE TIME RUNS OUT.";
        case MazeData.LevelGoal.DefeatTheBoss:
          return "[EE9739]FIND[-] AND [EE9739]COLLECT[-] ALL [EE9739]HADES TOKENS[-] TO PAY THE TOLL AND CROSS TO THE PORTAL [EE9739]BEFORE THE ENEMY GETS YOU[-]! [EE9739]FIGHT ENEMIES OFF[-] WITH THE HELP OF [EE9739]ZEUS' THUNDERBOLTS[-].";
        default:
          return "UNDEFINED";
      }
    }

    public string GetVictoryBlurb() {
      switch ( this.levelGoal ) {
        case MazeData.LevelGoal.FindAllKeys:
          return "[EE9739]COMPLETED![-]\n" + "Keys tend to find themselves anyway...";
        case MazeData.LevelGoal.FindTeleportingArtefact:
          return "GOOD JOB GRABBING THAT AGILE ARTEFACT AND GETTING TO THE PORTAL BEFORE THE TIME RAN OUT.";
        case MazeData.LevelGoal.FindExitInTime:
          return "[EE9739]COMPLETED![-]\n" + "Good job not kicking the bucket...";
        case MazeData.LevelGoal.FindAllKeysWithTimeCapsules:
          return "[EE9739]COMPLETED![-]\n" + "Keys tend to find themselves anyway...";
        case MazeData.LevelGoal.FindExitInTimeWithTimeCapsules:
          return "[EE9739]COMPLETED![-]\n" + "Good job not kicking the bucket...";
        case MazeData.LevelGoal.DefeatTheBoss:
          return "[EE9739]COMPLETED![-]\n" + "You were almost breakfast...";
        default:
          return "UNDEFINED";
      }
    }

    /// <summary>
    /// This has a side effect: when there is no previous maze or it is completed, the unlocked flag
    /// is written to PlayerPrefs. It is only ever set to true here, so the flag stays set even if
    /// the previous maze's completion is later cleared. Mazes that start unlocked return early
    /// without writing anything.
    /// </summary>
    public bool HasBeenUnlocked() {
      if ( startsGameUnlocked ) {
        return true;
      }

      // Unlock this maze once the previous one has been completed.
      if ( previousMaze == null || previousMaze.HasBeenCompleted() ) {
        SetUnlockState( true );
      }
      return PlayerPrefs.GetInt( GetSaveKeyName() + "_UNLOCKED", 0 ) == 1;
    }

    public bool HasBeenCompleted() {
      return PlayerPrefs.GetInt( GetSaveKeyName() + "_COMPLETED", 0 ) == 1;
    }

    public void SetUnlockState( bool abState ) {
      PlayerPrefs.SetInt( GetSaveKeyName() + "_UNLOCKED", abState ? 1 : 0 );
      PlayerPrefs.Save();
    }

    /// <summary>
    /// Values that were never saved are read as zero.
    /// </summary>
    public MazeDetailsVO GetMazeDetailsVO() {
      return new MazeDetailsVO(
        this,
        PlayerPrefs.GetFloat( GetSaveKeyName() + "_TIME_TAKEN", 0f ),
        PlayerPrefs.GetInt( GetSaveKeyName() + "_SCORE", 0 ),
        PlayerPrefs.GetInt( GetSaveKeyName() + "_STAR_RATING", 0 ),
        true
      );
    }

    /// <summary>
    /// i must be 0, 1 or 2 for one, two or three stars, or indexing throws.
    /// </summary>
    public int GetGoalForStarCount( int i ) {
      return this.starThresholds[i];
    }

    /// <summary>
    /// Thresholds must rise from index 0 to 2. A score equal to a threshold earns that star; with
    /// [20000, 30000, 40000], a score of 30000 gives 2.
    /// </summary>
    public int GetStarsForScore( int score ) {
      if ( score >= this.starThresholds[2] ) {
        return 3;
      }
      else if ( score >= this.starThresholds[1] ) {
        return 2;
      }
      else if ( score >= this.starThresholds[0] ) {
        return 1;
      }
      else {
        return 0;
      }
    }

    /// <summary>
    /// Returns the next threshold above the saved score, or the score itself when it is below star
    /// one or above star three. With thresholds [20000, 30000, 40000], a score of 25000 returns
    /// 30000, 30000 also returns 30000 because the test is strict, 10000 returns 10000 and 45000
    /// returns 45000. With no saved score, the lowest calculated score is used.
    /// </summary>
    public int GetCalculatedTargetScore() {
      int score = PlayerPrefs.GetInt( GetSaveKeyName() + "_SCORE", GetCalculatedLowestScore() );
      if ( score > GetGoalForStarCount( 0 ) ) {
        if ( score > GetGoalForStarCount( 1 ) ) {
          if ( score > GetGoalForStarCount( 2 ) ) {
            return score;
          }
          else {
            return GetGoalForStarCount( 2 );
          }
        }
        else {
          return GetGoalForStarCount( 1 );
        }
      }
      else {
        return score;
      }
    }

    /// <summary>
    /// The goal bonus plus the finish bonus. Three keys give 3 × 10000 + 15000 = 45000, four Hades
    /// coins give 10000 + 15000 = 25000, and a portal-only goal gives only 15000.
    /// </summary>
    public int GetCalculatedLowestScore() {
      int calculatedScore = 0;
      if ( this.levelGoal == MazeData.LevelGoal.FindAllKeys || this.levelGoal == MazeData.LevelGoal.FindAllKeysWithTimeCapsules ) {
        calculatedScore += SCORE_KEY * this.keyCount;
      }
      else if ( this.levelGoal == MazeData.LevelGoal.FindTeleportingArtefact ) {
        calculatedScore += SCORE_ARTIFACT;
      }
      else if ( this.levelGoal == MazeData.LevelGoal.DefeatTheBoss ) {
        calculatedScore += SCORE_HADES_COIN * this.numHadesCoins;
      }
      calculatedScore += SCORE_FINISH;
      return calculatedScore;
    }

    /// <summary>
    /// Adds the time bonus for the full target time. A 120-second target adds 120 × 1000 = 120000,
    /// giving 165000 for a three-key maze.
    /// </summary>
    public int GetCalculatedHighestScore() {
      int calculatedScore = this.GetCalculatedLowestScore();
      calculatedScore += Mathf.FloorToInt( this.targetTime * SCORE_TIMESEC );
      return calculatedScore;
    }

  }
}
