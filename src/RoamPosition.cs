/*
 * Makes an object drift at random around its starting local position with a ping-pong
 * TweenPosition. While roaming, a repeating invoke picks new random targets every interval
 * seconds. Update eases the tween's endpoints toward those targets, so the path changes gradually.
 * Calls to SetRoamState before Start only store the state, and Start then applies it.
 */
using UnityEngine;

public class RoamPosition : MonoBehaviour
{
	private TweenPosition tweenPosition;
	private Vector3 originalSpot;
	private Vector3 from;
	private Vector3 to;
	public float verticalRoam = 30f;
	public float horizontalRoam = 30f;
	public float interval = 1f;
	private bool state;
	private bool initialized;

	private void Start()
	{
		this.originalSpot = base.transform.localPosition;
		this.CheckTweenPosition();
		this.tweenPosition.from = this.originalSpot;
		this.tweenPosition.to = this.originalSpot;
		this.ApplyRoamState(this.state);
		this.initialized = true;
	}

	private void SetNextInterval()
	{
		this.CheckTweenPosition();
		// Each offset is uniform within plus or minus the roam range on x and y. With a range of
		// 30, a target lies up to 30 units from the original spot on each axis.
		this.from = this.originalSpot + new Vector3(Random.Range(-this.horizontalRoam, this.horizontalRoam), Random.Range(-this.verticalRoam, this.verticalRoam), 0f);
		this.to = this.originalSpot + new Vector3(Random.Range(-this.horizontalRoam, this.horizontalRoam), Random.Range(-this.verticalRoam, this.verticalRoam), 0f);
	}

	private void CheckTweenPosition()
	{
		if (!this.tweenPosition)
		{
			this.tweenPosition = base.gameObject.AddComponent<TweenPosition>();
			this.tweenPosition.enabled = false;
			// Runs only when the tween is first created, shifting the interval once by up to a
			// quarter second.
			this.interval += Random.Range(-0.25f, 0.25f);
		}
	}

	public void SetRoamState(bool on)
	{
		this.state = on;
		if (this.initialized)
		{
			this.ApplyRoamState(this.state);
		}
	}

	private void ApplyRoamState(bool on)
	{
		this.CheckTweenPosition();
		this.state = on;
		if (on)
		{
			this.SetNextInterval();
			this.tweenPosition.enabled = true;
			this.tweenPosition.style = UITweener.Style.PingPong;
			this.tweenPosition.duration = this.interval;
			this.tweenPosition.from = this.originalSpot;
			this.tweenPosition.to = this.originalSpot;
			this.tweenPosition.ResetToBeginning();
			base.InvokeRepeating("SetNextInterval", this.interval, this.interval);
			return;
		}
		base.CancelInvoke();
		this.tweenPosition.enabled = false;
		base.transform.localPosition = this.originalSpot;
	}

	private void Update()
	{
		if (this.state)
		{
			this.tweenPosition.from = Vector3.Lerp(this.tweenPosition.from, this.from, Time.deltaTime);
			this.tweenPosition.to = Vector3.Lerp(this.tweenPosition.to, this.to, Time.deltaTime);
		}
	}
}
