/*
 * Static helpers that show and hide a MinotiaView by fading or sliding its container with NGUI
 * tweens. Each transition runs cleanUpEvents, calls the view's willAppear or willDisappear, starts
 * a tween and registers onTransitionInEnd or onTransitionOutEnd on its onFinished. Those handlers
 * read UITweener.current, find the MinotiaView on the tweened object or its direct parent, and
 * call didAppear or didDisappear. The out handler also deactivates the object where the view was
 * found.
 */
using UnityEngine;
using Dalvizo;

namespace Minotia.View
{
    //Utility class for MinotiaView Transitions
    public class TransitionController : MonoBehaviour
    {
        //default duration of tweens in and of screens.
        public static float TWEEN_LENGTH = 0.5f;
        
        
        //Simple fade in, programmatically do not access.	
        public static UITweener transitionIn(MinotiaView view) 
        {
            return transitionIn(view, 1);
        }
        //Simple fade in, programmatically do not access.	
        public static UITweener transitionIn(MinotiaView view, float targetAlpha) 
        {
            // This drops the end handlers from any earlier tween on the container, so a fade-out
            // still in progress cannot deactivate the view after this fade-in has begun.
            cleanUpEvents(view);
            
            // An inactive view starts fully transparent so the fade runs up from 0. A view that is
            // already active fades from whatever alpha it has.
            if (!view.GetActive()) 
            {
                view.container.GetComponent<UIRect>().alpha = 0;
                Dalvizo.Utils.SetActive(view.gameObject, true);
            }
            
            view.willAppear();
            
            UITweener tween = TweenAlpha.Begin(view.container, TWEEN_LENGTH, targetAlpha);
            
            EventDelegate.Add(tween.onFinished, onTransitionInEnd);
            
            return tween;
        }
        
        //Simple fade out, programmatically do not access.
        public static UITweener transitionOut(MinotiaView view) 
        {
            view.willDisappear();
            
            cleanUpEvents(view);
            
            UITweener tween = TweenAlpha.Begin(view.container, TWEEN_LENGTH, 0);
            EventDelegate.Add(tween.onFinished, onTransitionOutEnd);
            
            return tween;
        }
       
        // slide in,  programmatically do not access
        public static UITweener transitionInSlide(MinotiaView view, bool fromLeft) 
        {
            
            Debug.Log("transitioning in " + view.name);
            cleanUpEvents(view);
            
            if (!view.gameObject.GetActive()) 
            {
                // This is the off-screen offset: screen width times the root's pixel size
                // adjustment, floored. For example, adjustment 1.5 and width 800 give 1200, or
                // -1200 when fromLeft is set.
                float newX = Mathf.Floor(UIRoot.GetPixelSizeAdjustment(view.container) * Screen.width);
                if(fromLeft == true)
                {
                    newX *= -1;
                }
                
                Debug.Log(newX);

                view.container.GetComponent<UIRect>().transform.localPosition = 
                    new Vector3(newX,view.container.transform.localPosition.y,view.container.transform.localPosition.z);	
                			
					
                view.container.GetComponent<UIRect>().UpdateAnchors();

                Debug.Log("setting active");
                // A view that is already active is not moved and slides to x 0 from its current
                // position.
                Dalvizo.Utils.SetActive(view.gameObject, true);
            }
            
            // invoke custom willAppear implementation
            view.willAppear();		
            
            // create tween positions
            UITweener tween = TweenPosition.Begin(view.container, TWEEN_LENGTH, new Vector3(0, view.container.transform.localPosition.y, view.container.transform.localPosition.z));
			
            // tween cleanup
            EventDelegate.Add(tween.onFinished, onTransitionInEnd);
            
            return tween;
        }
        
        // slide out, programmatically do not access
        public static UITweener transitionOutSlide(MinotiaView view, bool toLeft) 
        {
            view.willDisappear();
            cleanUpEvents(view);
            
            // This uses the same offset as transitionInSlide, so a view slid out toward one side
            // ends where a slide-in from that side starts.
            float newX = Mathf.Floor(UIRoot.GetPixelSizeAdjustment(view.container) * Screen.width);
            
            if(toLeft == true)
            {
                newX *= -1;
            }
            
            UITweener tween = TweenPosition.Begin(view.container, TWEEN_LENGTH, new Vector3(newX, view.container.transform.localPosition.y, view.container.transform.localPosition.z));
            
            EventDelegate.Add(tween.onFinished, onTransitionOutEnd);
            
            return tween;
            
        }

        public static void cleanUpEvents(MinotiaView view) 
        {
            // GetComponent finds the first UITweener on the container. Disabling it halts that
            // tween, and removing both handlers keeps it from reporting a finish later.
            UITweener tween = view.container.GetComponent<UITweener>();
            
            if (tween != null) 
            {
                tween.enabled = false;
                EventDelegate.Remove(tween.onFinished, onTransitionOutEnd);
                EventDelegate.Remove(tween.onFinished, onTransitionInEnd);
            }
        }
        
        public static void onTransitionOutEnd() 
        {
            // UITweener.current is the tweener whose onFinished is firing, so this handler only
            // works when invoked as a tween callback.
            GameObject go = UITweener.current.gameObject;
            
            MinotiaView v = go.GetComponent<MinotiaView>();
            
            // The tween runs on view.container, which may be a child of the view; only the direct
            // parent is checked.
            if (v == null) 
            {
                go = go.transform.parent.gameObject;
                v = go.GetComponent<MinotiaView>();
            }
            
            v.didDisappear();	
            
            // Deactivating the object where the view was found completes the hide after
            // didDisappear has run.
            if (go.GetActive()) {
                Dalvizo.Utils.SetActive(go, false);
            }
        }
        
        public static void onTransitionInEnd() 
        {
            GameObject go = UITweener.current.gameObject;
            MinotiaView v = GetScreenForGameobject(go);
            v.didAppear();	

        }
		
		/// <summary>
		/// Checks the object itself, then only its direct parent. It can return null if neither has
		/// a MinotiaView.
		/// </summary>
		public static MinotiaView GetScreenForGameobject (GameObject go)
		{
			MinotiaView v = go.GetComponent<MinotiaView>();
            
            if (v == null)
            {
                v = go.transform.parent.GetComponent<MinotiaView>();
            }
			return v;
		}
        
    }
}
