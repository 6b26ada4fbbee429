/*
 * Model base whose BroadcastUpdateEvent notifies subscribers and does nothing when none are
 * attached.
 */
using UnityEngine;

public class MinotiaModel : MinotiaClass {
	
	public event BasicDelegate ModelUpdatedEvent;
	public void BroadcastUpdateEvent() { if(ModelUpdatedEvent != null) ModelUpdatedEvent(); }
	
}
