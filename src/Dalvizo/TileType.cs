/*
 * Numbers the tile shapes from 0 to 15, with FALSE at -1 outside that range.
 */
using Minotia;
using Dalvizo;
using UnityEngine;

namespace Dalvizo
{
	public enum TileType
	{
		FALSE						= -1,

		CornerLeftTop 				= 0,
		CornerTopRight 				= 1,
		CornerRightBottom 			= 2,
		CornerBottomLeft 			= 3,
		
		EndLeft 					= 4,
		EndTop 						= 5,
		EndRight 					= 6,
		EndBottom 					= 7,
		
		Middle 						= 8,
		
		EdgeLeft 					= 9,
		EdgeTop 					= 10,
		EdgeRight 					= 11,
		EdgeBottom 					= 12,
		
		PathLeftRight 				= 13,
		PathTopBottom 				= 14,
		
		MazeExit 					= 15,

		/// <summary>
		/// Count is 16, one past MazeExit, which equals the number of shapes numbered 0 through 15.
		/// </summary>
		Count 						= 16,
	}
}
