/*
 * An animated UI panel that adds nothing beyond its base class.
 */
namespace Milarel.UI.Common
{
	using UnityEngine;
	using UnityEngine.UI;
	using RenmeTra.UI;

	public class LoadingUI : AnimatorUiBase
	{
	}
}
