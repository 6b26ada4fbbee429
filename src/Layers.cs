using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// public static class adding all a nice pack of extension methods for LayerMasks and Layers
/// </summary>
public static class Layers
{
	public const int Default        =  0;
	public const int TransparentFX  =  1;
	public const int IgnoreRaycast  =  2;
	public const int Water  		=  4;
	public const int UI             =  5;
	public const int Player         =  8;
	public const int NGUI           =  9;
	public const int ASSETS 		= 10;
	public const int Items   		= 11;
	public const int Walls  		= 12;
	public const int BONUSITEMS 	= 13;
	public const int Enemy 			= 14;
	/// <summary>
	/// Layer 31 is the top bit, so any mask that holds it is a negative int.
	/// </summary>
	public const int JOYSTICK  		= 31;


	/// <summary>
	/// Utility for making bitmasks out of layer numbers - use
	/// this rather than 1 << Layer or similar so that layer
	/// numbers can be combined (e.g. for physics collisions).
	/// </summary>
	/// <param name="layers">layer numbers</param>
	public	static int GetMultipleLayers(params int[] layers)
	{
		int theLayers = 0;
		// C# uses only the low five bits of an int shift count, so any number wraps into 0..31:
		// layer 33 becomes 1, giving mask 2.
		foreach(int layer in layers)
		{
			// Shift a binary one by layer places to the left.
			theLayers += 1 << layer;
		}
		return theLayers;
	}

	/// <summary>
	/// Convert an array of layers into a LayerMask
	/// </summary>
	/// <param name="layers">layers to convert to mask</param>
	/// <returns>LayerMask containing specifed layers</returns>
	public static LayerMask ToLayerMask(params int[] layers)
	{
		LayerMask theMask = 0;
		foreach(int layer in layers)
		{
			// Repeated layers do not change the result here, because bits are ORed.
			theMask |= 1 << layer;
		}
		return theMask;
	}
	
	/// <summary>
	/// Convert a layer to a LayerMask
	/// </summary>
	/// <param name="layer">layer to convert to mask</param>
	/// <returns>LayerMask containing specifed layers</returns>
	public static LayerMask ToLayerMask(int layer)
	{
		// C# uses only the low five bits of an int shift count, so layer 32 gives 1.
		LayerMask theMask = 1 << layer;
		return theMask;
	}

	/// <summary>
	/// Turn on the bits for layer in mask.
	/// </summary>
	/// <param name="mask">mask to modify</param>
	/// <param name="layer">layer number (e.g. Layers.Player)</param>
	public static void AddLayerToMask(ref LayerMask mask, int layer)
	{
		// LayerMask is a struct, so the ref parameter is what lets the caller's mask change in
		// place.
		mask |= 1 << layer ;
	}

	/// <summary>
	/// Turn on the bits for layers in mask.
	/// </summary>
	/// <param name="mask">mask to modify</param>
	/// <param name="layers">list of layer numbers</param>
	public static void AddLayerToMask(ref LayerMask mask, params int[] layers)
	{
		foreach(int layer in layers)
		{
			mask |= 1 << layer;
		}
	}

	/// <summary>
	/// Turn off the bits for layer in mask.
	/// </summary>
	/// <param name="mask">mask to modify</param>
	/// <param name="layer">layer number (e.g. Layers.Player)</param>
	public static void RemoveLayerFromMask(ref LayerMask mask, int layer)
	{
		mask &= ~(1 << layer);
	}
	
	/// <summary>
	/// Turn off the bits for layers in mask.
	/// </summary>
	/// <param name="mask">mask to modify</param>
	/// <param name="layers">list of layer numbers</param>
	public static void RemoveLayerFromMask(ref LayerMask mask, params int[] layers)
	{
		foreach(int layer in layers)
		{
			mask &= ~(1 << layer);
		}
	}

