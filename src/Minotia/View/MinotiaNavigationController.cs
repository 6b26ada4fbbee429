/*
 * Keeps a stack of MinotiaView screens, where the last item is the one on show, and animates
 * changes through TransitionController. Awake builds the stack, finds or creates the alert panel,
 * creates the FPS panel and hides every MinotiaView field a subclass declares. Subclasses register
 * controller and view pairs through Init, which routes the controllers' alert and loading events
 * to the AlertView. PushView and PopView chain the incoming transition onto the outgoing tween's
 * onFinished, while SetViewStack replaces the whole stack and transitions at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System;
using Minotia.Controller;

namespace Minotia.View
{
	public class MinotiaNavigationController : MinotiaBehaviour 
	{
        
		protected List<MinotiaView> navigationStack;

        List<MinotiaViewController> controllers = new List<MinotiaViewController>();

        AlertView alertView;
        FPSView fpsView;
        public bool allowBackButton;
        
		/// <summary>
		/// Fixed at 0.33 seconds, because the setter discards any value. PrepareUIScreens uses it
		/// as each panel's fade duration.
		/// </summary>
		public static float FadeTime { get { return 0.33f; } protected set { } }
		
        
        void Update()
        {
            // GetKey stays true while Escape is held, so this pops one view per frame. PopView
            // never removes the last view.
            if (allowBackButton && Input.GetKey(KeyCode.Escape))
            {
                PopView();
            }
        }
		
		/// <summary>
		/// Null when the stack is empty, which PushView uses to skip the outgoing transition.
		/// </summary>
		protected MinotiaView topView {
			get {
				if(navigationStack.Count > 0) {
					return navigationStack[navigationStack.Count-1];
				}
				return null;
			}
		}        
        

		void Awake () {
			navigationStack = new List<MinotiaView>();
            // The list is replaced here, so Init registrations must come after this line, for
            // example from PostBaseAwake.
            controllers = new List<MinotiaViewController>();
            
			PrepareUIScreens();
            PostBaseAwake();
		}
        
        protected virtual void PostBaseAwake()
        {
            
        }

		protected void PrepareUIScreens() {
            Debug.Log("PrepareUIScreens");

            alertView = FindObjectOfType<AlertView>();
            
            if(alertView == null)
            {
                // An AlertView is created only when none exists in the scene, whereas an FPS panel
                // is created on every Awake.
                alertView = CreateAlertPanel.CreateAlert();
            }
            
            fpsView = CreateFpsPanel.CreateFPS();

			// Hide all the UI panels (here, thanks to reflection, they must be fields on the subclass, rather than in a list, which allows us to name explicitly which ones are MinotiaView's)
			FieldInfo[] fields = GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			foreach(FieldInfo field in fields) {
				// Matches only fields declared exactly as MinotiaView, not fields typed as a
				// subclass, and skips the field named currentPanel. Each matched panel's
				// TweenAlpha is reset to a 0-to-1 fade, and the panel is deactivated.
				if(field.FieldType == typeof(MinotiaView)) {
                    if(field.Name != "currentPanel")
                    {
    					MinotiaView panel = field.GetValue(this) as MinotiaView;
    					if(panel != null) {
    						TweenAlpha tween = panel.GetComponent<TweenAlpha>();
    						if(tween != null) {
    							tween.enabled = false;
    							tween.duration = MinotiaNavigationController.FadeTime;
    							tween.from = 0.0f;
    							tween.to = 1.0f;
    							tween.ResetToBeginning();
    						}
    						panel.gameObject.SetActive(false);
    					}
                    }
				}
			}
		}

        protected void Init(MinotiaViewController controller, MinotiaView view)
        {
            // Initialize runs before the subscriptions, and its return value is what gets stored
            // and later searched by GetViewController.
            controllers.Add(controller.Initialize(view));
            
            controller.RequestViewEvent += HandleRequestViewEvent;
            controller.ShowLoadingViewEvent += HandleShowLoadingView;
            controller.HideLoadingViewEvent += HandleHideLoadingView;
            controller.ShowSingleAlertBoxEvent += HandleShowSingleAlertBoxEvent;
            controller.ShowDoubleAlertBoxEvent += HandleShowDoubleAlertBoxEvent;
        }

        public MinotiaViewController GetViewController(MinotiaView view)
        {
            return controllers.Find(x => x.view == view);
        }
        
        public void HandleShowDoubleAlertBoxEvent(string title, string body, Action posAction, Action negAction, string label1, string label2)
        {
            alertView.ShowDoubleButtonAlert(title, body, posAction, negAction, label1, label2);
        }
        
        public void HandleShowSingleAlertBoxEvent(string title, string body, Action function, string label)
        {
            alertView.ShowSingleButtonAlert(title, body, function, label);
        }

        public void HandleShowLoadingView(string title, string body)
        {
            alertView.ShowLoadingScreen(title, body);
        }

        public void HandleHideLoadingView() 
        {
            alertView.HideLoadingScreen();
        }
        
        protected virtual void HandleRequestViewEvent(MinotiaViewController viewController)
        {
            viewController.ActivateController();
        }
        
		// Navigation Methods
		public virtual void PushView(MinotiaView screen) {
			// If there is a screen showing already
			if(topView != null) { 
				// Get it's tween out animation
				UITweener tween = TransitionController.transitionOut(topView);
				// Add the new screen to the stack
				navigationStack.Add(screen);
				// Once it animates out, animate the new one in.
				EventDelegate.Add(tween.onFinished, RunTransitionIn);   
			} else { 
				// We don't have a view in the stack. Just add it and animate it in.
				navigationStack.Add(screen);
				// With an empty stack there is no outgoing tween to wait for, so the new screen is
				// animated in at once. Otherwise RunTransitionIn runs from the outgoing tween's
				// onFinished, after the new screen is already on top.
				RunTransitionIn();
			}	
		}
        
        public void RunTransitionIn()
        {
            if(topView && topView.GetComponent<UITweener>())
            {
                // Clears the finish callbacks on the incoming view's tweener before it animates
                // in, so callbacks added there earlier do not run again.
                topView.GetComponent<UITweener>().onFinished.Clear();
            }
            
            TransitionController.transitionIn(topView);
        }

        public bool PushView(System.Type viewType)
        {
            // Searches this object's children, inactive ones included, and pushes the first match.
            // Returns false without touching the stack when nothing is found.
            Component[] components = GetComponentsInChildren(viewType, true);
            if (components.Length > 0)
            {
                PushView(components[0] as MinotiaView);
                return true;
            }
            else
                return false;
        }

        public bool PushViewByType<T>() where T : MinotiaView
        {
            T[] view = GetComponentsInChildren<T>(true);
            if (view.Length > 0)
            {
                PushView((MinotiaView)view[0]);
                return true;
            }
            else
                return false;
        }

		public virtual void SetViewStack(params MinotiaView[] views) {
			MinotiaView _topView = topView; // save a local copy
			if(_topView != null) {
                // views must not be empty. The old top is animated out only if it is not the new
                // top.
                if (_topView != views[views.Length-1])
                    TransitionController.transitionOut(_topView);
			} 
			
			navigationStack.Clear();
			
			foreach(MinotiaView view in views) {
				navigationStack.Add(view);
			}
			// Compared against the saved reference, so setting the same top view again triggers no
			// incoming transition.
			if(topView != null && _topView != topView) {
                TransitionController.transitionIn(topView);
			} else {
				Debug.LogWarning("no top view transition required");
			}
		}

        public virtual bool SetViewStack(System.Type[] views)
        {
            MinotiaView _topView = topView; // save a local copy
            if (_topView != null)
            {
                if (_topView.GetType() != views[views.Length - 1])
                    TransitionController.transitionOut(_topView);
            }
            
            navigationStack.Clear();

            foreach (System.Type t in views)
            {
                Component[] components = GetComponentsInChildren(t, true);
                if(components.Length > 0)
                    navigationStack.Add(components[0] as MinotiaView);
                else
                {
                    Debug.LogError("No component found for " + t.Name);
                    // If any type has no child component, the stack is left empty and false is
                    // returned. By then the old top's outgoing transition may already have
                    // started.
                    navigationStack.Clear();
                    return false;
                }
            }
            if (topView != null && _topView != topView)
            {
                TransitionController.transitionIn(topView);
            }
            else
            {
                Debug.Log("no top view");
            }

            return true;
        }
		
		public virtual void PopView() {
			// Never pops the last view, so once the stack is populated it keeps at least one
			// screen.
			if(navigationStack.Count > 1) {
				// Get the animate out tween for the current panel
				UITweener tween = TransitionController.transitionOut(topView); 
				navigationStack.RemoveAt(navigationStack.Count-1);
				// Bound by method name, so renaming RunTransitionOut breaks this callback. It runs
				// after the removed view's tween finishes and shows the new top.
				EventDelegate.Add(tween.onFinished, new EventDelegate(this, "RunTransitionOut"));
			}
		}
		
		public void RunTransitionOut()
		{
            if (topView && topView.GetComponent<UITweener>())
            {
                topView.GetComponent<UITweener>().onFinished.Clear();
            }

		    TransitionController.transitionIn(topView);
		}
	}
}
