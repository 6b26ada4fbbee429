using UnityEngine;

/// <summary>
/// This Update hides MaterialShift's Update, so the transition check never runs here.
/// </summary>
public class MenuBackgroundShift : MaterialShift
{

	// Use this for initialization
	void Start ()
	{
		
	}

    // Update is called once per frame
    void Update()
    {
    }
}
