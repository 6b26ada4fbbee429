using UnityEngine;

namespace Dalvizo
{
    /// <summary>
    /// Maze view data.
    /// This is set in the level manager and stores references to all the visual tiles in a maze.
    /// </summary>
    public class MazeViewData : ScriptableObject
    {
        /// <summary>
        /// Each array holds the materials for one kind of tile.
        /// </summary>
        public Material[] pathTiles;

        public Material[] cornerTiles;

        public Material[] centerTiles;

        public Material[] sideTiles;

        public Material[] deadEndTiles;

        public Material[] mazeExitTiles;

    }


}
