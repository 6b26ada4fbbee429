/*
 * Pages through the comicPages textures one at a time, with a page counter and a skip label that
 * becomes a play label on the last page. willAppear resets to the first page. The previous and
 * next handlers clamp the index, redraw, and only then raise their events, so listeners see the
 * updated page. comicPages must hold at least one texture for the indexing to work.
 */
using UnityEngine;
using Minotia.View;

namespace Minotia.View
{
	public class ComicView : MinotiaView
	{
		private const string SKIP_TEXT = "SKIP";
		private const string PLAY_TEXT = "PLAY";
		private const string PAGE_INDEX_FORMAT = "{0} OF {1}";
		
		[SerializeField]
		private UITexture comicTexture;

		[SerializeField]
		private UILabel pageIndexLabel;

		[SerializeField]
		private UILabel skipButtonLabel;

		[SerializeField]
		private UILabel playButtonLabel;

		[SerializeField]
		private UIButton previousButton;

		[SerializeField]
		private UIButton nextButton;

		[SerializeField]
		public Texture[] comicPages;

		private int pageIndex;
		
		public event BasicDelegate OnNavigatePreviousEvent;
		public event BasicDelegate OnNavigateNextEvent;
		public event BasicDelegate OnSkipEvent;

		public override void willAppear()
		{
			base.willAppear();
			pageIndex = 0;
			UpdatePage();
			UpdateButtonStates();
		}
		
		public override void didAppear()
		{
			base.didAppear();
		}
		
		public override void willDisappear()
		{
			base.willDisappear();
		}
		
		public override void didDisappear()
		{
			base.didDisappear();
		}

		public void HandleNavigatePreviousButtonPressed()
		{
			// Clamping keeps the index within the page range, so pressing previous on the first
			// page stays at index 0.
			pageIndex = Mathf.Clamp(pageIndex - 1, 0, comicPages.Length - 1);
			UpdatePage();
			UpdateButtonStates();

			if (OnNavigatePreviousEvent != null)
			{
				OnNavigatePreviousEvent();
			}
		}

		public void HandleNavigateNextButtonPressed()
		{
			pageIndex = Mathf.Clamp(pageIndex + 1, 0, comicPages.Length - 1);
			UpdatePage();
			UpdateButtonStates();
			
			if (OnNavigateNextEvent != null)
			{
				OnNavigateNextEvent();
			}
		}

		/// <summary>
		/// Previous is hidden on the first page and next on the last, so a single-page comic hides
		/// both.
		/// </summary>
		private void UpdateButtonStates()
		{
			if (pageIndex <= 0)
			{
				previousButton.gameObject.SetActive(false);
			}
			else
			{
				previousButton.gameObject.SetActive(true);
			}
			if (pageIndex >= comicPages.Length - 1)
			{
				nextButton.gameObject.SetActive(false);
			}
			else
			{
				nextButton.gameObject.SetActive(true);
			}
		}
		
		private void UpdatePage()
		{
			// On the last page the skip label is swapped for the play label.
			if (pageIndex >= comicPages.Length - 1)
			{
				skipButtonLabel.gameObject.SetActive(false);
				playButtonLabel.gameObject.SetActive(true);
			}
			else
			{
				skipButtonLabel.gameObject.SetActive(true);
				playButtonLabel.gameObject.SetActive(false);
			}

			comicTexture.mainTexture = comicPages[pageIndex];
			// Shown one-based, so index 1 of 3 pages reads "2 OF 3".
			pageIndexLabel.text = string.Format(PAGE_INDEX_FORMAT, (pageIndex + 1).ToString(), comicPages.Length.ToString());
		}

		public void HandleSkipButtonPressed()
		{
			if (OnSkipEvent != null)
			{
				OnSkipEvent();
			}
		}

	}
}
