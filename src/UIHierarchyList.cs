/*
 * Builds an NGUI table of switch items from a flat list of value objects, in which deeper levels
 * following an item mark its descendants. Toggling an item gives every following item with a
 * greater level the same state, then raises onListItemSelected. The id handed back by an item view
 * is used directly as an index into both the value and view lists, so ids must match list
 * positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIHierarchyList : MonoBehaviour
{
    [SerializeField]
    private GameObject listItemPrefab;
    private List<HierarchicalListItemVO> listItemVOs;
    private List<SwitchListItem> listItemViews;
    private int reposition = -1;

    public event ListItemSelectedDelegate onListItemSelected;
    
    private void Start()
    {
    }

    public void display( List<HierarchicalListItemVO> listItems ){
        listItemVOs = listItems;
        // Views are rebuilt from scratch, so listItemViews positions line up with listItems
        // positions.
        listItemViews = new List<SwitchListItem>();
        Dalvizo.Utils.DestroyAllChildren( gameObject );
        
        foreach( HierarchicalListItemVO listItemVO in listItems ){
            GameObject listItem = NGUITools.AddChild( gameObject, listItemPrefab );
            // D6 pads to six digits, so id 42 gives "List Item 000042".
            listItem.name = "List Item " + listItemVO.id.ToString("D6");
            SwitchListItem listItemView = listItem.GetComponent<SwitchListItem>();
            listItemView.display( listItemVO );
            listItemView.onListItemSelected += handleListItemSelected;
            UIRect rect = listItem.GetComponent<UIRect>();
            rect.rightAnchor.target = transform;
            rect.leftAnchor.target = transform;
            rect.ResetAnchors ();
            listItemViews.Add (listItemView);
        }

        // Starts a countdown. The table is repositioned on the fourth Update after this call,
        // giving the new children frames to set up.
        reposition = 3;
    }

    private void Update(){
        if( reposition == 0 ){
            GetComponent<UITable>().Reposition();
            UIScrollView scrollView = GetComponent<UIScrollView>();
            if( scrollView != null )
                scrollView.ResetPosition ();
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
                widget.height = Mathf.CeilToInt( NGUIMath.CalculateRelativeWidgetBounds( transform ).size.y );
        }
        reposition--;
    }

    private void handleListItemSelected( int id ){

        int level = listItemVOs [id].level;
        bool state;
        int i;

        // The new state is the inverse of the clicked item's stored selection and is applied to
        // both view and data.
        state = !listItemVOs [id].selected;

        // updated the views
        listItemViews[id].state = state;


        listItemVOs [ id ].selected = state = state;

        bool test = state;
        // Descendants are the run of following items with a deeper level. For example, with levels
        // 0,1,2,1,0, toggling index 0 updates indices 1 to 3 and stops at index 4.
        if (id < listItemVOs.Count - 1) {
            for (i = id + 1; i < listItemVOs.Count; i++) {
                if (listItemVOs [i].level > level) {
                    SwitchListItem listItemView = listItemViews[i];
                    listItemVOs [i].selected = state = test;
                    listItemView.state = state;
                } else {
                    break;
                }
            }
        }

        // This should be done last to allow changes to both views and data model
        if ( onListItemSelected != null )
            onListItemSelected( id );
    }

    /// <summary>
    /// Returns positions of switched-on views, read from the views rather than the value objects.
    /// It is empty before the first display.
    /// </summary>
    public List<int> selectedIds
    {
        get {
            List<int> ids = new List<int> ();
            if (listItemViews == null) {
                return ids;
            }
            for (int i = 0; i < listItemViews.Count; i++) {
                if(listItemViews[i].state){
                    ids.Add(i);
                }
            }
            return ids;
        }
    }
}
