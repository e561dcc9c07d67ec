/*
 * Base class for the game's dialogs. It wires the Ok, Close, Cancel and curtain buttons in
 * OnAwakeUI, reports each click as a ButtonTypes value through OnClickButtonEvent, and removes
 * those listeners in OnDestroyUI. Subclasses add their own content, while the properties show or
 * hide the optional buttons and size the content area.
 */
namespace Milarel.UI.Common.Dialog
{
	using System;
	using RenmeTra.UI;
	using UnityEngine;
	using UnityEngine.UI;

	public class DialogUi : AnimatorUiBase
	{
		public event Action<ButtonTypes> OnClickButtonEvent;

		[SerializeField]
		bool enableCloseButton;

		[SerializeField]
		bool enableCancelButton;

		[SerializeField]
		Text titleText;

		[SerializeField]
		Button closeButton;

		[SerializeField]
		Button cancelButton;

		[SerializeField]
		Button okButton;

		[SerializeField]
		Button blackCurtainAsButton;

		[SerializeField]
		RectTransform contentArea;

		[SerializeField]
		RectTransform closeButtonArea;

		[SerializeField]
		RectTransform cancelButtonArea;

		[SerializeField]
		RectTransform titleArea;

		public bool EnableCloseButton
		{
			get
			{
				return enableCloseButton;
			}
			set
			{
				enableCloseButton = value;

				// XButtonを表示するかどうか
				if (closeButtonArea != null)
				{
					closeButtonArea.gameObject.SetActive (enableCloseButton);
				}

				// タイトルを背景枠にかけるようにする
				if (titleArea != null && closeButtonArea != null)
				{
					// When shown, the title is shrunk and shifted left by the close area's width
					// plus 4; a close area 40 wide gives sizeDelta and anchoredPosition of (-44,
					// 0).
					if (value)
					{
						titleArea.sizeDelta = new Vector2 (-(closeButtonArea.rect.width + 4f), 0);
						titleArea.anchoredPosition = new Vector2 ((-(closeButtonArea.rect.width + 4f)), 0);
					}
					else
					{
						titleArea.sizeDelta = new Vector2 (0, 0);
						titleArea.anchoredPosition = Vector2.zero;
					}
				}
			}
		}

		public bool EnableCancelButton
		{
			get
			{
				return enableCancelButton;
			}
			set
			{
				enableCancelButton = value;
				// CancelButtonを表示するかどうか
				if (cancelButtonArea != null)
				{
					cancelButtonArea.gameObject.SetActive (enableCancelButton);
				}
			}
		}
		
		public float Width
		{
			get
			{
				// Without a content area, both sizes read as 0 and setting them does nothing.
				return contentArea != null ? contentArea.rect.width : 0;
			}
			set
			{
				if (contentArea != null)
				{
					// Resizes around the current anchors, so the pivot decides which edges move.
					contentArea.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, value);
				}
			}
		}
		
		public float Height
		{
			get
			{
				return contentArea != null ? contentArea.rect.height : 0;
			}
			set
			{
				if (contentArea != null)
				{
					contentArea.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, value);
				}
			}
		}

		protected override void OnAwakeUI ()
		{
			base.OnAwakeUI ();
			
			// All four buttons must be assigned, since a missing one throws here.
			okButton.onClick.AddListener (OnClickOk);
			closeButton.onClick.AddListener (OnClickClose);
			cancelButton.onClick.AddListener (OnClickCancel);
			blackCurtainAsButton.onClick.AddListener (OnClickBlackCurtain);
		}

		public void AcceptTitleString (string dialogTitle)
		{
			titleText.text = dialogTitle;
		}

		void OnClickCancel ()
		{
			// The null check avoids raising an event that has no subscribers, which would throw.
			if (OnClickButtonEvent != null)
			{
				OnClickButtonEvent (DialogUi.ButtonTypes.Cancel);
			}
		}

		void OnClickClose ()
		{
			if (OnClickButtonEvent != null)
			{
				OnClickButtonEvent (DialogUi.ButtonTypes.Close);
			}
		}

		void OnClickOk ()
		{
			if (OnClickButtonEvent != null)
			{
				OnClickButtonEvent (DialogUi.ButtonTypes.Ok);
			}
		}

		void OnClickBlackCurtain ()
		{
			if (OnClickButtonEvent != null)
			{
				OnClickButtonEvent (DialogUi.ButtonTypes.BlackCurtain);
			}
		}

		protected override void OnDestroyUI ()
		{
			base.OnDestroyUI ();
			
			// Removes the listeners added at awake, so the destroyed dialog no longer reports
			// clicks.
			okButton.onClick.RemoveAllListeners ();
			closeButton.onClick.RemoveAllListeners ();
			cancelButton.onClick.RemoveAllListeners ();
			blackCurtainAsButton.onClick.RemoveAllListeners ();
		}


		public enum ButtonTypes
		{
			Close,
			Ok,
			Cancel,
			BlackCurtain
		}
	}
}
