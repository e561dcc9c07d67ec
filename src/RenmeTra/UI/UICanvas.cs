namespace RenmeTra.UI
{
	using UnityEngine;

	/// <summary>
	/// The game's canvas: one layer object per Layers value, drawn in that order.
	/// </summary>
	public class UICanvas : MonoBehaviour
	{
		public enum Layers
		{
			ForegroundLayer,
			FadeLayer
		}

		[SerializeField]
		private RectTransform[] layers;

		public RectTransform GetLayer(Layers layer)
		{
			return layers[(int)layer];
		}
	}
}
