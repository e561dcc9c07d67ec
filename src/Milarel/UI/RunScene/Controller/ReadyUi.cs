using RenmeTra.UI;
using UnityEngine;

namespace Milarel.UI.RunScene.Controller
{
	/// <summary>
	/// Countdown screen before a run, with no behaviour beyond the base animator UI.
	/// </summary>
	public class ReadyUi : AnimatorUiBase
	{
		protected override void OnAwakeUI()
		{
		}

		protected override void OnDestroyUI()
		{
			base.OnDestroyUI();
		}
	}
}
