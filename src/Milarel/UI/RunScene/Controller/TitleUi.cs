namespace Milarel.UI.RunScene.Controller
{
	using System;
	using RenmeTra.UI;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// The title menu: a button per mode and screen, with lock marks on the modes still locked.
	/// </summary>
	public class TitleUi : AnimatorUiBase
	{
		public enum ButtonTypes
		{
			TrialButton,
			TrainingButton,
			MarathonButton,
			OneSecondsRunButton,
			TenSecondsClockButton,
			ConfigButton,
			HelpButton
		}

		/// <summary>
		/// One button per ButtonTypes value, in its order.
		/// </summary>
		[SerializeField]
		private Button[] buttons;

		[SerializeField]
		private GameObject oneSecondsRunLock;

		[SerializeField]
		private GameObject marathonLock;

		[SerializeField]
		private GameObject stopwatchLock;

		[SerializeField]
		private GameObject debugButton;

		public event Action<ButtonTypes> OnClickStartEvent;

		protected override void OnAwakeUI()
		{
			for (var index = 0; index < buttons.Length; index++)
			{
				var buttonType = (ButtonTypes)index;
				buttons[index].onClick.AddListener(() =>
				{
					OnClickStartEvent?.Invoke(buttonType);
				});
			}
		}

		/// <summary>
		/// The one-second run and the marathon share one unlock.
		/// </summary>
		public void AcceptOneSecondRunUnlocked(bool unlocked)
		{
			oneSecondsRunLock.SetActive(!unlocked);
			marathonLock.SetActive(!unlocked);
		}

		public void AcceptStopwatchRunUnlocked(bool unlocked)
		{
			stopwatchLock.SetActive(!unlocked);
		}

		public void DebugButtonEnabled(bool enabled)
		{
			debugButton.SetActive(enabled);
		}

		protected override void OnDestroyUI()
		{
			foreach (var button in buttons)
			{
				button.onClick.RemoveAllListeners();
			}
			base.OnDestroyUI();
		}
	}
}
