/*
 * Rebuilds an NGUI table of list items for one page and, when there is more than one page, appends
 * a pagination control. Item selections and page requests are passed on through this list's own
 * events. A caller answers a page request by calling display again with that page's data. Layout
 * waits on the reposition countdown in Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPaginatedList : MonoBehaviour
{
    public GameObject listItemPrefab;
    [SerializeField]
    private GameObject paginationPrefab;
    private UIPaginationControl paginationControl;
    private int reposition = -1;


    public event ListItemSelectedDelegate onListItemSelected;
    public event UIPaginationControl.PageRequestDelegate onPageChange;
    
    private void Start()
    {
    }

    private void pageChangeHandler( int pageNumber ){
        if( onPageChange != null )
            onPageChange( pageNumber );
    }

    public void display( List<ListItemVO> listItems, int currentPage, int totalPages ){
        // The old control's handler is removed before the old children, including that control,
        // are destroyed below.
        if( paginationControl != null )
            paginationControl.onPageChange -= pageChangeHandler;

        Dalvizo.Utils.DestroyAllChildren( gameObject );
        
        foreach( ListItemVO listItemVO in listItems ){
            GameObject listItem = NGUITools.AddChild( gameObject, listItemPrefab );
            listItem.name = "List Item " + listItemVO.id.ToString("D6");
            ListItem listItemView = listItem.GetComponent<ListItem>();
            listItemView.display( listItemVO );
            listItemView.onListItemSelected += handleListItemSelected;
            UIRect rect = listItem.GetComponent<UIRect>();
            rect.rightAnchor.target = transform;
            rect.leftAnchor.target = transform;
            rect.ResetAnchors ();
        }

        // A single page gets no pagination control.
        if( totalPages > 1 ){
            GameObject paginationObj = NGUITools.AddChild( gameObject, paginationPrefab );
            UIRect paginationRect = paginationObj.GetComponent<UIRect>();
            paginationRect.rightAnchor.target = transform;
            paginationRect.leftAnchor.target = transform;
            paginationRect.ResetAnchors ();

            paginationControl = paginationObj.GetComponent<UIPaginationControl>();
            paginationControl.display( currentPage, totalPages );
            // Page requests go out through pageChangeHandler. The list itself never changes page.
            paginationControl.onPageChange += pageChangeHandler;
        }


        // The table is repositioned on the fourth Update after display, once the new children have
        // had frames to set up.
        reposition = 3;
    }

    private void Update(){
        if( reposition == 0 ){
            // Unlike UIHierarchyList, this needs both a UITable and a UIScrollView on the same
            // object.
            GetComponent<UITable>().Reposition();
            GetComponent<UIScrollView>().ResetPosition ();
        }
        reposition--;
    }

    private void handleListItemSelected( int id ){
        if( onListItemSelected != null )
            onListItemSelected( id );
    }
}
