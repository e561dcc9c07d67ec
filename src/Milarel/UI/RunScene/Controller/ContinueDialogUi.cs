/*
 * Shows the end-of-stage dialog for a clear or a failure in steps. An interstitial ad may come
 * first. Next comes the "first" panel on one side of the screen, with either an ad rectangle or a
 * "trap" panel on the opposite side. Closing the first panel reveals the second panel with
 * next-stage, retry and finish buttons. AcceptDialogType is the entry point: it resets every
 * panel, sets whether next-stage is visible, and starts the SetupContents coroutine. That
 * coroutine chooses firstContent and trapContent, and the close-button listeners wired in
 * OnAwakeUI rely on those choices, so those listeners only make sense after the choice is made.
 */
using System;
using System.Collections;
using RenmeTra.UI;
using Wellano;
using Wellano.Ads;
using UnityEngine;
using UnityEngine.UI;

namespace Milarel.UI.RunScene.Controller
{
	public class ContinueDialogUi : AnimatorUiBase
	{
		public enum DialogTypes
		{
			Clear,
			Failure
		}

		public enum ButtonTypes
		{
			NextStage,
			Retry,
			Finish
		}

		/// <summary>
		/// Serialized, but overwritten on each AcceptDialogType call.
		/// </summary>
		[SerializeField]
		private DialogTypes acceptedDialogType;

		[SerializeField]
		private Color clearTextColor;
		[SerializeField]
		private Color failureTextColor;

		[Header("First")]
		[SerializeField]
		private GameObject firstClearLeftContent;
		[SerializeField]
		private GameObject firstClearRightContent;
		[SerializeField]
		private GameObject firstFailureLeftContent;
		[SerializeField]
		private GameObject firstFailureRightContent;
		[SerializeField]
		private Button[] closeFirstButtons;

		[Header("Trap")]
		[SerializeField]
		private GameObject trapLeftContent;
		[SerializeField]
		private GameObject trapRightContent;
		[SerializeField]
		private Button[] closeTrapButtons;

		[Header("Second")]
		[SerializeField]
		private GameObject secondContent;
		
		[SerializeField]
		private Button nextStageButton;

		[SerializeField]
		private Button retryButton;

		[SerializeField]
		private Button finishButton;

		/// <summary>
		/// Chosen per showing in SetupContents; null until that step runs.
		/// </summary>
		private GameObject firstContent;
		private GameObject trapContent;

		public event Action<ButtonTypes> OnClickButtonEvent;

		public void AcceptDialogType(DialogTypes dialogType)
		{
			acceptedDialogType = dialogType;
			ChangeDialogType();
		}

