using RenmeTra.UI;
using UnityEngine;

namespace Milarel.UI.RunScene.Controller
{
	/// <summary>
	/// Failure screen with no behaviour beyond the base animator UI.
	/// </summary>
	public class FailureUi : AnimatorUiBase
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
