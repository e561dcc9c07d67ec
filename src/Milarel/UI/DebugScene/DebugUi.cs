/*
 * A debug menu with four buttons, each reported through one event as a ButtonTypes value. It adds
 * no other logic: the subscriber decides what each button does.
 */
using System;
using RenmeTra.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Milarel.UI.DebugScene
{
	public class DebugUi : AnimatorUiBase
	{
		public enum ButtonTypes
		{
			Back,
			ClearTrial,
			ClearMarathon,
			DeleteSave
		}

		[SerializeField]
		private Button backButton;

		[SerializeField]
		private Button trialClearButton;
		
		[SerializeField]
		private Button marathonClearButton;

		[SerializeField]
		private Button deleteSaveDataButton;

		public event Action<ButtonTypes> OnClickButtonEvent;
		
		/// <summary>
		/// Each lambda passes a fixed enum value; clicks made when nothing is subscribed are
		/// dropped.
		/// </summary>
		protected override void OnAwakeUI()
		{
			backButton.onClick.AddListener(() =>
			{
				OnClickButtonEvent?.Invoke(ButtonTypes.Back);
			});

			trialClearButton.onClick.AddListener(() =>
			{
				OnClickButtonEvent?.Invoke(ButtonTypes.ClearTrial);
			});

			marathonClearButton.onClick.AddListener(() =>
			{
				OnClickButtonEvent?.Invoke(ButtonTypes.ClearMarathon);
			});
			
			deleteSaveDataButton.onClick.AddListener(() =>
			{
				OnClickButtonEvent?.Invoke(ButtonTypes.DeleteSave);
			});
		}

		/// <summary>
		/// Removes listeners before the base teardown so no click can reach a destroyed handler.
		/// </summary>
		protected override void OnDestroyUI()
		{
			backButton.onClick.RemoveAllListeners();
			trialClearButton.onClick.RemoveAllListeners();
			marathonClearButton.onClick.RemoveAllListeners();
			deleteSaveDataButton.onClick.RemoveAllListeners();
			base.OnDestroyUI();
		}
	}
}
