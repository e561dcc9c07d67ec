namespace Milarel.Components.Common.Graphic.ImageNumber
{
	using UnityEngine.UI;

	/// <summary>
	/// A number drawn with digit images; here the text is the number.
	/// </summary>
	public class ImageNumber : Text
	{
	}
}
