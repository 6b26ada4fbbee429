/*
 * Keeps the player's per-level scores in step with a remote DynamoDB table and pulls friends'
 * level data. The injected application model acts as the local store, and GameState.Instance
 * supplies credentials, batch operations and the DynamoDB context. A better score is saved locally
 * first, and UploadMyDiscrepancies is set to run when GameState raises OnReadyForFacebookUpload.
 * That upload sends all local level data in one batch write. Rows are keyed by the Facebook user
 * id plus a batch number, and single rows can be created, read or updated through the context's
 * async load and save calls. The syncingMyData flag keeps only one upload running at a time.
 */
using System;
using System.Collections.Generic;
using Amazon.DynamoDBv2;
using UnityEngine;
using Zenject;
using Amazon.DynamoDBv2.DataModel;
using Dalvizo;
using Amazon.Runtime;

namespace Minotia.Services
{
    /// <summary>
    /// This class is responsible for saving and loading player level data.
    /// </summary>
    public class PlayerLevelDataService {

        [Inject]
        ApplicationModel appDataModel;

        [Inject]
        WebDataService webDataService;

        [Inject]
        DalvizoFacebookService facebookService;

        private string PLAYER_LEVEL_DATA_ENDPOINT = "PlayerLevelData";
        private int RETRY_MILLISECONDS_INTERVAL = 50;
        private int MAXIMUM_RETRIES = 7;

        private List<int> syncingBatches = new List<int>();
        private bool syncingMyData = false;

        public PlayerLevelDataService() {
        }

        public void GetAllFriendLevelData()
        {
            Debug.Log("GetAllFriendLevelData");

            // Detaching itself first means a subscription to OnFriendsLoadedEvent fires this
            // method only once.
            appDataModel.OnFriendsLoadedEvent -= GetAllFriendLevelData;

            // Without a Facebook session holding graph.facebook.com credentials it returns with no
            // callback, so OnFriendsProgressLoaded is not raised on this path.
            if(!appDataModel.IfFB() || !GameState.Instance.credentials.ContainsProvider("graph.facebook.com")) {
                return;
            }

            GameState.Instance.PerformBatchGetFriendsOperation(
                appDataModel.GetFacebookFriendData().friendIds, OnPerformBatchGetFriendsOperation, this);
        }

        public void SetFriends(List<PlayerLevelDataVO> data)
        {
            Debug.Log("SetFriends");
            appDataModel.SetFriendsLevelData(data);
        }

        public void OnPerformBatchGetFriendsOperation(bool isFaulted, List<PlayerLevelDataVO> data)
        {
            Debug.Log("OnPerformBatchGetFriendsOperation");

            OnGetAllFriendsProgressComplete(isFaulted);
        }

        private void OnGetAllFriendsProgressComplete(bool isFaulted)
        {
            Debug.Log("OnGetAllFriendsProgressComplete");
            if (isFaulted) {
                Debug.LogError("OnGetAllFriendsProgressComplete Results Faulted");
            }

            // Runs whether or not the batch faulted, so on this path the model hears that friend
            // loading ended.
            appDataModel.OnFriendsProgressLoaded();
        }
         
        public void UpdatePlayerLevelDataScoreWithId(string iD, int levelId, int score) {
            appDataModel.CheckNeedNewBatchData(levelId);

            // Did Score increase?
            PlayerLevelData playerLevelDataVO = appDataModel.GetMyPlayerLevelDataByLevel(levelId);

            bool scoreNeedsUpdating = false;

            // With no local record for the level, nothing is saved or uploaded.
            if (playerLevelDataVO != null)
            {
                // A negative stored score forces a save. Otherwise the new score must be higher:
                // with 120 stored, a new score of 150 saves 150, while a new score of 100 changes
                // nothing.
                if(playerLevelDataVO.GetScoreForLevel(levelId) < 0)
                {
                    scoreNeedsUpdating = true;
                }
                else{
                    int currentScore = playerLevelDataVO.GetScoreForLevel(levelId);

                    if (currentScore < score)
                    {
                        scoreNeedsUpdating = true;
                        playerLevelDataVO.SetScoreForLevel(levelId, score);
                    }
                }
            }

            if (scoreNeedsUpdating)
            {
                // Set the score with the new level.
                GameState.Instance.OnReadyForFacebookUpload -= UploadMyDiscrepancies;
                // Removing before adding keeps exactly one UploadMyDiscrepancies handler, however
                // many scores improve before the upload event fires.
                GameState.Instance.OnReadyForFacebookUpload += UploadMyDiscrepancies;

                appDataModel.SaveMyPlayerLevelData(levelId, score);
            }
        }

