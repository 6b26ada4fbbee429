using UnityEngine;
using System.Collections.Generic;

namespace Dalvizo
{
	// A Way Point Class holds all the needed data for creating waypoint network and path finding
	[ExecuteInEditMode]
	public class PathfindingNode : MonoBehaviour, IPathfindingNode
	{
		public Vector3 position;
		public int ID;
		public List<PathfindingNode> neighbors = new List<PathfindingNode>();
		public PathfindingNode parent;
		public float F;
		public float H;
		public float G;

		public bool isActive;

		public Gate gate;
		public ResonanceStone stone;

		// Default ctor
        public PathfindingNode() { }


        // Custom ctor
        public PathfindingNode(Vector3 p, int id, PathfindingNode wpParent=null, List<PathfindingNode> n = null, float f = 0, float g = 0, float h = 0)
        {
            position = p;
            ID = id;
            parent = wpParent;
            neighbors = n;
            F = f;
            G = g;
            H = h;
        }
		
		void OnEnable()
		{
			// The class runs in edit mode, so nodes are hidden from the hierarchy in the editor as
			// well as in play.
			gameObject.hideFlags = HideFlags.HideInHierarchy;
		}

		// Draws the node and the links to its neighbors when selected in the editor
		void OnDrawGizmosSelected()
		{
			// Yellow marks an active node and red an inactive one. The links use the same colour.
			Gizmos.color = isActive ? Color.yellow : Color.red;
            Gizmos.DrawCube(position, new Vector3(1, 1, 1));

			// Null entries are skipped, so a deleted neighbour does not break the gizmo drawing.
			foreach (PathfindingNode node in neighbors)
			{
				if (node != null)
				{
                    Gizmos.color = isActive ? Color.yellow : Color.red;
                    // Links are lifted half a unit, to the top face of the unit cube drawn at each
                    // position.
                    Gizmos.DrawLine(position + Vector3.up * 0.5f, node.position + Vector3.up * 0.5f);
				}
			}
		}
		
		public Gate GetAssociatedGate()
		{
			return gate;
		}

		public ResonanceStone GetAssociatedStone()
		{
			return stone;
		}
	}
}
