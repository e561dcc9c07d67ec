namespace Milarel.Scene.StopwatchScene
{
	using Milarel.Common;

	/// <summary>
	/// Stopwatch scene: nothing of its screen is here yet; it fades in and the back key returns to
	/// the title.
	/// </summary>
	public class StopwatchScene : MilarelSceneBase
	{
		public static string ScenePrefabPath = "Scene/StopwatchScene";

		public class IdleState : MilarelSceneStateBase
		{
			public override void OnEnterState (object parameter)
			{
				GetScene<StopwatchScene> ().MilarelGameFacilitator.FadeModule.FadeIn ();
			}

			public override void OnPressBackKey ()
			{
				GetScene<StopwatchScene> ().SendEvent ("Back");
			}

			public override void OnExitState ()
			{
			}
		}

		public class FinalizeState : MilarelSceneStateBase
		{
			public override void OnEnterState (object parameter)
			{
				LeaveScene (null, TitleScene.TitleScene.ScenePrefabPath);
			}

			public override void OnExitState ()
			{
			}
		}
	}
}
