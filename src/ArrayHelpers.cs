/*
 * Extension helpers that copy an array into a new List and pick a random element from a list or
 * array, using one shared System.Random.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class ArrayHelpers
{
    private static readonly System.Random random = new System.Random();
    public static List<T> ToList<T>(this T[] array)
    {
        List<T> list = new List<T>();
        foreach(T obj in array)
        {
            list.Add(obj);
        }
        return list;
    }

    public static T RandomElement<T>(this List<T> list)
    {
        // Next's upper bound is exclusive, so the index is 0 to Count-1. An empty list throws
        // because index 0 does not exist.
        T element = list[random.Next(0, list.Count)];
        return element;
    }

	public static T RandomElement<T> (this T[] array)
	{
        T element = array[random.Next(0, array.Length)];
        return element;
	}
}
