namespace RenmeTra.Audio
{
	using UnityEngine;

	/// <summary>
	/// Plays the looping BGM and one-shot sound effects at their base volumes (0..1).
	/// </summary>
	public class AudioManager : MonoBehaviour
	{
		[SerializeField]
		private AudioSource bgmSource;

		[SerializeField]
		private AudioSource seSource;

		private float baseBgmVolume = 1f;

		/// <summary>
		/// Length of the BGM fade-out under way, 0 when none.
		/// </summary>
		private float stopSeconds;

		public void PlayBgm(AudioClip clip)
		{
			// The BGM already playing goes on rather than starting over.
			if (clip == null || (bgmSource.clip == clip && bgmSource.isPlaying && stopSeconds <= 0f))
			{
				return;
			}
			stopSeconds = 0f;
			bgmSource.clip = clip;
			bgmSource.loop = true;
			bgmSource.volume = baseBgmVolume;
			bgmSource.Play();
		}

		/// <summary>
		/// Fades the BGM out over the seconds of unscaled time, then stops it.
		/// </summary>
		public void StopBgm(float seconds)
		{
			stopSeconds = seconds;
			if (seconds <= 0f)
			{
				bgmSource.Stop();
			}
		}

		public void PauseCurrentBgm()
		{
			bgmSource.Pause();
		}

		public void UnPauseCurrentBgm()
		{
			bgmSource.UnPause();
		}

		public Se PlaySe(AudioClip clip)
		{
			if (clip == null)
			{
				return null;
			}
			seSource.PlayOneShot(clip);
			return new Se(clip);
		}

		public void SetBaseBgmVolume(float volume)
		{
			baseBgmVolume = volume;
			if (stopSeconds <= 0f)
			{
				bgmSource.volume = volume;
			}
		}

		public void SetBaseSeVolume(float volume)
		{
			seSource.volume = volume;
		}

		private void Update()
		{
			if (stopSeconds > 0f)
			{
				bgmSource.volume -= baseBgmVolume * Time.unscaledDeltaTime / stopSeconds;
				if (bgmSource.volume <= 0f)
				{
					stopSeconds = 0f;
					bgmSource.Stop();
				}
			}
		}
	}
}
