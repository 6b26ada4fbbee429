using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dalvizo
{
    /// <summary>
    /// A* search over the maze's pathfinding nodes, linked through their neighbour lists. A node
    /// holding a locked gate cannot be crossed. A path runs from the node nearest the start to the
    /// node nearest the end. When that node cannot be reached, the path ends at the reachable node
    /// closest to it, so the result is never empty.
    /// </summary>
    public class PathfindingPath : IPathfindingPath
    {
        // The open list sorts on the integer F of PathfindingNodeSearch, so costs are scaled up
        // first. Neighbours are 1 apart, so this keeps three decimals.
        private const float COST_SCALE = 1000f;

        private IMazeController mazeController;
        private List<PathfindingListNode> map = new List<PathfindingListNode>();
        private Dictionary<PathfindingNode, PathfindingListNode> lookup = new Dictionary<PathfindingNode, PathfindingListNode>();
        private SortOnFvalue sorter = new SortOnFvalue();

        public void Inject(IMazeController mc)
        {
            mazeController = mc;
        }

        public void AddMap(List<PathfindingNode> nodes)
        {
            foreach (PathfindingNode node in nodes)
            {
                // The maze pushes the same list twice. Nodes that are already mapped are skipped.
                if (node == null || lookup.ContainsKey(node))
                    continue;

                PathfindingListNode listNode = new PathfindingListNode(node.position, map.Count, null, node.neighbors, 0f, 0f, 0f, node);
                map.Add(listNode);
                lookup.Add(node, listNode);
            }
        }

        public void InsertInQueue(Vector3 startPos, Vector3 endPos, Action<List<Vector3>> listMethod)
        {
            // A search finishes at once, so a queued request is answered straight away.
            if (listMethod != null)
                listMethod(FindPath(startPos, endPos));
        }

        public List<Vector3> FindPath(Vector3 startPos, Vector3 endPos)
        {
            List<Vector3> path = new List<Vector3>();
            PathfindingListNode start = Nearest(startPos);
            PathfindingListNode end = Nearest(endPos);

            // Without a map, the end point is the only waypoint there is.
            if (start == null)
            {
                path.Add(endPos);
                return path;
            }

            foreach (PathfindingListNode n in map)
            {
                n.parent = null;
                n.G = Mathf.Infinity;
            }

            HashSet<PathfindingListNode> closed = new HashSet<PathfindingListNode>();
            List<PathfindingNodeSearch> open = new List<PathfindingNodeSearch>();
            PathfindingListNode best = start;

            start.G = 0f;
            start.H = Vector3.Distance(start.position, end.position);
            start.F = start.H;
            open.Add(new PathfindingNodeSearch(start.ID, Mathf.RoundToInt(start.F * COST_SCALE)));

            while (open.Count > 0)
            {
                open.Sort(sorter);
                PathfindingListNode current = map[open[0].ID];
                open.RemoveAt(0);

                // A node can be queued more than once; only its first (cheapest) visit counts.
                if (!closed.Add(current))
                    continue;

                if (current.H < best.H)
                    best = current;

                if (current == end)
                    break;

                foreach (PathfindingNode neighbor in current.neighbors)
                {
                    PathfindingListNode next;
                    if (neighbor == null || !lookup.TryGetValue(neighbor, out next) || closed.Contains(next) || IsBlocked(next))
                        continue;

                    float g = current.G + Vector3.Distance(current.position, next.position);
                    if (g >= next.G)
                        continue;

                    next.parent = current;
                    next.G = g;
                    next.H = Vector3.Distance(next.position, end.position);
                    next.F = g + next.H;
                    open.Add(new PathfindingNodeSearch(next.ID, Mathf.RoundToInt(next.F * COST_SCALE)));
                }
            }

            // Walk back from the end (or the closest node reached) to the start.
            for (PathfindingListNode n = best; n != null; n = n.parent)
            {
                path.Insert(0, n.position);
            }

            return path;
        }

        private bool IsBlocked(PathfindingListNode n)
        {
            if (n.node == null)
                return true;

            Gate gate = n.node.GetAssociatedGate();
            return gate != null && gate.isLocked;
        }

        private PathfindingListNode Nearest(Vector3 pos)
        {
            PathfindingListNode nearest = null;
            float nearestDistance = Mathf.Infinity;

            foreach (PathfindingListNode n in map)
            {
                // Nodes destroyed with an earlier maze are left out.
                if (n.node == null)
                    continue;

                float dist = Vector3.Distance(pos, n.position);
                if (dist < nearestDistance)
                {
                    nearest = n;
                    nearestDistance = dist;
                }
            }

            return nearest;
        }
    }
}
