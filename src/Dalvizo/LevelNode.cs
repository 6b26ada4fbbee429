/*
 * Stores one waypoint in a singly linked chain of level nodes. Each node points to the next
 * through nextLevelNode and to a shared LevelNodeRoot. Scene gizmos show linked nodes in white
 * with a line to their successor, and unlinked ones in red. The editing helpers splice nodes into
 * or out of the chain and re-enumerate the root's node list as they go.
 */
using UnityEngine;

namespace Dalvizo {
	public class LevelNode : MinotiaBehaviour {

		private const float SPHERE_RADIUS = 0.01f;

		public LevelNode nextLevelNode;
		public LevelNodeRoot levelNodeRoot;
		public UIMazeButton mazeButton;

		public LevelNode GetNextLevelNode () {
			return nextLevelNode;
		}

		public void SetNextLevelNode (LevelNode node) {
			nextLevelNode = node;
		}

		public LevelNodeRoot GetLevelNodeRoot () {
			return levelNodeRoot;
		}

		public void SetLevelNodeRoot (LevelNodeRoot rootNode) {
			levelNodeRoot = rootNode;
		}

		/// <summary>
		/// A translucent white wire sphere plus a line marks a node with a successor; a red sphere
		/// with no line marks the end of a chain.
		/// </summary>
		void OnDrawGizmos() {
			if (nextLevelNode) {
				Gizmos.color = new Color(1, 1, 1, 0.5F);
				Gizmos.DrawWireSphere(transform.position, SPHERE_RADIUS);
				Gizmos.color = Color.clear;
				Gizmos.DrawSphere(transform.position, SPHERE_RADIUS);
				Gizmos.color = new Color(1, 1, 1, 0.5F);
				Gizmos.DrawLine(transform.position,nextLevelNode.transform.position);
			} else {
				Gizmos.color = new Color(1, 0, 0, 0.5F);
				Gizmos.DrawWireSphere(transform.position, SPHERE_RADIUS);
				Gizmos.color = Color.clear;
				Gizmos.DrawSphere(transform.position, SPHERE_RADIUS);
			}
		}
			

		/// <summary>
		/// Same shapes as OnDrawGizmos but in opaque yellow with a faint line, so the selected node
		/// stands out.
		/// </summary>
		void OnDrawGizmosSelected() {
			if (nextLevelNode) {
				Gizmos.color = new Color(1, 1, 0, 1F);
				Gizmos.DrawWireSphere(transform.position, SPHERE_RADIUS);
				Gizmos.color = Color.clear;
				Gizmos.DrawSphere(transform.position, SPHERE_RADIUS);
				Gizmos.color = new Color(1, 1, 0, 0.1F);
				Gizmos.DrawLine(transform.position,nextLevelNode.transform.position);
			} else {
				Gizmos.color = new Color(1, 0, 0, 1F);
				Gizmos.DrawWireSphere(transform.position, SPHERE_RADIUS);
				Gizmos.color = Color.clear;
				Gizmos.DrawSphere(transform.position, SPHERE_RADIUS);
			}
		}

		// DEBUG FUNCTIONS

		public void RemoveNode () {
			if (!levelNodeRoot) {
				levelNodeRoot = GetComponentInParent<LevelNodeRoot> ();
			}

			levelNodeRoot.EnumerateNodes ();
			levelNodeRoot.GetNodes().Remove(this);
			// Unlinks this node by pointing every predecessor at this node's successor, so A to B
			// to C becomes A to C when B is removed; the object is then destroyed at once.
			foreach (LevelNode node in levelNodeRoot.GetNodes()) {
				if (node.nextLevelNode == this) {
					node.nextLevelNode = nextLevelNode;
				}
			}
			DestroyImmediate (gameObject);
		}

		public void AddLinkedNode () {
			if (!levelNodeRoot) {
				levelNodeRoot = GetComponentInParent<LevelNodeRoot> ();
			}
			LevelNode prevNextLevelNode = nextLevelNode;
			GameObject nodeGameObject = new GameObject();
			nodeGameObject.AddComponent<UIWidget>();
			nodeGameObject.transform.parent = transform.parent;
			nodeGameObject.transform.localPosition = transform.localPosition;
			nodeGameObject.AddComponent<LevelNode>();
			nodeGameObject.name = "Node";
			// Reassigns the root from the direct parent, so that parent must carry a
			// LevelNodeRoot.
			levelNodeRoot = transform.parent.GetComponent<LevelNodeRoot>();
			nodeGameObject.GetComponent<LevelNode>().levelNodeRoot = levelNodeRoot;
			levelNodeRoot.EnumerateNodes ();
			// Inserts the new node after this one: A to C becomes A to New to C, with New starting
			// at A's local position.
			nextLevelNode = nodeGameObject.GetComponent<LevelNode>();
			nodeGameObject.GetComponent<LevelNode>().nextLevelNode = prevNextLevelNode;
		}

		public void AutoLinkNode () {
			if (!levelNodeRoot) {
				levelNodeRoot = GetComponentInParent<LevelNodeRoot> ();
			}
			nextLevelNode = levelNodeRoot.GetUnlinkedNode ();

		}

		public void SetPosition(Vector3 pos){
			this.transform.localPosition=pos;
		}



		// END DEBUG FUNCTIONS

	}
}
