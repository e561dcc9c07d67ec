/*
 * Shows BGM and SE volume sliders with a number readout beside each, and reports button clicks and
 * slider moves as events. AcceptConfigData loads stored volumes into the sliders, multiplied by
 * 100. OnAwakeUI wires the listeners and OnDestroyUI removes them. After OnValueChangedEvent, the
 * owner reads the new values through BgmVolumeValue and SeVolumeValue.
 */
using System;
using Milarel.Components.Common.Graphic.ImageNumber;
using Milarel.LocalSaveData.Data;
using RenmeTra.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Milarel.UI.ConfigScene
{
	public class ConfigUi : AnimatorUiBase
	{
		public enum ButtonTypes
		{
			Back,
			DeleteSaveData
		}

		[SerializeField]
		private Button backButton;

		[SerializeField]
		private Button deleteSaveDataButton;

		[SerializeField]
		private ImageNumber bgmVolumeImageNumber;

		[SerializeField]
		private ImageNumber seVolumeImageNumber;

		[SerializeField]
		private Slider bgmVolumeSlider;

		[SerializeField]
		private Slider seVolumeSlider;

		public event Action<ButtonTypes> OnClickButtonEvent;
		public event Action OnValueChangedEvent;

		/// <summary>
		/// Returned in slider units, not rescaled back by 100; a stored 0.5 comes back as 50.
		/// </summary>
		public float BgmVolumeValue => bgmVolumeSlider.value;
		public float SeVolumeValue => seVolumeSlider.value;

		public void AcceptConfigData(UserConfig userConfig)
		{
			// Example: a stored 0.5 becomes 50. Unity's Slider clamps the value to its min/max and
			// fires onValueChanged when the value changes, so after OnAwakeUI this can also raise
			// OnValueChangedEvent.
			bgmVolumeSlider.value = userConfig.BgmVolume * 100;
			seVolumeSlider.value = userConfig.SeVolume * 100;
			// Needed for the case where the value did not change, because then no onValueChanged
			// fires to update the readouts.
			AdjustVolumeValues();
		}

		protected override void OnAwakeUI()
		{
			backButton.onClick.AddListener(() =>
			{
				OnClickButtonEvent?.Invoke(ButtonTypes.Back);
			});

			deleteSaveDataButton.onClick.AddListener(() =>
			{
				OnClickButtonEvent?.Invoke(ButtonTypes.DeleteSaveData);
			});

			bgmVolumeSlider.onValueChanged.AddListener(sliderValue =>
			{
				AdjustVolumeValues();
				OnValueChangedEvent?.Invoke();
			});

			seVolumeSlider.onValueChanged.AddListener(sliderValue =>
			{
				AdjustVolumeValues();
				OnValueChangedEvent?.Invoke();
			});
		}

		private void AdjustVolumeValues()
		{
			// InvariantCulture keeps '.' as the decimal mark: 50 prints "50" and 37.5 prints
			// "37.5".
			bgmVolumeImageNumber.text = bgmVolumeSlider.value.ToString(System.Globalization.CultureInfo.InvariantCulture);
			seVolumeImageNumber.text = seVolumeSlider.value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		protected override void OnDestroyUI()
		{
			backButton.onClick.RemoveAllListeners();
			deleteSaveDataButton.onClick.RemoveAllListeners();
			bgmVolumeSlider.onValueChanged.RemoveAllListeners();
			seVolumeSlider.onValueChanged.RemoveAllListeners();
			base.OnDestroyUI();
		}
	}
}
