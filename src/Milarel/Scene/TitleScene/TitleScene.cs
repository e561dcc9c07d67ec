/*
 * Drives the title screen as a set of nested states that hand control to each other by sending
 * named events to the scene. InitializeState builds the title UI once, loads or creates the saved
 * score and config data, and derives the two unlock flags from the scores. It sends "Next" once
 * the title sounds are loaded. IdleState opens the UI with those flags. A button press there
 * becomes either play settings plus a fade-out to another scene, or an event that shows a lock
 * dialog or the help child scene. The lock and help states send "Next" or "Finished" when the
 * player is done with them.
 */
namespace Milarel.Scene.TitleScene
{
	using System.Collections.Generic;
	using Milarel.Common;
	using RenmeTra.FsmSystem.State;
	using UnityEngine;
	using System.Collections;
	using Milarel.UI.RunScene.Controller;
	using Milarel.LocalSaveData;
	using Milarel.LocalMasterData;
	using Milarel.LocalSaveData.Data;
	using System;
	using System.Linq;
	using RenmeTra;
	using RenmeTra.ResourceLoader;
	using RenmeTra.UI;
	using Wellano.Ads;
	using Wellano;

	public class TitleScene : MilarelSceneBase
	{
		/// <summary>
		/// Path used to load this scene, in the same form as the other scenes' ScenePrefabPath
		/// fields this file passes to StartScene and StartChildScene.
		/// </summary>
		public static string ScenePrefabPath = "Scene/TitleScene";

		[SerializeField]
		private TitleUi titleUiPrefab;

		/// <summary>
		/// Created from titleUiPrefab on the first InitializeState and reused on later entries,
		/// because creation is skipped while this is non-null.
		/// </summary>
		private TitleUi titleUi;

		/// <summary>
		/// Set in InitializeState when every ten-second course has been cleared in trial mode;
		/// IdleState passes it to the UI and checks it before both the marathon and one-second-run
		/// buttons.
		/// </summary>
		private bool unlockedOneSecondRun;
		/// <summary>
		/// Set in InitializeState from the saved marathon result; IdleState checks it before the
		/// ten-seconds clock button.
		/// </summary>
		private bool unlockedStopwatch;

		/// <summary>
		/// Runs the help scene as a child of this scene with no parameter, and sends "Finished"
		/// once it returns, ignoring any value it hands back.
		/// </summary>
		public class HelpSceneState : MilarelSceneStateBase
		{
			TitleScene scene;
			
			public override void OnEnterState (object parameter)
			{
				scene = GetScene<TitleScene> ();
				
				scene.StartChildScene (Scene.HelpScene.HelpScene.ScenePrefabPath, null, OnFinishedHelpScene);
				
			}

			void OnFinishedHelpScene (object returnParameter)
			{
				scene.SendEvent ("Finished");
			}

			public override void OnExitState ()
			{
			}
		}

		/// <summary>
		/// Waits on the opened title UI for a button press, holding the click subscription only
		/// while this state is active.
		/// </summary>
		public class IdleState : MilarelSceneStateBase
		{
			TitleScene scene;
			
			public override void OnEnterState (object parameter)
			{
				scene = GetScene<TitleScene> ();
				
				// These flags are only current if InitializeState has already run for this visit,
				// since that is where they are computed.
				scene.titleUi.AcceptOneSecondRunUnlocked (scene.unlockedOneSecondRun);
				scene.titleUi.AcceptStopwatchRunUnlocked (scene.unlockedStopwatch);
				scene.titleUi.DebugButtonEnabled (false);
				scene.titleUi.Open (null);

				// ClearEvents removes this handler both on the first click and on exit; removing a
				// handler that is no longer attached has no effect in C#, so the second removal
				// does nothing.
				scene.titleUi.OnClickStartEvent += OnClickStart;

				scene.MilarelGameFacilitator.GetAudioManager ().PlayBgm (scene.MilarelGameFacilitator.sounds.TitleBgm);
				scene.MilarelGameFacilitator.FadeModule.FadeIn ();
			}


