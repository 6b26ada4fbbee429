/*
 * Drives the maze menu by resetting game speed on start, building per-maze details from the
 * released maze table and the player's saved PlayerPrefs values, looking those details up for a
 * given MazeInfo, and starting a chosen maze. LoadAllMazeData has to run before
 * GetDetailsFromMazeInfo, which otherwise logs an error and hands back zeroed details. Lookups
 * compare by reference, which works because combinedMazeInfos copies the dictionary but keeps the
 * same MazeInfo objects.
 */
namespace Dalvizo
{
    using System.Collections.Generic;
    using System.Linq;

    using Minotia.Controller;

    using UnityEngine;

    using Zenject;

    using Debug = global::Debug;

    public class MenuController : GameManager, IInitializable, ITickable, IMenuController
    {
        private List<MazeDetailsVO> mazeDetails = new List<MazeDetailsVO>();

        [Inject]
        public SceneController sceneController;

        public void Initialize()
        {
            // Time.timeScale is global and survives scene loads, so it is set back to normal speed
            // here.
            Time.timeScale = 1;
        }

        public void Tick()
        {
        }

        public void LoadAllMazeData()
        {
            // Clearing first keeps repeated calls from adding duplicate entries.
            this.mazeDetails.Clear();
            foreach (var mazeInfo in GameState.Instance.allMazeInfo.combinedMazeInfos)
            {
                // Keys are the maze's save key name plus a suffix, and missing keys read as zero,
                // which marks the maze unplayed.
                var details = new MazeDetailsVO(
                    mazeInfo.Value,
                    PlayerPrefs.GetFloat(mazeInfo.Value.GetSaveKeyName() + "_TIME_TAKEN"),
                    PlayerPrefs.GetInt(mazeInfo.Value.GetSaveKeyName() + "_SCORE"),
                    PlayerPrefs.GetInt(mazeInfo.Value.GetSaveKeyName() + "_STAR_RATING"));
                this.mazeDetails.Add(details);
            }
        }

        public List<MazeInfo> GetAllMazeInfo()
        {
            return GameState.Instance.allMazeInfo.combinedMazeInfos.Values.ToList();
        }

        public List<MazeDetailsVO> GetAllMazeDetails()
        {
            // This is the live list, not a copy.
            return this.mazeDetails;
        }

        public MazeDetailsVO GetDetailsFromMazeInfo(MazeInfo m)
        {
            if (this.mazeDetails.Count > 0)
            {
                foreach (var details in this.mazeDetails)
                {
                    if (ReferenceEquals(m, details.GetMazeInfo()))
                    {
                        return details;
                    }
                }
            }
            else
            {
                Debug.LogError("Cannot get details from MazeData, because no details were defined.");
                return new MazeDetailsVO(m, 0, 0, 0);
            }

            Debug.LogError("Cannot get details from MazeData, as no such details exist.");
            return new MazeDetailsVO(m, 0, 0, 0);
        }

        public void PlayMaze(MazeData data)
        {
            GameState.SetLevelToLoad(data.name, data.levelId);

            this.sceneController.LogActivity(true);

            Debug.LogWarning("error in unity re async, doing normal load");
            
            sceneController.LoadSceneStandard("02 - Maze");
                
            Debug.Log("scene controller02 - Maze");
            
        }
    }
}
