using UnityEngine;

//Script to move a panel position X to the left of the screen.
public class MovePanelLeft : MonoBehaviour {
	public float minWait = 0.25f;
	void Start () {
	// Tweens over 0.5 seconds to just past half the screen width, scaled to NGUI units. With an
	// adjustment of 1 on a 1080-pixel screen, x becomes 541.
	TweenPosition tp = TweenPosition.Begin(
		gameObject,0.5f,new Vector3(
			Mathf.Floor(UIRoot.GetPixelSizeAdjustment(gameObject) * Screen.width / 2f)+1,transform.localPosition.y,transform.localPosition.z)	
			
		);
	}
}
