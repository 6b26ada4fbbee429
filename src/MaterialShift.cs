/*
 * ChangeMaterials stores the destination material and raises the transitioning flag, which Update
 * checks each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialShift : MonoBehaviour
{
	public float transitionDuration = 0.5f;

	private bool transitioning = false;
	private Material destinationMaterial;
	
	public List<GameObject> gameObjects = new List<GameObject>();



	public void ChangeMaterials(Material mat)
	{
        destinationMaterial = mat;

        transitioning = true;
	}

	void Update()
	{
		if(transitioning)
		{
		}
	}
}
