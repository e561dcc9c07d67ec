/*
 * Shows an error dialog for an exception passed in as the scene parameter, then reboots through
 * the facilitator. The states hand over by sending "Next". InitializeState builds the dialog text,
 * OpenState plays the open animation, IdleState waits for any button, CloseState closes and fades
 * out, and ReBootState calls ReBoot. messageDialogUi and acceptedException are shared between the
 * states through the scene.
 */
namespace Milarel.Scene.UnhandledErrorDialogScene
{
	using System;
	using RenmeTra.FsmSystem.State;
	using RenmeTra.UI;
	using Milarel.Common;
	using Milarel.UI.Common.Dialog;
	using UnityEngine;

	public class UnhandledErrorDialogScene : MilarelSceneBase
	{
		public static string ScenePrefabPath = "Scene/UnhandledErrorDialogScene";

		MessageDialogUI messageDialogUi;

		Exception acceptedException;

		public class CloseState : MilarelSceneStateBase
		{
			UnhandledErrorDialogScene scene;

			public override void OnEnterState (object parameter)
			{
				scene = GetScene<UnhandledErrorDialogScene> ();

				if (scene.messageDialogUi != null)
				{
					// The fade starts only after the close animation finishes, and "Next" is sent
					// only after the fade.
					scene.messageDialogUi.Close (FadeOutAndNext);
				}
			}

			void FadeOutAndNext ()
			{
				scene.Facilitator.FadeModule.FadeOut (() =>
				{
					scene.SendEvent ("Next");
				});
			}

			public override void OnExitState ()
			{
			}
		}

		public class IdleState : MilarelSceneStateBase
		{
			UnhandledErrorDialogScene scene;

			public override void OnEnterState(object parameter)
			{
				scene = GetScene<UnhandledErrorDialogScene> ();

				scene.messageDialogUi.OnClickButtonEvent += OnClickButton;
			}
			
			/// <summary>
			/// Every button type, whether Ok, Close, Cancel or the curtain, leads the same way.
			/// </summary>
			void OnClickButton(DialogUi.ButtonTypes buttonTypes)
			{
				scene.SendEvent ("Next");
			}

			public override void OnExitState()
			{
				// Unsubscribing on exit stops later clicks from sending more events.
				scene.messageDialogUi.OnClickButtonEvent -= OnClickButton;
			}
		}

		public class InitializeState : MilarelSceneStateBase
		{
			UnhandledErrorDialogScene scene;

			public override void OnEnterState (object parameter)
			{
				scene = GetScene<UnhandledErrorDialogScene> ();
				// The cast throws for a non-null parameter that is not an Exception. A null
				// parameter gives a null exception, which is shown as "ErrorCode : -" with an
				// empty message.
				scene.acceptedException = (Exception)parameter;

				CreateMessageDialogUI (scene.acceptedException);

				scene.SendEvent ("Next");
			}

			public override void OnExitState ()
			{
			}

			void CreateMessageDialogUI (Exception acceptedException)
			{
				// An existing dialog is kept, so a second entry does not replace its text with a
				// newer exception.
				if (scene.messageDialogUi != null)
				{
					return;
				}

				// Only MilarelException carries an error code; any other exception shows "-".
				var errorCode = acceptedException is RenmeTra.Exceptions.MilarelException ? (acceptedException as RenmeTra.Exceptions.MilarelException).ErrorCode.ToString () : "-";
				
				var message = string.Format ("エラーが発生した為、再起動を行います\n\nErrorCode : {0}\n\n{1}",
				                             errorCode,
				                             acceptedException != null ? acceptedException.Message : string.Empty);
				
				scene.messageDialogUi = scene.MilarelGameFacilitator.CreateMessageDialogUI ("Error", message);
				scene.AddUI (scene.messageDialogUi, UICanvas.Layers.ForegroundLayer);
			}
		}
		
		public class OpenState : MilarelSceneStateBase
		{
			UnhandledErrorDialogScene scene;
			
			public override void OnEnterState (object parameter)
			{
				scene = GetScene<UnhandledErrorDialogScene> ();

				if (scene.messageDialogUi != null)
				{
					scene.messageDialogUi.Open (() =>
					{
						scene.SendEvent ("Next");
					});
				}
			}

			public override void OnExitState ()
			{
			}
		}

		public class ReBootState : MilarelSceneStateBase
		{
			UnhandledErrorDialogScene scene;
			
			public override void OnEnterState (object parameter)
			{
				scene = GetScene<UnhandledErrorDialogScene> ();
				scene.Facilitator.ReBoot ();
			}
			
			public override void OnExitState ()
			{
			}
		}
	}
}
