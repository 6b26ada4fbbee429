using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UICarousel : MonoBehaviour
{
    [System.Serializable]
    public class CarouselElement
    {
        public Transform trans;
        public Vector3 localPosition;
           
        UIWidget widget;
        bool childListPopulated;
        List<UIWidget> childWidgets = new List<UIWidget>();
            
        public CarouselElement(Transform t, Vector3 p)
        {
            trans = t;
            localPosition = p;
        }

        public UIWidget CachedWidget
        {
            get 
            {
                if (!widget)
                {
                    widget = trans.GetComponent<UIWidget>();
                }
                return widget;
            }
        }

        public List<UIWidget> CachedChildWidgets
        {
            get
            {
                // The child widgets are gathered on first access and never refreshed, so widgets
                // added later are not tinted.
                if (!childListPopulated)
                {
                    childWidgets = ArrayHelpers.ToList(trans.GetComponentsInChildren<UIWidget>());
                    childListPopulated = true;
                }
                return childWidgets;
            }
        }
    }


    /***********************************
    *                                  *
    *  Properties, all FIELDS. Urgh.   *
    *                                  *
    ***********************************/

    public delegate void CenterDelegate(GameObject centeredObject);

    public delegate void SelectionDelegate(int id);

    // Caches
    Transform trans;
    UIPanel panel;
    UIScrollView scrollView;
    GameObject centeredObject;

    // Variables
    [SerializeField] private bool applyColorToChildren = false;
    [SerializeField] private AnimationCurve alphaRolloff = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, .5f)); //animationCurves evaluate along a curve.
    [SerializeField] private AnimationCurve scaleRolloff = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, .5f));
    [SerializeField] private AnimationCurve directionRolloff = new AnimationCurve(new Keyframe(0, 1), new Keyframe(.5f, 1), new Keyframe(1, 0));
    [SerializeField] private AnimationCurve depthRolloff = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
    [SerializeField] private float directionalOffset = 32f;
    [SerializeField] private float depthOffset = 32f;
    [SerializeField] private Gradient colorTransition = new Gradient();
    [SerializeField] private float springStrength = 8f;

    bool isCentered = true;
    List<CarouselElement> elements = new List<CarouselElement>();


    public event CenterDelegate OnCenterEvent;
    public event SelectionDelegate OnSelectionEvent;

    //Init
    void Awake()
    {
       	//Caching like a boss.
        trans = transform;
        panel = NGUITools.FindInParents<UIPanel>(gameObject);
        scrollView = panel.GetComponent<UIScrollView>();

        if (panel && scrollView)
        {
            // These callbacks replace any handlers already assigned on the panel and scroll view
            // rather than adding to them.
            panel.onClipMove = OnMove;
            scrollView.onMomentumMove = CenterOn;
            scrollView.onDragFinished = CenterOn;
            scrollView.onStoppedMoving = CenterOn;
        }
        
        // Verify, Unity style
        if (!panel || !scrollView) 
        {
            enabled = false;
        }
       
	    //Neither a horizontal nor a vertical scroller.
        if (!IsHorizontalScroll() && !IsVerticalScroll())
        {
            Debug.LogWarning("Scroll View Movement must be set to Horizontal or Vertical in order for it to act as a carousel.");
            enabled = false; //self disable.
        }

        PopulateChildList();
        SortBasedOnScrollMovement();
        UpdateElements();

        isCentered = true;

    }

    protected virtual void OnMove(UIPanel panel)
    {
        UpdateElements(); //simple!
    }

    

    public void SortBasedOnScrollMovement()
    {
        if (!scrollView)
        {
            return;
        }

        // Instead of resetting child positions directly, their ordering in the list Array. Reset child positions based on that.
        if (IsHorizontalScroll())
        {
            // Sorts by the stored positions, then respaces the elements evenly in that order.
            // Horizontal goes left to right; vertical goes top to bottom.
            GetChildList().Sort(SortHorizontal);
        }
        else if (IsVerticalScroll())
        {
            GetChildList().Sort(SortVertical);
        }

        ResetChildPositions();
    }



    [ContextMenu("Sort Alphabetically")]
    public void SortAlphabetically()
    {
        if (!scrollView)
        {
            return;
        }

        GetChildList().Sort(SortByName);

        ResetChildPositions();
    }

    public int SortByName(CarouselElement a, CarouselElement b)
    {
        return String.Compare(a.trans.gameObject.name, b.trans.gameObject.name);
    }


    public int SortHorizontal(CarouselElement a, CarouselElement b)
    {
        return a.localPosition.x.CompareTo(b.localPosition.x);
    }


    public int SortVertical(CarouselElement a, CarouselElement b)
    {
        // The arguments are reversed, so a higher y sorts first.
        return b.localPosition.y.CompareTo(a.localPosition.y);
    }

    private bool IsHorizontalScroll()
    {
        return scrollView ? (scrollView.movement == UIScrollView.Movement.Horizontal) : false;
    }


    private bool IsVerticalScroll()
    {
        return scrollView ? (scrollView.movement == UIScrollView.Movement.Vertical) : false;
    }


    /// <summary>
    /// Spreads the elements evenly across one panel length. For example, 4 elements in a
    /// 400-unit-wide panel sit at x = 0, 100, 200 and 300. The panel must already exist here.
    /// </summary>
    private void ResetChildPositions()
    {
        for (int i = 0; i < elements.Count; i++)
        {
            elements[i].localPosition = IsHorizontalScroll() ? 
                new Vector3(i * (panel.width / elements.Count), 0, 0) :		//pretty "dirty" way to make sure positions are right.
                new Vector3(0, -i * (panel.height / elements.Count), 0); 
        }

        UpdateElements();
        
    }

    /// <summary>
    /// Each element's logical position is wrapped to stay within half a panel of the view centre,
    /// then the visible transform is derived from it. This is what makes the list loop.
    /// </summary>
    public void UpdateElements()
    {
        isCentered = false;

        // Reposition elements to the far side if they are too far away to justify being on the opposite side.
        for (int i = 0; i < elements.Count; i++)
        {
            // over-the-top null checks
            if (!elements[i].trans)
            {
                // Destroyed elements are dropped, and the loop carries on with the next one.
                elements.RemoveAt(i);
                i--;
                continue;
            }
            var element = elements[i];

            // How far away we are in our horizontal dimension.
            float halfPanelDimension = IsHorizontalScroll() ? panel.width / 2 : panel.height / 2;
            var panelDimension = halfPanelDimension * 2;

            if (IsHorizontalScroll())
            {
                float xDistance = element.localPosition.x - ChildRelativePanelCenter(panel).x;

                if (xDistance < -halfPanelDimension)
                {
                    Vector3 pos = element.localPosition;
                    // An element that has drifted more than half a panel behind jumps one full
                    // panel length ahead. For example, with a width of 400 and the centre at 0, x
                    // = -250 becomes 150.
                    pos.x += panelDimension;
                    xDistance = pos.x - ChildRelativePanelCenter(panel).x;
                    element.localPosition = pos;
                }
                else if (xDistance > halfPanelDimension)
                {
                    Vector3 pos = element.localPosition;
                    pos.x -= panelDimension;
                    element.localPosition = pos;
                }
            }
            else if (IsVerticalScroll())
            {
                float yDistance = element.localPosition.y - ChildRelativePanelCenter(panel).y;
               
                if (yDistance < -halfPanelDimension)
                {
                    Vector3 pos = element.localPosition;
                    pos.y += panelDimension;
                    yDistance = pos.y - ChildRelativePanelCenter(panel).y;
                    element.localPosition = pos;
                }
                else if (yDistance > halfPanelDimension)
                {
                    Vector3 pos = element.localPosition;
                    pos.y -= panelDimension;
                    element.localPosition = pos;
                }
            }
        }



        //Adjust the alpha and color values for the special effect! 
        foreach (CarouselElement ce in elements)
        {
            //to simplify, all elements will be assumed equal distance along the scroll axis.
            float normalizedCenterDistance = 
                IsHorizontalScroll() ? Mathf.Clamp01(Vector3.Distance(ce.localPosition, ChildRelativePanelCenter(panel)) / (panel.width / 2)) :
                Mathf.Clamp01(Vector3.Distance(ce.localPosition, ChildRelativePanelCenter(panel)) / (panel.height / 2));

            ce.trans.localScale = new Vector3(scaleRolloff.Evaluate(normalizedCenterDistance), 
                scaleRolloff.Evaluate(normalizedCenterDistance), 
                scaleRolloff.Evaluate(normalizedCenterDistance));


            // The offset from the centre is doubled, and directionRolloff then pulls it back in,
            // so items compress toward the edges. depthDelta drives both the side offset and the z
            // offset.
            Vector3 centerRelativeLocalPosition = (ce.localPosition - ChildRelativePanelCenter(panel)) * 2f;


            float axisDelta = IsHorizontalScroll() ? directionRolloff.Evaluate(Vector3.Distance(centerRelativeLocalPosition, Vector3.zero) / panel.width) : 
                                                    directionRolloff.Evaluate(Vector3.Distance(centerRelativeLocalPosition, Vector3.zero) / panel.height);
            float depthDelta = IsHorizontalScroll() ? depthRolloff.Evaluate(Vector3.Distance(centerRelativeLocalPosition, Vector3.zero) / panel.width) : 
                                                depthRolloff.Evaluate(Vector3.Distance(centerRelativeLocalPosition, Vector3.zero) / panel.height);
            
            Vector3 newPositionOffset = IsHorizontalScroll() ? 
                new Vector3(0, directionalOffset * depthDelta, depthOffset * depthDelta) :
                new Vector3(directionalOffset * depthDelta, 0, depthOffset * depthDelta);
            
            // The live transform is derived from the stored localPosition, which is left
            // untouched, so the layout can be recomputed on every move.
            ce.trans.localPosition = centerRelativeLocalPosition * axisDelta + ChildRelativePanelCenter(panel) + newPositionOffset;

            if (applyColorToChildren) //By Request, let's apply these to all child Uiwidgets.
            {
                for (int i = 0; i < ce.CachedChildWidgets.Count; i++) 
                {
                    // Every child widget gets the full gradient colour, including alpha. The
                    // element's own alpha is then set afterwards.
                    ce.CachedChildWidgets[i].color = colorTransition.Evaluate(normalizedCenterDistance);
                }
                
                ce.CachedWidget.alpha = alphaRolloff.Evaluate(normalizedCenterDistance);
            }
            else //normal transition
            {
                ce.CachedWidget.alpha = alphaRolloff.Evaluate(normalizedCenterDistance);
                // Only RGB is taken from the gradient; the alpha that alphaRolloff just set is
                // kept.
                ce.CachedWidget.color = new Color(colorTransition.Evaluate(normalizedCenterDistance).r,
                    colorTransition.Evaluate(normalizedCenterDistance).g,
                    colorTransition.Evaluate(normalizedCenterDistance).b,
                    ce.CachedWidget.color.a);
            }
            

        }

        // Restarting the routine makes the selection event fire once, at the end of the last frame
        // in which the carousel moved.
        StopCoroutine("SelectionCompleteRoutine");
        StartCoroutine("SelectionCompleteRoutine");

        SortDepth();
    }

    IEnumerator SelectionCompleteRoutine()
    {
        yield return new WaitForEndOfFrame();

        //Fire off any event handlers
        if(OnSelectionEvent != null)
        {
            // Reports -1 when the list is empty.
            OnSelectionEvent(elements.IndexOf(NearestChildToCenter()));	//bubble up that this carousel is okay for a selection. Able to notify additional listening objects.
        }
    }

    // Returns the current center of the panel. Since the panel is draggable prior to the children moving, (this can be the case with bounce/inertia) we have to do this or our distances will be all messed up.
    private Vector3 ChildRelativePanelCenter(UIPanel panel)
    {
        // The clip offset follows the dragged panel, so distances are measured in the children's
        // space.
        return new Vector3(panel.clipOffset.x, panel.clipOffset.y, 0);
    }

    // Returns the element closest to our centering point.
    private CarouselElement NearestChildToCenter()
    {
        if (elements.Count == 0)
        {
            return null;
        }

        CarouselElement closest = elements[0];
        float dist = Mathf.Infinity;

        for (int i = 0; i < elements.Count; i++)
        {
            float newDist = Vector3.Distance(elements[i].localPosition, ChildRelativePanelCenter(panel));
            if (newDist < dist)
            {
                closest = elements[i];
                dist = newDist;
            }
        }

        return closest;
    }

    //Let's make this dude the active guy. Auto-animate this to it over time. (oooh, snazzy.)
    public void CenterOn(CarouselElement target)
    {
        if (target.trans && scrollView && panel)
        {
            var panelTrans = panel.cachedTransform;

            // When we center on a child, focus on it.
            centeredObject = target.trans.gameObject;

            // Beginning the SpringPanel
            if (Application.isPlaying)
            {
                // Moves the panel so that the target's stored position ends up at the current clip
                // centre.
                SpringPanel.Begin(panel.cachedGameObject, panelTrans.localPosition - (target.localPosition - ChildRelativePanelCenter(panel)), springStrength);
            }
        }
        else
        {
            centeredObject = null;
            // When we're not focused, keep us that way.
        }

        // Set even when there is no target, which leaves centeredObject null.
        isCentered = true;

        if (OnCenterEvent != null)
        {
            OnCenterEvent(centeredObject);
        }
    }

    // Overload of CenterOn to auto focus on the nearest child to the current panel center.
    public void CenterOn()
    {
        CenterOn(NearestChildToCenter());
    }

    // Returns true if the carousel is currently centered on a child.
    public bool IsCentered()
    {
        return isCentered;
    }

    // Method to find out if the Game Object provided is centered on.
    public bool IsFocussedOn(GameObject go)
    {
        // Throws when the carousel has no elements.
        return NearestChildToCenter().CachedWidget.cachedGameObject == go;
    }

    // Sets the target to one item and a time before or previous to the active item.
    [ContextMenu ("Previous Element")]
    public void NavigateToPrevious()
    {
        if (elements.Count == 0)
        {
            return;
        }

        CarouselElement closest = elements[0];
        float dist = Mathf.Infinity;
		
        for (int i = 0; i < elements.Count; i++)
        {
			//Using the scrolling direction forces us to do slightly different code.
			if(IsHorizontalScroll())
			{
	            float newDist = Vector3.Distance(elements[i].localPosition, ChildRelativePanelCenter(panel));
	            
	            if (newDist < dist)
	            {
	                // Considers only elements on the left of the centre, other than the centred
	                // one. If there are none, elements[0] is centred.
	                if ((elements[i].localPosition.x < ChildRelativePanelCenter(panel).x) && elements[i].trans != NearestChildToCenter().trans)
	                {
	                    closest = elements[i];
	                    dist = newDist;
	                }
	            }
	        }	
			else if(IsVerticalScroll())
			{
				float newDist = Vector3.Distance(elements[i].localPosition, ChildRelativePanelCenter(panel));
	            if (newDist < dist)
	            {
	                // Vertically, "previous" means an element above the centre.
	                if ((elements[i].localPosition.y > ChildRelativePanelCenter(panel).y) && elements[i].trans != NearestChildToCenter().trans)
	                {
	                    closest = elements[i];
	                    dist = newDist;
	                }
	            }
			}
        }
        
        CenterOn(closest);
    }

    [ContextMenu ("Next Element")]
    public void NavigateToNext()
    {
        if (elements.Count == 0)
        {
            return;
        }

        CarouselElement closest = elements[0];
        float dist = Mathf.Infinity;
		for (int i = 0; i < elements.Count; i++)
		{
            //Using the scrolling direction forces us to do slightly different code.
            if(IsHorizontalScroll())
            {
                float newDist = Vector3.Distance(elements[i].localPosition, ChildRelativePanelCenter(panel));
                if (newDist < dist)
                {
                    if ((elements[i].localPosition.x > ChildRelativePanelCenter(panel).x) && elements[i].trans != NearestChildToCenter().trans)
                    {
                        closest = elements[i];
                        dist = newDist;
                    }
                }
            }	
            else if(IsVerticalScroll())
            {
                float newDist = Vector3.Distance(elements[i].localPosition, ChildRelativePanelCenter(panel));
                if (newDist < dist)
                {
                    // Vertically, "next" means an element below the centre.
                    if ((elements[i].localPosition.y < ChildRelativePanelCenter(panel).y) && elements[i].trans != NearestChildToCenter().trans)
                    {
                        closest = elements[i];
                        dist = newDist;
                    }
                }
            }
        }
        
        CenterOn(closest);
    }

    // Method to get a child's localPosition from their transform.
    public CarouselElement ElementWithTransform(Transform t)
    {
        if (elements.Count == 0)
        {
            return null;
        }

        for (int i = 0; i < elements.Count; i++)
        {
            if (elements[i].trans == t)
            {
                return elements[i];
            }
        }
        return null;
    }

    // A "safe" method to set the parent of a child given. This way we can make sure the panel refreshes in scrollview.restrictWithinBounds.
    public void AddChild(Transform t)
    {
        if (t)
        {
            // Rebuilding the list discards the current ordering, and ResetChildPositions then
            // respaces the elements in child order.
            t.parent = transform;
            PopulateChildList();

            ResetChildPositions();
            UpdateElements();
        }
        
        panel.ResetAndUpdateAnchors();
    }

    // Returns the list of elements that make up our children. Optionally refresh it (expensive!)
    public List<CarouselElement> GetChildList(bool repopulate = false)
    {
        if (repopulate)
        {
            PopulateChildList();
        }
        return elements;
    }

    // We internally manage our own list now, so that we can freely reorder it.
    private void PopulateChildList()
    {
        // Stored positions are taken from the children's current transforms, which UpdateElements
        // may already have moved.
        elements.Clear();

        for (int i = 0; i < trans.childCount; i++)
        {
            elements.Add( new CarouselElement(trans.GetChild(i), trans.GetChild(i).localPosition));
        }
    }

    // Depth sorting should only trigger on movement.
    private void SortDepth()
    {
        List<CarouselElement> sortingList = new List<CarouselElement>();
        List<CarouselElement> depthSortedList = new List<CarouselElement>();
        List<List<UIWidget>> widgetObjectsList = new List<List<UIWidget>>(); // 3D array in the making
        List<List<UIWidget>> depthSortedItems = new List<List<UIWidget>>();

        // First, create a relative copy of the element list
        for (int i = 0; i < elements.Count; i++)
        {
            CarouselElement element = new CarouselElement(elements[i].trans, elements[i].localPosition);
            sortingList.Add(element);
        }
       
        // Loop through all of our elements, sorting them by their distance.
        while (sortingList.Count > 0)
        {
            int closestElement = 0;
            float currentMinDistance = Mathf.Infinity;
            
            // First, determine our closest element to the center.
            for (int i = 0; i < sortingList.Count; i++)
            {
                float dist = Vector3.Distance(sortingList[i].localPosition, ChildRelativePanelCenter(panel));
                if (dist < currentMinDistance)
                {
                    closestElement = i;
                    currentMinDistance = dist;
                }
            }

            // Get all of the widget objects off of them (this can contain multiple widgets per element)
            widgetObjectsList.Add(ArrayHelpers.ToList(sortingList[closestElement].trans.GetComponentsInChildren<UIWidget>()));

            // Find the highest depth widget
            int currentDepth = 10000000 - 50; //50 is my arbitrary buffer zone.
            int widgetMemory = 0;

            while (widgetObjectsList.Count > 0)
            {
                for (int widgetList = 0; widgetList < widgetObjectsList.Count; widgetList++)
                {
                    depthSortedItems.Add(new List<UIWidget>());

                    while (widgetObjectsList[widgetList].Count > 0)
                    {
                        for (int widgetNumber = 0; widgetNumber < widgetObjectsList[widgetList].Count; widgetNumber++)
                        {
                            if (widgetObjectsList[widgetList][widgetNumber].depth < currentDepth)
                            {
                                currentDepth = widgetObjectsList[widgetList][widgetNumber].depth;
                                widgetMemory = widgetNumber;
                            }
                        }

                        depthSortedItems[depthSortedItems.Count - 1].Add(widgetObjectsList[widgetList][widgetMemory]);
                        widgetObjectsList[widgetList].RemoveAt(widgetMemory);
                        widgetMemory = 0;
                        currentDepth = 10000000 - 50;
                    }
                }

                if (widgetObjectsList[0].Count == 0)
                {
                    widgetObjectsList.RemoveAt(0);
                }
                
            }


            depthSortedList.Add(new CarouselElement(sortingList[closestElement].trans, sortingList[closestElement].localPosition));

            sortingList.RemoveAt(closestElement);
        }

        // Re-Sort widget depth. Give us a buffer?
        for (int element = 0; element < depthSortedList.Count; element++)
        {
            // With a panel depth of 0 and 3 elements, the bases are 3, 2 and 1, and the child
            // widgets of the nearest element become 4, 5 and so on. Those can overlap the other
            // bases.
            depthSortedList[element].CachedWidget.depth = (panel.depth) + (depthSortedList.Count - element);

            for (int widget = 0; widget < depthSortedItems[element].Count; widget++)
            {
                depthSortedItems[element][widget].depth = depthSortedList[element].CachedWidget.depth + widget + 1;
            }
        }
    }

    public GameObject GetCurrentTarget() 
    {
        // Throws when the carousel has no elements.
        return NearestChildToCenter().trans.gameObject;
    }
}
