namespace RenmeTra.FsmSystem.State
{
	using System;
	using System.Collections;
	using RenmeTra.SceneFsm;
	using UnityEngine;

	/// <summary>
	/// A state of a scene; one instance of each lives as long as its scene.
	/// </summary>
	public abstract class StateBase
	{
		internal SceneBase scene;

		public T GetScene<T>() where T : SceneBase
		{
			return (T)scene;
		}

		/// <summary>
		/// Calls back after the seconds of scaled time, at the earliest on the next frame.
		/// </summary>
		public void Wait(float seconds, Action onComplete)
		{
			scene.StartCoroutine(WaitInternal(seconds, onComplete));
		}

		private IEnumerator WaitInternal(float seconds, Action onComplete)
		{
			yield return new WaitForSeconds(seconds);
			scene.Facilitator.RunSceneCode(onComplete);
		}

		public abstract void OnEnterState(object parameter);

		public abstract void OnExitState();

		public virtual void OnUpdateFrame()
		{
		}

		public virtual void OnPressBackKey()
		{
		}
	}
}
