namespace Milarel.Common
{
	using RenmeTra.UI;
	using UnityEngine;

	/// <summary>
	/// The game's canvas: the content layers sit under the framework's layers.
	/// </summary>
	public class MilarelUICanvas : UICanvas
	{
		public enum InContentLayers
		{
			ContentLayer
		}

		[SerializeField]
		private RectTransform[] inContentLayers;

		[SerializeField]
		private Vector2 screenReferenceResolution;

		public Vector2 ScreenReferenceResolution => screenReferenceResolution;

		public RectTransform GetLayer(InContentLayers layer)
		{
			return inContentLayers[(int)layer];
		}
	}
}
