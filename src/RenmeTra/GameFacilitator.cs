namespace RenmeTra
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using RenmeTra.Audio;
	using RenmeTra.SceneFsm;
	using RenmeTra.UI;
	using UnityEngine;

	/// <summary>
	/// The game's start on Boot: runs the scenes, one over another, and holds the canvas, the fade,
	/// the audio and the resource loader they share.
	/// </summary>
	public class GameFacilitator : MonoBehaviour
	{
		[SerializeField]
		private UICanvas uiCanvas;

		[SerializeField]
		private FadeModule fadeModule;

		[SerializeField]
		private AudioManager audioManager;

		[SerializeField]
		private ResourceLoader.ResourceLoader resourceLoader;

		[SerializeField]
		private string firstScenePath;

		/// <summary>
		/// Running scenes, the first at the bottom and child scenes over it.
		/// </summary>
		private readonly List<SceneBase> scenes = new List<SceneBase>();

		private int sceneCodeDepth;

		public FadeModule FadeModule => fadeModule;

		public UICanvas UICanvas => uiCanvas;

		public AudioManager GetAudioManager() => audioManager;

		public ResourceLoader.ResourceLoader GetResourceLoader() => resourceLoader;

		protected virtual IEnumerator Start()
		{
			StartScene(firstScenePath);
			yield break;
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape) && scenes.Count > 0)
			{
				scenes[scenes.Count - 1].PressBackKey();
			}
		}

		/// <summary>
		/// Ends every running scene and starts the one at path with the parameter.
		/// </summary>
		public void StartScene(string path, object parameter = null)
		{
			EndScenes();
			CreateScene(path, parameter, null);
		}

		/// <summary>
		/// Ends every scene and starts the first scene again.
		/// </summary>
		public virtual void ReBoot()
		{
			StartScene(firstScenePath);
		}

		internal void StartChildScene(string path, object parameter, Action<object> onFinished)
		{
			CreateScene(path, parameter, onFinished);
		}

		internal void FinishChildScene(SceneBase scene, Action<object> onFinished, object returnParameter)
		{
			scenes.Remove(scene);
			scene.End();
			RunSceneCode(() => onFinished?.Invoke(returnParameter));
		}

		/// <summary>
		/// Runs a scene's code; an exception from it, at the outermost call, goes to
		/// OnUnhandledException.
		/// </summary>
		internal void RunSceneCode(Action sceneCode)
		{
			if (sceneCodeDepth > 0)
			{
				sceneCode();
				return;
			}
			sceneCodeDepth++;
			try
			{
				sceneCode();
			}
			catch (Exception e)
			{
				OnUnhandledException(e);
			}
			finally
			{
				sceneCodeDepth--;
			}
		}

		protected virtual void OnUnhandledException(Exception exception)
		{
			Debug.LogException(exception);
		}

		private void CreateScene(string path, object parameter, Action<object> onFinished)
		{
			var prefab = Resources.Load<SceneBase>(path);
			if (prefab == null)
			{
				throw new ArgumentException("Not found scene. " + path);
			}
			var scene = Instantiate(prefab);
			scenes.Add(scene);
			scene.Begin(this, parameter, onFinished);
		}

		private void EndScenes()
		{
			for (var i = scenes.Count - 1; i >= 0; i--)
			{
				scenes[i].End();
			}
			scenes.Clear();
		}
	}
}
