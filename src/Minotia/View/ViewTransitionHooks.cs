/*
 * Relays a MinotiaView's four appear and disappear events to lists of NGUI EventDelegates, which
 * are hidden in the inspector. When an event fires, each delegate in the matching list is executed
 * in order. Subscriptions are made in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Minotia.View{
    [RequireComponent( typeof(MinotiaView) )]
    public class ViewTransitionHooks : MonoBehaviour {
        [HideInInspector]
        public List<EventDelegate> didAppearNotification;
        [HideInInspector]
        public List<EventDelegate> willDisappearNotifiction;
        [HideInInspector]
        public List<EventDelegate> didDisappearNotification;
        [HideInInspector]
        public List<EventDelegate> willAppearNotification;
        private MinotiaView view;

        private void Awake(){
            view = GetComponent<MinotiaView>();
            // Each lambda reads its list field when the event fires, so a list assigned after
            // Awake is still used.
            view.ViewDidAppearEvent += () => {RunEventDelegates(didAppearNotification);};
            view.ViewWillDisappearEvent += () => {RunEventDelegates(willDisappearNotifiction);};
            view.ViewWillAppearEvent += () => {RunEventDelegates(willAppearNotification);};
            view.ViewDidDisappearEvent += () => {RunEventDelegates(didDisappearNotification);};
        }

        /// <summary>
        /// Each delegate runs synchronously inside the view's event, in list order.
        /// </summary>
        private void RunEventDelegates(List<EventDelegate> eventDelegates){
            foreach( EventDelegate eventDelegate in eventDelegates ){
                eventDelegate.Execute();
            }
        }

        private void Destroy(){
            if( view != null ){
            }
        }
    }
}
