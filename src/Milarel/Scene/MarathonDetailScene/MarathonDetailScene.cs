/*
 * The scene sets up the marathon detail UI and finds the first and last marathon stage names by
 * following RunStageTable's next-stage links. It passes those names to the UI together with the
 * saved marathon score. The idle state plays the title music, fades in and waits. Play leaves for
 * the run scene with the first marathon stage, while Back or the back key leaves for the title,
 * each with its own sound; LeaveScene lets only the first of these calls through.
 */
namespace Milarel.Scene.MarathonDetailScene
{
	using Milarel.Common;
	using Milarel.LocalMasterData;
	using Milarel.UI.StopwatchScene;
	using UnityEngine;

	/// <summary>
	/// The marathon's scores and courses; Play runs the marathon from its first stage, back returns
	/// to the title.
	/// </summary>
	public class MarathonDetailScene : MilarelSceneBase
	{
		public static string ScenePrefabPath = "Scene/MarathonDetailScene";

		[SerializeField]
		private MarathonDetailUi marathonDetailUiPrefab;

		private MarathonDetailUi marathonDetailUi;

		public class InitializeState : MilarelSceneStateBase
		{
			public override void OnEnterState (object parameter)
			{
				var scene = GetScene<MarathonDetailScene> ();

				scene.marathonDetailUi = GameObject.Instantiate (scene.marathonDetailUiPrefab);
				scene.AddUI (scene.marathonDetailUi, MilarelUICanvas.InContentLayers.ContentLayer);

				var firstStage = RunStageTable.FindFirstMarathonStage ();
				// lastStage starts at the first stage, so a group with a single course would name
				// that course for both ends.
				var lastStage = firstStage;
				// The next-stage links are followed until null: 1, 2, 3, then null, so lastStage
				// is id 3 and the names passed are "1" and "3".
				for (var nextStage = firstStage; nextStage != null; nextStage = RunStageTable.FindNextMarathonStage (nextStage.RunStageId))
				{
					lastStage = nextStage;
				}
				scene.marathonDetailUi.AcceptDatas (scene.MilarelGameFacilitator.userScoreData.MarathonScore, firstStage.Name, lastStage.Name);

				scene.SendEvent ("Next");
			}

			public override void OnExitState ()
			{
			}
		}

		public class IdleState : MilarelSceneStateBase
		{
			MarathonDetailScene scene;

			public override void OnEnterState (object parameter)
			{
				scene = GetScene<MarathonDetailScene> ();
				scene.marathonDetailUi.OnClickButtonEvent += OnClickButton;

				scene.MilarelGameFacilitator.GetAudioManager ().PlayBgm (scene.MilarelGameFacilitator.sounds.TitleBgm);
				scene.MilarelGameFacilitator.FadeModule.FadeIn ();
			}

			void OnClickButton (MarathonDetailUi.ButtonTypes buttonType)
			{
				switch (buttonType)
				{
				case MarathonDetailUi.ButtonTypes.Play:
					LeaveScene (scene.MilarelGameFacilitator.sounds.Ok, RunScene.RunScene.ScenePrefabPath,
					       new RunScene.RunScene.SceneParameter { StageData = RunStageTable.FindFirstMarathonStage () });
					break;
				case MarathonDetailUi.ButtonTypes.Back:
					// The Back button takes the same path as the device back key.
					OnPressBackKey ();
					break;
				}
			}

			public override void OnPressBackKey ()
			{
				LeaveScene (scene.MilarelGameFacilitator.sounds.Cancel, TitleScene.TitleScene.ScenePrefabPath);
			}

			public override void OnExitState ()
			{
				scene.marathonDetailUi.OnClickButtonEvent -= OnClickButton;
			}
		}
	}
}
