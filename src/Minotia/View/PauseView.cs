/*
 * Drives the pause overlay, which asks before quitting: the first quit press only sets
 * requestedQuit and relabels the buttons as a YES/NO prompt. The second quit press closes the view
 * and raises QuitButtonPushedEvent. While the prompt is up, the resume button acts as NO and
 * restores the pause labels instead of resuming. Show and Hide hand the view to
 * TransitionController.
 */
using UnityEngine;
using Dalvizo;

namespace Minotia.View
{
	public class PauseView : MinotiaView
	{
		[SerializeField]
		UILabel titleLabel;

		[SerializeField]
		UILabel quitLabel;

		[SerializeField]
		UILabel playLabel;

		[SerializeField] UITexture quitTexture;
		[SerializeField] UITexture playTexture;
		[SerializeField] Texture quitImage;
		[SerializeField] Texture playImage;
		/// <summary>
		/// True between the first and second quit press; both the resume and quit handlers read it
		/// to decide what a press means.
		/// </summary>
		bool requestedQuit = false;

		public event BasicDelegate ResumeButtonPushedEvent;
		public event BasicDelegate RetryButtonPushedEvent;
		public event BasicDelegate QuitButtonPushedEvent;

		public void Show()
		{
			TransitionController.transitionIn(this);
		}

		public void Hide()
		{
			TransitionController.transitionOut(this);
		}

		public void HandleResumeButtonPushed()
		{
			if (!requestedQuit) {
				ResumeButtonPushedEvent ();
			} else {
				requestedQuit = false;
				UpdateGraphics ();
			}
		}

		public void HandleRetryButtonPushed()
		{
			RetryButtonPushedEvent ();
		}

		public void HandleQuitButtonPushed()
		{
			if (requestedQuit) {
				// The view is popped before listeners hear of the quit.
				uiController.PopView ();
				QuitButtonPushedEvent ();
			} else {
				requestedQuit = true;
				UpdateGraphics ();
			}
		}

		public override void didAppear ()
		{
			base.didAppear ();
			uiController.allowBackButton = true;
		}

		public override void willDisappear ()
		{
			base.willDisappear ();
			uiController.allowBackButton = true;
		}

		/// <summary>
		/// Swaps the two textures and hover colours so the confirming quit button shows quitImage
		/// with a green hover.
		/// </summary>
		void UpdateGraphics()
		{
			//Are we requesting a quit?
			if(requestedQuit){
				//Set the QuitButton to say "YES"
				quitTexture.mainTexture = quitImage;
				quitTexture.GetComponent<UIButton>().hover = Color.green;
				playTexture.mainTexture = playImage;
				playTexture.GetComponent<UIButton>().hover = Color.red;
				quitLabel.text = "YES";
				playLabel.text = "NO";
				titleLabel.text = "ARE YOU SURE YOU WANT TO QUIT?";
			}else{
				//Set the QuitButton to say "QUIT". Then move on to the play button
				//and make it say "PLAY" instead of "NO", and read the title as "PAUSED".
				quitTexture.mainTexture = playImage;
				quitTexture.GetComponent<UIButton>().hover = Color.red;
				playTexture.mainTexture = quitImage;
				playTexture.GetComponent<UIButton>().hover = Color.green;
				quitLabel.text = "QUIT";
				playLabel.text = "PLAY";
				titleLabel.text = "PAUSED";
			}
		}
	}
}
