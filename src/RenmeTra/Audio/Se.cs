namespace RenmeTra.Audio
{
	using UnityEngine;

	/// <summary>
	/// A sound effect that PlaySe started.
	/// </summary>
	public class Se
	{
		public Se(AudioClip clip)
		{
			Clip = clip;
		}

		public AudioClip Clip { get; }
	}
}
