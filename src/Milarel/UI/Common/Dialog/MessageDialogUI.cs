/*
 * A dialog with a message text that hides its cancel and close buttons before the base setup runs;
 * Setup fills in the title and message, and rich text markup is parsed unless richText is false.
 */
namespace Milarel.UI.Common.Dialog
{
	using UnityEngine;
	using UnityEngine.UI;

	public class MessageDialogUI : DialogUi
	{
		[SerializeField]
		Text messageText;

		protected override void OnAwakeUI ()
		{
			EnableCancelButton = false;
			EnableCloseButton = false;
			base.OnAwakeUI ();

		}

		public void Setup (string dialogTitle, string dialogMessage, bool richText = true)
		{
			AcceptTitleString (dialogTitle);
			messageText.text = dialogMessage;
			messageText.supportRichText = richText;
		}

		protected override void OnDestroyUI ()
		{
			base.OnDestroyUI ();
		}
	}
}
