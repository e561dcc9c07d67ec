namespace RenmeTra.UI
{
	using System;
	using UnityEngine;

	/// <summary>
	/// Base of the UIs: shown by Open, hidden by Close or at once by Closed. There is no animation
	/// to play here, so Open and Close finish at once.
	/// </summary>
	public class AnimatorUiBase : MonoBehaviour
	{
		private void Awake()
		{
			OnAwakeUI();
		}

		private void OnDestroy()
		{
			OnDestroyUI();
		}

		protected virtual void OnAwakeUI()
		{
		}

		protected virtual void OnDestroyUI()
		{
		}

		public void Open(Action onComplete = null)
		{
			gameObject.SetActive(true);
			onComplete?.Invoke();
		}

		public void Close(Action onComplete = null)
		{
			gameObject.SetActive(false);
			onComplete?.Invoke();
		}

		public void Closed()
		{
			gameObject.SetActive(false);
		}
	}
}
