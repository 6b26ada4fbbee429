/*
 * Declares the menu-side contract for listing maze info and details, loading all maze data and
 * starting a chosen maze.
 */
using System.Collections.Generic;
using UnityEngine;
using Minotia;

namespace Dalvizo
{
    public interface IMenuController
    {
        List<MazeInfo> GetAllMazeInfo();
        List<MazeDetailsVO> GetAllMazeDetails();
        MazeDetailsVO GetDetailsFromMazeInfo(MazeInfo m);
        void LoadAllMazeData();
        void PlayMaze(MazeData data);
    }
} // namespace Dalvizo
