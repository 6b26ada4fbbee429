/*
 * Wraps a LineRenderer and keeps its own copy of the points so they can be read back. SetPosition
 * grows both the list and the renderer's point count to fit the index.
 */
using UnityEngine;
using Dalvizo.Shared;
using System.Collections.Generic;

[RequireComponent(typeof(LineRenderer))]
public class BetterLineRenderer : MonoBehaviour {

	LineRenderer line;
	
	List<Vector3> positions = new List<Vector3>();
	
	public void SetPosition(int index, Vector3 pos)
	{
		if(!line)
		{
			line = GetComponent<LineRenderer>();
		}
		// Pads with zero vectors, e.g. setting index 3 on an empty list adds four entries.
		while(index > positions.Count-1)
		{
			positions.Add(new Vector3());
		}
		positions[index] = pos;
		if(line.positionCount <= index)
		{
			line.positionCount = index + 1;
		}
		line.SetPosition(index, pos);
	}
	
	public Vector3 GetPosition(int index)
	{
		return positions[index];
	}
	
	public int PositionsCount()
	{
		return positions.Count;
	}
}
