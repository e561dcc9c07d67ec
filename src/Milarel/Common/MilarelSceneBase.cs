/*
 * Gives the game's scenes their facilitator in its game type, and lets them add a UI to a named
 * content layer.
 */
namespace Milarel.Common
{
	using RenmeTra.SceneFsm;
	using RenmeTra.UI;

	public class MilarelSceneBase : SceneBase
	{
		public MilarelGameFacilitator MilarelGameFacilitator => (MilarelGameFacilitator)Facilitator;

		public void AddUI(AnimatorUiBase ui, MilarelUICanvas.InContentLayers layer)
		{
			AddUI(ui, MilarelGameFacilitator.MilarelUICanvas.GetLayer(layer));
		}
	}
}
