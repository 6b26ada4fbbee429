using UnityEngine;

public class UIFpsCounter : MonoBehaviour
{

    public float updateInterval = 0.5f;

    private float accum = 0.0f; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float timeleft; // Left time for current interval

    private UILabel label;

    public Color error = Color.red;
    public Color warning = Color.yellow;
    public Color ok = Color.green;
    public Color great = Color.white;
    // Use this for initialization
    void Start()
    {
        timeleft = updateInterval;
        label = GetComponent<UILabel>();
    }

    // Update is called once per frame
    void Update()
    {
        timeleft -= Time.deltaTime;
        // Adds the instantaneous frame rate scaled by timeScale, so the readout drops while the
        // game is slowed and reads 0 while it is paused.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // display no fractional digits (F0 format)
            float fps = accum / frames;
            string format = string.Format("{0:F0} FPS", fps);
            label.text = "v:1.0 " + format;

            // Thresholds: under 10 is error, under 30 is warning, under 60 is ok, and 60 or more
            // is great.
            if (fps < 10)
                label.color = error;
            else
                if (fps < 30)
                    label.color = warning;
                else
                    if (fps < 60)
                        label.color = ok;
                    else
                        label.color = great;
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}