		private void ChangeDialogType()
		{
			// The object must be active before StartCoroutine below, because Unity cannot start
			// coroutines on an inactive object.
			gameObject.SetActive(true);

			// Hides every panel so a reused dialog starts blank before the coroutine picks which
			// ones to show.
			firstClearLeftContent.SetActive(false);
			firstClearRightContent.SetActive(false);
			firstFailureLeftContent.SetActive(false);
			firstFailureRightContent.SetActive(false);

			trapLeftContent.SetActive(false);
			trapRightContent.SetActive(false);
			
			secondContent.SetActive(false);
			
			// Next stage is offered only after a clear; any other enum value throws.
			switch (acceptedDialogType)
			{
				case DialogTypes.Clear:
					nextStageButton.gameObject.SetActive(true);
					break;
				case DialogTypes.Failure:
					nextStageButton.gameObject.SetActive(false);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			StartCoroutine(SetupContents(DialogTypes.Clear == acceptedDialogType));
		}

		private IEnumerator SetupContents(bool isClear)
		{
			// The banner stays hidden for the whole dialog; nothing here shows it again.
			Seco.Get<IAdmob>().HideBanner(AdType.Banner);
			
			if (Seco.Get<IGlobalData>().CheckInterstitial())
			{
				// Polls once per frame for about 2 seconds of game time, requesting a load on each
				// frame that is not ready.
				var time = Time.time;
				var isReady = false;
				while (Time.time - time <= 2)
				{
					if (Seco.Get<IAdmob>().GetAdStateCurrent() == AdState.Ready)
					{
						isReady = true;
						break;
					}

					Seco.Get<IAdmob>().LoadInterstitial();
					yield return null;
				}

				// If no ad is ready in time, the ad is skipped and the dialog continues.
				if (isReady)
				{
					// Waits for the interstitial to finish, then preloads the next one.
					yield return Seco.Get<IAdmob>().ShowInterstitial();
					Seco.Get<IAdmob>().LoadInterstitial();
				}
			}
			
			// The first panel goes on the chosen side and the trap on the other: clear and left
			// gives firstClearLeftContent plus trapRightContent.
			var isLeft = Seco.Get<IGlobalData>().IsLeft();

			if (isClear)
			{
				if (isLeft)
				{
					firstContent = firstClearLeftContent;
					trapContent = trapRightContent;
				}
				else
				{
					firstContent = firstClearRightContent;
					trapContent = trapLeftContent;
				}
			}
			else
			{
				if (isLeft)
				{
					firstContent = firstFailureLeftContent;
					trapContent = trapRightContent;
				}
				else
				{
					firstContent = firstFailureRightContent;
					trapContent = trapLeftContent;
				}
			}

			yield return ShowFirstContent();
		}
		
		private void SetupButtons()
		{
			foreach (var closeButton in closeFirstButtons)
			{
				// Closing the first panel moves to the second panel and swaps the first ad
				// rectangle for the second.
				closeButton.onClick.AddListener(() =>
				{
					firstContent.SetActive(false);
					ShowSecondContent();
					Seco.Get<IAdmob>().HideFirstRectangle();
				});
			}
			
			foreach (var closeButton in closeTrapButtons)
			{
				// Closing the trap hides only the trap; the first panel stays.
				closeButton.onClick.AddListener(() =>
				{
					trapContent.SetActive(false);
					Seco.Get<IAdmob>().HideTrapRectangle();
				});
			}
			
			nextStageButton.onClick.AddListener(() =>
			{
				// Next stage and retry hide the dialog only when a listener exists; finish leaves
				// it visible.
				if (null != OnClickButtonEvent)
				{
					gameObject.SetActive(false);
					OnClickButtonEvent(ButtonTypes.NextStage);
				}
			});
			
			retryButton.onClick.AddListener(() =>
			{
				if (null != OnClickButtonEvent)
				{
					gameObject.SetActive(false);
					OnClickButtonEvent(ButtonTypes.Retry);
				}
			});

			finishButton.onClick.AddListener(() =>
			{
				OnClickButtonEvent?.Invoke(ButtonTypes.Finish);
			});
		}
		
		private IEnumerator ShowFirstContent()
		{
			firstContent.SetActive(true);

			// When the trap check passes, the trap panel appears after the wait; otherwise the
			// first ad rectangle shows at once.
			if (Seco.Get<IGlobalData>().CheckTrapCount())
			{
				yield return Seco.Get<IGlobalData>().WaitForShowingTrap();
				ShowTrapRectangle();
			}
			else
			{
				Seco.Get<IAdmob>().ShowFirstRectangle();
			}
		}

		private void ShowTrapRectangle()
		{
			trapContent.SetActive(true);
			Seco.Get<IAdmob>().ShowTrapRectangle();
		}
		
		private void ShowSecondContent()
		{
			secondContent.SetActive(true);
			Seco.Get<IAdmob>().ShowSecondRectangle();
		}

		protected override void OnAwakeUI()
		{
			SetupButtons();
		}

		protected override void OnDestroyUI()
		{
			// The base teardown runs before the listeners are removed here, unlike in the other
			// dialogs.
			base.OnDestroyUI();

			foreach (var closeButton in closeFirstButtons)
			{
				closeButton.onClick.RemoveAllListeners();
			}

			foreach (var closeButton in closeTrapButtons)
			{
				closeButton.onClick.RemoveAllListeners();
			}
			
			nextStageButton.onClick.RemoveAllListeners();
			retryButton.onClick.RemoveAllListeners();
			finishButton.onClick.RemoveAllListeners();
		}
	}
}
