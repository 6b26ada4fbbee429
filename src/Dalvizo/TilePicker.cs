/*
 * Gives each maze tile its orientation and look based on its TileType. SetTiles walks the supplied
 * tiles and, for each type, sets a local rotation of 90 degrees about x plus a quarter-turn about
 * y for orientation. It then assigns a material picked at random from the array for that tile
 * family: corner, center, path, side, dead end or island. The random generator is seeded from the
 * whole seconds of Time.time, so calls made within the same second repeat the same choices for the
 * same tile order.
 */
using UnityEngine;
using System.Collections.Generic;
using Dalvizo;
using System;

namespace Dalvizo
{
    /// <summary>
    /// Lets the component run in the editor as well as in play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class TilePicker : MonoBehaviour
    {
        /// <summary>
        /// Each array needs at least one material for every type that uses it: rnd.Next(0) returns
        /// 0, and indexing an empty array throws.
        /// </summary>
        public Material[] pathTiles;
        public Material[] cornerTiles;
        public Material[] centerTiles;
        public Material[] sideTiles;
        public Material[] deadEndTiles;
        public Material[] islandTiles;


        public List<Tile> mazePieces = new List<Tile>();

        public void SetTiles(List<Tile> _mazePieces)
        {
            mazePieces = new List<Tile>();
            // The field ends up referring to the caller's list itself, so changes the caller later
            // makes to that list show here.
            mazePieces = _mazePieces;

            // The seed is the truncated time; for example, 12.7 seconds gives seed 12.
            System.Random rnd = new System.Random((int)Time.time);

            foreach (Tile piece in this.mazePieces)
            {
                // Only the y angle varies. Corners go RightBottom 0, BottomLeft 90, LeftTop 180,
                // TopRight 270. Edges go Left 0, Top 90, Right 180, Bottom 270. Dead ends go
                // Bottom 0, Left 90, Top 180, Right 270.
                switch (piece.Type)
                {
                    case TileType.CornerBottomLeft:
                        piece.transform.localEulerAngles = new Vector3(90, 90, 0);
                        piece.GetComponent<Renderer>().material = cornerTiles[rnd.Next(cornerTiles.Length)];
                        break;

                    case TileType.CornerLeftTop:
                        piece.transform.localEulerAngles = new Vector3(90, 180, 0);
                        piece.GetComponent<Renderer>().material = cornerTiles[rnd.Next(cornerTiles.Length)];
                        break;

                    case TileType.CornerRightBottom:
                        piece.transform.localEulerAngles = new Vector3(90, 0, 0);
                        piece.GetComponent<Renderer>().material = cornerTiles[rnd.Next(cornerTiles.Length)];
                        break;

                    case TileType.CornerTopRight:
                        piece.transform.localEulerAngles = new Vector3(90, 270, 0);
                        piece.GetComponent<Renderer>().material = cornerTiles[rnd.Next(cornerTiles.Length)];
                        break;

                    // Centre tiles, like exit tiles, need no turn and keep a y angle of 0.
                    case TileType.Middle:
                        piece.transform.localEulerAngles = new Vector3(90, 0, 0);
                        piece.GetComponent<Renderer>().material = centerTiles[rnd.Next(centerTiles.Length)];
                        break;

                    // Both straight path types share one material array; a top-to-bottom tile is a
                    // left-to-right tile turned 90 degrees.
                    case TileType.PathLeftRight:
                        piece.transform.localEulerAngles = new Vector3(90, 0, 0);
                        piece.GetComponent<Renderer>().material = pathTiles[rnd.Next(pathTiles.Length)];
                        break;

                    case TileType.PathTopBottom:
                        piece.transform.localEulerAngles = new Vector3(90, 90, 0);
                        piece.GetComponent<Renderer>().material = pathTiles[rnd.Next(pathTiles.Length)];
                        break;

                    case TileType.EdgeLeft:
                        piece.transform.localEulerAngles = new Vector3(90, 0, 0);
                        piece.GetComponent<Renderer>().material = sideTiles[rnd.Next(sideTiles.Length)];
                        break;

                    case TileType.EdgeTop:
                        piece.transform.localEulerAngles = new Vector3(90, 90, 0);
                        piece.GetComponent<Renderer>().material = sideTiles[rnd.Next(sideTiles.Length)];
                        break;

                    case TileType.EdgeRight:
                        piece.transform.localEulerAngles = new Vector3(90, 180, 0);
                        piece.GetComponent<Renderer>().material = sideTiles[rnd.Next(sideTiles.Length)];
                        break;


                    case TileType.EdgeBottom:
                        piece.transform.localEulerAngles = new Vector3(90, 270, 0);
                        piece.GetComponent<Renderer>().material = sideTiles[rnd.Next(sideTiles.Length)];
                        break;

                    case TileType.EndLeft:
                        piece.transform.localEulerAngles = new Vector3(90, 90, 0);
                        piece.GetComponent<Renderer>().material = deadEndTiles[rnd.Next(deadEndTiles.Length)];
                        break;

                    case TileType.EndRight:
                        piece.transform.localEulerAngles = new Vector3(90, 270, 0);
                        piece.GetComponent<Renderer>().material = deadEndTiles[rnd.Next(deadEndTiles.Length)];
                        break;

                    case TileType.EndTop:
                        piece.transform.localEulerAngles = new Vector3(90, 180, 0);
                        piece.GetComponent<Renderer>().material = deadEndTiles[rnd.Next(deadEndTiles.Length)];
                        break;

                    case TileType.EndBottom:
                        piece.transform.localEulerAngles = new Vector3(90, 0, 0);
                        piece.GetComponent<Renderer>().material = deadEndTiles[rnd.Next(deadEndTiles.Length)];
                        break;

                    case TileType.MazeExit:
                        piece.transform.localEulerAngles = new Vector3(90, 0, 0);
                        // Index range and material both come from islandTiles.
                        piece.GetComponent<Renderer>().material = islandTiles[rnd.Next(islandTiles.Length)];
                        break;

                    // Other types keep their rotation and material; the log joins this picker's
                    // name and the type with no space between them.
                    default:
                        Debug.Log("didn't action tile " + this.gameObject.name + piece.Type);
                        break;
                }
            }
        }
    }
}
