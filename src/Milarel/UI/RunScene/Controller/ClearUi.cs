/*
 * Animated UI with no content logic; only the base lifecycle runs.
 */
using RenmeTra.UI;
using UnityEngine;

namespace Milarel.UI.RunScene.Controller
{
	public class ClearUi : AnimatorUiBase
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
