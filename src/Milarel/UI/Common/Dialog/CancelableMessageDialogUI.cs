/*
 * A message dialog that can block all input with a covering panel: StartControlAllDisable turns
 * the panel on, EndControlAllDisable turns it off, and Setup fills in the title and message.
 */
namespace Milarel.UI.Common.Dialog
{
	using UnityEngine;
	using UnityEngine.UI;

	public class CancelableMessageDialogUI : DialogUi
	{
		[SerializeField]
		Text messageText;

		[SerializeField]
		Image uiControlDisablePanel;

		protected override void OnAwakeUI ()
		{
			base.OnAwakeUI ();
		}

		public void Setup (string dialogTitle, string dialogMessage)
		{
			AcceptTitleString (dialogTitle);
			messageText.text = dialogMessage;
		}

		public void StartControlAllDisable ()
		{
			uiControlDisablePanel.gameObject.SetActive (true);
		}

		public void EndControlAllDisable ()
		{
			uiControlDisablePanel.gameObject.SetActive (false);
		}

		protected override void OnDestroyUI ()
		{
			base.OnDestroyUI ();
		}
	}
}
