/*
 * Shows a ListItemVO in a label and an icon. Clicking raises onListItemSelected with the displayed
 * item's id, so display() must run before any click reaches onClick.
 */
using Minotia.View;
using UnityEngine;
using UnityEngine.UI;

public delegate void ListItemSelectedDelegate(int id);

public class ListItem : MonoBehaviour {
    public UILabel label;
    public UI2DSprite icon;
    public UIButton btn;

    public event ListItemSelectedDelegate onListItemSelected;

    protected ListItemVO vo;

    // Use this for initialization
    void Start() {
        // The click is taken from btn's object, or from this object when btn is unset. Assigning
        // with = replaces any existing onClick on that listener.
        if (btn == null) {
            UIEventListener.Get(gameObject).onClick = onClick;
        } else {
            UIEventListener.Get(btn.gameObject).onClick = onClick;
        }
    }

    public virtual void display(ListItemVO vo) {
        this.vo = vo;

        label.text = vo.labelText;

        icon.sprite2D = vo.icon;
    }

    public virtual void onClick(GameObject go) {
        if(onListItemSelected != null) {
            onListItemSelected(vo.id);
        }
    }
}
