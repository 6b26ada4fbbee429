/*
 * Base for screen controllers that ask the UI layer for alerts, loading screens and view changes
 * by raising events rather than calling it directly. MinotiaNavigationController.Init calls
 * Initialize with the controller's view and subscribes to every event here, routing them to its
 * AlertView. The protected Show and Hide helpers raise the events without a null check, so they
 * need that subscription first.
 */
using System;
using UnityEngine;
using Minotia.View;

namespace Minotia.Controller
{
    public abstract class MinotiaViewController : MinotiaClass {
        
        public event System.Action<string, string, System.Action, string> ShowSingleAlertBoxEvent;
        public event DoubleAlertDelegate ShowDoubleAlertBoxEvent;
        public event System.Action<string, string> ShowLoadingViewEvent;
        public event System.Action HideLoadingViewEvent;
        public event ViewChangeDelegate RequestViewEvent;
        
        public virtual void ViewWillAppear()
        {   
        }

        public virtual void ViewDidAppear()
        {   
        }

        public virtual void ViewWillDisappear()
        {   
        }

        public virtual void ViewDidDisappear()
        {   
        }
        
        /// <summary>
        /// The returned controller is what Init stores in the navigation controller's list.
        /// </summary>
        public abstract MinotiaViewController Initialize(MinotiaView _myView);
        
        public abstract void ActivateController();
        
        /// <summary>
        /// Subclasses must override this, because GetViewController reads each registered
        /// controller's view and the base getter throws.
        /// </summary>
        public virtual MinotiaView view
        {
            get
            {
                throw new NotImplementedException();
            }
        }
        
        protected void ShowSingleAlert(string title, string body, System.Action action, string buttonLabel="OK")
        {
            ShowSingleAlertBoxEvent(title, body, action, buttonLabel);
        }
        
        protected void ShowDoubleAlert(string title, string body, System.Action action1, System.Action action2, string button1Label="Yes", string button2Label="No")
        {
            ShowDoubleAlertBoxEvent(title, body, action1, action2, button1Label, button2Label);
        }
        
        protected void ShowLoadingView(string title, string body)
        {
            ShowLoadingViewEvent(title, body);
        }
        
        protected void HideLoadingView()
        {
            HideLoadingViewEvent();
        }
        
    }
}
