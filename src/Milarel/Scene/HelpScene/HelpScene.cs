namespace Milarel.Scene.HelpScene
{
	using Milarel.Common;

	public class HelpScene : MilarelSceneBase
	{
		public static string ScenePrefabPath = "Scene/HelpScene";
	}
}
