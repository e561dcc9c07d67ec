namespace Milarel.LocalSaveData.Data
{
	/// <summary>
	/// Volumes from 0 to 1.
	/// </summary>
	public class UserConfig : SaveData
	{
		public float BgmVolume;

		public float SeVolume;
	}
}
