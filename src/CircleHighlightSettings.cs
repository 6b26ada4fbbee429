using UnityEngine;

/// <summary>
/// Sizes a particle circle to its parent's UISprite or SpriteRenderer and restarts it whenever
/// circleSize changes.
/// </summary>
public class CircleHighlightSettings : MonoBehaviour
{
	public FXQ_MoveParticle moveParticle;
	//backup size of the circle, this is similar to the trail width (to get smoother results there shouldn't be too big differences between circleSize and trailsize)
	public float circleSize;
	//backup the size before changing it
	private float _circleSize;
	private float rangeControl = 150;
	private float speedControl = 40;
	//change this value to decrease / increase the size of the sphere around the UISprite
	private float headSize = 0.00133f;
	private bool headSizeScaledForGui;

	private float rangeFactor = 0.8f;

	private float spriteRendererFactor = 1f;

	public float autoDisableIn = -1;

	public ParticleSystem head;
	public ParticleSystem trail;

	void Awake()
	{
		if(transform.parent.GetComponent<UISprite>())
		{
			Vector2 uiSize = transform.parent.GetComponent<UISprite>().localSize;

			circleSize = Mathf.Max(uiSize.x, uiSize.y);
		}
		else if(transform.parent.GetComponent<SpriteRenderer>())
		{
			var extents = transform.parent.GetComponent<SpriteRenderer>().bounds.extents;

			// Sprite bounds are in world units, so they are padded by 10% here while the NGUI path
			// uses the raw pixel size.
			circleSize = Mathf.Max(extents.x, extents.y) * 1.1f;
			spriteRendererFactor = 0.75f;
		}

		ResetHighlight();
	}

	void OnEnable()
	{
		if(autoDisableIn > 0)
		{
			Invoke("EndHighlight", autoDisableIn);
		}
	}

	public void UpdateCircleBasedOnSize()
	{
		moveParticle.m_Range = circleSize * rangeFactor;
		moveParticle.m_Speed = 3000 * spriteRendererFactor;
		
		head.startSize = headSize * circleSize;
		trail.startSize = head.startSize;
		// Emission falls linearly with trail size, for example size 1 gives about 8 particles and
		// size 1.31 gives about 0.
		trail.emissionRate = (-25.882353f * trail.startSize + 33.88f);
	}

	void Update()
	{
		// Polls circleSize every frame so that edits made at runtime or in the inspector rebuild
		// the effect.
		if(_circleSize != circleSize)
		{
			ResetHighlight();
		}
	}
	
	void ResetHighlight()
	{
		if(gameObject.layer == 31) //if it is in the gui
		{
			// In the GUI layer the head size is scaled by 300 once, on the first reset.
			if(!headSizeScaledForGui)
			{
				headSize *= 300;
				headSizeScaledForGui = true;
			}
			speedControl = 10;
		}
		
		_circleSize = circleSize;
		UpdateCircleBasedOnSize();

		//turn the objects off then on again, this is a way to reset them (works because they are children of this object)
		trail.gameObject.SetActive(false);
		head.gameObject.SetActive(false);
		head.gameObject.SetActive(true);
		trail.gameObject.SetActive(true);
	}

	//if you add some OnPress() to your UIButtonEvent you can call this anywhere and disable the sprite for better performance
	public void EndHighlight()
	{
		gameObject.SetActive(false);
	}
}
