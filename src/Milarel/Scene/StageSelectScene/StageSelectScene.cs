/*
 * The scene lists the stages of the facilitator's chosen course group, each with a best time.
 * Those times come from the training scores in Training mode and from the trial scores otherwise.
 * A chosen stage is passed to the run scene as its parameter, and Back or the back key returns to
 * the title. Both exits go through LeaveScene, so a second tap during the fade is ignored.
 */
namespace Milarel.Scene.StageSelectScene
{
	using System.Linq;
	using Milarel.Common;
	using Milarel.LocalMasterData;
	using Milarel.UI.StageSelectScene;
	using UnityEngine;

	/// <summary>
	/// The stages of the chosen course group; a stage starts the run, back returns to the title.
	/// </summary>
	public class StageSelectScene : MilarelSceneBase
	{
		public static string ScenePrefabPath = "Scene/StageSelectScene";

		[SerializeField]
		private StageSelectUi stageSelectUiPrefab;

		private StageSelectUi stageSelectUi;

		public class InitializeState : MilarelSceneStateBase
		{
			public override void OnEnterState (object parameter)
			{
				var scene = GetScene<StageSelectScene> ();
				var facilitator = scene.MilarelGameFacilitator;

				scene.stageSelectUi = GameObject.Instantiate (scene.stageSelectUiPrefab);
				scene.AddUI (scene.stageSelectUi, MilarelUICanvas.InContentLayers.ContentLayer);

				var stages = RunStageTable.FindCourseList (facilitator.playModeSettings.CourseGroup);
				// Every mode other than Training, Marathon included, reads the trial times.
				var training = facilitator.playModeSettings.PlayMode == MilarelGameFacilitator.PlayModeSettings.PlayModes.Training;
				// FindScore returns a fresh record for a stage never played, so bestTimes has
				// exactly one entry per stage in the same order, and an unplayed stage shows 0.
				var bestTimes = stages.Select (stage => facilitator.userScoreData.FindScore (stage.RunStageId))
					.Select (score => training ? score.BestTimeInTraining : score.BestTimeInTrial).ToList ();
				scene.stageSelectUi.AcceptStages (stages, bestTimes);

				scene.SendEvent ("Next");
			}

			public override void OnExitState ()
			{
			}
		}

		public class IdleState : MilarelSceneStateBase
		{
			StageSelectScene scene;

			public override void OnEnterState (object parameter)
			{
				scene = GetScene<StageSelectScene> ();
				scene.stageSelectUi.OnSelectStageEvent += OnSelectStage;
				scene.stageSelectUi.OnClickBackEvent += OnClickBack;

				scene.MilarelGameFacilitator.GetAudioManager ().PlayBgm (scene.MilarelGameFacilitator.sounds.TitleBgm);
				scene.MilarelGameFacilitator.FadeModule.FadeIn ();
			}

			void OnSelectStage (RunStageTable.Data stageData)
			{
				// The selected stage's data becomes the run scene's SceneParameter.
				LeaveScene (scene.MilarelGameFacilitator.sounds.Ok, RunScene.RunScene.ScenePrefabPath, new RunScene.RunScene.SceneParameter { StageData = stageData });
			}

			void OnClickBack ()
			{
				LeaveScene (scene.MilarelGameFacilitator.sounds.Cancel, TitleScene.TitleScene.ScenePrefabPath);
			}

			public override void OnPressBackKey ()
			{
				OnClickBack ();
			}

			public override void OnExitState ()
			{
				// The handlers are removed on exit so that later UI events no longer reach this
				// state.
				scene.stageSelectUi.OnSelectStageEvent -= OnSelectStage;
				scene.stageSelectUi.OnClickBackEvent -= OnClickBack;
			}
		}
	}
}