        public void UploadMyDiscrepancies()
        {
            // Skipped uploads report isFaulted true, so OnMyProgressLoaded is still raised.
            if (!appDataModel.IfFB() || syncingMyData || !GameState.Instance.credentials.ContainsProvider("graph.facebook.com")) {
                OnSyncAllMyProgressComplete(true);
                return;
            }

            // Cleared in OnSyncAllMyProgressComplete; until then, further calls take the
            // early-return path.
            syncingMyData = true;

            // Populate data incase we are in constructive mode.
            if (appDataModel.GetMyLevelData().allData.Count == 0)
            {
                // Loads the saved local data when the in-memory set is empty, so the batch write
                // has the stored levels to send.
                appDataModel.LoadMyPlayerLevelData();
            }

            // Update with latest FBID. 
            appDataModel.UpdateFBIDOnData(facebookService.UserId);

            Debug.Log("UploadMyDiscrepancies:\n" + appDataModel.GetMyLevelData().ToString());

            // Writes the whole local data set, not just the changed level, and reports back
            // through OnSyncAllMyProgressComplete.
            GameState.Instance.PerformBatchWriteProgressOpertation(
                appDataModel.GetMyLevelData(), OnSyncAllMyProgressComplete, this);
        }

        private void OnSyncAllMyProgressComplete(bool isFaulted)
        {
            syncingMyData = false;

            if(isFaulted) {
                Debug.LogWarning("OnSyncAllMyProgressComplete Results Faulted");
            }

            appDataModel.OnMyProgressLoaded();
        }

        public void PerformCreateOperation(int batch, string data, System.Action<AmazonDynamoDBResult> userCallback = null) {
            // The row's key is the current user id plus the batch number, the same pair that
            // RetrieveMyData and PerformUpdateOperation load by.
            PlayerLevelData user = new PlayerLevelData() {
                fbId = facebookService.UserId,
                batchId = batch,
                encodedData = data
            };

            GameState.Instance.context.SaveAsync(user, (result) =>
            {
                if (result.Exception == null) {
                    Debug.Log("PlayerLevelData saved.");
                } else {
                    Debug.LogWarning("PlayerLevelData save failed: " + result.Exception.Message);
                }

                // The callback receives the save result on both success and failure, so callers
                // check its Exception.
                if (userCallback != null) {
                    userCallback(result);
                }
            });
        }

        public void RetrieveMyData(int batch, System.Action<PlayerLevelData> userCallback = null) {
            GameState.Instance.context.LoadAsync<PlayerLevelData>(facebookService.UserId, batch, (result) =>
            {
                // A failed load and a missing row both hand the callback null, so callers cannot
                // tell them apart from the argument.
                if (result.Exception != null)
                {
                    Debug.LogError("Retrieve Data error: " + result.Exception.Message);
                    if (userCallback != null) {
                        userCallback(null);
                    }
                    return;
                }

                // A missing row may leave this null, and then the callback receives null.
                var user = result.Result;
                if (user == null)
                {
                    Debug.LogWarning("Retrieve Data: no row for batch " + batch);
                    if (userCallback != null) {
                        userCallback(null);
                    }
                    return;
                }

                Debug.Log("Retrieved Data: \nfbID=" + user.fbId + "\nbatchId=" + user.batchId + "\nencodedData=" + user.encodedData);

                if (userCallback != null) {
                    userCallback(user);
                }
            });
        }

        public void PerformUpdateOperation(int batch, string data, System.Action<AmazonDynamoDBResult> userCallback = null) {
            GameState.Instance.context.LoadAsync<PlayerLevelData>(facebookService.UserId, batch, (result) =>
            {
                // If the load fails, nothing is saved and the callback receives the failed result.
                if (result.Exception == null)
                {
                    var user = result.Result;
                    if (user == null)
                    {
                        // With no existing row the update becomes a create, and the callback gets
                        // the create's save result instead.
                        PerformCreateOperation(batch, data, userCallback);
                        return;
                    }
                    // Only encodedData changes; the loaded keys are kept, so the save overwrites
                    // the same row.
                    user.encodedData = data;

                    GameState.Instance.context.SaveAsync(user, (res) =>
                    {
                        if (res.Exception == null) {
                            Debug.Log("Data updated.");
                        } else {
                            Debug.LogError("Data update failed: " + res.Exception.Message);
                        }

                        if (userCallback != null) {
                            userCallback(res);
                        }
                    });
                }
                else
                {
                    Debug.LogError("Data load for update failed: " + result.Exception.Message);
                    if (userCallback != null) {
                        userCallback(result);
                    }
                }
            });
        }
    }
}
