namespace RenmeTra.ResourceLoader
{
	using System;
	using System.Collections;
	using UnityEngine;

	/// <summary>
	/// Loads assets by URI; "Resources://path" loads asynchronously from Resources.
	/// </summary>
	public class ResourceLoader : MonoBehaviour
	{
		private const string ResourcesScheme = "Resources://";

		public class LoadingInfo
		{
			public enum LoadingStatus
			{
				Loading,
				Done
			}

			public LoadingStatus Status { get; internal set; }
		}

		/// <summary>
		/// Calls back with what loaded (nothing when the path is missing); Status is Done after.
		/// </summary>
		public LoadingInfo Load<T>(string uri, Action<UnityEngine.Object[], object> onLoaded) where T : UnityEngine.Object
		{
			if (!uri.StartsWith(ResourcesScheme))
			{
				throw new ArgumentException("Unknown uri. " + uri);
			}
			var loadingInfo = new LoadingInfo();
			StartCoroutine(LoadFromResources(uri.Substring(ResourcesScheme.Length), typeof(T), loadingInfo, onLoaded));
			return loadingInfo;
		}

		private IEnumerator LoadFromResources(string path, Type type, LoadingInfo loadingInfo, Action<UnityEngine.Object[], object> onLoaded)
		{
			var request = Resources.LoadAsync(path, type);
			yield return request;
			onLoaded?.Invoke(request.asset != null ? new[] { request.asset } : new UnityEngine.Object[0], null);
			loadingInfo.Status = LoadingInfo.LoadingStatus.Done;
		}
	}
}
