/*
 * Drives a single panel that shows either a loading message or an alert with one or two buttons,
 * and fades it in and out through the TweenAlpha component required on the same object. Each Show
 * method fills the labels, switches which buttons and body label are active, stores the caller's
 * callbacks in the public action fields, and plays the fade forward. Each Handle method takes its
 * stored callback, clears the fields, plays the fade in reverse and then runs the callback. The
 * alert methods call Initiliaze once to find the button labels, while ShowLoadingScreen neither
 * initializes nor changes the buttons' active state.
 */
using UnityEngine;
using Minotia;
using System;

namespace Minotia.View
{
    [RequireComponent(typeof(TweenAlpha))]
    public class AlertView : MinotiaBehaviour
    {
        /// <summary>
        /// Filled on the first read of Alpha and reused afterwards.
        /// </summary>
        private TweenAlpha __alpha;

        public UIButton Close_Texture;
        public UIButton Yes_Texture;
        public UIButton No_Texture;

        public UILabel LoadingTitleLabel;
        public UILabel AlertTitleLabel;
        public UILabel LoadingBodyLabel;
        public UILabel AlertBodyLabel;

        private UILabel yesLabel;
        private UILabel noLabel;
        /// <summary>
        /// Left public so it can be assigned directly; when it is null the label is looked up under
        /// Close_Texture instead.
        /// </summary>
        public UILabel closeLabel;

        /// <summary>
        /// Checked by both alert methods so the label lookups and duration setting run only once.
        /// </summary>
        private bool initilized = false;

        /// <summary>
        /// Each callback is held until its click handler consumes it; the handlers null these
        /// fields before invoking.
        /// </summary>
        public System.Action Close_TextureClickedEvent;
        public System.Action Yes_TextureClickedEvent;
        public System.Action No_TextureClickedEvent;

        private TweenAlpha Alpha
        {
            get
            {
                if (__alpha == null)
                {
                    __alpha = gameObject.GetComponent<TweenAlpha>();
                }

                return __alpha;
            }
        }

        private void Initiliaze()
        {
            yesLabel = Yes_Texture.GetComponentInChildren<UILabel>();
            noLabel = No_Texture.GetComponentInChildren<UILabel>();
            if (closeLabel == null)
            {
                closeLabel = Close_Texture.GetComponentInChildren<UILabel>();
            }
            // Until an alert has been shown, ShowLoadingScreen fades with whatever duration the
            // component already had.
            Alpha.duration = 0.1f;
            initilized = true;
        }

        public void ShowLoadingScreen(string title, string body)
        {
            LoadingTitleLabel.text = title;
            LoadingBodyLabel.text = body;
            LoadingBodyLabel.gameObject.SetActive(true);
            // Only the loading body is visible; the alert body would otherwise keep the text of an
            // earlier alert.
            AlertBodyLabel.gameObject.SetActive(false);
            Alpha.PlayForward();
        }

        public void HideLoadingScreen()
        {
            Alpha.PlayReverse();
        }

        public void ShowSingleButtonAlert(string title, string body, System.Action response, string label)
        {
            if (!initilized)
            {
                Initiliaze();
            }
            AlertTitleLabel.text = title;
            AlertBodyLabel.text = body;
            // Repeats the lookup from Initiliaze in case closeLabel is null at this point.
            if (closeLabel == null)
            {
                closeLabel = Close_Texture.GetComponentInChildren<UILabel>();
            }
            closeLabel.text = label;

            Close_Texture.gameObject.SetActive(true);
            Yes_Texture.gameObject.SetActive(false);
            No_Texture.gameObject.SetActive(false);
            LoadingBodyLabel.gameObject.SetActive(false);
            AlertBodyLabel.gameObject.SetActive(true);
            // Replaces any earlier close callback; the yes and no callbacks are left as they were.
            Close_TextureClickedEvent = response;
            Alpha.PlayForward();
        }

        public void ShowDoubleButtonAlert(string title, string body, System.Action positiveAction, System.Action negativeAction, string label1, string label2)
        {
            if (!initilized)
            {
                Initiliaze();
            }
            AlertTitleLabel.text = title;
            AlertBodyLabel.text = body;
            yesLabel.text = label1;
            noLabel.text = label2;

            Close_Texture.gameObject.SetActive(false);
            Yes_Texture.gameObject.SetActive(true);
            No_Texture.gameObject.SetActive(true);
            LoadingBodyLabel.gameObject.SetActive(false);
            AlertBodyLabel.gameObject.SetActive(true);
            // Both are set together because either click handler clears both, so at most one of
            // the pair ever runs.
            Yes_TextureClickedEvent = positiveAction;
            No_TextureClickedEvent = negativeAction; 
            Alpha.PlayForward();
        }

        /// <summary>
        /// The field is cleared before the call, so a later click cannot repeat the response. The
        /// reverse tween starts before the call, so an alert shown by the response stays visible.
        /// </summary>
        public void HandleClose_TextureClicked()
        {
            System.Action response = Close_TextureClickedEvent;
            Close_TextureClickedEvent = null;
            Alpha.PlayReverse();
            if (response != null)
            {
                response();
            }
        }

        public void HandleYes_TextureClicked()
        {
            System.Action positive = Yes_TextureClickedEvent;
            Yes_TextureClickedEvent = null;
            // Clearing the no callback too stops a later click on the other button from running
            // the stale negative action.
            No_TextureClickedEvent = null;
            Alpha.PlayReverse();
            if (positive != null)
            {
                positive();
            }
        }

        public void HandleNo_TextureClicked()
        {
            // Mirrors HandleYes_TextureClicked with the roles swapped.
            System.Action negative = No_TextureClickedEvent;
            No_TextureClickedEvent = null;
            Yes_TextureClickedEvent = null;
            Alpha.PlayReverse();
            if (negative != null)
            {
                negative();
            }
        }




    }
}
