/*
 * Extends the shared alert view with a one-button windowed alert, tutorial images, an optional
 * quit button with a coin icon, and a queue of follow-up popups. The alert fades in and out
 * through a TweenAlpha on the same object. ResetAll receives that tween and, at either end of the
 * fade, sets the active flag, restores widget visibility and fires the appeared or disappeared
 * callback. Showing the windowed alert pauses a running game, and the Next click resumes it. Each
 * response delegate is cleared after it fires, so it runs at most once.
 */
using System;
using System.Collections.Generic;
using System.Security.Policy;
using Minotia.View;
using UnityEngine;
using UnityEngine.UI;
using Component = UnityEngine.Component;
using Image = UnityEngine.UI.Image;

namespace Minotia.View {

    public class DalvizoAlertView : AlertView {
        #region Variables
        private static DalvizoAlertView instance;
        
        public IGameManager gameManager;

        /// <summary>
        /// Backing field for _Alpha. It is filled from this object's TweenAlpha the first time it
        /// is read.
        /// </summary>
        TweenAlpha ___alpha;

        public UIButton Next_Texture;
        public UILabel AlertBodyWindowLabel;

        private UILabel nextLabel;

        public Action Next_TextureClickedEvent;

        [SerializeField]
        private UIButton quitButton;
        [SerializeField]
        private UISprite coinTexture;

        public Action quitButtonClickedEvent;

        public Action onAlertDisappearedEvent;
        public Action onAlertAppearedEvent;

        public UITexture windowTexture;

        /// <summary>
        /// Holds popups waiting behind the one in onAlertDisappearedEvent. Each finished fade-out
        /// promotes the front entry.
        /// </summary>
        public List <Action> queuedPopups = new List<Action>();

        /// <summary>
        /// Maps each child name under tutorialShotsParent to its transform. It is rebuilt only when
        /// the child count changes.
        /// </summary>
        private Dictionary<string,Transform> tutorialImages = new Dictionary<string, Transform>();
        [SerializeField]
        private Transform tutorialShotsParent;

        /// <summary>
        /// True once the fade-in reaches its end value and false again once the fade-out is done.
        /// </summary>
        private bool popupActive;
        #endregion//Variables

        #region Getters Setters
        /// <summary>
        /// Found lazily in the scene and cached; null if no DalvizoAlertView exists.
        /// </summary>
        public static DalvizoAlertView Instance {
            get {
                if (instance == null) {
                    instance = FindObjectOfType (typeof(DalvizoAlertView)) as DalvizoAlertView;
                }
                return instance; 
            }
        }

        private TweenAlpha _Alpha
        {
            get { if ( ___alpha == null ) {___alpha = gameObject.GetComponent<TweenAlpha>();}
                return ___alpha;
            }
        }
        #endregion//Getters Setters

        #region Custom Methods
        public Transform ShowTutorialImage( string transformName)
        {
        

            // The rebuild is triggered by a change in child count only, so renaming a child
            // without changing the count keeps the old names. Two children with the same name make
            // Dictionary.Add throw.
            if(tutorialShotsParent != null && tutorialImages.Count != tutorialShotsParent.childCount)
            {
                tutorialImages.Clear();
                foreach(Transform newTutorialImage in tutorialShotsParent)
                {
                    tutorialImages.Add(newTutorialImage.name, newTutorialImage);
                }
            }

            // Every image is hidden first, so at most one image is visible afterwards.
            foreach(Transform t in tutorialImages.Values)
            {
                t.gameObject.SetActive(false);
            }
            if(tutorialImages.ContainsKey(transformName))
            {
                tutorialImages[transformName].gameObject.SetActive(true);
            }
            else
            {
              // An unknown name, such as the default "none", leaves every image hidden and returns
              // null.
              return null;
            }
            return tutorialImages[transformName];
        }

        /// <summary>
        /// Assigns rather than adds the response. Calling this after ShowCoin replaces the
        /// delegate, and RemoveCoin is no longer in it.
        /// </summary>
        public void EnableQuitButtonActive( Action response) {
            quitButton.gameObject.SetActive( true );
            quitButtonClickedEvent = response;
        }

        public void DisableQuitButtonActive( ) {
            quitButton.gameObject.SetActive( false );
            quitButtonClickedEvent = null;
        }

        /// <summary>
        /// The callback runs once and is then dropped. Any queued popups are also discarded, so
        /// quitting ends the whole popup chain.
        /// </summary>
        public void HandleQuitButtonClicked() {
            if ( quitButtonClickedEvent != null ) {
                quitButtonClickedEvent();
            }
            quitButtonClickedEvent = null;
            ClearQueue();

            Dalvizo.AnalyticsManager.OnQuitClicked( Dalvizo.GameState.CurrentGameLocation );
        }

        /// <summary>
        /// RemoveCoin is attached to both the close and quit paths, so either one hides the coin
        /// again.
        /// </summary>
        public void ShowCoin() {
            Close_TextureClickedEvent += RemoveCoin;
            quitButtonClickedEvent += RemoveCoin;
            coinTexture.gameObject.SetActive( true );
        }

        /// <summary>
        /// Unsubscribes itself from both events, so the next ShowCoin starts with a single
        /// subscription.
        /// </summary>
        public void RemoveCoin() {
            Close_TextureClickedEvent -= RemoveCoin;
            quitButtonClickedEvent -= RemoveCoin;
            coinTexture.gameObject.SetActive(false);
        }

