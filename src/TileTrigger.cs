/*
 * Forces a Dalvizo.Tile visible when a collider whose parent holds that Tile enters this trigger.
 */
using UnityEngine;

using Dalvizo;

public class TileTrigger : MonoBehaviour
{

	void OnTriggerEnter(Collider other)
	{
		if(other.transform.parent != null)
		{
			Dalvizo.Tile tile = other.transform.parent.GetComponent<Dalvizo.Tile>();

			if(tile != null)
			{
				tile.ForceVisible();
			}
		}
	}

}
