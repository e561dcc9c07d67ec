/*
 * A static stage table and its lookups. Course lists filter the table by group and keep its order,
 * and the next-course and marathon lookups step through those lists, so the order of entries sets
 * the order of play.
 */
namespace Milarel.LocalMasterData
{
	using System;
	using System.Collections.Generic;
	using static Milarel.Common.MilarelGameFacilitator.PlayModeSettings;

	/// <summary>
	/// The stages, in order within each course group. The marathon runs the TenSeconds courses.
	/// </summary>
	public static class RunStageTable
	{
		[Serializable]
		public class Data
		{
			public int RunStageId;
			public CourseGroups CourseGroup;
			public string Name;
			/// <summary>
			/// Resources path of the stage prefab.
			/// </summary>
			public string ResourceName;
			public float TimeLimit;
		}

		/// <summary>
		/// Ids 1 to 3 form the TenSeconds group and ids 101 to 102 the OneSeconds group; within a
		/// group, entries must stay in play order.
		/// </summary>
		private static readonly List<Data> datas = new List<Data>
		{
			new Data { RunStageId = 1, CourseGroup = CourseGroups.TenSeconds, Name = "1", ResourceName = "Stage/TenSeconds01", TimeLimit = 10f },
			new Data { RunStageId = 2, CourseGroup = CourseGroups.TenSeconds, Name = "2", ResourceName = "Stage/TenSeconds02", TimeLimit = 10f },
			new Data { RunStageId = 3, CourseGroup = CourseGroups.TenSeconds, Name = "3", ResourceName = "Stage/TenSeconds03", TimeLimit = 10f },
			new Data { RunStageId = 101, CourseGroup = CourseGroups.OneSeconds, Name = "1", ResourceName = "Stage/OneSeconds01", TimeLimit = 1f },
			new Data { RunStageId = 102, CourseGroup = CourseGroups.OneSeconds, Name = "2", ResourceName = "Stage/OneSeconds02", TimeLimit = 1f },
		};

		public static List<Data> FindCourseList(CourseGroups courseGroup)
		{
			return datas.FindAll(data => data.CourseGroup == courseGroup);
		}

		/// <summary>
		/// The next course of the same group, null after the last.
		/// </summary>
		public static Data FindNextCourse(int runStageId)
		{
			// For an unknown id, Find returns null and reading its CourseGroup throws
			// NullReferenceException.
			var courses = FindCourseList(datas.Find(data => data.RunStageId == runStageId).CourseGroup);
			var index = courses.FindIndex(data => data.RunStageId == runStageId);
			// Example: id 2 is at index 1 of the three TenSeconds courses, so id 3 is returned; id
			// 3 is at index 2, and 3 is not below 3, so the result is null.
			return index + 1 < courses.Count ? courses[index + 1] : null;
		}

		public static Data FindFirstMarathonStage()
		{
			// The first TenSeconds course, which is id 1.
			return FindCourseList(CourseGroups.TenSeconds)[0];
		}

		public static Data FindNextMarathonStage(int runStageId)
		{
			// The marathon follows the same next-course order, so it ends after id 3.
			return FindNextCourse(runStageId);
		}
	}
}
