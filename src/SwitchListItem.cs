using UnityEngine;

public class SwitchListItem : ListItem
{
	[SerializeField]
	private UI2DSprite switchSprite = null;

	[SerializeField]
	private UnityEngine.Sprite onSprite = null;

	[SerializeField]
	private UnityEngine.Sprite offSprite = null;

	private bool _state = false;

	public bool state
	{
		get
		{
			return _state;
		}
		set
		{
			_state = value;
			switchSprite.sprite2D = ((!value) ? offSprite : onSprite);
		}
	}

	public void display(HierarchicalListItemVO vo)
	{
		this.vo = vo;
		label.text = vo.labelText;
		// Scales the current left offset by depth, so an offset of 10 at level 2 becomes 30; each
		// call multiplies it again.
		label.leftAnchor.absolute *= vo.level + 1;
		state = vo.selected;
	}
}
