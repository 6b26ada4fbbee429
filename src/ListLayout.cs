/*
 * Rebuilds its children from listItems when Start runs: each entry gets a prefab instance that
 * displays it, takes the layout's left and right anchors, and forwards its selection through
 * onListItemSelected. A UIGrid on the same object then lays the instances out, using a measured
 * item height as its cell height.
 */
using UnityEngine;

public class ListLayout : MonoBehaviour {
    public GameObject listItemPrefab;
    public ListItemVO[] listItems;
    public UIRect.AnchorPoint leftAnchor;
    public UIRect.AnchorPoint rightAnchor;
    
    public event ListItemSelectedDelegate onListItemSelected;

    // Use this for initialization
    void Start () {
        display();    
    }
	
	public void display()
    {
        Dalvizo.Utils.DestroyAllChildren(gameObject);   
		int maxHeight = 0;
		
        foreach(ListItemVO li in listItems)
        {
            GameObject go = NGUITools.AddChild(gameObject, listItemPrefab);
            go.name = "List Item " + li.id;
			
            ListItem item = go.GetComponent<ListItem>();
            item.display(li);
            item.onListItemSelected += listItemSelected;
            
            UIRect rect = go.GetComponent<UIRect>();
			
			// This is overwritten on every pass, so the grid uses the height of the last item
			// built. With an empty listItems it stays 0.
			maxHeight = Mathf.FloorToInt(NGUIMath.CalculateRelativeWidgetBounds(go.transform).size.y);
			
			rect.rightAnchor = rightAnchor;
			rect.leftAnchor = leftAnchor;
			rect.ResetAnchors();
        }
	
		var grid = GetComponent<UIGrid>();
		
		grid.cellHeight = maxHeight;
		grid.Reposition();
    }

    void listItemSelected(int id)
	{	Debug.Log("HELLO:" + id);
		if(onListItemSelected != null)
		{
        	onListItemSelected(id);
		}
	}


}
