/*
 * Drives four NGUI buttons and a page label. It never changes page itself but raises onPageChange
 * with a requested 1-based page number. display stores the current and total page counts and
 * enables only the buttons whose requests stay within 1 to totalPages.
 */
using UnityEngine;

public class UIPaginationControl : MonoBehaviour
{
    [SerializeField]
    private UIButton nextBtn;
    [SerializeField]
    private UIButton prevBtn;
    [SerializeField]
    private UIButton firstBtn;
    [SerializeField]
    private UIButton lastBtn;
    [SerializeField]
    private UILabel pageLbl;
    private int currentPage;
    private int totalPages;

    public delegate void PageRequestDelegate( int pageNumber );
    public event PageRequestDelegate onPageChange;

    private void Start () {
        UIEventListener.Get (nextBtn.gameObject).onClick += onClick;
        UIEventListener.Get (prevBtn.gameObject).onClick += onClick;
        UIEventListener.Get (firstBtn.gameObject).onClick += onClick;
        UIEventListener.Get (lastBtn.gameObject).onClick += onClick;
    }

    /// <summary>
    /// All four buttons share this handler and are told apart by their GameObject. Next and
    /// previous step from the page stored by the last display call.
    /// </summary>
    private void onClick( GameObject go ){
        Debug.Log ("onClick");
        if (go == nextBtn.gameObject) {
            if( onPageChange != null )
                onPageChange( currentPage + 1 );
        } else if (go == prevBtn.gameObject) {
            if( onPageChange != null )
                onPageChange( currentPage - 1 );
        } else if (go == firstBtn.gameObject) {
            if( onPageChange != null )
                onPageChange( 1 );
        } else if (go == lastBtn.gameObject) {
            if( onPageChange != null )
                onPageChange( totalPages );
        }
    }

    public void display( int currentPage, int totalPages ){
        this.currentPage = currentPage;
        this.totalPages = totalPages;
        // For example, page 1 of 3 enables next and last and disables first and previous, and page
        // 3 of 3 does the reverse.
        nextBtn.isEnabled = this.currentPage < this.totalPages;
        lastBtn.isEnabled = this.currentPage < this.totalPages;
        firstBtn.isEnabled = this.currentPage > 1;
        prevBtn.isEnabled = this.currentPage > 1;
        pageLbl.text = "Page " + currentPage + " of " + totalPages;
    }
}
