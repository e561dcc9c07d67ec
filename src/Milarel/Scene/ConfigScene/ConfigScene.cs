namespace Milarel.Scene.ConfigScene
{
	using Milarel.Common;

	public class ConfigScene : MilarelSceneBase
	{
		public static string ScenePrefabPath = "Scene/ConfigScene";
	}
}
