/*
 * Recolors a particle effect. Start collects every child particle system and trail renderer unless
 * initiated is set. ChangeColor re-runs that collection, sets each particle system's start color
 * to the main color and can also tint each trail material.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ArcaneBlastColorChanger : MonoBehaviour
{

	public Color MainColor;

	public Color FadeColor;

	public bool initiated = false;

	public List<ParticleSystem> particleSystems = new List<ParticleSystem>();
	public List<TrailRenderer> trailRenderers = new List<TrailRenderer>();
	void Start ()
	{
		if(!initiated)
		{
			particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>().ToList();
			trailRenderers = gameObject.GetComponentsInChildren<TrailRenderer>().ToList();
		}
	}

	public void ChangeColor(Color col, bool doTrails = false, Color fadeCol = new Color())
	{
		MainColor = col;
		FadeColor = fadeCol;
		// Calling Start here refreshes both lists, so ChangeColor works even if Unity has not yet
		// called Start.
		Start();

        foreach (var ps in particleSystems)
        {
            ps.startColor = MainColor;
        }

        if (doTrails)
        {
            foreach (var tr in trailRenderers)
            {
                tr.material.SetColor("_TintColor", fadeCol);
            }
        }
    }
}
