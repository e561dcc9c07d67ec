using System;
using RenmeTra.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Milarel.UI.RunScene.Controller
{
	/// <summary>
	/// Tilt control: the device's tilt left or right of level moves the player; a jump area and a
	/// button that takes the current tilt as level.
	/// </summary>
	public class GyroController : AnimatorUiBase
	{
		public enum ControllEventTypes
		{
			BeginUp,
			FinishUp,
			ResetGyro
		}

		[SerializeField]
		private TouchArea jumpArea;

		[SerializeField]
		private Button resetButton;

		/// <summary>
		/// Degrees of tilt from level at which the player starts to move.
		/// </summary>
		[SerializeField]
		private float beginMoveAngle = 10f;

		private float levelAngle;

		public event Action<ControllEventTypes> OnControllEvent;

		public float BeginMoveAngle => beginMoveAngle;

		/// <summary>
		/// Degrees tilted right (plus) or left (minus) of level.
		/// </summary>
		public float DeviceTiltForMove => DeviceAngle() - levelAngle;

		/// <summary>
		/// Enables the gyro and takes the current tilt as level, then calls back.
		/// </summary>
		public void Initialize(Action onReady)
		{
			Input.gyro.enabled = true;
			ResetGyroRotation();
			onReady?.Invoke();
		}

		public void ResetGyroRotation()
		{
			levelAngle = DeviceAngle();
		}

		/// <summary>
		/// The device's roll from gravity: 0 upright, plus when its right side goes down.
		/// </summary>
		private static float DeviceAngle()
		{
			return Mathf.Atan2(Input.acceleration.x, -Input.acceleration.y) * Mathf.Rad2Deg;
		}

		protected override void OnAwakeUI()
		{
			jumpArea.OnPressEvent += position => OnControllEvent?.Invoke(ControllEventTypes.BeginUp);
			jumpArea.OnReleaseEvent += position => OnControllEvent?.Invoke(ControllEventTypes.FinishUp);
			resetButton.onClick.AddListener(() =>
			{
				OnControllEvent?.Invoke(ControllEventTypes.ResetGyro);
			});
		}

		protected override void OnDestroyUI()
		{
			resetButton.onClick.RemoveAllListeners();
			base.OnDestroyUI();
		}
	}
}
