/*
 * Exposes Unity's visibility callbacks as NGUI EventDelegate lists. Each listed delegate runs in
 * order when a renderer on this object becomes visible or invisible to any camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class VisibilityReporter : MinotiaBehaviour {
	
    [HideInInspector]
    public List<EventDelegate> onBecameVisible = new List<EventDelegate>();
    [HideInInspector]
    public List<EventDelegate> onBecameInvisible = new List<EventDelegate>();

    private void OnBecameVisible()
    {
        foreach (EventDelegate e in onBecameVisible)
            e.Execute();
    }

    private void OnBecameInvisible()
    {
        foreach (EventDelegate e in onBecameInvisible)
            e.Execute();
    }
}
