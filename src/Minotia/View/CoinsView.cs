/*
 * Coin counter widget whose add-coins button fades in and out through alphaTween and pulses
 * through scaleTween. Display shows it and sets whether it can be clicked, Hide fades it out and
 * blocks clicks, and a click reaches CoinsButtonClickedEvent only while canClick is true.
 */
using Minotia.View;
using Minotia;
using UnityEngine;
using Zenject;

namespace Minotia.View
{
    public class CoinsView : MinotiaView
    {
        /// <summary>
        /// Sprite names swapped onto buttonTexture for the clickable and disabled states.
        /// </summary>
        private string activeTexture = "Button_Action_Small";
        private string inactiveTexture = "Button_Disabled_Small";
        private bool canClick = true;
        
        public event BasicDelegate CoinsButtonClickedEvent;

        [SerializeField]
        public UIButton coinsButton;

        [SerializeField]
        private UILabel coinsLabel;
        
        [SerializeField]
        private UISprite addCoinsTexture;
        
        [SerializeField]
        private UISprite buttonTexture;

        [SerializeField]
        private TweenAlpha alphaTween;

        [SerializeField]
        private TweenScale scaleTween;

        private Color activeColor = new Color(80.0f/255.0f, 80.0f/255.0f, 160.0f/255.0f); //5050A0
        /// <summary>
        /// Time.time before which PulseCoinIcon ignores new pulse requests.
        /// </summary>
        private float nextPulse;
        private CircleHighlightSettings highlight;

        public void Display(bool interactable = true)
        {
            if (!addCoinsTexture.gameObject.activeSelf)
            {
                addCoinsTexture.gameObject.SetActive(true);
            }

            canClick = interactable;

            // If alphaTween is not assigned, the TweenAlpha on the same object is used instead.
            if (!alphaTween)
            {
                alphaTween = GetComponent<TweenAlpha>();
            }

            alphaTween.PlayForward();
            
            // When clickable, the active sprite, the collider and a fully opaque plus icon are
            // shown. Otherwise the disabled sprite is used, the collider is turned off so touches
            // are not received, and the icon becomes transparent.
            if (canClick)
            {
                buttonTexture.spriteName = activeTexture;
                coinsButton.GetComponent<BoxCollider>().enabled = true;
                addCoinsTexture.alpha = 1;
            }
            else
            {
                buttonTexture.spriteName = inactiveTexture;
                coinsButton.GetComponent<BoxCollider>().enabled = false;
                addCoinsTexture.alpha = 0;
            }
        }
        public void ActivateHighlight()
        {
            if (highlight == null)
            {
                // Takes the first CircleHighlightSettings in the scale tween object's hierarchy,
                // including inactive ones, and caches it for later calls.
                highlight = scaleTween.gameObject.GetComponentsInChildren<CircleHighlightSettings>(true)[0];
            }
            if (highlight != null)
            {
                highlight.gameObject.SetActive(true);
            }
        }

        public void Hide()
        {
            // Clicks are blocked at once, while the fade-out is still playing.
            canClick = false;
            
            if (!alphaTween)
            {
                alphaTween = GetComponent<TweenAlpha>();
            }
        
            alphaTween.PlayReverse();
        }

        public override void didAppear()
        {
            base.didAppear();
            uiController.allowBackButton = true;
        }

        public override void willDisappear()
        {
            base.willDisappear();
            uiController.allowBackButton = false;
        }

        public void HandleCoinsButtonClicked()
        {
            if (!canClick) { return; }

            CoinsButtonClickedEvent();
        }

        /// <summary>
        /// Only fades the widget; unlike Display, it leaves canClick and the collider unchanged.
        /// </summary>
        public void ActivateButtonPanel(bool activate)
        {
            if (activate)
            {
                alphaTween.PlayForward();
            }
            else
            {
                alphaTween.PlayReverse();
            }
        }

        public void SetCoinsLabel(string text)
        {
            coinsLabel.text = text;
        }

        public void PulseCoinIcon()
        {
            //Dont pulse if we havent recently
            if (Time.time < nextPulse) { return; }

            scaleTween.ResetToBeginning();
            scaleTween.PlayForward();
            // With a duration of 0.5 at Time.time 10, the next pulse can start at 10.5, and calls
            // before then are ignored.
            nextPulse = Time.time + scaleTween.duration;
        }
    }
}
