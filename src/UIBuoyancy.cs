/*
 * Gives a UI element a slight squash and stretch by ping-ponging a TweenScale between from and to,
 * with a random start delay of up to maxStartDelay.
 */
using UnityEngine;

public class UIBuoyancy : MonoBehaviour
{
	public Vector3 from = new Vector3(0.98f, 1.02f, 1f),
		to = new Vector3(1.02f, 0.98f, 1f);

	public TweenScale tweenScale;
	public UITweener.Style playStyle = UITweener.Style.PingPong;
	public AnimationCurve animationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
	public float duration = 1f, maxStartDelay = 0.5f;
	public bool startOnActivate = true;

	private void Start()
	{
		if (this.startOnActivate)
		{
			this.SetTween();
		}
	}

	public void SetTween()
	{
		if(this.tweenScale == null)
        {
			this.tweenScale = base.gameObject.AddComponent<TweenScale>();
        }
		
		this.tweenScale.from = this.from;
		this.tweenScale.to = this.to;
		this.tweenScale.style = this.playStyle;
		this.tweenScale.delay = Random.Range(0, this.maxStartDelay);
		this.tweenScale.animationCurve = this.animationCurve;
		this.tweenScale.duration = this.duration;
		this.tweenScale.tweenGroup = 1;
		this.tweenScale.ResetToBeginning();
	}

	/// <summary>
	/// Replaces the idle tween with a single 0.2 s shrink from the current scale to 0.75. It needs
	/// tweenScale to be set first, either by SetTween or in the inspector.
	/// </summary>
	public void OnButtonClicked()
	{
		this.tweenScale.duration = 0.2f;
		this.tweenScale.delay = 0f;
		this.tweenScale.from = this.tweenScale.transform.localScale;
		this.tweenScale.to = new Vector3(0.75f, 0.75f, 1f);
		this.tweenScale.style = UITweener.Style.Once;
		this.tweenScale.ResetToBeginning();
	}
}
