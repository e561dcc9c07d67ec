/*
 * The config scene runs three states in order. The first builds the config UI from the
 * facilitator's user config, opens it, fades in and moves on. The idle state writes each slider
 * change straight into that same config object and the audio manager, and waits for Back, the back
 * key or delete. The last state leaves for the title. Because the config object is the
 * facilitator's own, volume changes made here stay in effect after the scene ends, whether or not
 * they were saved.
 */
namespace Milarel.Scene.ConfigScene
{
	using Milarel.Common;
	using Milarel.LocalSaveData;
	using Milarel.LocalSaveData.Data;
	using Milarel.UI.ConfigScene;
	using UnityEngine;

	/// <summary>
	/// Config scene: the volumes follow the sliders at once; Back saves them and DeleteSaveData
	/// deletes both saves, and either way the game returns to the title.
	/// </summary>
	public class ConfigScene : MilarelSceneBase
	{
		public static string ScenePrefabPath = "Scene/ConfigScene";

		[SerializeField]
		private ConfigUi configUiPrefab;

		private ConfigUi configUi;

		public class InitializeState : MilarelSceneStateBase
		{
			public override void OnEnterState (object parameter)
			{
				var scene = GetScene<ConfigScene> ();

				scene.configUi = GameObject.Instantiate (scene.configUiPrefab);
				scene.AddUI (scene.configUi, MilarelUICanvas.InContentLayers.ContentLayer);
				// The sliders start from the shared config, which the idle state then changes in
				// place.
				scene.configUi.AcceptConfigData (scene.MilarelGameFacilitator.userConfigData);
				scene.configUi.Open ();

				scene.MilarelGameFacilitator.FadeModule.FadeIn ();
				scene.SendEvent ("Next");
			}

			public override void OnExitState ()
			{
			}
		}

		public class IdleState : MilarelSceneStateBase
		{
			ConfigScene scene;

			public override void OnEnterState (object parameter)
			{
				scene = GetScene<ConfigScene> ();

				scene.configUi.OnClickButtonEvent += OnClickButton;
				scene.configUi.OnValueChangedEvent += OnValueChanged;
			}

			private void OnValueChanged ()
			{
				var userConfig = scene.MilarelGameFacilitator.userConfigData;
				// Slider values are divided by 100 to give volumes from 0 to 1; a value of 75
				// becomes 0.75.
				userConfig.BgmVolume = scene.configUi.BgmVolumeValue / 100f;
				userConfig.SeVolume = scene.configUi.SeVolumeValue / 100f;

				// The new volumes take effect at once; only Back writes them to disk.
				scene.MilarelGameFacilitator.GetAudioManager ().SetBaseBgmVolume (userConfig.BgmVolume);
				scene.MilarelGameFacilitator.GetAudioManager ().SetBaseSeVolume (userConfig.SeVolume);
			}

			private void OnClickButton (ConfigUi.ButtonTypes buttonType)
			{
				switch (buttonType)
				{
				case ConfigUi.ButtonTypes.Back:
					Back ();
					break;
				case ConfigUi.ButtonTypes.DeleteSaveData:
					// The title finds no saves and builds fresh ones.
					SaveData.Delete<UserScore> ();
					SaveData.Delete<UserConfig> ();
					// The in-memory copies are cleared as well as the files, so the old data does
					// not outlive the deleted saves.
					scene.MilarelGameFacilitator.userScoreData = null;
					scene.MilarelGameFacilitator.userConfigData = null;
					scene.SendEvent ("Finish");
					break;
				}
			}

			private void Back ()
			{
				// Saves the same config object that the sliders changed.
				scene.MilarelGameFacilitator.userConfigData.Save ();
				scene.SendEvent ("Finish");
			}

			public override void OnPressBackKey ()
			{
				Back ();
			}

			public override void OnExitState ()
			{
				// The handlers are removed on exit so that later UI events no longer reach this
				// state.
				scene.configUi.OnClickButtonEvent -= OnClickButton;
				scene.configUi.OnValueChangedEvent -= OnValueChanged;
			}
		}

		public class FinalizeState : MilarelSceneStateBase
		{
			public override void OnEnterState (object parameter)
			{
				// With a null sound, the scene leaves for the title with a fade but no effect
				// sound.
				LeaveScene (null, TitleScene.TitleScene.ScenePrefabPath);
			}

			public override void OnExitState ()
			{
			}
		}
	}
}
