/*
 * The help scene adds its dialog to the foreground layer and moves on. The idle state shows the
 * page at currentIndex, opens the dialog, and moves the index with Next and Prev. Close closes the
 * dialog, and once that close finishes the child scene ends. currentIndex lives on the scene and
 * starts at 0, the first page of HelpTable.
 */
namespace Milarel.Scene.HelpScene
{
	using Milarel.Common;
	using Milarel.LocalMasterData;
	using Milarel.UI.HelpScene;
	using RenmeTra.UI;
	using UnityEngine;

	/// <summary>
	/// Help scene, run as a child of the title: a paged dialog over HelpTable's pages; Close ends
	/// the child scene.
	/// </summary>
	public class HelpScene : MilarelSceneBase
	{
		public static string ScenePrefabPath = "Scene/HelpScene";

		[SerializeField]
		private HelpDialogUi helpDialogUiPrefab;

		private HelpDialogUi helpDialogUi;

		/// <summary>
		/// ShowPage indexes Pages with this value directly, so any value outside 0 to Count minus 1
		/// throws ArgumentOutOfRangeException; Next and Prev do no bounds checks here.
		/// </summary>
		private int currentIndex;

		public class InitializeState : MilarelSceneStateBase
		{
			public override void OnEnterState (object parameter)
			{
				var scene = GetScene<HelpScene> ();

				scene.helpDialogUi = GameObject.Instantiate (scene.helpDialogUiPrefab);
				scene.AddUI (scene.helpDialogUi, UICanvas.Layers.ForegroundLayer);

				scene.SendEvent ("Next");
			}

			public override void OnExitState ()
			{
			}
		}

		public class IdleState : MilarelSceneStateBase
		{
			HelpScene scene;

			public override void OnEnterState (object parameter)
			{
				scene = GetScene<HelpScene> ();

				// The first page is filled in before the dialog opens, so the dialog never opens
				// empty.
				ShowPage ();
				scene.helpDialogUi.OnClickButtonEvent += OnClickButton;
				scene.helpDialogUi.Open ();
			}

			private void OnClickButton (HelpDialogUi.ButtonTypes buttonType)
			{
				switch (buttonType)
				{
				case HelpDialogUi.ButtonTypes.Next:
					scene.currentIndex++;
					ShowPage ();
					break;
				case HelpDialogUi.ButtonTypes.Prev:
					scene.currentIndex--;
					ShowPage ();
					break;
				case HelpDialogUi.ButtonTypes.Close:
					scene.SendEvent ("Close");
					break;
				}
			}

			private void ShowPage ()
			{
				var page = HelpTable.Pages [scene.currentIndex];
				// The dialog receives the whole page list and the current index, together with the
				// page's sprite loaded from its Resources path.
				scene.helpDialogUi.AcceptData (HelpTable.Pages, scene.currentIndex, Resources.Load<Sprite> (page.ImagePath));
			}

			public override void OnExitState ()
			{
				scene.helpDialogUi.OnClickButtonEvent -= OnClickButton;
			}
		}

		public class CloseState : MilarelSceneStateBase
		{
			public override void OnEnterState (object parameter)
			{
				var scene = GetScene<HelpScene> ();

				// FinishChildScene runs in the close callback, only after the dialog has finished
				// closing.
				scene.helpDialogUi.Close (delegate
				{
					scene.FinishChildScene ();
				});
			}

			public override void OnExitState ()
			{
			}
		}
	}
}
