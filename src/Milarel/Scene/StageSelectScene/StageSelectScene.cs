namespace Milarel.Scene.StageSelectScene
{
	using Milarel.Common;

	public class StageSelectScene : MilarelSceneBase
	{
		public static string ScenePrefabPath = "Scene/StageSelectScene";
	}
}
