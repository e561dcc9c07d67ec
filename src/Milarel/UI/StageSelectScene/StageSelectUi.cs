using System;
using System.Collections.Generic;
using System.Globalization;
using RenmeTra.UI;
using UnityEngine;
using UnityEngine.UI;
using static Milarel.LocalMasterData.RunStageTable;

namespace Milarel.UI.StageSelectScene
{
	/// <summary>
	/// A button per stage, copied from a template, with its name and best time.
	/// </summary>
	public class StageSelectUi : AnimatorUiBase
	{
		[SerializeField]
		private Button stageButtonBase;

		[SerializeField]
		private RectTransform stageButtonLocator;

		[SerializeField]
		private Button backButton;

		public event Action<Data> OnSelectStageEvent;

		public event Action OnClickBackEvent;

		protected override void OnAwakeUI()
		{
			stageButtonBase.gameObject.SetActive(false);
			backButton.onClick.AddListener(() =>
			{
				OnClickBackEvent?.Invoke();
			});
		}

		/// <summary>
		/// A best time of zero or less means no clear and shows a dash.
		/// </summary>
		public void AcceptStages(List<Data> stages, List<float> bestTimes)
		{
			for (var index = 0; index < stages.Count; index++)
			{
				var stage = stages[index];
				var stageButton = Instantiate(stageButtonBase, stageButtonLocator, false);
				stageButton.name = "Stage" + stage.Name;
				stageButton.transform.Find("NameText").GetComponent<Text>().text = "COURSE " + stage.Name;
				stageButton.transform.Find("BestTimeText").GetComponent<Text>().text = bestTimes[index] > 0 ? bestTimes[index].ToString("F2", CultureInfo.InvariantCulture) : "-";
				stageButton.onClick.AddListener(() =>
				{
					OnSelectStageEvent?.Invoke(stage);
				});
				stageButton.gameObject.SetActive(true);
			}
		}

		protected override void OnDestroyUI()
		{
			backButton.onClick.RemoveAllListeners();
			base.OnDestroyUI();
		}
	}
}
