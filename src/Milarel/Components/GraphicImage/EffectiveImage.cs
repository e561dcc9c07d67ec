namespace Milarel.Components.GraphicImage
{
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// An image that can be shown greyed.
	/// </summary>
	public class EffectiveImage : Image
	{
		public enum FilterTypes
		{
			None,
			Gray
		}

		[SerializeField]
		private FilterTypes filterType;

		public FilterTypes FilterType
		{
			get
			{
				return filterType;
			}
			set
			{
				filterType = value;
				color = value == FilterTypes.Gray ? Color.gray : Color.white;
			}
		}
	}
}
