namespace Milarel.LocalSaveData.Data
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Scores of each stage played and of the marathon.
	/// </summary>
	public class UserScore : SaveData
	{
		[Serializable]
		public class ScoresData
		{
			public int RunStageId;
			public bool ClearedInTrial;
			public float BestTimeInTrial;
			public int DeadCountInTrial;
			public bool ClearedInTraining;
			public float BestTimeInTraining;
			public int DeadCountInTraining;
		}

		[Serializable]
		public class MarathonScoreData
		{
			public bool Cleared;
			public float BestTime;
			public int DeadCount;
		}

		public List<ScoresData> Scores = new List<ScoresData>();

		public MarathonScoreData MarathonScore = new MarathonScoreData();

		/// <summary>
		/// The saved scores of the stage, or new ones with its id.
		/// </summary>
		public ScoresData FindScore(int runStageId)
		{
			return Scores.Find(scores => scores.RunStageId == runStageId) ?? new ScoresData { RunStageId = runStageId };
		}

		public void UpdateScore(ScoresData scores)
		{
			var index = Scores.FindIndex(saved => saved.RunStageId == scores.RunStageId);
			if (index < 0)
			{
				Scores.Add(scores);
			}
			else
			{
				Scores[index] = scores;
			}
		}
	}
}
