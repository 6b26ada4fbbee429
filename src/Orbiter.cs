/*
 * Arranges child transforms evenly on a circle around this object and spins the whole object so
 * they orbit. SetNumberOfOrbiters computes the slot positions in locations, and PlaceOrbiters and
 * AddOrbiter parent transforms into those slots. Update rotates the parent while orbiting is set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Orbiter : MonoBehaviour
{
	public bool orbiting;
	public Vector3 axis = Vector3.up;
	public float radius = 0.5f,
		radiusSpeed = 1.0f,
		rotationSpeed = 80.0f;
	public List<Vector3> locations = new List<Vector3>();
	private int orbitersAttached;

	public void Initialize(int totalOrbiters = 1, float radius = 0.5f, float rotationSpeed = 80.0f, float radiusSpeed = 1.0f, params Transform[] orbiters)
	{
		// The radius must be set before the slots are computed, because each slot uses the radius
		// at the time it is built.
		this.radius = radius;
		this.rotationSpeed = rotationSpeed;
		this.radiusSpeed = radiusSpeed;
		this.SetNumberOfOrbiters(totalOrbiters);
		if (orbiters != null)
		{
			this.PlaceOrbiters(orbiters);
			this.orbitersAttached = orbiters.Length;
		}
		this.orbiting = true;
	}

	public void SetNumberOfOrbiters(int totalOrbiters = 1)
	{
		int childCount = this.transform.childCount;
		if (totalOrbiters < childCount)
		{
			Debug.LogError("Remove children before lowering orbiters");
			return;
		}
		if (totalOrbiters == childCount)
		{
			return;
		}
		this.locations.Clear();
		for (int i = 0; i < totalOrbiters; i++)
		{
			// Slot i sits at 360/n*i degrees on the XZ plane. For n = 4 and radius 0.5, the slots
			// are (0,0,0.5), (0.5,0,0), (0,0,-0.5) and (-0.5,0,0).
			float f = 360f / totalOrbiters * i;
			this.locations.Add(new Vector3(this.radius * Mathf.Sin(f * Mathf.Deg2Rad), 0.0f, this.radius * Mathf.Cos(f * Mathf.Deg2Rad)));
		}
	}

	public void PlaceOrbiters(params Transform[] orbiters)
	{
		if (orbiters.Length > this.locations.Count)
		{
			this.SetNumberOfOrbiters(orbiters.Length);
		}
		for (int i = 0; i < orbiters.Length; i++)
		{
			orbiters[i].parent = this.transform;
			orbiters[i].localPosition = this.locations[i];
		}
	}

	public void AddOrbiter(Transform orbiter)
	{
		// When every slot is filled, one more slot is added and the children are placed again at
		// the new spacing.
		if (this.orbitersAttached >= this.locations.Count)
		{
			this.SetNumberOfOrbiters(this.locations.Count + 1);
			this.PlaceOrbiters(this.transform.GetChildren().ToArray<Transform>());
		}
		orbiter.parent = this.transform;
		orbiter.localPosition = this.locations[this.orbitersAttached];
		this.orbitersAttached++;
	}

	public void StartOrbiting()
	{
		this.orbiting = true;
	}

	public void StopOrbiting()
	{
		this.orbiting = false;
	}

	private void Update()
	{
		if (this.orbiting)
		{
			// Rotate takes degrees, so the object turns rotationSpeed degrees per second about
			// axis.
			this.transform.Rotate(this.axis * Time.deltaTime * this.rotationSpeed);
		}
	}
}
