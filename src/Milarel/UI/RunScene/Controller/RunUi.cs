/*
 * Shows a seconds value given by its caller as text with two decimals. It raises
 * OnClickButtonEvent with Pause when the pause button is clicked, and AcceptPauseButtonEnabled
 * toggles whether that button responds.
 */
using System;
using System.Globalization;
using Milarel.Components.Common.Graphic.ImageNumber;
using RenmeTra.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Milarel.UI.RunScene.Controller
{
	/// <summary>
	/// The run's screen: the time label and the pause button.
	/// </summary>
	public class RunUi : AnimatorUiBase
	{
		public enum ButtonTypes
		{
			Pause
		}

		[SerializeField]
		private ImageNumber timeLimitText;

		[SerializeField]
		private Button pauseButton;

		public event Action<ButtonTypes> OnClickButtonEvent;

		protected override void OnAwakeUI()
		{
			pauseButton.onClick.AddListener(() =>
			{
				OnClickButtonEvent?.Invoke(ButtonTypes.Pause);
			});
		}

		/// <summary>
		/// Shows the seconds with two decimals.
		/// </summary>
		public void AcceptTimeLimit(float seconds)
		{
			// The invariant culture keeps the separator a dot whatever the device locale, so 3.5f
			// shows as "3.50".
			timeLimitText.text = seconds.ToString("F2", CultureInfo.InvariantCulture);
		}

		public void AcceptPauseButtonEnabled(bool enabled)
		{
			pauseButton.interactable = enabled;
		}

		protected override void OnDestroyUI()
		{
			// Removes the listener added in OnAwakeUI before the base teardown runs.
			pauseButton.onClick.RemoveAllListeners();
			base.OnDestroyUI();
		}
	}
}