			/// <summary>
			/// Turns the pressed button into play settings and a target scene path, or into an
			/// event for the lock dialogs or help. The handler is detached first, so further
			/// presses are ignored until IdleState is entered again and subscribes anew.
			/// </summary>
			private void OnClickStart(TitleUi.ButtonTypes buttonType)
			{
				scene.MilarelGameFacilitator.GetAudioManager ().PlaySe (scene.MilarelGameFacilitator.sounds.Ok);

				ClearEvents ();

				// 暫定的にゲーム設定値をセット
				scene.MilarelGameFacilitator.playModeSettings = new MilarelGameFacilitator.PlayModeSettings
				{
					ControllType = MilarelGameFacilitator.PlayModeSettings.ControllTypes.JoyPad2,
					CourseGroup = MilarelGameFacilitator.PlayModeSettings.CourseGroups.TenSeconds
				};

				// Each handled button type either assigns a path here or returns before the banner
				// hide and fade below.
				var nextScenePrefabPath = string.Empty;
				switch (buttonType)
				{
				case TitleUi.ButtonTypes.TrialButton:
					scene.MilarelGameFacilitator.playModeSettings.PlayMode = MilarelGameFacilitator.PlayModeSettings.PlayModes.Trial;
					nextScenePrefabPath = StageSelectScene.StageSelectScene.ScenePrefabPath;
					break;
				case TitleUi.ButtonTypes.TrainingButton:
					scene.MilarelGameFacilitator.playModeSettings.PlayMode = MilarelGameFacilitator.PlayModeSettings.PlayModes.Training;
					nextScenePrefabPath = StageSelectScene.StageSelectScene.ScenePrefabPath;
					break;
				case TitleUi.ButtonTypes.MarathonButton:
					// The marathon button checks the same one-second-run flag and sends the same
					// event as the one-second-run button, so both show the same lock dialog.
					if (!scene.unlockedOneSecondRun)
					{
						// Returning here skips the banner hide and the fade, leaving the scene on
						// the title while the lock state shows its dialog.
						scene.SendEvent ("LockedOneSecondsRun");
						return;
					}

					scene.MilarelGameFacilitator.playModeSettings.PlayMode = MilarelGameFacilitator.PlayModeSettings.PlayModes.Marathon;
					nextScenePrefabPath = MarathonDetailScene.MarathonDetailScene.ScenePrefabPath;
					break;
				case TitleUi.ButtonTypes.OneSecondsRunButton:
					if (!scene.unlockedOneSecondRun)
					{
						scene.SendEvent ("LockedOneSecondsRun");
						return;
					}

					// Replaces the TenSeconds course group set in the defaults above; the target
					// stays the same stage select used by the trial button.
					scene.MilarelGameFacilitator.playModeSettings.CourseGroup = MilarelGameFacilitator.PlayModeSettings.CourseGroups.OneSeconds;
					scene.MilarelGameFacilitator.playModeSettings.PlayMode = MilarelGameFacilitator.PlayModeSettings.PlayModes.Trial;
					nextScenePrefabPath = StageSelectScene.StageSelectScene.ScenePrefabPath;
					break;
				case TitleUi.ButtonTypes.TenSecondsClockButton:
					// stopwatchがアンロックされているかどうかで遷移先の分岐が変わる
					if (!scene.unlockedStopwatch)
					{
						scene.SendEvent ("LockedStopwatch");
						return;
					}
					else
					{
						nextScenePrefabPath = StopwatchScene.StopwatchScene.ScenePrefabPath;
						break;
					}
				case TitleUi.ButtonTypes.ConfigButton:
					nextScenePrefabPath = ConfigScene.ConfigScene.ScenePrefabPath;
					break;
				case TitleUi.ButtonTypes.HelpButton:
					// Help runs as a state of this scene rather than a scene change, so this
					// branch also returns before the banner is hidden.
					GoToHelpSceneState ();
					return;
				}

				// Reached only by the branches that change scene, hiding the banner that
				// InitializeState showed.
				Seco.Get<IAdmob> ().HideBanner (AdType.Banner);

				// The next scene starts only once the fade-out completes; the delegate captures
				// nextScenePrefabPath as set by the switch.
				scene.MilarelGameFacilitator.FadeModule.FadeOut (delegate
				{
						// 遷移
						scene.MilarelGameFacilitator.StartScene (nextScenePrefabPath);
				});
			}
			
