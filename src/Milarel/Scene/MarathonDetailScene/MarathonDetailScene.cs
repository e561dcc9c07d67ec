namespace Milarel.Scene.MarathonDetailScene
{
	using Milarel.Common;

	public class MarathonDetailScene : MilarelSceneBase
	{
		public static string ScenePrefabPath = "Scene/MarathonDetailScene";
	}
}
