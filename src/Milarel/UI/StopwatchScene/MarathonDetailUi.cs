/*
 * Shows a marathon record: best time, death count, a cleared badge and a course range line. Back
 * and play clicks are reported through one event. AcceptDatas formats each value and caps large
 * numbers so they fit the display.
 */
using System;
using Milarel.Components.Common.Graphic.ImageNumber;
using Milarel.LocalSaveData.Data;
using RenmeTra.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Milarel.UI.StopwatchScene
{
	public class MarathonDetailUi : AnimatorUiBase
	{
		public enum ButtonTypes
		{
			Back,
			Play,
		}

		[SerializeField]
		private Button backButton;

		[SerializeField]
		private Button playButton;

		[SerializeField]
		private ImageNumber bestTimeText;

		[SerializeField]
		private ImageNumber deadCountText;

		[SerializeField]
		private Image clearedImage;

		[SerializeField]
		private Text descriptionText;

		public event Action<ButtonTypes> OnClickButtonEvent;
		
		protected override void OnAwakeUI()
		{
			backButton.onClick.AddListener(() =>
			{
				OnClickButtonEvent?.Invoke(ButtonTypes.Back);
			});

			playButton.onClick.AddListener(() =>
			{
				OnClickButtonEvent?.Invoke(ButtonTypes.Play);
			});
		}

		public void AcceptDatas(UserScore.MarathonScoreData scoreData, string beginCourseName, string finishCourseName)
		{
			// Display caps; larger values show the cap instead.
			var timeLimit = 9999.99f;
			var deadCountLimit = 9999;
			
			// A best time of zero or less counts as unrecorded and shows "-".
			if (scoreData.BestTime > 0)
			{
				bestTimeText.text = scoreData.BestTime.ToString("n2") + " seconds";
				// Replaces the line above. Example: 12.3 gives "12.30 seconds", and 12345.6 gives
				// "9999.99 seconds". "n2" uses the current culture's group separators.
				bestTimeText.text = scoreData.BestTime > timeLimit ? timeLimit + " seconds" : scoreData.BestTime.ToString("n2") + " seconds";
			}
			else
			{
				bestTimeText.text = "-";
			}
			
			// Example: 15000 shows "9999" and 42 shows "42".
			deadCountText.text = scoreData.DeadCount > deadCountLimit ? deadCountLimit + string.Empty : scoreData.DeadCount + string.Empty;
			clearedImage.gameObject.SetActive(scoreData.Cleared);

			// Joins the two course names into one range line.
			descriptionText.text = "COURSE " + beginCourseName + "~" + finishCourseName + "を連結プレイ!";
		}

		protected override void OnDestroyUI()
		{
			backButton.onClick.RemoveAllListeners();
			playButton.onClick.RemoveAllListeners();
			base.OnDestroyUI();
		}
	}
}
