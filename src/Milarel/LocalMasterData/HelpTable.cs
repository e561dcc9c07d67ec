namespace Milarel.LocalMasterData
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// The pages of the help dialog.
	/// </summary>
	public static class HelpTable
	{
		[Serializable]
		public class Data
		{
			public string Title;
			public string Description;
			/// <summary>
			/// Resources path of the page's image.
			/// </summary>
			public string ImagePath;
		}

		public static readonly List<Data> Pages = new List<Data>
		{
			new Data { Title = "あそびかた", Description = "パッドで左右に走り、ジャンプボタンで跳ぶ。\n制限時間内にゴールを目指そう!", ImagePath = "Help/Help01" },
			new Data { Title = "ミス", Description = "敵や炎に触れたり、下に落ちたりするとミス。", ImagePath = "Help/Help02" },
			new Data { Title = "モード", Description = "トライアルを全てクリアすると\n1秒ランとマラソンが遊べる。", ImagePath = "Help/Help03" },
		};
	}
}
