/*
 * Cycles a renderer material's colour property through colors, blending from each entry to the
 * next over changeColourTime seconds.
 */
using UnityEngine;

public class Rainbowizer : MonoBehaviour
{
	public Renderer rend;
	public string rendererProperty = "_OutlineColor";
	public Color[] colors = new Color[]
	{
		Color.red,
		Color.yellow,
		Color.green,
		Color.cyan,
		Color.blue,
		Color.magenta
	};
	public float changeColourTime = 0.25f;
	public int currentIndex;
	private int nextIndex;
	private float lastChange;
	private float timer;

	private void Start()
	{
		if (colors == null || colors.Length < 2)
		{
			Debug.Log("Need to setup colors array in inspector");
		}
		this.nextIndex = (this.currentIndex + 1) % this.colors.Length;
	}

	private void Update()
	{
		if (this.rend != null && this.rend.material != null)
		{
			this.timer += Time.deltaTime;
			if (this.timer > this.changeColourTime)
			{
				this.currentIndex = (this.currentIndex + 1) % this.colors.Length;
				this.nextIndex = (this.currentIndex + 1) % this.colors.Length;
				this.timer = 0f;
			}
			// The blend factor is timer divided by changeColourTime. With 0.25 s set and 0.1 s
			// elapsed, the colour is 40% of the way from the current entry to the next.
			this.rend.material.SetColor(this.rendererProperty, Color.Lerp(this.colors[this.currentIndex], this.colors[this.nextIndex], this.timer / this.changeColourTime));
		}
	}
}