			private void GoToHelpSceneState()
			{
				scene.SendEvent ("GoToHelp");
			}

			void ClearEvents()
			{
				scene.titleUi.OnClickStartEvent -= OnClickStart;
			}


			public override void OnExitState ()
			{
				ClearEvents ();
			}
		}

		/// <summary>
		/// Prepares the UI, save data, unlock flags and sounds, then sends "Next" from the
		/// sound-loading callback.
		/// </summary>
		public class InitializeState : MilarelSceneStateBase
		{
			TitleScene scene;
			
			public override void OnEnterState (object parameter)
			{
				scene = GetScene<TitleScene> ();
				
				// Creating the UI only when none exists keeps a single instance across entries;
				// Closed leaves it shut until IdleState opens it.
				if (scene.titleUi == null)
				{
					scene.titleUi = GameObject.Instantiate (scene.titleUiPrefab);
					scene.AddUI (scene.titleUi, MilarelUICanvas.InContentLayers.ContentLayer);
					scene.titleUi.Closed ();
				}
				
				// Scores must load before the unlock checks below read userScoreData; on a load
				// error SaveDataLoadError has no transition, so it throws to the error scene first.
				LoadUserScoreData ();
				LoadUserConfigData ();

				// Both checks read userScoreData, so they rely on LoadUserScoreData having filled
				// it just above.
				scene.unlockedOneSecondRun = CheckUnlockedOneSecondRun ();
				scene.unlockedStopwatch = CheckUnlockedStopwatch ();
				
				// TitleScene用のリソースをロードする()
				LoadSounds (() =>
				{
						// Sent only after every requested sound reports Done. With nothing to load
						// it fires before LoadSounds returns, because Unity runs a coroutine
						// immediately up to its first yield.
						scene.SendEvent ("Next");
				});

				// バナー表示
				Seco.Get<IAdmob> ().ShowBannerAsync (AdType.Banner);
				// Neither the banner request nor the interstitial load is awaited, so either may
				// still be pending when "Next" is sent.
				Seco.Get<IAdmob> ().LoadInterstitial ();
			}

			/// <summary>
			/// Skips entirely when userConfigData is already set, so the audio volumes are applied
			/// only on the first load. A missing save is replaced by a new one with both volumes at
			/// 1, which is saved immediately.
			/// </summary>
			void LoadUserConfigData()
			{
				if (scene.MilarelGameFacilitator.userConfigData != null)
				{
					return;
				}
				
				try
				{
					scene.MilarelGameFacilitator.userConfigData = SaveData.Load<UserConfig> ();
					
					if (scene.MilarelGameFacilitator.userConfigData == null)
					{
						scene.MilarelGameFacilitator.userConfigData = SaveData.CreateInstance<UserConfig> ();
						scene.MilarelGameFacilitator.userConfigData.BgmVolume = 1f;
						scene.MilarelGameFacilitator.userConfigData.SeVolume = 1f;
						scene.MilarelGameFacilitator.userConfigData.Save ();
					}

					scene.MilarelGameFacilitator.GetAudioManager().SetBaseBgmVolume(scene.MilarelGameFacilitator.userConfigData.BgmVolume);
					scene.MilarelGameFacilitator.GetAudioManager().SetBaseSeVolume(scene.MilarelGameFacilitator.userConfigData.SeVolume);
				}
				catch (System.Exception)
				{
					// Any exception from loading, creating, saving or applying the config becomes
					// this event; the field keeps whatever was assigned before the failure.
					scene.SendEvent ("SaveDataLoadError");
				}
			}
			
