namespace Milarel.Common
{
	using System;
	using System.Collections;
	using Milarel.LocalSaveData.Data;
	using Milarel.Scene.UnhandledErrorDialogScene;
	using Milarel.UI.Common.Dialog;
	using RenmeTra;
	using UnityEngine;
	using Wellano;
	using Wellano.Ads;

	/// <summary>
	/// The game's start: the first scene waits for the ad services, since the title shows the
	/// banner at once, and any exception a scene's states throw opens the error scene.
	/// </summary>
	public class MilarelGameFacilitator : GameFacilitator
	{
		[Serializable]
		public class PlayModeSettings
		{
			public enum ControllTypes
			{
				Gyro,
				JoyPad,
				JoyPad2
			}

			public enum PlayModes
			{
				Trial,
				Training,
				Marathon
			}

			public enum CourseGroups
			{
				TenSeconds,
				OneSeconds
			}

			public ControllTypes ControllType;

			public PlayModes PlayMode;

			public CourseGroups CourseGroup;
		}

		/// <summary>
		/// Sounds loaded by the scenes that use them and kept until a reboot.
		/// </summary>
		public class RunningSounds
		{
			public AudioClip TitleBgm;
			public AudioClip TenSecondsBgm;
			public AudioClip TrainingBgm;
			public AudioClip ClearBgm;
			public AudioClip GameOverBgm;
			public AudioClip NewRecordJingle;
			public AudioClip Ok;
			public AudioClip Cancel;
			public AudioClip Jump;
			public AudioClip Miss;
			public AudioClip Fire;
		}

		[SerializeField]
		private MessageDialogUI messageDialogUiPrefab;

		public PlayModeSettings playModeSettings;

		public RunningSounds sounds;

		public UserScore userScoreData;

		public UserConfig userConfigData;

		public MilarelUICanvas MilarelUICanvas => (MilarelUICanvas)UICanvas;

		/// <summary>
		/// A new message dialog, set up, for the caller to AddUI.
		/// </summary>
		public MessageDialogUI CreateMessageDialogUI(string title, string message, bool richText = true)
		{
			var dialog = Instantiate(messageDialogUiPrefab);
			dialog.Setup(title, message, richText);
			return dialog;
		}

		protected override IEnumerator Start()
		{
			yield return Seco.WaitReady<IAdmob>();
			yield return Seco.WaitReady<IGlobalData>();
			yield return base.Start();
		}

		/// <summary>
		/// Forgets the loaded sounds and data, so the title loads them again.
		/// </summary>
		public override void ReBoot()
		{
			sounds = null;
			userScoreData = null;
			userConfigData = null;
			base.ReBoot();
		}

		protected override void OnUnhandledException(Exception exception)
		{
			base.OnUnhandledException(exception);
			StartScene(UnhandledErrorDialogScene.ScenePrefabPath, exception);
		}
	}
}
