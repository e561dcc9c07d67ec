using RenmeTra.UI;
using UnityEngine;

namespace Milarel.UI.RunScene.Controller
{
	/// <summary>
	/// New record screen with no behaviour beyond the base animator UI.
	/// </summary>
	public class NewRecordUi : AnimatorUiBase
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
