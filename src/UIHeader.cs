/*
 * A header bar view that forwards clicks from its menu, refresh, back and home NGUI buttons as
 * separate events. Start routes all four buttons to one shared handler, so Start must run before
 * any clicks reach subscribers. setButtonActive shows or hides the menu, refresh or back button.
 */
using Minotia.View;
using UnityEngine;

public class UIHeader : MinotiaView
{
	[SerializeField]
	private UIButton menu = null;

	[SerializeField]
	private UIButton refresh = null;

	[SerializeField]
	private UIButton back = null;

	[SerializeField]
	private UIButton home = null;

	public event BasicDelegate onMenuClicked;

	public event BasicDelegate onRefreshClicked;

	public event BasicDelegate onBackClicked;

	public event BasicDelegate onHomeClicked;

	private void Start()
	{
		UIEventListener.Get(menu.gameObject).onClick += new UIEventListener.VoidDelegate(onClick);
		UIEventListener.Get(refresh.gameObject).onClick += new UIEventListener.VoidDelegate(onClick);
		UIEventListener.Get(back.gameObject).onClick += new UIEventListener.VoidDelegate(onClick);
		UIEventListener.Get(home.gameObject).onClick += new UIEventListener.VoidDelegate(onClick);
	}

	/// <summary>
	/// Finds the button by comparing the clicked GameObject with each button's own. A click on a
	/// button with no subscribers does nothing.
	/// </summary>
	private void onClick(GameObject go)
	{
		Debug.Log("onClick");
		if (go == menu.gameObject)
		{
			if (this.onMenuClicked != null)
			{
				this.onMenuClicked();
			}
		}
		else if (go == refresh.gameObject)
		{
			if (this.onRefreshClicked != null)
			{
				this.onRefreshClicked();
			}
		}
		else if (go == back.gameObject)
		{
			if (this.onBackClicked != null)
			{
				this.onBackClicked();
			}
		}
		else if (go == home.gameObject && this.onHomeClicked != null)
		{
			this.onHomeClicked();
		}
	}

	public void setButtonActive(HeaderButton button, bool state)
	{
		GameObject gameObject = null;
		switch (button)
		{
		case HeaderButton.menu:
			gameObject = menu.gameObject;
			break;
		case HeaderButton.refresh:
			gameObject = refresh.gameObject;
			break;
		case HeaderButton.back:
			gameObject = back.gameObject;
			break;
		}
		// Any value not matched in the switch, such as the home button, leaves this null, so the
		// call has no effect.
		if (gameObject != null)
		{
			NGUITools.SetActive(gameObject, state);
		}
	}
}