        public void ShowSingleButtonWindowAlert( string body, Action response, string label, string windowID = "none") {

            MusicDispenser.PlayPopupSound();
            MusicDispenser.PlayGibberish();


            // Pauses only a game that is running and not already paused. HandleNext_TextureClicked
            // undoes this on the same conditions.
            if ( gameManager != null && gameManager.IsPlayingGame() && gameManager.IsPaused() == false ) {
                gameManager.PauseGame();
            }
            
            // Set up on the first call only. It caches the label inside Next_Texture and shortens
            // the fade to 0.1 seconds for every later show and hide.
            if ( nextLabel == null ) {
                nextLabel = Next_Texture.GetComponentInChildren < UILabel >();
                _Alpha.duration = 0.1f;
            }

            AlertBodyWindowLabel.text = body;
            nextLabel.text = label;

            Next_Texture.gameObject.SetActive( true );
            LoadingBodyLabel.gameObject.SetActive( false );
            AlertBodyLabel.gameObject.SetActive( false );
            AlertBodyWindowLabel.gameObject.SetActive( true );

            // Replaces any earlier response, so only the latest window alert's action runs on
            // Next.
            Next_TextureClickedEvent = response;
            ShowTutorialImage(windowID);
            _Alpha.PlayForward ();
        }

        /// <summary>
        /// Declared with new rather than override, so a call through an AlertView reference runs
        /// the base version and skips hiding the window label. The same applies to the two alert
        /// methods below.
        /// </summary>
        public new void ShowLoadingScreen( string title, string body ) {
            base.ShowLoadingScreen( title, body );

            AlertBodyWindowLabel.gameObject.SetActive( false );
        }

        public new void HideLoadingScreen() {
            base.HideLoadingScreen();
        }

        public new void ShowSingleButtonAlert( string title, string body, Action response = null, string label = "CONTINUE" ) {
            MusicDispenser.PlayPopupSound();
            base.ShowSingleButtonAlert( title, body, response, label );
            Next_Texture.gameObject.SetActive(false);
            AlertBodyWindowLabel.gameObject.SetActive( false );
        }

        public new void ShowDoubleButtonAlert( string title, string body, Action positiveAction, Action negativeAction, string label1, string label2 ) {
            MusicDispenser.PlayPopupSound();
            base.ShowDoubleButtonAlert( title, body, positiveAction, negativeAction , label1, label2 );
            Next_Texture.gameObject.SetActive(false);
            AlertBodyWindowLabel.gameObject.SetActive( false );
        }

        /// <summary>
        /// Compares the tween value exactly against from and to. Only a fade that has reached one
        /// of its ends triggers a branch, and values in between do nothing.
        /// </summary>
        public void ResetAll( TweenAlpha alpha ) {

            if(alpha.value == alpha.from) {

                popupActive = false;
        
                Close_Texture.gameObject.SetActive( true );
                Yes_Texture.gameObject.SetActive( true );
                No_Texture.gameObject.SetActive( true );
                Next_Texture.gameObject.SetActive( true );
                LoadingBodyLabel.gameObject.SetActive( true );
                AlertBodyLabel.gameObject.SetActive( true );
                AlertBodyWindowLabel.gameObject.SetActive( true );

                if ( onAlertDisappearedEvent != null ) {
                    onAlertDisappearedEvent();
                }
                // Cleared after invoking, so each disappear callback fires once.
                onAlertDisappearedEvent = null;

                // Example: after AddQueuedPopup(A), (B), (C), the pending callback is A and the
                // queue is [B, C]. The first fade-out runs A and makes B pending, leaving [C].
                if ( queuedPopups.Count > 0 ) {
                    onAlertDisappearedEvent = queuedPopups.PopAt( 0 );
                }
            } else if ( alpha.value == alpha.to ) {
                popupActive = true;

                if ( onAlertAppearedEvent != null ) {
                    onAlertAppearedEvent();
                }
                onAlertAppearedEvent = null;
            }
        }

        /// <summary>
        /// The first popup becomes the pending disappear callback directly, and any later popups
        /// wait in order in queuedPopups.
        /// </summary>
        public void AddQueuedPopup( Action nextPopup ) {
            if ( onAlertDisappearedEvent == null ) {
                onAlertDisappearedEvent = nextPopup;
            } else {
                queuedPopups.Add( nextPopup );
            }
        }

        /// <summary>
        /// Drops both the pending callback and everything queued behind it.
        /// </summary>
        public void ClearQueue() {
            queuedPopups.Clear();
            onAlertDisappearedEvent = null;
        }

        /// <summary>
        /// Runs the stored response, clears it, fades the alert out and hides the tutorial images
        /// by asking for "none".
        /// </summary>
        public void HandleNext_TextureClicked()
        {
            if ( Next_TextureClickedEvent != null ) {
                Next_TextureClickedEvent.Invoke();
            }
            Next_TextureClickedEvent = null;
            _Alpha.PlayReverse();
            ShowTutorialImage("none");
            // Resumes only when a game is running and paused.
            if ( gameManager != null && gameManager.IsPlayingGame() && gameManager.IsPaused() ) {
                gameManager.ResumeGame();
            }
        }
        #endregion//Custom Methods
    }
}
