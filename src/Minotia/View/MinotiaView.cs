/*
 * Base class for screens managed by MinotiaNavigationController. Its navigation methods forward to
 * the first such controller found in the scene, which is looked up once and then cached. The
 * willAppear, didAppear, willDisappear and didDisappear hooks move state from Off through
 * Appearing, On and Disappearing back to Off. Each hook raises its matching event before changing
 * state, and overrides skip both unless they call the base method.
 */
using UnityEngine;
using Minotia.Controller;

namespace Minotia.View
{
	public abstract class MinotiaView : MinotiaBehaviour, ITransitionable {

		//----------
		// Events
		//----------

		public event BasicDelegate ViewWillAppearEvent;
		public event BasicDelegate ViewDidAppearEvent;
		public event BasicDelegate ViewWillDisappearEvent;
		public event BasicDelegate ViewDidDisappearEvent;
	
		//----------
		// Methods
		//----------

		void Awake() {
			// Every view starts Off until its appear hooks run.
			state = ViewState.Off;
		}
	
		//Navigations methods
		public void PushView() { uiController.PushView(this); }
		public void PopView() { uiController.PopView(); }

        public void SetViews(params MinotiaView[] screens)
        {
            uiController.SetViewStack(screens);
        }
        /// <summary>
        /// Makes this view the only entry in the stack.
        /// </summary>
        public void SetAsView() { uiController.SetViewStack(new MinotiaView[] { this }); }

		//----------
		// Private variables
		//----------       
		private MinotiaNavigationController _uiController;
        private GameObject _container;

        //----------
        // Properties
        //----------

        public ViewState state { get; protected set; }

        protected MinotiaNavigationController uiController
        {
            get
            {
                if (_uiController == null)
                {
                    _uiController = FindObjectOfType<MinotiaNavigationController>();
                }
                return _uiController;
            }
        }
        public GameObject container
        {
            get
            {
                if (_container == null)
                {
                    Transform containerTransform = transform.FindChild("Container");

                    // The Container child is used only when it is the only child. Otherwise the
                    // view's own object is returned and nothing is cached, so the search repeats
                    // on each access.
                    if (containerTransform == null || transform.childCount != 1)
                        return gameObject;

                    _container = containerTransform.gameObject;
                }

                return _container;
            }
        }

		//----------
		// Offset Changes
		//----------
		
		public virtual void willAppear() {
			// Subscribers still see the previous state, because the state changes after the event.
			if(ViewWillAppearEvent != null) ViewWillAppearEvent();
			state = ViewState.Appearing;
		}
		
		public virtual void didAppear() {
			if(ViewDidAppearEvent != null) ViewDidAppearEvent();
			state = ViewState.On;
		}
		
		public virtual void willDisappear() {
			if(ViewWillDisappearEvent != null) ViewWillDisappearEvent();
			state = ViewState.Disappearing;
		}
		
		public virtual void didDisappear() {
			if(ViewDidDisappearEvent != null) ViewDidDisappearEvent();
			state = ViewState.Off;
		}
		
		////// Interface methods
		
		GameObject ITransitionable.gameObject { get { return gameObject; } }
		

	}
}
