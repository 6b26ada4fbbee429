/*
 * Scrolls three background renderers in parallax with a UIPanel's clip offset and wraps them so
 * they tile without end. Each frame, the panel's change in offset is scaled, reversed and applied
 * to all three. GetNewXPosition wraps any renderer that passes a fixed limit, and PerformSwap
 * rotates the current, previous and next roles when current leaves the centre.
 */
using UnityEngine;

public class RecycleBackground : MonoBehaviour
{
	public Renderer current;

	public Renderer previous;

	public Renderer next;

	public UIPanel scrollingPanel;

	public float backgroundScrollFactor = 0.025f;

	private float scrollValue;

	private float prevScrollValue;

	private float renderWidth;

	private float entireRenderWidth;

	private void Start()
	{
		// Width in this object's local units, taken from the current renderer. The three renderers
		// together span three widths.
		this.renderWidth = this.current.bounds.size.x / base.transform.localScale.x;
		this.entireRenderWidth = this.renderWidth * 3f;
		this.scrollValue = this.scrollingPanel.clipOffset.x;
		this.prevScrollValue = this.scrollValue;
	}

	private void Update()
	{
		this.prevScrollValue = this.scrollValue;
		this.scrollValue = this.scrollingPanel.clipOffset.x;
		// With backgroundScrollFactor at 0.025, a panel scroll of +100 moves the backgrounds by
		// -2.5.
		float step = (this.scrollValue - this.prevScrollValue) * this.backgroundScrollFactor * -1f;
		step %= this.entireRenderWidth / 2f;
		this.current.transform.localPosition = new Vector3(this.GetNewXPosition(this.current.transform.localPosition.x + step), this.current.transform.localPosition.y, this.current.transform.localPosition.z);
		this.next.transform.localPosition = new Vector3(this.GetNewXPosition(this.next.transform.localPosition.x + step), this.next.transform.localPosition.y, this.next.transform.localPosition.z);
		this.previous.transform.localPosition = new Vector3(this.GetNewXPosition(this.previous.transform.localPosition.x + step), this.previous.transform.localPosition.y, this.previous.transform.localPosition.z);
		// Swapping keeps current as the renderer within half a width of the centre.
		if (this.current.transform.localPosition.x < -(this.renderWidth / 2f))
		{
			this.PerformSwap(true);
			return;
		}
		if (this.current.transform.localPosition.x >= this.renderWidth / 2f)
		{
			this.PerformSwap(false);
		}
	}

	private float GetNewXPosition(float pos)
	{
		if (pos > 72f)
		{
			return pos - this.entireRenderWidth;
		}
		if (pos <= -72f)
		{
			return pos + this.entireRenderWidth;
		}
		return pos;
	}

	private void PerformSwap(bool toNext)
	{
		if (toNext)
		{
			Renderer newPrevious = this.current;
			this.current = this.next;
			this.next = this.previous;
			this.previous = newPrevious;
			return;
		}
		Renderer newNext = this.current;
		this.current = this.previous;
		this.previous = this.next;
		this.next = newNext;
	}
}
