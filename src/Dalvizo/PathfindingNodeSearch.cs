/*
 * Pairs a node ID with a score so search entries can be sorted. Both the natural ordering and
 * SortOnFvalue compare only the integer F, in ascending order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NodeSearch = Dalvizo.PathfindingNodeSearch;

namespace Dalvizo
{
	public class PathfindingNodeSearch : System.IComparable<NodeSearch> 
	{
		private int id;
		public int F;
		public float Fv;
		public int ID { get {return id;} private set {id = value;} }

		public PathfindingNodeSearch(int i, int f)
		{
			id = i;
			F = f;
		}

		/// <summary>
		/// This overload sets Fv and leaves F at zero, so all entries built with it compare as
		/// equal.
		/// </summary>
		public PathfindingNodeSearch(int i, float f)
		{
			id = i;
			Fv = f;
		}

		public int CompareTo(NodeSearch b) 
		{
			return(this.F.CompareTo(b.F));
		}
	}

	public class SortOnFvalue:IComparer<PathfindingNodeSearch> 
	{
		public int Compare(PathfindingNodeSearch a , PathfindingNodeSearch b) 
		{
			if(a.F > b.F)
			{
				return 1;
			}
			else if(a.F < b.F)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}
	}
}