	/// <summary>
	/// Check to see if mask contains nothing
	/// </summary>
	/// <param name="mask">The LayerMask to check</param>
	/// <returns>True if mask contains no layers</returns>
	public static bool		ContainsNothing (this LayerMask mask)
	{
		return mask == 0;
	}

	
	/// <summary>
	/// Check to see if mask contains layer
	/// </summary>
	/// <param name="mask">The LayerMaks to check</param>
	/// <param name="layer">The layer to check for</param>
	/// <returns>True if there's at least one bit in common</returns>
	public static bool Contains(this LayerMask mask, int layer)
	{
		return ((mask.value & (1 << layer)) != 0);
	}

	/// <summary>
	/// Check to see if mask contains any of the layers
	/// </summary>
	/// <param name="mask">the LayerMask to check</param>
	/// <param name="layers">the list og layers to check for</param>
	/// <returns>True if there's at least one bit in common for the layers</returns>
	public static bool ContainsAny(this LayerMask mask, params int[] layers)
	{
		// An empty layer list returns false.
		foreach (int layer in layers)
		{
			if ((mask.value & (1 << layer)) != 0)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Check to see if mask contains all of the layers
	/// </summary>
	/// <param name="mask">the LayerMask to check</param>
	/// <param name="layers">the list og layers to check for</param>
	/// <returns>True if the mask contains all of the layers</returns>
	public static bool ContainsAll(this LayerMask mask, params int[] layers)
	{
		// An empty layer list returns true.
		foreach (int layer in layers)
		{
			if ((mask.value & (1 << layer)) == 0)
				return false;
		}
		return true;
	}

	/// <summary>
	/// Check to see if mask contains only layer
	/// </summary>
	/// <param name="mask">The LayerMask to check</param>
	/// <param name="layer">The layer to check for</param>
	/// <returns>True if there's only the one layer - no others</returns>
	public static bool ContainsOnly(this LayerMask mask, int layer)
	{
		// XOR is zero only when both values are equal, so any extra bit set in mask makes this
		// false.
		return ((mask.value ^ (1 << layer)) == 0);
	}

	/// <summary>
	/// Check to see if mask contains only layers
	/// </summary>
	/// <param name="mask">the LayerMask to check</param>
	/// <param name="layers">the list og layers to check for</param>
	/// <returns>True if this mask only contains the one layers
	///	 - no other layers are specified</returns>
	public static bool ContainsOnly(this LayerMask mask, params int[] layers)
	{
		// Repeated layers are harmless because bits are ORed; an empty list matches only a mask
		// with no bits set.
		int theMask = 0;
		foreach(int layer in layers)
		{
			theMask |= 1 << layer;
		}
		return ((theMask ^ mask.value) == 0);
	}

	/// <summary>
	/// Convert a LayerMask to array of names
	/// </summary>
	/// <returns>An array of layer names</returns>
	/// <param name="mask">the LayerMask to convert</param>
	public static string[] ValueToNames(this LayerMask mask)
	{
		List<string> theNames = new List<string>();
		// Each bit is tested in turn, so names come out in layer order from 0 to 31.
		for(int i = 0; i < 32; i++)
		{
			if(mask.ContainsAny(i))
				theNames.Add(LayerMask.LayerToName(i));
		}
		// The array is never empty; a mask with no bits set yields the single entry "Nothing".
		if (theNames.Count == 0)
			theNames.Add("Nothing");
		return theNames.ToArray();
	}
	
	/// <summary>
	/// Change the layer of gameObject, and all of its children
	/// </summary>
	/// <param name="go">The GameObject to change</param>
	/// <param name="layer">The layer to change to</param>
	public static void SetLayerRecursively(this GameObject go, int layer)
	{
		// Change our game object layer.
		go.layer = layer;
		// And recursively change our children's layers.
		SetLayerRecursivelyRecursion(go.transform, layer);
	}

	/// <summary>
	/// Recursive private method to set the layer of
	/// a transform and all its children to layer
	/// </summary>
	/// <param name="trans">The transform to start recursing into</param>
	/// <param name="layer">The layer to set all children to</param>
	private static void SetLayerRecursivelyRecursion(Transform trans, int layer)
	{
		// First change our transform's layer.
		trans.gameObject.layer = layer;
		// Then, for each child transform...
		foreach(Transform aChild in trans)
		{
			// ... recursively change its layer and its child's layers.
			SetLayerRecursivelyRecursion(aChild, layer);
		}
	}
}
