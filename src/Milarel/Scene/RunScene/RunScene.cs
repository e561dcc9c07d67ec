/*
 * Runs one attempt at a running stage as a state machine made of nested state classes. Every state
 * works on the fields of the enclosing scene: the UI instances, the run handler, the elapsed
 * seconds, the ready-count flag, the accepted parameter, the stage score and the dialog type.
 * States advance by sending named events through SendEvent. The flow starts with InitializeState,
 * which creates UI, loads clips and sets up the controller, and StageInitializeState, which loads
 * the stage and resets the run. ReadyState then runs the countdown, and an idle state handles
 * input and the timer until the run clears, fails or pauses. After that, the clear and failure
 * states record scores and show result UI. The marathon variants chain stages and carry the
 * elapsed time across them. InitializeState must run first, because later states assume
 * runHandler, runUi and the loaded sounds exist.
 */
using DG.Tweening;
using Milarel.Common;
using static Milarel.LocalMasterData.RunStageTable;
using static Milarel.LocalSaveData.Data.UserScore;
using Milarel.Scene.MarathonDetailScene;
using Milarel.Scene.StageSelectScene;
using Milarel.UI.RunScene.Controller;
using RenmeTra.Audio;
using RenmeTra.ResourceLoader;
using RenmeTra.SceneFsm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Milarel.Scene.RunScene
{
	/// <summary>
	/// ランシーンのエントリ.
	/// </summary>
	public class RunScene : MilarelSceneBase
	{
		/// <summary>
		/// シーンプレハブのパス.
		/// </summary>
		public static string ScenePrefabPath = "Scene/RunScene";

		/// <summary>
		/// カウント開始までにかかる秒数.
		/// </summary>
		[SerializeField]
		float delayCountdownStart;

		/// <summary>
		/// コントローラとなるジャイロ用UIプレハブ.
		/// </summary>
		[SerializeField]
		private GyroController gyroControllerPrefab;

		/// <summary>
		/// コントローラとなるジョイパッド用UIプレハブ. 
		/// </summary>
		[SerializeField]
		private PadController padControllerPrefab;

		/// <summary>
		/// シーン用パラメータ
		/// </summary>
		[Serializable]
		public class SceneParameter
		{
			/// <summary>
			/// ステージで使うデータ.
			/// </summary>
			public Data StageData;
		}

		// ユーザ入力手段のUIは使いたい物に応じて以下のフィールドに格納する.
		// ジョイパッド用UI
		private PadController padController;
		// ジャイロ用UI
		private GyroController gyroController;

		/// <summary>
		/// ステージ情報取得結果_保管先
		/// </summary>
		[SerializeField]
		private Run.Components.Run.RunHandler runHandlerPrefab;

		/// <summary>
		/// プレイヤー生成結果_保管先
		/// </summary>
		[SerializeField]
		private Run.Components.Run.Player.RunPlayer runPlayerPrefab;

		/// <summary>
		/// ゲームUIプレハブ.
		/// </summary>
		[SerializeField]
		private RunUi runUiPrefab;

		/// <summary>
		/// Created once by InitializeState as a child of the scene and reused on every restart.
		/// Every state reaches the player and the stage through its Player and Stage properties.
		/// </summary>
		Run.Components.Run.RunHandler runHandler;

		/// <summary>
		/// ステージクリアUIプレハブ.
		/// </summary>
		[SerializeField]
		private ClearUi clearUiPrefab;

		/// <summary>
		/// ステージ失敗UIプレハブ.
		/// </summary>
		[SerializeField]
		private FailureUi failureUiPrefab;

		/// <summary>
		/// レディーUIプレハブ.
		/// </summary>
		[SerializeField]
		private ReadyUi readyUiPrefab;

		/// <summary>
		/// ポーズダイアログUI
		/// </summary>
		[SerializeField]
		private PauseDialogUi pauseDialogUiPrefab;

		/// <summary>
		/// クリア・失敗ダイアログUI
		/// </summary>
		[SerializeField]
		private ContinueDialogUi continueDialogUiPrefab;

		/// <summary>
		/// スコア記録UIプレハブ.
		/// </summary>
		[SerializeField]
		private NewRecordUi newRecordUiPrefab;

		/// <summary>
		/// This and the following UI fields are instantiated from their prefabs only while still
		/// null. Restarts and later stages reuse the same instances instead of creating new ones.
		/// </summary>
		ClearUi clearUi;

		FailureUi failureUi;

		RunUi runUi;

		ReadyUi readyUi;

		/// <summary>
		/// The score record for the current RunStageId, fetched in StageInitializeState. ClearState
		/// and FailureState change it only in memory, and SaveScoreState writes it back and saves
		/// it.
		/// </summary>
		ScoresData stageScoreData;

		/// <summary>
		/// Created on the first pause, on the foreground layer, so it is drawn over the
		/// content-layer UI.
		/// </summary>
		PauseDialogUi pauseDialogUi;

		/// <summary>
		/// Created the first time ContinueDialogState is entered, also on the foreground layer.
		/// </summary>
		ContinueDialogUi continueDialogUi;

		/// <summary>
		/// Created lazily by ShowNewRecord in the clear states and closed right away so that its
		/// first Open starts from the closed state.
		/// </summary>
		NewRecordUi newRecordUi;

		/// <summary>
		///  経過秒数.
		/// </summary>
		float currentElapsedSeconds = 0f;

		/// <summary>
		/// 準備完了UI表示済みフラグ. スタートするたびにカウントが始まるのは不自然に感じたのでシーンとして持つように.
		/// </summary>
		bool showedReadyCount = false;

		/// <summary>
		/// シーンが受け取ったパラメータ. 
		/// </summary>
		SceneParameter acceptedSceneParameter;

		/// <summary>
		/// 今開かれているダイアログの種類.
		/// </summary>
		ContinueDialogUi.DialogTypes continueDialogType = ContinueDialogUi.DialogTypes.Failure;

		#region Override

		/// <summary>
		/// Puts the screen sleep timeout back to the system setting. InitializeState had changed it
		/// to NeverSleep, and without this the device would stay awake after leaving the run.
		/// </summary>
		public override void OnFinishScene()
		{
			base.OnFinishScene();

			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}
		#endregion
		#region 状態

		#region InitializeState

		/// <summary>
		/// 初期化.
		/// </summary>
		public class InitializeState : MilarelSceneStateBase
		{
			/// <summary>
			/// Assigned on each OnEnterState. Every state class in this scene keeps its own copy of
			/// this reference in the same way.
			/// </summary>
			RunScene scene = null;

			/// <summary>
			/// Requires a SceneParameter, then creates the missing UI and forces all of it closed.
			/// Clip loading, controller setup and the Next event then follow in that order through
			/// callbacks.
			/// </summary>
			public override void OnEnterState(object parameter)
			{
				scene = GetScene<RunScene>();

				// パラメータをスタートシーンから受け取る.
				scene.acceptedSceneParameter = parameter as SceneParameter;

				// The as-cast gives null both for a null parameter and for an object of another
				// type, so both cases throw here.
				if (scene.acceptedSceneParameter == null)
				{
					throw new ArgumentException("Not found scene parameter.");
				}

				// 各種UIの生成.
				if (scene.runHandler == null)
				{
					// Passing false for worldPositionStays keeps the prefab's local transform
					// under the scene object.
					scene.runHandler = GameObject.Instantiate(scene.runHandlerPrefab, scene.transform, false);
				}

				if (scene.clearUi == null)
				{
					scene.clearUi = GameObject.Instantiate(scene.clearUiPrefab);
					scene.AddUI(scene.clearUi, MilarelUICanvas.InContentLayers.ContentLayer);
				}

				// Closed() is called on every entry, including when the instance already existed.
				// A restarted scene therefore never shows leftover clear UI.
				scene.clearUi.Closed();

				if (scene.failureUi == null)
				{
					scene.failureUi = GameObject.Instantiate(scene.failureUiPrefab);
					scene.AddUI(scene.failureUi, MilarelUICanvas.InContentLayers.ContentLayer);
				}

				scene.failureUi.Closed();

				if (scene.runUi == null)
				{
					scene.runUi = GameObject.Instantiate(scene.runUiPrefab);
					scene.AddUI(scene.runUi, MilarelUICanvas.InContentLayers.ContentLayer);
				}

				scene.runUi.Closed();

				if (scene.readyUi == null)
				{
					scene.readyUi = GameObject.Instantiate(scene.readyUiPrefab);
					scene.AddUI(scene.readyUi, MilarelUICanvas.InContentLayers.ContentLayer);
				}

				scene.readyUi.Closed();

				// Keeps the display awake during play. OnFinishScene undoes this.
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
				// InitializeController is passed as the completion callback, so no controller is
				// built and no Next event is sent until every missing clip has finished loading.
				LoadSounds(InitializeController);
			}

			/// <summary>
			/// Builds only the controller for the chosen ControllType. Gyro waits for its
			/// Initialize callback before sending Next. JoyPad and JoyPad2 share the PadController
			/// and send Next at once. Any other type sends no event, so the scene stays in this
			/// state.
			/// </summary>
			void InitializeController()
			{
				if (scene.MilarelGameFacilitator.playModeSettings.ControllType == MilarelGameFacilitator.PlayModeSettings.ControllTypes.Gyro)
				{
					// 操作手段は複数あるので必要なものだけ生成させる.
					if (scene.gyroController == null)
					{
						scene.gyroController = GameObject.Instantiate(scene.gyroControllerPrefab);
						scene.AddUI(scene.gyroController, MilarelUICanvas.InContentLayers.ContentLayer);
					}

					scene.gyroController.Open();
					// 使用するコントローラの初期化をする. コールバックが返ってくるまでは操作ができないようにする.
					scene.gyroController.Initialize(() =>
					{
						// Moving runUi to the last sibling makes it render after the controller UI
						// that was just added, so the run display stays in front.
						scene.runUi.GetComponent<RectTransform>().SetAsLastSibling();
						scene.SendEvent("Next");
					});
				}
				else if (scene.MilarelGameFacilitator.playModeSettings.ControllType == MilarelGameFacilitator.PlayModeSettings.ControllTypes.JoyPad
				|| scene.MilarelGameFacilitator.playModeSettings.ControllType == MilarelGameFacilitator.PlayModeSettings.ControllTypes.JoyPad2)
				{
					if (scene.padController == null)
					{
						scene.padController = GameObject.Instantiate(scene.padControllerPrefab);
						scene.AddUI(scene.padController, MilarelUICanvas.InContentLayers.ContentLayer);
					}

					scene.padController.Open();
					// The pad is sized against the UI canvas reference resolution.
					scene.padController.Initialize(scene.MilarelGameFacilitator.MilarelUICanvas.ScreenReferenceResolution);
					scene.runUi.GetComponent<RectTransform>().SetAsLastSibling();
					scene.SendEvent("Next");
				}
			}

			/// <summary>
			/// Queues a load only for each clip that is still null in the facilitator's shared
			/// sounds cache, so later entries and restarts usually queue nothing. A callback stores
			/// objects[0] only for a non-empty result. A failed load leaves its clip null, and it
			/// is requested again on the next entry.
			/// </summary>
			void LoadSounds(Action onCompleteLoadCallback)
			{
				if (scene.MilarelGameFacilitator.sounds == null)
				{
					// The cache lives on the facilitator rather than on the scene, so clips loaded
					// here stay available across scene instances.
					scene.MilarelGameFacilitator.sounds = new MilarelGameFacilitator.RunningSounds();
				}

				List<ResourceLoader.LoadingInfo> loadingList = new List<ResourceLoader.LoadingInfo>();

				// Each of the blocks below follows the same pattern: a null check, a load, and a
				// callback that fills one field of the cache.
				if (scene.MilarelGameFacilitator.sounds.TenSecondsBgm == null)
				{
					loadingList.Add(scene.GetResourceLoader().Load<AudioClip>("Resources://sounds/BGM04",
					(objects, data) =>
					{
						if (objects != null && objects.Length > 0)
						{
							scene.MilarelGameFacilitator.sounds.TenSecondsBgm = (AudioClip)objects[0];
						}
					}));
				}

				if (scene.MilarelGameFacilitator.sounds.TrainingBgm == null)
				{
					loadingList.Add(scene.GetResourceLoader().Load<AudioClip>("Resources://sounds/BGM03",
					(objects, data) =>
					{
						if (objects != null && objects.Length > 0)
						{
							scene.MilarelGameFacilitator.sounds.TrainingBgm = (AudioClip)objects[0];
						}
					}));
				}

				if (scene.MilarelGameFacilitator.sounds.ClearBgm == null)
				{
					loadingList.Add(scene.GetResourceLoader().Load<AudioClip>("Resources://sounds/Clear",
					(objects, data) =>
					{
						if (objects != null && objects.Length > 0)
						{
							scene.MilarelGameFacilitator.sounds.ClearBgm = (AudioClip)objects[0];
						}
					}));
				}

				if (scene.MilarelGameFacilitator.sounds.GameOverBgm == null)
				{
					loadingList.Add(scene.GetResourceLoader().Load<AudioClip>("Resources://sounds/Gover",
					(objects, data) =>
					{
						if (objects != null && objects.Length > 0)
						{
							scene.MilarelGameFacilitator.sounds.GameOverBgm = (AudioClip)objects[0];
						}
					}));
				}

				if (scene.MilarelGameFacilitator.sounds.NewRecordJingle == null)
				{
					loadingList.Add(scene.GetResourceLoader().Load<AudioClip>("Resources://sounds/NewRec",
					(objects, data) =>
					{
						if (objects != null && objects.Length > 0)
						{
							scene.MilarelGameFacilitator.sounds.NewRecordJingle = (AudioClip)objects[0];
						}
					}));
				}

				if (scene.MilarelGameFacilitator.sounds.Jump == null)
				{
					loadingList.Add(scene.GetResourceLoader().Load<AudioClip>("Resources://sounds/Se/jump",
					(objects, data) =>
					{
						if (objects != null && objects.Length > 0)
						{
							scene.MilarelGameFacilitator.sounds.Jump = (AudioClip)objects[0];
						}
					}));
				}

				if (scene.MilarelGameFacilitator.sounds.Miss == null)
				{
					loadingList.Add(scene.GetResourceLoader().Load<AudioClip>("Resources://sounds/Se/miss",
					(objects, data) =>
					{
						if (objects != null && objects.Length > 0)
						{
							scene.MilarelGameFacilitator.sounds.Miss = (AudioClip)objects[0];
						}
					}));
				}

				if (scene.MilarelGameFacilitator.sounds.Fire == null)
				{
					loadingList.Add(scene.GetResourceLoader().Load<AudioClip>("Resources://sounds/Se/fire",
					(objects, data) =>
					{
						if (objects != null && objects.Length > 0)
						{
							scene.MilarelGameFacilitator.sounds.Fire = (AudioClip)objects[0];
						}
					}));
				}

				// ロードが完了するまで待機.
				scene.StartCoroutine(WaitLoadResources(loadingList, onCompleteLoadCallback));
			}

			/// <summary>
			/// With an empty list the callback runs on the coroutine's first step, which
			/// StartCoroutine executes right away, so InitializeController runs inside the
			/// LoadSounds call. Otherwise the coroutine checks once per frame and calls back only
			/// once every entry reports Done.
			/// </summary>
			IEnumerator WaitLoadResources(List<ResourceLoader.LoadingInfo> loadingList, Action onCompleteCallback)
			{
				if (loadingList.Count <= 0)
				{
					if (onCompleteCallback != null)
					{
						onCompleteCallback();
					}
					yield break;
				}

				// The statuses are checked again each frame. An entry that never reaches Done
				// keeps this loop yielding.
				while (loadingList.Any(info => info.Status != ResourceLoader.LoadingInfo.LoadingStatus.Done))
				{
					yield return null;
				}

				if (onCompleteCallback != null)
				{
					onCompleteCallback();
				}
			}

			public override void OnExitState()
			{
			}
		}

		#endregion

		#region StateInitializeState

		/// <summary>
		/// ステージ情報初期化.
		/// </summary>
		public class StageInitializeState : MilarelSceneStateBase
		{
			RunScene scene = null;

			/// <summary>
			/// Loads the stage prefab named in the parameter and initializes the run handler with
			/// it. After that it sets the time limit and the jump sound, resets the run and
			/// refreshes the timer display before moving on. Stage and Player are used only after
			/// Initialize, because the handler creates the player there.
			/// </summary>
			public override void OnEnterState(object parameter)
			{
				scene = GetScene<RunScene>();

				if (scene.acceptedSceneParameter == null)
				{
					throw new ArgumentException("Not found scene parameter.");
				}

				// Resources.Load returns null for a missing path, and this case is turned into an
				// exception with the resource name.
				Run.Components.Run.Stage.RunStage stage = Resources.Load<Run.Components.Run.Stage.RunStage>(scene.acceptedSceneParameter.StageData.ResourceName);

				if (stage == null)
				{
					throw new ArgumentException("Not found stage. " + scene.acceptedSceneParameter.StageData.ResourceName);
				}

				// ランハンドラ初期化. ここでプレイヤーも生成される.
				scene.runHandler.Initialize(stage, scene.runPlayerPrefab);

				// データモデルからランステージのスコア取得.
				scene.stageScoreData = scene.MilarelGameFacilitator.userScoreData.FindScore(scene.acceptedSceneParameter.StageData.RunStageId);

				// 制限時間　設定.
				scene.runHandler.Stage.TimeLimitSeconds = scene.acceptedSceneParameter.StageData.TimeLimit;

				// ジャンプ効果音　設定.
				scene.runHandler.Player.JumpAudioClip = scene.MilarelGameFacilitator.sounds.Jump;

				// シーン再スタート時、最初はランの初期状態にしておく.
				scene.runHandler.Ready();

				// 表示リセット
				scene.runUi.Closed();

				// Outside marathon mode each attempt starts from zero and plays the countdown
				// again. In Marathon both values are kept, so the time adds up across stages and
				// the countdown plays once per marathon. PauseState.Retry resets them itself for a
				// marathon retry.
				if (scene.MilarelGameFacilitator.playModeSettings.PlayMode != MilarelGameFacilitator.PlayModeSettings.PlayModes.Marathon)
				{
					scene.currentElapsedSeconds = 0f;
					scene.showedReadyCount = false;
				}

				// Trial mode shows the time remaining, starting at the full limit, for example 10.
				// Other modes show elapsed time counting up from 0, or from the marathon total
				// carried over.
				if (scene.MilarelGameFacilitator.playModeSettings.PlayMode == MilarelGameFacilitator.PlayModeSettings.PlayModes.Trial)
				{
					// 画面の制限時間を更新.
					scene.runUi.AcceptTimeLimit(scene.runHandler.Stage.TimeLimitSeconds);
				}
				else
				{
					scene.runUi.AcceptTimeLimit(scene.currentElapsedSeconds);
				}

				// ポーズボタン表示.
				scene.runUi.AcceptPauseButtonEnabled(true);

				// ジャイロモードのときはジャイロのリセットをしておく.
				if (scene.MilarelGameFacilitator.playModeSettings.ControllType == MilarelGameFacilitator.PlayModeSettings.ControllTypes.Gyro)
				{
					// gyroController is created only when ControllType is Gyro, so the same check
					// is needed before using it.
					scene.gyroController.ResetGyroRotation();
				}

				// コルーチンがないのでこの場でステートを遷移.
				Wait(0, () => { scene.SendEvent("Next"); });
			}

			public override void OnExitState()
			{
			}
		}

		#endregion

		#region ReadyState

		/// <summary>
		/// カウントダウン準備.
		/// </summary>
		public class ReadyState : MilarelSceneStateBase
		{
			RunScene scene = null;

			/// <summary>
			/// Opens the run display and then plays the ready countdown only if it has not been
			/// shown yet. It always ends by sending the control type's name as the event, such as
			/// Gyro, JoyPad or JoyPad2, so renaming a ControllTypes member changes the event sent.
			/// </summary>
			public override void OnEnterState(object parameter)
			{
				scene = GetScene<RunScene>();

				scene.runUi.Open();

				// Restarts after the first countdown skip it and go straight to input handling.
				if (scene.showedReadyCount)
				{
					scene.readyUi.Closed();
					scene.SendEvent(scene.MilarelGameFacilitator.playModeSettings.ControllType.ToString());
					return;
				}

				// The callback runs after the ready UI finishes. Setting the flag there means an
				// attempt cut short before the countdown ends still shows it next time.
				scene.readyUi.Open(() => 
				{
					// 一度カウント再生した場合は次からはカウントしない. 
					scene.showedReadyCount = true;
					scene.readyUi.Close(null);
					scene.SendEvent(scene.MilarelGameFacilitator.playModeSettings.ControllType.ToString());
				});
			}

			public override void OnExitState()
			{
			}
		}

		#endregion

		#region IdleBaseState

		/// <summary>
		/// 操作待機基底クラス.  
		/// </summary>
		public abstract class IdleBaseState : MilarelSceneStateBase
		{
			/// <summary>
			/// Set in OnEnterState before the child hooks are called, so derived states can use it
			/// in every hook.
			/// </summary>
			protected RunScene scene;

			/// <summary>
			/// カウントダウン開始前停止中の場合.  
			/// </summary>
			bool beginCountDown = false;

			/// <summary>
			/// Marathon mode sends separate event names, so clearing or failing in a marathon leads
			/// to its own states.
			/// </summary>
			protected static string clearEventName = "Clear";
			protected static string clearForMarathonEventName = "ClearForMarathon";
			protected static string failureEventName = "Failure";
			protected static string failureForMarathonEventName = "FailureForMarathon";

			protected abstract void OnEnterStateForChild(object parameter);

			protected abstract void OnUpdateFrameForChild();

			protected abstract void OnExitStateForChild();

			protected abstract void OnStageClearForChild();

			/// <summary>
			/// Subscribes to the run handler's events and the UI buttons, starts the mode's BGM and
			/// runs the child hook. It then holds the timer for delayCountdownStart seconds.
			/// Leaving pause with Close re-enters this state, so the BGM call and the delay run
			/// again, and time stops counting for another delay.
			/// </summary>
			public override void OnEnterState(object parameter)
			{
				scene = GetScene<RunScene>();

				scene.runHandler.OnEvent += OnRunHandleEvent;
				scene.runHandler.OnTrapEvent += OnTrapEvent;

				scene.runUi.OnClickButtonEvent += OnClickButtonEvent;

				if (scene.MilarelGameFacilitator.playModeSettings.PlayMode == MilarelGameFacilitator.PlayModeSettings.PlayModes.Trial)
				{
					// トライアルモードのBGMを再生.
					scene.MilarelGameFacilitator.GetAudioManager().PlayBgm(scene.MilarelGameFacilitator.sounds.TenSecondsBgm);
				}
				else
				{
					// 練習モードのBGMを再生.
					scene.MilarelGameFacilitator.GetAudioManager().PlayBgm(scene.MilarelGameFacilitator.sounds.TrainingBgm);
				}

				OnEnterStateForChild(parameter);

				// Must be reset on each entry, because the Wait below sets it again only after the
				// delay. With a delay of 1.5, elapsed time stays unchanged for the first 1.5
				// seconds.
				beginCountDown = false;

				Wait(scene.delayCountdownStart, () =>
				{
					beginCountDown = true;
				});
			}

			/// <summary>
			/// Each frame adds the scaled frame time once the delay has passed and updates the
			/// displayed time. In Trial mode it fails the run when time is up, and otherwise it
			/// passes control to the child's input handling.
			/// </summary>
			public override void OnUpdateFrame()
			{
				base.OnUpdateFrame();

				if (beginCountDown)
				{
					// 経過時間加算.
					scene.currentElapsedSeconds += Time.deltaTime;
				}

				if (scene.MilarelGameFacilitator.playModeSettings.PlayMode == MilarelGameFacilitator.PlayModeSettings.PlayModes.Trial)
				{
					// 制限時間をstage_dataをもとに更新.
					float remainedTime = scene.runHandler.Stage.TimeLimitSeconds - scene.currentElapsedSeconds;

					// The display is clamped to 0 and the child's input handling is skipped for
					// this frame, so the player gets no new movement once the attempt has failed.
					if (remainedTime <= 0)
					{
						scene.runUi.AcceptTimeLimit(0);
						Failure();
					}
					else
					{
						// 画面の制限時間を更新.
						scene.runUi.AcceptTimeLimit(remainedTime);
						OnUpdateFrameForChild();
					}
				}
				else
				{
					// 画面を経過した時間を更新.
					scene.runUi.AcceptTimeLimit(scene.currentElapsedSeconds);
					OnUpdateFrameForChild();
				}
			}

			/// <summary>
			/// UIのボタンが押されたら.
			/// </summary>
			/// <param name="buttonType"></param>
			void OnClickButtonEvent(RunUi.ButtonTypes buttonType)
			{
				Pause();
			}

			/// <summary>
			/// A GoalTrap clears the stage. An EnemyTrap plays the sound for its type, kills the
			/// player and fails the run; enemy types without a case play no sound but still fail.
			/// Any other trap type is ignored here.
			/// </summary>
			void OnTrapEvent(Run.Components.Run.Stage.Trap.TrapBase trapBase)
			{
				if (trapBase is Run.Components.Run.Stage.Trap.GoalTrap)
				{
					// ゴールに触れた
					StageClear();
				}
				else if (trapBase is Run.Components.Run.Stage.Trap.EnemyTrap enemyTrap)
				{
					// 敵に触れた
					switch (enemyTrap.EnemyType)
					{
						case Run.Components.Run.Stage.Trap.EnemyTrap.EnemyTypes.Fire:
							scene.MilarelGameFacilitator.GetAudioManager().PlaySe(scene.MilarelGameFacilitator.sounds.Fire);
							break;

						case Run.Components.Run.Stage.Trap.EnemyTrap.EnemyTypes.Enemy:
							scene.MilarelGameFacilitator.GetAudioManager().PlaySe(scene.MilarelGameFacilitator.sounds.Miss);
							break;
					}

					// プレイヤーを死亡させる
					scene.runHandler.Player.Dead();

					// ゲームオーバーにする
					Failure();
				}
			}

			/// <summary>
			/// Only a fall is handled, and it counts as a miss with the same failure path as
			/// touching an enemy.
			/// </summary>
			private void OnRunHandleEvent(Run.Components.Run.RunHandler.EventTypes eventTypes)
			{
				// プレイヤーが落下した場合はやられた扱いにする
				switch (eventTypes)
				{
					case Run.Components.Run.RunHandler.EventTypes.Falled:
						scene.MilarelGameFacilitator.GetAudioManager().PlaySe(scene.MilarelGameFacilitator.sounds.Miss);
						Failure();
						break;
				}
			}

			/// <summary>
			/// ステージクリア遷移.　派生先ステートにクリア状態が無い場合のみ使用.
			/// </summary>
			protected void StageClear()
			{
				// プレイヤーの動作を止める.
				scene.runHandler.Player.StopMove();

				OnStageClearForChild();

				if (scene.MilarelGameFacilitator.playModeSettings.PlayMode == MilarelGameFacilitator.PlayModeSettings.PlayModes.Marathon)
				{
					scene.SendEvent(clearForMarathonEventName);
				}
				else
				{
					scene.SendEvent(clearEventName);
				}
			}

			/// <summary>
			/// ステージ失敗遷移
			/// </summary>
			protected void Failure()
			{
				// プレイヤーの動作を止める.
				scene.runHandler.Player.StopMove();

				if (scene.MilarelGameFacilitator.playModeSettings.PlayMode == MilarelGameFacilitator.PlayModeSettings.PlayModes.Marathon)
				{
					scene.SendEvent(failureForMarathonEventName);
				}
				else
				{
					scene.SendEvent(failureEventName);
				}
			}

			/// <summary>
			/// バックキーが押された.
			/// </summary>
			public override void OnPressBackKey()
			{
				// The hardware back key follows the same path as the on-screen pause button.
				Pause();
			}

			/// <summary>
			/// Plays the confirm sound and sends Pause. PauseState then takes over, and its Close
			/// button sends the control type event to return here.
			/// </summary>
			void Pause()
			{
				scene.MilarelGameFacilitator.GetAudioManager().PlaySe(scene.MilarelGameFacilitator.sounds.Ok);
				scene.SendEvent("Pause");
			}

			/// <summary>
			/// The handlers must be removed here because each entry adds them again. Without this,
			/// one trap contact would run the handlers once per earlier entry.
			/// </summary>
			public override void OnExitState()
			{
				scene.runHandler.OnEvent -= OnRunHandleEvent;
				scene.runHandler.OnTrapEvent -= OnTrapEvent;

				scene.runUi.OnClickButtonEvent -= OnClickButtonEvent;

				OnExitStateForChild();
			}
		}

		#endregion

		#region GyroState

		/// <summary>
		/// ジャイロ操作待機状態.
		/// </summary>
		public class IdleForGyroState : IdleBaseState
		{
			/// <summary>
			/// ジャンプする瞬間の、機体の傾き
			/// </summary>
			float deviceTiltForMoveWhenBeginJump = 0;

			/// <summary>
			/// Listens for jump and gyro reset events from the gyro UI while this state is active.
			/// </summary>
			protected override void OnEnterStateForChild(object parameter)
			{
				scene.gyroController.OnControllEvent += OnControll;
			}

			protected override void OnUpdateFrameForChild()
			{
				ControllPlayer();
			}

			protected override void OnExitStateForChild()
			{
				scene.gyroController.OnControllEvent -= OnControll;
			}

			protected override void OnStageClearForChild()
			{

			}

			/// <summary>
			/// On the ground, tilt beyond BeginMoveAngle starts a walk and a smaller tilt stops it;
			/// for example, with an angle of 10, a tilt of -10 walks left and a tilt of 9.9 stops.
			/// In the air, the tilt change since the jump, divided by BeginMoveAngle and clamped to
			/// [-2, 2], is added as extra sideways motion. For example, with an angle of 10, a tilt
			/// of 12 at the jump and 37 now, the gain is 2.5, clamped to 2.
			/// </summary>
			void ControllPlayer()
			{
				if (scene.runHandler.Player.IsOnAir)
				{
					// ジャンプ中
					float addDirection = scene.gyroController.DeviceTiltForMove - deviceTiltForMoveWhenBeginJump;

					// 機体の向きとジャンプ時の向きで、移動量を調整.ちょっとの傾きでも過敏に反応しないように.
					float addDirectionGain = addDirection / scene.gyroController.BeginMoveAngle;

					// 移動量が一定値内に収まるように補正.
					if (addDirectionGain < -2f)
					{
						addDirectionGain = -2f;
					}
					else if (addDirectionGain > 2f)
					{
						addDirectionGain = 2f;
					}

					// 移動はジャイロ調整.
					scene.runHandler.Player.AdditionalMovingDirectionX = addDirectionGain;
				}
				else
				{
					// Extra air motion is cleared on landing, so it never carries into ground
					// movement.
					scene.runHandler.Player.AdditionalMovingDirectionX = 0f;

					// ジャイロ調整が真ん中から一定量ズレたら左右移動開始 戻る = 止まる.
					if (scene.gyroController.DeviceTiltForMove <= -scene.gyroController.BeginMoveAngle)
					{
						// 左
						scene.runHandler.Player.BeginMoveLeft();
					}
					else if (scene.gyroController.DeviceTiltForMove >= scene.gyroController.BeginMoveAngle)
					{
						// 右
						scene.runHandler.Player.BeginMoveRight();
					}
					else
					{
						scene.runHandler.Player.StopMove();
					}
				}
			}

			/// <summary>
			/// コントロールUIが操作された.
			/// </summary>
			/// <param name="eventType"></param>
			void OnControll(GyroController.ControllEventTypes eventType)
			{
				// BeginUp records the current tilt before jumping, which makes the air gain
				// measure only the tilt change made during the jump.
				switch (eventType)
				{
					case GyroController.ControllEventTypes.BeginUp:
						// 上移動を開始させる.
						deviceTiltForMoveWhenBeginJump = scene.gyroController.DeviceTiltForMove;
						scene.runHandler.Player.Jump();
						break;

					case GyroController.ControllEventTypes.FinishUp:
						// 上移動を止める.
						scene.runHandler.Player.StopJump();
						break;

					case GyroController.ControllEventTypes.ResetGyro:
						// ジャイロの振動リセット
						scene.gyroController.ResetGyroRotation();
						break;
				}
			}
		}

		#endregion

		#region JoyPadState

		/// <summary>
		/// ジョイパッド操作待機状態.
		/// </summary>
		public class IdleForJoyPadState : IdleBaseState
		{
			protected override void OnEnterStateForChild(object parameter)
			{
				scene.padController.OnControllEvent += OnControll;
			}

			protected override void OnUpdateFrameForChild()
			{
				ControllPlayer();
			}

			/// <summary>
			/// Hides the pad's move indicator on exit, including when leaving for pause, clear or
			/// failure.
			/// </summary>
			protected override void OnExitStateForChild()
			{
				scene.padController.OnControllEvent -= OnControll;

				scene.padController.HideMoveController();
			}

			protected override void OnStageClearForChild()
			{
			}

			/// <summary>
			/// In the air, the pad's analog value is passed straight to the player. On the ground,
			/// only the sign counts: negative walks left and positive walks right. While NowMoving
			/// is true with a value of exactly 0, no call is made, so the current movement
			/// continues.
			/// </summary>
			void ControllPlayer()
			{
				if (scene.runHandler.Player.IsOnAir)
				{
					// ジャンプ中
					float direction = scene.padController.PointerTiltForMove;
					// 移動はジョイパッド.
					scene.runHandler.Player.AcceptMovingDirectionX(direction);
				}
				else
				{
					// ジャンプする前
					float direction = scene.padController.PointerTiltForMove;
					// 移動はジョイパッドの入力値.
					scene.runHandler.Player.AdditionalMovingDirectionX = 0f;

					if (!scene.padController.NowMoving)
					{
						scene.runHandler.Player.StopMove();
					}
					else if (direction < 0)
					{
						scene.runHandler.Player.BeginMoveLeft();
					}
					else if (direction > 0)
					{
						scene.runHandler.Player.BeginMoveRight();
					}
				}
			}

			/// <summary>
			/// Maps pad press and release to the start and end of the jump, so a held press can
			/// affect the jump.
			/// </summary>
			void OnControll(PadController.ControllEventTypes eventType)
			{
				switch (eventType)
				{
					case PadController.ControllEventTypes.BeginUp:
						// 上移動を開始させる.
						scene.runHandler.Player.Jump();
						break;

					case PadController.ControllEventTypes.FinishUp:
						// 上移動を止める.
						scene.runHandler.Player.StopJump();
						break;
				}
			}
		}

		#endregion

		#region JoyPad2State

		/// <summary>
		/// ジョイパッド2操作待機状態.
		/// </summary>
		public class IdleForJoyPad2State : IdleBaseState
		{
			protected override void OnEnterStateForChild(object parameter)
			{
				scene.padController.OnControllEvent += OnControll;
			}

			protected override void OnUpdateFrameForChild()
			{
				ControllPlayer();
			}

			protected override void OnExitStateForChild()
			{
				scene.padController.OnControllEvent -= OnControll;
				scene.padController.HideMoveController();
			}

			protected override void OnStageClearForChild()
			{
			}

			/// <summary>
			/// Unlike JoyPad, the analog value is used on the ground as well, and the move
			/// indicator is shown while the pad is moving. This state never resets
			/// AdditionalMovingDirectionX, unlike the other two idle states.
			/// </summary>
			void ControllPlayer()
			{
				float direction = scene.padController.PointerTiltForMove;

				if (scene.runHandler.Player.IsOnAir)
				{
					// ジャンプ中
					// 移動はジョイパッド.
					scene.runHandler.Player.AcceptMovingDirectionX(direction);
				}
				else
				{
					if (!scene.padController.NowMoving)
					{
						scene.runHandler.Player.StopMove();
					}
					else
					{
						scene.padController.ShowMoveController();

						// ジャンプする前から直接移動指定.
						scene.runHandler.Player.AcceptMovingDirectionX(direction);
					}
				}
			}

			/// <summary>
			/// Handles the same jump start and end events as the JoyPad state.
			/// </summary>
			void OnControll(PadController.ControllEventTypes eventType)
			{
				switch (eventType)
				{
					case PadController.ControllEventTypes.BeginUp:
						// 上移動を開始させる.
						scene.runHandler.Player.Jump();
						break;

					case PadController.ControllEventTypes.FinishUp:
						// 上移動を止める.
						scene.runHandler.Player.StopJump();
						break;
				}
			}
		}

		#endregion

		#region MoveToGoalState

		public class MoveToGoalState : MilarelSceneStateBase
		{
			RunScene scene = null;

			/// <summary>
			/// Turns off the player's hit detection and tweens the player to the goal position over
			/// 0.25 seconds. When the tween completes it turns detection back on, sets idle and
			/// sends Next. Disabling detection first keeps the move from touching traps on the way.
			/// </summary>
			public override void OnEnterState(object parameter)
			{
				scene = GetScene<RunScene>();

				// プレイヤーの当たり判定をオフ. 
				scene.runHandler.Player.Enabled = false;
				// とりあえずアニメーションだけ.
				scene.runHandler.Player.RunAnimation();

				// プレイヤーの移動,　ゴール台の上まで移動.
				scene.runHandler.Player.transform.DOMove(scene.runHandler.Stage.FindGoalPosition(), 0.25f).SetAutoKill().onComplete = OnCompleteMove;
			}

			void OnCompleteMove()
			{
				// プレイヤーの当たり判定をオン. 
				scene.runHandler.Player.Enabled = true;
				scene.runHandler.Player.Idle();

				scene.SendEvent("Next");
			}

			public override void OnExitState()
			{
			}
		}

		#endregion

		#region MoveToGoalStateForMarathon

		public class MoveToGoalStateForMarathon : MilarelSceneStateBase
		{
			RunScene scene = null;

			/// <summary>
			/// Follows the same sequence as MoveToGoalState: hit detection off, a 0.25 s tween to
			/// the goal, then detection on, idle and Next.
			/// </summary>
			public override void OnEnterState(object parameter)
			{
				scene = GetScene<RunScene>();

				// プレイヤーの当たり判定をオフ. 
				scene.runHandler.Player.Enabled = false;
				// とりあえずアニメーションだけ.
				scene.runHandler.Player.RunAnimation();

				// プレイヤーの移動,　ゴール台の上まで移動.
				scene.runHandler.Player.transform.DOMove(scene.runHandler.Stage.FindGoalPosition(), 0.25f).SetAutoKill().onComplete = OnCompleteMove;
			}

			void OnCompleteMove()
			{
				// プレイヤーの当たり判定をオン. 
				scene.runHandler.Player.Enabled = true;
				scene.runHandler.Player.Idle();

				scene.SendEvent("Next");
			}

			public override void OnExitState()
			{
			}
		}

		#endregion

		#region NextStageState

		public class NextStageState : MilarelSceneStateBase
		{
			RunScene scene = null;

			/// <summary>
			/// Looks up the stage that follows the current RunStageId and sends it with Next as a
			/// new SceneParameter. InitializeState is the state here that reads a SceneParameter
			/// from its entry parameter.
			/// </summary>
			public override void OnEnterState(object parameter)
			{
				scene = GetScene<RunScene>();

				var nextCourse = FindNextCourse(scene.acceptedSceneParameter.StageData.RunStageId);

				// After the last course of the group there is none: the run ends as Finish does.
				if (nextCourse == null)
				{
					// A fade-in is played before Finish in this branch.
					scene.MilarelGameFacilitator.FadeModule.FadeIn(() => scene.SendEvent("Finish"));
					return;
				}

				RunScene.SceneParameter sceneParameter = new RunScene.SceneParameter();
				sceneParameter.StageData = nextCourse;

				// No fade is started here. The ContinueDialogState button that leads here has
				// already faded out.
				scene.SendEvent("Next", sceneParameter);
			}

			public override void OnExitState()
			{
			}
		}

		#endregion

		#region NextStageStateForMarathon

		public class NextStageForMarathonState : MilarelSceneStateBase
		{
			RunScene scene = null;

			/// <summary>
			/// Finds the next marathon stage and moves to it behind a fade-out. When there is none,
			/// the marathon is finished, and Clear is sent without a fade.
			/// </summary>
			public override void OnEnterState(object parameter)
			{
				scene = GetScene<RunScene>();

				// 次のマラソンステージ.
				var nextMarathonStage = FindNextMarathonStage(scene.acceptedSceneParameter.StageData.RunStageId);

				if (nextMarathonStage != null)
				{
					// マラソンで次のステージはが存在する.
					RunScene.SceneParameter sceneParameter = new RunScene.SceneParameter();
					sceneParameter.StageData = nextMarathonStage;

					scene.MilarelGameFacilitator.FadeModule.FadeOut(() =>
					{
						scene.SendEvent("Next", sceneParameter);
					});
				}
				else
				{
					// マラソンで次のステージが存在しない=ゴール.
					scene.SendEvent("Clear");
				}
			}

			public override void OnExitState()
			{
			}
		}

		#endregion

		#region SaveScoreState

		public class SaveScoreState : MilarelSceneStateBase
		{
			RunScene scene = null;

			/// <summary>
			/// Puts the changed in-memory stage score back into the user data and writes it out.
			/// ClearState and FailureState do not save the per-stage score themselves.
			/// </summary>
			public override void OnEnterState(object parameter)
			{
				scene = GetScene<RunScene>();

				// スコアは更新されている可能性があるので保存する.
				scene.MilarelGameFacilitator.userScoreData.UpdateScore(scene.stageScoreData);

				scene.MilarelGameFacilitator.userScoreData.Save();

				scene.SendEvent("Next");
			}

			public override void OnExitState()
			{
			}
		}

		#endregion

		#region ClearState

		/// <summary>
		/// ステージクリア
		/// </summary>
		public class ClearState : MilarelSceneStateBase
		{
			RunScene scene = null;

			Se playingSe = null;

			/// <summary>
			/// Records the score before any UI is shown and stops the BGM, then plays the clear
			/// sound and marks the next dialog as Clear. The clear UI opens, waits 1 second and
			/// closes, and on a new record the new-record UI plays before Finish is sent.
			/// </summary>
			public override void OnEnterState(object parameter)
			{
				scene = GetScene<RunScene>();

				// スコア記録.
				bool isNewRecord;
				UpdateScoreDataValues(scene.currentElapsedSeconds, out isNewRecord);

				scene.MilarelGameFacilitator.GetAudioManager().StopBgm(0.1f);
				playingSe = scene.MilarelGameFacilitator.GetAudioManager().PlaySe(scene.MilarelGameFacilitator.sounds.ClearBgm);

				// ContinueDialogState reads this field to choose the dialog's content.
				scene.continueDialogType = ContinueDialogUi.DialogTypes.Clear;

				scene.clearUi.Open(() =>
				{
					Wait(1f, () =>
					{
						if (isNewRecord)
						{
							// 新記録.
							scene.clearUi.Close(() =>
							{
								ShowNewRecord(NextState);
							});
						}
						else
						{
							// 新記録出ない.
							scene.clearUi.Close(NextState);
						}
					});
				});
			}

			/// <summary>
			/// Plays the new-record jingle and shows the new-record UI for 1 second after it opens.
			/// It then closes the UI and calls the callback, if one was given.
			/// </summary>
			void ShowNewRecord(Action onCompleteCallback)
			{
				playingSe = scene.MilarelGameFacilitator.GetAudioManager().PlaySe(scene.MilarelGameFacilitator.sounds.NewRecordJingle);

				// 新記録UI.
				if (scene.newRecordUi == null)
				{
					scene.newRecordUi = GameObject.Instantiate(scene.newRecordUiPrefab);
					scene.AddUI(scene.newRecordUi, MilarelUICanvas.InContentLayers.ContentLayer);
					scene.newRecordUi.Closed();
				}

				scene.newRecordUi.Open(() =>
				{
					Wait(1f, () =>
					{
						scene.newRecordUi.Close();

						if (onCompleteCallback != null)
						{
							onCompleteCallback();
						}
					});
				});
			}

			/// <summary>
			/// スコアを更新
			/// </summary>
			/// <param name="clearTimeSeconds"></param>
			/// <param name="isNewRecord"></param>
			void UpdateScoreDataValues(float clearTimeSeconds, out bool isNewRecord)
			{
				isNewRecord = false;

				switch (scene.MilarelGameFacilitator.playModeSettings.PlayMode)
				{
					case MilarelGameFacilitator.PlayModeSettings.PlayModes.Trial:
						scene.stageScoreData.ClearedInTrial = true;

						// ベストタイム更新.
						if (scene.stageScoreData.BestTimeInTrial <= 0 || clearTimeSeconds < scene.stageScoreData.BestTimeInTrial)
						{
							isNewRecord = true;
							scene.stageScoreData.BestTimeInTrial = clearTimeSeconds;
						}
						break;

					case MilarelGameFacilitator.PlayModeSettings.PlayModes.Training:
						scene.stageScoreData.ClearedInTraining = true;

						// ベストタイム更新.
						if (scene.stageScoreData.BestTimeInTraining <= 0 || clearTimeSeconds < scene.stageScoreData.BestTimeInTraining)
						{
							isNewRecord = true;
							scene.stageScoreData.BestTimeInTraining = clearTimeSeconds;
						}
						break;
				}
			}

			void NextState()
			{
				scene.SendEvent("Finish");
			}

			public override void OnExitState()
			{
				playingSe = null;
			}
		}

		#endregion

		#region FailureState

		/// <summary>
		/// ステージ失敗
		/// </summary>
		public class FailureState : MilarelSceneStateBase
		{
			RunScene scene = null;

			Se playingSe = null;

			/// <summary>
			/// Marks the next dialog as Failure and counts the death for the mode. It then stops
			/// the BGM, plays the game-over clip and shows the failure UI for 1 second before
			/// sending Finish.
			/// </summary>
			public override void OnEnterState(object parameter)
			{
				scene = GetScene<RunScene>();

				scene.continueDialogType = ContinueDialogUi.DialogTypes.Failure;

				// ステージスコア記録.
				IncrementDeadCount();

				// ステージ失敗音再生.
				PlayJingle();

				scene.failureUi.Open(() =>
				{
					Wait(1f, () =>
					{
						scene.failureUi.Close(NextState);
					});
				});
			}

			/// <summary>
			/// Only Trial and Training have per-stage death counters; other modes change nothing
			/// here.
			/// </summary>
			void IncrementDeadCount()
			{
				switch (scene.MilarelGameFacilitator.playModeSettings.PlayMode)
				{
					case MilarelGameFacilitator.PlayModeSettings.PlayModes.Trial:
						scene.stageScoreData.DeadCountInTrial++;
						break;

					case MilarelGameFacilitator.PlayModeSettings.PlayModes.Training:
						scene.stageScoreData.DeadCountInTraining++;
						break;
				}
			}

			void PlayJingle()
			{
				scene.MilarelGameFacilitator.GetAudioManager().StopBgm(0.1f);
				playingSe = scene.MilarelGameFacilitator.GetAudioManager().PlaySe(scene.MilarelGameFacilitator.sounds.GameOverBgm);
			}

			void NextState()
			{
				scene.SendEvent("Finish");
			}

			public override void OnExitState()
			{
				playingSe = null;
			}
		}

		#endregion

		#region ClearStateForMarathon

		/// <summary>
		/// マラソンモード ステージクリア
		/// </summary>
		public class ClearForMarathonState : MilarelSceneStateBase
		{
			RunScene scene = null;

			Se playingSe = null;

			/// <summary>
			/// Records the marathon result and plays the clear sound, then shows the clear UI and,
			/// on a new record, the new-record UI before sending Finish. It does not set
			/// continueDialogType, so the dialog keeps whichever type was set last.
			/// </summary>
			public override void OnEnterState(object parameter)
			{
				scene = GetScene<RunScene>();

				// スコア記録.
				bool isNewRecord;
				// The elapsed time passed here is the total for the whole marathon, because
				// StageInitializeState does not reset it between marathon stages.
				UpdateScoreDataValues(scene.currentElapsedSeconds, out isNewRecord);

				scene.MilarelGameFacilitator.GetAudioManager().StopBgm(0.1f);
				playingSe = scene.MilarelGameFacilitator.GetAudioManager().PlaySe(scene.MilarelGameFacilitator.sounds.ClearBgm);

				scene.clearUi.Open(() =>
				{
					Wait(1f, () =>
					{
						if (isNewRecord)
						{
							// 新記録.
							scene.clearUi.Close(() =>
							{
								ShowNewRecord(NextState);
							});
						}
						else
						{
							// 新記録出ない.
							scene.clearUi.Close(NextState);
						}
					});
				});
			}

			/// <summary>
			/// Plays the new-record jingle and shows the new-record UI the same way as ClearState's
			/// version.
			/// </summary>
			void ShowNewRecord(Action onCompleteCallback)
			{
				playingSe = scene.MilarelGameFacilitator.GetAudioManager().PlaySe(scene.MilarelGameFacilitator.sounds.NewRecordJingle);

				// 新記録UI.
				if (scene.newRecordUi == null)
				{
					scene.newRecordUi = GameObject.Instantiate(scene.newRecordUiPrefab);
					scene.AddUI(scene.newRecordUi, MilarelUICanvas.InContentLayers.ContentLayer);
					scene.newRecordUi.Closed();
				}
				scene.newRecordUi.Open(() =>
				{
					Wait(1f, () =>
					{
						scene.newRecordUi.Close();

						if (onCompleteCallback != null)
						{
							onCompleteCallback();
						}
					});
				});
			}

			/// <summary>
			/// スコアを更新
			/// </summary>
			/// <param name="clearTimeSeconds"></param>
			/// <param name="isNewRecord"></param>
			void UpdateScoreDataValues(float clearTimeSeconds, out bool isNewRecord)
			{
				isNewRecord = false;

				scene.MilarelGameFacilitator.userScoreData.MarathonScore.Cleared = true;

				// ベストタイム更新.
				if (scene.MilarelGameFacilitator.userScoreData.MarathonScore.BestTime <= 0 || clearTimeSeconds < scene.MilarelGameFacilitator.userScoreData.MarathonScore.BestTime)
				{
					isNewRecord = true;
					scene.MilarelGameFacilitator.userScoreData.MarathonScore.BestTime = clearTimeSeconds;
				}

				scene.MilarelGameFacilitator.userScoreData.Save();
			}

			void NextState()
			{
				scene.SendEvent("Finish");
			}

			public override void OnExitState()
			{
				playingSe = null;
			}
		}

		#endregion

		#region FailureStateForMarathon

		/// <summary>
		/// マラソンモード ステージ失敗
		/// </summary>
		public class FailureForMarathonState : MilarelSceneStateBase
		{
			RunScene scene = null;

			/// <summary>
			/// Counts and saves a marathon death, shows the failure UI for 1 second and then
			/// restarts behind a fade-out. Unlike FailureState, it neither stops the BGM nor plays
			/// the game-over clip.
			/// </summary>
			public override void OnEnterState(object parameter)
			{
				scene = GetScene<RunScene>();

				// ステージスコア記録.
				IncrementDeadCount();

				scene.failureUi.Open(() =>
				{
					Wait(1f, () =>
					{
						// Close is called without a callback, so the fade-out in NextState starts
						// right away rather than after the close finishes.
						scene.failureUi.Close();
						NextState();
					});
				});
			}

			void IncrementDeadCount()
			{
				scene.MilarelGameFacilitator.userScoreData.MarathonScore.DeadCount++;
				scene.MilarelGameFacilitator.userScoreData.Save();
			}

			void NextState()
			{
				scene.MilarelGameFacilitator.FadeModule.FadeOut(() =>
				{
					scene.SendEvent("ReStart");
				});
			}

			public override void OnExitState()
			{
			}
		}

		#endregion

		#region PauseState

		public class PauseState : MilarelSceneStateBase
		{
			RunScene scene = null;

			/// <summary>
			/// Hides the banner ad, pauses the BGM, disables the pause button and shows the pause
			/// dialog. It then sets timeScale to 0, which freezes scaled time and everything driven
			/// by Time.deltaTime.
			/// </summary>
			public override void OnEnterState(object parameter)
			{
				// バナー広告を隠す.
				Wellano.Seco.Get<Wellano.Ads.IAdmob>().HideBanner(Wellano.Ads.AdType.Banner);

				scene = GetScene<RunScene>();

				// 音を止める.
				scene.MilarelGameFacilitator.GetAudioManager().PauseCurrentBgm();

				// 一連のフローがあるのでポーズボタンは制御しておく.
				scene.runUi.AcceptPauseButtonEnabled(false);

				if (scene.pauseDialogUi == null)
				{
					scene.pauseDialogUi = GameObject.Instantiate(scene.pauseDialogUiPrefab);
					scene.AddUI(scene.pauseDialogUi, RenmeTra.UI.UICanvas.Layers.ForegroundLayer);
					scene.pauseDialogUi.Closed();
				}

				// Setup runs on every entry, not only when the dialog is created.
				scene.pauseDialogUi.Setup();

				scene.pauseDialogUi.OnClickButtonEvent += OnClickButton;

				scene.pauseDialogUi.Open();

				Time.timeScale = 0;
			}

			/// <summary>
			/// Unsubscribes first so that a second click is not handled again, then closes the
			/// dialog and acts on the button pressed. Close restores time and the BGM and returns
			/// to the idle state for the control type. Finish sends its event with timeScale still
			/// 0; FinalizeState sets it back to 1 inside its fade callback.
			/// </summary>
			void OnClickButton(PauseDialogUi.ButtonTypes buttonType)
			{
				Wellano.Seco.Get<Wellano.Ads.IAdmob>().HideBanner(Wellano.Ads.AdType.Rectangle);

				scene.pauseDialogUi.OnClickButtonEvent -= OnClickButton;

				scene.runUi.AcceptPauseButtonEnabled(true);

				scene.MilarelGameFacilitator.GetAudioManager().PlaySe(scene.MilarelGameFacilitator.sounds.Ok);

				scene.pauseDialogUi.Close();

				switch (buttonType)
				{
					case PauseDialogUi.ButtonTypes.Close:
						// ポーズダイアログ閉じた場合は聞かせていたBGMを再開.
						Time.timeScale = 1f;
						scene.MilarelGameFacilitator.GetAudioManager().UnPauseCurrentBgm();
						scene.SendEvent(scene.MilarelGameFacilitator.playModeSettings.ControllType.ToString());
						break;

					case PauseDialogUi.ButtonTypes.Retry:
						Retry();
						break;

					case PauseDialogUi.ButtonTypes.Finish:
						// BGMを止める.
						scene.MilarelGameFacilitator.GetAudioManager().StopBgm(0.5f);
						scene.SendEvent("Finish");
						break;
				}
			}

			/// <summary>
			/// A marathon retry starts again from the first marathon stage, with its total time and
			/// countdown reset here, because StageInitializeState keeps them in Marathon. Other
			/// modes send ReStart without a parameter, and StageInitializeState reuses
			/// acceptedSceneParameter. In both cases timeScale is set back to 1 only after the
			/// fade-out completes.
			/// </summary>
			void Retry()
			{
				if (scene.MilarelGameFacilitator.playModeSettings.PlayMode == MilarelGameFacilitator.PlayModeSettings.PlayModes.Marathon)
				{
					// マラソンは最初のステージから.
					SceneParameter sceneParameter = new SceneParameter();
					sceneParameter.StageData = FindFirstMarathonStage();

					scene.currentElapsedSeconds = 0f;
					scene.showedReadyCount = false;

					scene.MilarelGameFacilitator.FadeModule.FadeOut(() =>
					{
						Time.timeScale = 1f;
						scene.MilarelGameFacilitator.GetAudioManager().StopBgm(0.5f);
						scene.SendEvent("ReStartMarathon", sceneParameter);
					});
				}
				else
				{
					// 同じステージ.
					scene.MilarelGameFacilitator.FadeModule.FadeOut(() =>
					{
						Time.timeScale = 1f;
						scene.MilarelGameFacilitator.GetAudioManager().StopBgm(0.5f);
						scene.SendEvent("ReStart");
					});
				}
			}

			public override void OnExitState()
			{
				// Removing a handler that is not subscribed has no effect in C#, so this second
				// removal after OnClickButton does no harm.
				scene.pauseDialogUi.OnClickButtonEvent -= OnClickButton;
			}
		}

		#endregion

		#region IdleState

		/// <summary>
		/// プレイヤーの出現演出中.
		/// </summary>
		public class AppearanceState : MilarelSceneStateBase
		{
			RunScene scene = null;

			/// <summary>
			/// Fades in, then plays the player's entrance and sends Next when it ends. The banner
			/// request is started at the same time as the fade and is not waited on.
			/// </summary>
			public override void OnEnterState(object parameter)
			{
				scene = GetScene<RunScene>();

				// フェードインを始める.
				scene.MilarelGameFacilitator.FadeModule.FadeIn(() =>
				{
					// プレイヤー出現演出終了通知.
					scene.runHandler.Player.Appearance(() => { scene.SendEvent("Next"); });
				});

				// バナー広告表示を試みる.
				Wellano.Seco.Get<Wellano.Ads.IAdmob>().ShowBannerAsync(Wellano.Ads.AdType.Banner);
			}

			public override void OnExitState()
			{
			}
		}

		#endregion

		#region DisAppearanceState

		public class DisAppearanceState : MilarelSceneStateBase
		{
			RunScene scene = null;

			/// <summary>
			/// Plays the player's exit effect and sends Next when it finishes.
			/// </summary>
			public override void OnEnterState(object parameter)
			{
				scene = GetScene<RunScene>();

				scene.runHandler.Player.DisAppear(OnCompleteDisAppear);
			}

			void OnCompleteDisAppear()
			{
				scene.SendEvent("Next");
			}

			public override void OnExitState()
			{
			}
		}

		#endregion

		#region FinalizeState

		public class FinalizeState : MilarelSceneStateBase
		{
			RunScene scene = null;

			/// <summary>
			/// Fades out, sets timeScale back to 1 (which covers the Finish button in pause), and
			/// then opens the marathon detail scene in Marathon mode or stage select otherwise.
			/// </summary>
			public override void OnEnterState(object parameter)
			{
				scene = GetScene<RunScene>();

				scene.MilarelGameFacilitator.FadeModule.FadeOut(() =>
				{
					Time.timeScale = 1f;

					if (scene.MilarelGameFacilitator.playModeSettings.PlayMode == MilarelGameFacilitator.PlayModeSettings.PlayModes.Marathon)
					{
						// マラソン詳細へ.
						scene.MilarelGameFacilitator.StartScene(MarathonDetailScene.MarathonDetailScene.ScenePrefabPath);
					}
					else
					{
						// ステージ選択へ.
						scene.MilarelGameFacilitator.StartScene(StageSelectScene.StageSelectScene.ScenePrefabPath);
					}
				});
			}

			public override void OnExitState()
			{
			}
		}

		#endregion

		#region DialogState

		/// <summary>
		/// クリア・失敗ダイアログが出現したところ.
		/// </summary>
		public class ContinueDialogState : MilarelSceneStateBase
		{
			RunScene scene = null;

			/// <summary>
			/// Creates the dialog on first use and sets its type from continueDialogType. That
			/// field defaults to Failure and is set by ClearState and FailureState. The dialog is
			/// opened only after the button handler is attached.
			/// </summary>
			public override void OnEnterState(object parameter)
			{
				scene = GetScene<RunScene>();

				if (scene.continueDialogUi == null)
				{
					scene.continueDialogUi = GameObject.Instantiate(scene.continueDialogUiPrefab);
					scene.AddUI(scene.continueDialogUi, RenmeTra.UI.UICanvas.Layers.ForegroundLayer);
					scene.continueDialogUi.Closed();
				}

				scene.continueDialogUi.AcceptDialogType(scene.continueDialogType);

				scene.continueDialogUi.OnClickButtonEvent += OnClickButton;
				scene.continueDialogUi.Open();
			}

			/// <summary>
			/// Hides the rectangle ad and runs DecideDirection, then unsubscribes and closes the
			/// dialog. NextStage and Retry fade out before their event. Finish sends its event at
			/// once, because FinalizeState runs its own fade-out.
			/// </summary>
			void OnClickButton(ContinueDialogUi.ButtonTypes buttonType)
			{
				Wellano.Seco.Get<Wellano.Ads.IAdmob>().HideBanner(Wellano.Ads.AdType.Rectangle);

				// 次に出す広告の種類を決める.
				Wellano.Seco.Get<Wellano.IGlobalData>().DecideDirection();

				scene.continueDialogUi.OnClickButtonEvent -= OnClickButton;

				scene.continueDialogUi.Close();

				scene.MilarelGameFacilitator.GetAudioManager().PlaySe(scene.MilarelGameFacilitator.sounds.Ok);

				switch (buttonType)
				{
					case ContinueDialogUi.ButtonTypes.NextStage:
						// フェードを始める.
						scene.MilarelGameFacilitator.FadeModule.FadeOut(() =>
						{
							scene.SendEvent("NextStage");
						});
						break;

					case ContinueDialogUi.ButtonTypes.Retry:
						// フェードを始める.
						scene.MilarelGameFacilitator.FadeModule.FadeOut(() =>
						{
							scene.SendEvent("ReStart");
						});
						break;

					case ContinueDialogUi.ButtonTypes.Finish:
						scene.SendEvent("Finish");
						break;
				}
			}

			public override void OnExitState()
			{
				// Repeats the removal from OnClickButton so that leaving by any path never leaves
				// a handler attached; removing one twice has no effect.
				scene.continueDialogUi.OnClickButtonEvent -= OnClickButton;
			}
		}

		#endregion
		#endregion
	}
}
