/*
 * Adds a nesting level, a selected flag and a reference string to list item data. The full
 * constructor sets the base id and labelText but leaves secondaryLabelText and icon at their
 * defaults.
 */
using Minotia.View;
using UnityEngine;
using UnityEngine.UI;

public class HierarchicalListItemVO : ListItemVO {
    public string reference = string.Empty;
    public int level = 0;
    public bool selected = false;
    public HierarchicalListItemVO() {
    }

    public HierarchicalListItemVO(int id, string labelText, int level, bool selected, string reference) {
        this.id = id;
        this.labelText = labelText;
        this.level = level;
        this.selected = selected;
        this.reference = reference;
    }
}
