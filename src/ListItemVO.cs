/*
 * Serializable data for one list row, with an id, primary and secondary text and an icon, plus a
 * parameterless constructor for serialization and subclasses.
 */
using Minotia.View;
using UnityEngine;

public delegate void ListItemVOClickDelegate();

[System.Serializable]
public class ListItemVO {
    public int id;
    public string labelText;
    public string secondaryLabelText;
    public Sprite icon;

    public ListItemVO(int id, string labelText, string secondaryLabelText, Sprite icon) {
        this.id = id;
        this.labelText = labelText;
        this.secondaryLabelText = secondaryLabelText;
        this.icon = icon;
    }

    public ListItemVO() { }

}
