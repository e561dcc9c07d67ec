namespace Milarel.Scene.StopwatchScene
{
	using Milarel.Common;

	public class StopwatchScene : MilarelSceneBase
	{
		public static string ScenePrefabPath = "Scene/StopwatchScene";
	}
}
