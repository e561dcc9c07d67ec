using System;
using RenmeTra.UI;
using Wellano;
using Wellano.Ads;
using UnityEngine;
using UnityEngine.UI;

namespace Milarel.UI.RunScene.Controller
{
	/// <summary>
	/// Pause dialog with a rectangle ad, which any of its buttons hides.
	/// </summary>
	public class PauseDialogUi : AnimatorUiBase
	{
		public enum ButtonTypes
		{
			Close,
			Retry,
			Finish
		}

		[SerializeField]
		private Button closeButton;

		[SerializeField]
		private Button retryButton;

		[SerializeField]
		private Button finishButton;

		public event Action<ButtonTypes> OnClickButtonEvent;

		/// <summary>
		/// Call before each Open: shows the first rectangle of the current slot.
		/// </summary>
		public void Setup()
		{
			Seco.Get<IAdmob>().ShowFirstRectangle();
		}

		protected override void OnAwakeUI()
		{
			closeButton.onClick.AddListener(() => OnClickButton(ButtonTypes.Close));
			retryButton.onClick.AddListener(() => OnClickButton(ButtonTypes.Retry));
			finishButton.onClick.AddListener(() => OnClickButton(ButtonTypes.Finish));
		}

		private void OnClickButton(ButtonTypes buttonType)
		{
			Seco.Get<IAdmob>().HideFirstRectangle();
			OnClickButtonEvent?.Invoke(buttonType);
		}

		protected override void OnDestroyUI()
		{
			closeButton.onClick.RemoveAllListeners();
			retryButton.onClick.RemoveAllListeners();
			finishButton.onClick.RemoveAllListeners();
			base.OnDestroyUI();
		}
	}
}
