/*
 * Pulses the transform's local scale around its starting scale and restores that scale when
 * disabled.
 */
using UnityEngine;

public class PulseScale : MinotiaBehaviour {

    private Vector3 cachedScale;
	public float speed = 1.0f;
    public Vector3 scale = Vector3.right;
	public float magnitude = 0.1f;

	void Start() {
		cachedScale = transform.localScale;
	}

    void OnDisable()
    {
        transform.localScale = cachedScale;
    }

    void LateUpdate() 
	{
		// Ranges from 0 to 2, so with the defaults the x scale swings between its start value and
		// 0.2 above it.
		float scale = Mathf.Sin(Time.time * speed) + 1.0f;
		Vector3 tmpScale = cachedScale;
		tmpScale += scale * magnitude * this.scale;

        transform.localScale = tmpScale;
	}
}
