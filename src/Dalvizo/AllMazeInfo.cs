namespace Dalvizo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using UnityEngine;

    /// <summary>
    /// A scriptable object used for keeping track of the information
    /// for all mazes and a method for accessing combinedMazeInfos
    /// as a whole group
    /// </summary>
    [Serializable]
    public class AllMazeInfo : ScriptableObject
    {
        /// <summary>
        /// the dictionary holding instances of the objects containing
        /// all maze information for released mazes
        /// </summary>
        public DictionaryOfIntAndMazeInfo mazeInfos = new DictionaryOfIntAndMazeInfo();

        /// <summary>
        /// the dictionary holding instances of the objects containing
        /// all maze information for unreleased mazes.
        /// </summary>
        public DictionaryOfIntAndMazeInfo unreleasedMazeInfos = new DictionaryOfIntAndMazeInfo();

        /// <summary>
        /// boolean for managing whether or not the instance should reload
        /// the dictionary of combined maze info
        /// </summary>
        public bool editorReload;

        /// <summary>
        /// boolean for managing whether or not the instance should clear
        /// and reload the dictionary of combined maze info
        /// </summary>
        public bool editorClear;

        /// <summary>
        /// a copy of the dictionary of released maze information
        /// </summary>
        public Dictionary<int, MazeInfo> combinedMazeInfos
        {
            get
            {
                // Builds a fresh dictionary on each access, so changes to the returned copy never
                // reach mazeInfos, and unreleased mazes are not included.
                return this.mazeInfos.ToDictionary(x => x.Key, x => x.Value);
            }
        }

        /// <summary>
        /// Gets the mazeInfo from the mazeInfos dictionary
        /// </summary>
        /// <param name="levelID">The appropriate level ID to call forth</param>
        /// <returns>An instance of MazeInfo using the levelID as the designated key, or null</returns>
        public MazeInfo GetMazeInfo(int levelID)
        {
            // Only released mazes are searched; an unreleased levelID returns null.
            if (this.mazeInfos.ContainsKey(levelID))
            {
                return this.mazeInfos[levelID];
            }

            return null;
        }

        /// <summary>
        /// Sets a mazeInfo parameter in either the mazeInfos dictionary or the unreleasedMazeInfos
        /// dictionary, depending on whether the specified maze is unreleased
        /// </summary>
        /// <param name="mazeInfo">The instance of MazeInfo to set, must have a valid levelID</param>
        /// <param name="editorUpdate">Not used</param>
        /// <param name="forceUnreleased">Stores the maze in the unreleased dictionary regardless of its levelID</param>
        public void SetMazeInfo(MazeInfo mazeInfo, bool editorUpdate = false, bool forceUnreleased = false)
        {
            // Negative level IDs are ignored without any message.
            if (mazeInfo.levelId < 0)
            {
                return;
            }

            // IDs above HIGHEST_LEVEL_ID always go to the unreleased dictionary, and
            // forceUnreleased sends any non-negative ID there too.
            if (mazeInfo.levelId > ApplicationModel.HIGHEST_LEVEL_ID || forceUnreleased)
            {
                // A maze already stored under this ID is replaced, so each ID holds at most one
                // MazeInfo per dictionary.
                if (this.unreleasedMazeInfos.ContainsKey(mazeInfo.levelId))
                {
                    this.unreleasedMazeInfos[mazeInfo.levelId] = mazeInfo;
                }
                else
                {
                    this.unreleasedMazeInfos.Add(mazeInfo.levelId, mazeInfo);
                }
            }
            else if (this.mazeInfos.ContainsKey(mazeInfo.levelId))
            {
                this.mazeInfos[mazeInfo.levelId] = mazeInfo;
            }
            else
            {
                this.mazeInfos.Add(mazeInfo.levelId, mazeInfo);
            }
        }
    }
}
