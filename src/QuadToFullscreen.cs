using UnityEngine;

/// <summary>
/// Stretches a quad to exactly fill a perspective camera's view at a given distance.
/// </summary>
[ExecuteInEditMode]
public class QuadToFullscreen : MonoBehaviour {
	
	public Camera mCamera;
	public float mDistance = -1f;

	void Start() {
		if(mCamera == null) {
			mCamera = Camera.main;
		}
		
		// A negative distance means measure it from the current camera-to-quad spacing.
		if(mDistance < 0) {
			mDistance = Vector3.Distance(mCamera.transform.position, transform.position);
		}
		
		// Visible height is 2·tan(fov/2)·distance; for example 60° at distance 10 gives about
		// 11.55 units.
		float height = 2.0f * Mathf.Tan(0.5f * mCamera.fieldOfView * Mathf.Deg2Rad) * mDistance;
		float width = ScreenUtilities.CalculateWidthForHeight(height);
		
		// Unity quad's extend 0.5 either side of an origin, so we don't adjust the scaling by any unity units in that respect...		
		transform.localScale = new Vector3(width, height, 1.0f);
	}
}
