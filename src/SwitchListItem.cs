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

	private int? baseLeftAbsolute = null;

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
		// Scales the original left offset by depth, so an offset of 10 at level 2 becomes 30; each
		// call starts again from the original offset.
		if (!baseLeftAbsolute.HasValue)
		{
			baseLeftAbsolute = label.leftAnchor.absolute;
		}
		label.leftAnchor.absolute = baseLeftAbsolute.Value * (vo.level + 1);
		state = vo.selected;
	}
}
