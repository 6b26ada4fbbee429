/*
 * Declares the contract of the maze gameplay controller. It raises events for maze load, start and
 * restart, for collecting coins, keys, artefacts, time capsules, thunderbolts and Hades coins, and
 * for portal entry, bonuses and each kind of game over, with several events carrying an int or a
 * float. Its methods expose maze data, the player, follower, gates, stones, bosses and pathfinding
 * nodes. They also track attempts, time, score and star rating, and let callers use up to three
 * brought items and show alert boxes.
 */
using System.Collections.Generic;
using UnityEngine;
using Minotia;
using Minotia.Controller;

namespace Dalvizo
{
    public interface IMazeController
    {
        event BasicDelegate OnMazeDataLoadedEvent;
        event BasicDelegate OnGameOverWinEvent;
        /// <summary>
        /// Portal entry passes a float and the bonus, key and Hades coin events pass an int, while
        /// the other events carry no data.
        /// </summary>
        event FloatDelegate OnEnteredPortalEvent;
        event IntDelegate OnBonusShownEvent;
        event BasicDelegate OnGameOverOutOfLivesEvent;
        event BasicDelegate OnGameOverOutOfTimeEvent;
        event IntDelegate OnCollectKeyEvent;
        event BasicDelegate OnCoinCollectedEvent;
        event BasicDelegate OnArtefactCollectedEvent;
        event BasicDelegate OnGameQuitEvent;
		event BasicDelegate OnArtefactObjectPositionChangedEvent;
		event BasicDelegate OnArtefactCameraPositionChangedEvent;
		event BasicDelegate OnTimeCapsuleCollectedEvent;
		event BasicDelegate OnThunderboltCollectedEvent;
		event IntDelegate OnHadesCoinCollectedEvent;
		event BasicDelegate OnMazeStartEvent;
		event BasicDelegate OnMazeRestartEvent;

        MazeData GetMazeData();
        MazeInfo GetMazeInfo();
        float GetPlayerTileTriggerDistance();
        float GetObjectSpawnDistance();
        float GetObjectDespawnDistance();
        void SetChloeCoinMultiplier(int num);
        int GetChloeCoinMultiplier();
        void SetGlobalTriggerDistanceModifier(float mod);
        void SetCameraOrthographicSizeModifier(float mod);
        float GetCameraOrthographicSizeModifier();

		ArtifactLocation GetRandomArtefact ();
		float GetActualTimeTaken();
		int GetAttempt();
		int GetAdAttempt();
		void ArtefactUpdate ();
		void GotAllArtefacts ();
		ResonanceStone FindStoneMatchingID(int id);
		/// <summary>
		/// CalculatePath takes only a start point and returns nothing, whereas ReturnPath gives
		/// back a list of points for a start and an end.
		/// </summary>
		void CalculatePath(Vector3 start);
		List<Vector3> ReturnPath(Vector3 start, Vector3 end);
		bool TimedOut ();
		int GetArtefactsCount();
        int GetKeyCount();
		void SetArtefactsCount (int count);
		List<PathfindingNode> GetPathfindingNodes();
		PathfindingNode GetPathfindingNodeWithIndex (int i);
		Player GetPlayer();
		Follower GetFollower();
		List<Gate> GetGates();
		List<ResonanceStone> GetStones();
		Transform GetEndZone();
		void ForceLoss();
		Transform GetStartZone();
        void CollectKey();
        void CollectHadesCoin();
        void CollectThunderbolt();
        void CollectTimeCapsule();
		/// <summary>
		/// Both attempt counters increase by 1 when no amount is given.
		/// </summary>
		void IncreaseAttempt(int amount = 1);
		void IncreaseAdAttempt(int amount = 1);
		List<Boss> GetBosses();
		Boss GetNearestBoss (Vector3 pt);
        int GetHadesCoinCount();
        int GetCollectedKeyCount();
        void SetRandomCoinProbability(float f);
        void AddTime(float t);
        int GetCollectedHadesCoinCount();
        int GetCollectedCoinCount();
        float GetTargetTime();
        float GetCurrentTime();
        string GetFormattedTime(bool taken = false);
        void EndOfLevel();
        int ConvertTimeToBonusCoins(float remainingTime);
        void GrantBonusCoins();
        void AddKeyCollumn(KeyCollumn collumn);
        int GetStarThreshold(int index);
        float GetStarThresholdPercentage(int index);
        int GetStarRating();
        int GetScore();

        bool DidBringItemOne();
        bool DidBringItemTwo();
        bool DidBringItemThree();

        ItemData GetItemOne();
        ItemData GetItemTwo();
        ItemData GetItemThree();

        /// <summary>
        /// silent defaults to false for each of the three item slots.
        /// </summary>
        void UseItemOne(bool silent = false);
        void UseItemTwo(bool silent = false);
        void UseItemThree(bool silent = false);

        void BurstOutBonusCoins(Vector3 jumpLocation);
        void UseItemAthenasWay();
        void UseItemKronosBlessing();

        void CollectCoin(int amount = 1);
        void CollectArtefact();

        /// <summary>
        /// These signatures match ActionSingleChoiceRequestDelegate and
        /// ActionDoubleChoiceRequestDelegate in Minotia.View, and the double one also matches
        /// DoubleAlertDelegate, so these methods can be passed as those delegates.
        /// </summary>
        void ShowSingleAlertBox(string arg1, string arg2, System.Action arg3, string arg4);
        void ShowDoubleAlertBox(string arg1, string arg2, System.Action arg3, System.Action arg4, string arg5, string arg6);

        bool GetShowingMinimap();

        /// <summary>
        /// The two-Transform overload takes an origin and a target; the three-Transform overload
        /// adds a direction Transform between them.
        /// </summary>
        string CompassHeading(Transform origin, Transform target);
        string CompassHeading(Transform origin, Transform direction, Transform target);
        string GetPlayerToArtefactHeading();

        bool CanControlPlayer();
        bool IsInitialized();

        void BeginMazeAnimation();

        int GetMazeAttempts();

		void TriggerManualQuitEvent();

        bool IsLevelComplete();
    }
} // namespace Dalvizo
