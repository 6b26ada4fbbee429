/*
 * Fills the primary and secondary labels from a list item value object and keeps the object.
 */
using UnityEngine;

public class JobListItem : ListItem
{

    public UILabel secondaryLabel;

	public override void display( ListItemVO vo ){
		this.vo = vo;
		label.text = vo.labelText;
		secondaryLabel.text = vo.secondaryLabelText;
	}
}
