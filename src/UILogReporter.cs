/*
 * Shows or hides a group of log view objects together, and puts the latest log string in a label,
 * replacing earlier text.
 */
using UnityEngine;

public class UILogReporter : MonoBehaviour
{
    private UIAnchor anchor;
    private UIStretch stretch;
    private bool open = false;

    public UILabel logLabel;
	public Transform[] logView;
	void Awake()
	{
		// The starting state follows the first view's active flag, so the first Open call hides
		// the group if it starts visible.
		if (logView.Length > 0 && logView[0].gameObject.activeSelf)
		{
		    open = true;
		}
	}
	public void Open()
	{
	    open = !open;
		if (open)
		{
		    foreach (Transform t in logView)
		    {
		        t.gameObject.SetActive(true);
		    }
		}
		else
		{
		    foreach (Transform t in logView)
		    {
		        t.gameObject.SetActive(false);
		    }
		}
	}
    public void Log(string _log)
    {
        logLabel.text = _log;

    }
}