			/// <summary>
			/// Same pattern as the config: skip when already loaded, otherwise load, or create and
			/// save an empty score record when no save exists.
			/// </summary>
			void LoadUserScoreData ()
			{
				if (scene.MilarelGameFacilitator.userScoreData != null)
				{
					return;
				}
				
				try
				{
					scene.MilarelGameFacilitator.userScoreData = SaveData.Load<UserScore> ();
					
					if (scene.MilarelGameFacilitator.userScoreData == null)
					{
						scene.MilarelGameFacilitator.userScoreData = SaveData.CreateInstance<UserScore> ();
						scene.MilarelGameFacilitator.userScoreData.Save ();
					}
				}
				catch (System.Exception)
				{
					scene.SendEvent ("SaveDataLoadError");
				}
			}

			/// <summary>
			/// True only when every course in the TenSeconds group has a score marked
			/// ClearedInTrial. For example, two cleared out of three gives false, and an empty
			/// course list gives true because All holds for no elements.
			/// </summary>
			private bool CheckUnlockedOneSecondRun ()
			{
				var trialStages = RunStageTable.FindCourseList (MilarelGameFacilitator.PlayModeSettings.CourseGroups.TenSeconds);

				var allClearStages = trialStages.Select (trialStage => scene.MilarelGameFacilitator.userScoreData.FindScore (trialStage.RunStageId))
				        .All (score => score.ClearedInTrial);

				return allClearStages;
			}

			private bool CheckUnlockedStopwatch ()
			{
				// A record with no marathon score yet counts as locked.
				return scene.MilarelGameFacilitator.userScoreData.MarathonScore != null &&
				scene.MilarelGameFacilitator.userScoreData.MarathonScore.Cleared;
			}
			
			/// <summary>
			/// Requests only the clips still null on the shared sounds object, so a later visit
			/// reuses clips already loaded and may start the wait with an empty list.
			/// </summary>
			void LoadSounds (Action onCompleteLoadCallback)
			{
				if (scene.MilarelGameFacilitator.sounds == null)
				{
					scene.MilarelGameFacilitator.sounds = new MilarelGameFacilitator.RunningSounds ();
				}
				
				var loadList = new List<ResourceLoader.LoadingInfo> ();

				if (scene.MilarelGameFacilitator.sounds.TitleBgm == null)
				{
					loadList.Add (scene.GetResourceLoader ().Load<AudioClip> ("Resources://sounds/BGM02", (objects, data) =>
					{
						// A result with no objects leaves the clip null, so it is requested again
						// the next time this state runs.
						if (objects != null && objects.Length > 0)
						{
							scene.MilarelGameFacilitator.sounds.TitleBgm = objects [0] as AudioClip;
						}
					}));
				}
				
				if (scene.MilarelGameFacilitator.sounds.Ok == null)
				{
					loadList.Add (scene.GetResourceLoader ().Load<AudioClip> ("Resources://sounds/Se/kettei", (objects, data) =>
					{
						if (objects != null && objects.Length > 0)
						{
							scene.MilarelGameFacilitator.sounds.Ok = objects [0] as AudioClip;
						}
					}));
				}
				
				if (scene.MilarelGameFacilitator.sounds.Cancel == null)
				{
					loadList.Add (scene.GetResourceLoader ().Load<AudioClip> ("Resources://sounds/Se/cancel", (objects, data) =>
					{
						if (objects != null && objects.Length > 0)
						{
							scene.MilarelGameFacilitator.sounds.Cancel = objects [0] as AudioClip;
						}
					}));
				}
				
				// The coroutine runs on the scene's MonoBehaviour, so it stops if that object is
				// destroyed or deactivated.
				scene.StartCoroutine (WaitLoadResources (loadList, onCompleteLoadCallback));
			}
			
