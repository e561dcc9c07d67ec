/*
 * Shows download progress on two bars and a text label, scaling each bar's RectTransform along x,
 * where 0 is empty and 1 is full; the RectTransforms are looked up and cached on the first call.
 */
namespace Milarel.UI.Common.Dialog
{
	using RenmeTra.UI;
	using UnityEngine;
	using UnityEngine.UI;

	public class AssetBundleDownloadProgressUI : AnimatorUiBase
	{
		[SerializeField]
		Image downloadProgress;

		[SerializeField]
		Image downloadAllProgress;

		[SerializeField]
		Text downloadedText;

		bool isInitialized;

		RectTransform downloadProgressRectTransform;

		RectTransform downloadAllProgressRectTransform;

		public void AcceptDownloadProgress (float progress, int nowFileCount, int maxFileCount, ulong downloaded, ulong allDownloadSize)
		{
			InitializeProgress ();

			// Negative progress is clamped to 0 for the per-file bar.
			if (progress < 0f)
			{
				progress = 0f;
			}

			var tmpScale = downloadProgressRectTransform.localScale;
			tmpScale.x = progress;
			downloadProgressRectTransform.localScale = tmpScale;

			tmpScale = downloadAllProgressRectTransform.localScale;
			// With a known total size, the overall bar and label are byte based, and integer
			// division floors the KByte figures: 1536000 of 3072000 bytes gives scale 0.5 and
			// "1500 / 3000 KByte". Otherwise file counts are used, so 2 of 4 gives 0.5 and "2 /
			// 4".
			if (allDownloadSize > 0)
			{
				tmpScale.x = ((float)downloaded / (float)allDownloadSize);
				downloadAllProgressRectTransform.localScale = tmpScale;
				downloadedText.text = (int)(downloaded / 1024) + " / " + (int)(allDownloadSize / 1024) + " KByte";
			}
			else
			{
				tmpScale.x = ((float)nowFileCount / (float)maxFileCount);
				downloadAllProgressRectTransform.localScale = tmpScale;
				downloadedText.text = nowFileCount + " / " + maxFileCount;
			}
		}

		void InitializeProgress ()
		{
			if (isInitialized)
			{
				return;
			}

			downloadProgressRectTransform = downloadProgress.GetComponent <RectTransform> ();
			downloadAllProgressRectTransform = downloadAllProgress.GetComponent <RectTransform> ();
			isInitialized = true;
		}
	}
}
