namespace RenmeTra
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Fades a full-screen image on the canvas's top layer in unscaled time, so it also runs while
	/// the game is paused.
	/// </summary>
	public class FadeModule : MonoBehaviour
	{
		[SerializeField]
		private Image fadeImage;

		[SerializeField]
		private float fadeSeconds = 0.3f;

		private bool fading;

		private float targetAlpha;

		private Action onComplete;

		/// <summary>
		/// From black to clear; a new fade replaces one under way.
		/// </summary>
		public void FadeIn(Action onComplete = null)
		{
			Fade(0f, onComplete);
		}

		public void FadeOut(Action onComplete = null)
		{
			Fade(1f, onComplete);
		}

		private void Fade(float alpha, Action onComplete)
		{
			fadeImage.gameObject.SetActive(true);
			targetAlpha = alpha;
			this.onComplete = onComplete;
			fading = true;
		}

		private void Update()
		{
			if (!fading)
			{
				return;
			}

			var color = fadeImage.color;
			color.a = Mathf.MoveTowards(color.a, targetAlpha, Time.unscaledDeltaTime / fadeSeconds);
			fadeImage.color = color;

			if (color.a == targetAlpha)
			{
				fading = false;
				// A clear image is hidden so it covers nothing.
				fadeImage.gameObject.SetActive(targetAlpha > 0f);
				var callback = onComplete;
				onComplete = null;
				callback?.Invoke();
			}
		}
	}
}
