/*
 * Turns on the device gyroscope, and on each click writes one snapshot of its attitude,
 * gravity-inclusive acceleration, user acceleration and unbiased rotation rate into a text field.
 * Nothing refreshes between clicks.
 */
using RenmeTra.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Milarel.UI.GyroDebugScene
{
	public class GyroDebugUi : AnimatorUiBase
	{
		[SerializeField]
		private Button checkButton;

		[SerializeField]
		private Text debugText;
		
		protected override void OnAwakeUI()
		{
			// The gyro must be enabled before its attitude and rates report live values.
			Input.gyro.enabled = true;
			
			checkButton.onClick.AddListener(() =>
			{
				// Values are sampled only at click time, one sensor per line.
				var message = "attitude : " + Input.gyro.attitude.x + ", "+ Input.gyro.attitude.y + ", "+ Input.gyro.attitude.z + ", "+ Input.gyro.attitude.w + "  \n";
				message += "acceleration : " + Input.acceleration.x + ", "+ Input.acceleration.y + ", "+ Input.acceleration.z + "  \n";
				message += "userAcceleration : " + Input.gyro.userAcceleration.x + ", "+ Input.gyro.userAcceleration.y + ", "+ Input.gyro.userAcceleration.z + "  \n";
				message += "rotationRateUnbiased : " + Input.gyro.rotationRateUnbiased.x + ", "+ Input.gyro.rotationRateUnbiased.y + ", "+ Input.gyro.rotationRateUnbiased.z + "  \n";
				this.debugText.text = message;
			});
		}

		protected override void OnDestroyUI()
		{
			checkButton.onClick.RemoveAllListeners();
			base.OnDestroyUI();
		}
	}
}
