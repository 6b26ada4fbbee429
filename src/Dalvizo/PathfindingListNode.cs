using UnityEngine;
using System.Collections.Generic;

namespace Dalvizo
{
	// A very lightweight class to serve as a node in pathfinding.
	// This one is used when calcuating the shortest path in the Astar algorithm.
	public class PathfindingListNode
	{
		/// <summary>
		/// Plain data object for the A* search, paired with a scene node through the node field; it
		/// is not a MonoBehaviour.
		/// </summary>
		public Vector3 position;
		public int ID;
		// Made a public member to help track parent in AStar...
		public int sortedIndex = -1;

		public PathfindingListNode parent = null;

		// F,H,G for Astar
		public float F;
		public float H;
		public float G;

		public List<PathfindingNode> neighbors;

		public bool active;

		// Reference to the really node in the scene.
		public PathfindingNode node;

		// Default ctor
        public PathfindingListNode() { }


        // Custom ctor
        public PathfindingListNode(Vector3 p, int id, PathfindingListNode wpParent=null, List<PathfindingNode> n = null, float f = 0, float g = 0, float h = 0, PathfindingNode wn = null)
		{
			position = p;
			ID = id;
			parent = wpParent;
			neighbors = n;
			F = f;
			G = g;
			H = h;
			node = wn;

		}

		void Start () 
		{
		
		}

	}

}
