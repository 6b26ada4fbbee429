/*
 * Declares a pathfinding contract that is given a node map and a maze controller. It returns paths
 * either directly from FindPath or through the callback queued by InsertInQueue, and nodes can
 * report a linked Gate or ResonanceStone.
 */
using System;
using System.Collections.Generic;
using Minotia;
using Minotia.Controller;
using UnityEngine;

namespace Dalvizo
{
	public interface IPathfindingPath
	{
        void AddMap(List<PathfindingNode> nodes);
		void InsertInQueue(Vector3 startPos, Vector3 endPos, Action<List<Vector3>> listMethod);
        List<Vector3> FindPath(Vector3 startPos, Vector3 endPos);
        void Inject(IMazeController mc);
	}

    public interface IPathfindingNode
    {
        Gate GetAssociatedGate();
        ResonanceStone GetAssociatedStone();
    }
} // namespace Dalvizo
