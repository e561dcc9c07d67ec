/*
 * A paged help dialog. AcceptData shows one entry's title, description and optional image, and
 * updates the page dots and prev/next buttons. The caller keeps the page index and reacts to
 * Next/Prev by calling AcceptData again with a new index and sprite. Each call unloads the
 * previous sprite, so the dialog owns the sprites it receives. The ad banner is hidden while the
 * dialog is open.
 */
using System;
using Milarel.Components.GraphicImage;
using static Milarel.LocalMasterData.HelpTable;
using RenmeTra.UI;
using Wellano;
using Wellano.Ads;
using UnityEngine;
using UnityEngine.UI;

namespace Milarel.UI.HelpScene
{
	public class HelpDialogUi : AnimatorUiBase
	{
		public enum ButtonTypes
		{
			Close,
			Next,
			Prev
		}

		[SerializeField]
		private Text helpTitleText;

		[SerializeField]
		private Image helpImage;

		[SerializeField]
		private Text helpDescriptionText;

		[SerializeField]
		private RectTransform pagerLocator;

		[SerializeField]
		private EffectiveImage pagerBase;

		[SerializeField]
		private Button cancelButton;

		[SerializeField]
		private Button nextButton;

		[SerializeField]
		private Button prevButton;

		/// <summary>
		/// Page dots cloned from pagerBase. The list only grows and is reused across calls.
		/// </summary>
		private readonly System.Collections.Generic.List<EffectiveImage> pagerImages = new System.Collections.Generic.List<EffectiveImage>();

		public event Action<ButtonTypes> OnClickButtonEvent;

		protected override void OnAwakeUI()
		{
			Seco.Get<IAdmob>().HideBanner(AdType.Banner);
			// The template dot stays hidden; only its clones are shown.
			pagerBase.gameObject.SetActive(false);
			
			cancelButton.onClick.AddListener(() =>
			{
				// The banner comes back only when a listener exists to close the dialog.
				if (null != OnClickButtonEvent)
				{
					Seco.Get<IAdmob>().ShowBanner(AdType.Banner);
					OnClickButtonEvent?.Invoke(ButtonTypes.Close);
				}
			});

			nextButton.onClick.AddListener(() =>
			{
				OnClickButtonEvent?.Invoke(ButtonTypes.Next);
			});

			prevButton.onClick.AddListener(() =>
			{
				OnClickButtonEvent?.Invoke(ButtonTypes.Prev);
			});
		}
		
		public void AcceptData(System.Collections.Generic.List<Data> helpDatas, int currentIndex, Sprite helpImageSprite)
		{
			// Rejects an empty list or an index past the end: with Count 3, index 3 fails since 3
			// < 4.
			if (helpDatas.Count <= 0 || helpDatas.Count < currentIndex + 1)
			{
				Debug.LogError("currentIndex is out of range(" + currentIndex + ")");
				return;
			}

			// The old sprite is unloaded through Resources.UnloadAsset before the new one replaces
			// it.
			UnloadCurrentImage();

			var helpData = helpDatas[currentIndex];

			helpTitleText.text = helpData.Title;
			helpDescriptionText.text = helpData.Description;

			if (null != helpImageSprite)
			{
				helpImage.gameObject.SetActive(true);
				helpImage.sprite = helpImageSprite;
				// Resizes the image rect to the sprite's pixel size.
				helpImage.SetNativeSize();
			}
			else
			{
				helpImage.gameObject.SetActive(false);
			}

			// The pager is 1-based, so index 0 is page 1.
			AdjustPager(currentIndex + 1, helpDatas.Count);

			// With 3 pages: index 0 shows only next, 1 shows both, and 2 shows only prev.
			prevButton.gameObject.SetActive(currentIndex > 0);
			nextButton.gameObject.SetActive(currentIndex < helpDatas.Count - 1);
		}

		private void AdjustPager(int currentPage, int maxPageCount)
		{
			// Example: 5 pages with 3 dots cloned creates 2 more; with fewer pages than dots, span
			// is negative and nothing is created.
			var span = maxPageCount - pagerImages.Count;

			if (span > 0)
			{
				for (var index = 0; index < span; index++)
				{
					var pagerImage = Instantiate(pagerBase, pagerLocator, false);
					pagerImages.Add(pagerImage);
				}
			}
			
			// Hides every dot first so that dots beyond the current page count stay hidden.
			pagerImages.ForEach(pagerImage =>
			{
				pagerImage.gameObject.SetActive(false);
			});

			for (var pageIndex = 1; pageIndex <= maxPageCount; pageIndex++)
			{
				var pagerImage = pagerImages[pageIndex - 1];
				// The current page's dot is full colour and the others are grayed.
				pagerImage.FilterType = pageIndex == currentPage
					? EffectiveImage.FilterTypes.None
					: EffectiveImage.FilterTypes.Gray;

				pagerImage.gameObject.SetActive(true);
			}
		}

		private void UnloadCurrentImage()
		{
			if (null != helpImage.sprite)
			{
				Resources.UnloadAsset(helpImage.sprite);
				helpImage.sprite = null;
			}
		}
		
		protected override void OnDestroyUI()
		{
			UnloadCurrentImage();
			cancelButton.onClick.RemoveAllListeners();
			nextButton.onClick.RemoveAllListeners();
			prevButton.onClick.RemoveAllListeners();
			// Only drops the references; the clones remain children of pagerLocator.
			pagerImages.Clear();
			base.OnDestroyUI();
		}
	}
}