			/// <summary>
			/// Polls once per frame, with no time limit, until every load reports Done, then calls
			/// the callback; a null callback is skipped.
			/// </summary>
			private IEnumerator WaitLoadResources (List<ResourceLoader.LoadingInfo> loadingList, System.Action onCompleteCallback)
			{
				if (loadingList.Count <= 0)
				{
					if (onCompleteCallback != null)
					{
						onCompleteCallback ();
					}
					
					yield break;
				}
				
				while (loadingList.Any(info => info.Status != ResourceLoader.LoadingInfo.LoadingStatus.Done))
				{
					yield return null;
				}
				
				if (onCompleteCallback != null)
				{
					onCompleteCallback ();
				}
			}
			

			public override void OnExitState ()
			{
			}
		}

		/// <summary>
		/// Shows a one-button message saying the mode unlocks once every trial stage is cleared,
		/// and sends "Next" after an Ok press has closed and destroyed the dialog.
		/// </summary>
		public class LockedOneSecondsRunState : MilarelSceneStateBase
		{
			TitleScene scene;
			Milarel.UI.Common.Dialog.MessageDialogUI dialog;
			
			public override void OnEnterState (object parameter)
			{
				scene = GetScene<TitleScene> ();
				
				var message = "トライアルステージを全てクリアで\nアンロック";
				
				// A new dialog is created on every entry and destroyed in the close callback, so
				// none is kept between visits.
				dialog = scene.MilarelGameFacilitator.CreateMessageDialogUI(string.Empty, message, false);
				scene.AddUI (dialog, RenmeTra.UI.UICanvas.Layers.ForegroundLayer);
				
				dialog.OnClickButtonEvent += OnClickButton;
				dialog.Open ();
			}
			
			private void OnClickButton(Milarel.UI.Common.Dialog.DialogUi.ButtonTypes buttonType)
			{
				// Only Ok is handled; other button types, such as the curtain, are ignored and the
				// dialog stays open.
				if (buttonType == Milarel.UI.Common.Dialog.DialogUi.ButtonTypes.Ok)
				{
					scene.MilarelGameFacilitator.GetAudioManager ().PlaySe (scene.MilarelGameFacilitator.sounds.Ok);
					// Destroying inside the close callback lets the close animation finish before
					// the object is removed, and "Next" follows after that.
					dialog.Close (delegate
					{
						GameObject.Destroy (dialog.gameObject);
						scene.SendEvent ("Next");
					});
				}
			}

			void ClearEvents()
			{
				dialog.OnClickButtonEvent -= OnClickButton;
			}
			
			public override void OnExitState ()
			{
				ClearEvents ();
			}
		}

		/// <summary>
		/// Same flow as LockedOneSecondsRunState, with a message that the stopwatch unlocks when
		/// the marathon is cleared.
		/// </summary>
		public class LockedStopwatchState : MilarelSceneStateBase
		{
			TitleScene scene;
			Milarel.UI.Common.Dialog.MessageDialogUI dialog;
			
			public override void OnEnterState (object parameter)
			{
				scene = GetScene<TitleScene> ();
				
				var message = "マラソンクリアでアンロック";
				
				dialog = scene.MilarelGameFacilitator.CreateMessageDialogUI(string.Empty, message, false);
				scene.AddUI (dialog, RenmeTra.UI.UICanvas.Layers.ForegroundLayer);
				
				dialog.OnClickButtonEvent += OnClickButton;
				dialog.Open ();
			}
			
			private void OnClickButton(Milarel.UI.Common.Dialog.DialogUi.ButtonTypes buttonType)
			{
				if (buttonType == Milarel.UI.Common.Dialog.DialogUi.ButtonTypes.Ok)
				{
					scene.MilarelGameFacilitator.GetAudioManager ().PlaySe (scene.MilarelGameFacilitator.sounds.Ok);
					dialog.Close (delegate
					{
						GameObject.Destroy (dialog.gameObject);
						scene.SendEvent ("Next");
					});
				}
			}
			
			void ClearEvents()
			{
				dialog.OnClickButtonEvent -= OnClickButton;
			}
			
			public override void OnExitState ()
			{
				ClearEvents ();
			}
		}
	}
}
