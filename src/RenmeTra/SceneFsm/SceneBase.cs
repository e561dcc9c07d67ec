namespace RenmeTra.SceneFsm
{
	using System;
	using System.Collections.Generic;
	using RenmeTra.Exceptions;
	using RenmeTra.FsmSystem.State;
	using RenmeTra.UI;
	using UnityEngine;

	/// <summary>
	/// A scene: a state machine over its nested state classes, driven by the transition table of
	/// its prefab ("From Event To", the first From being the initial state).
	/// </summary>
	public class SceneBase : MonoBehaviour
	{
		/// <summary>
		/// ErrorCode of the exception for an event with no transition from the current state.
		/// </summary>
		public const int NoTransitionErrorCode = 1001;

		[SerializeField]
		private string[] transitions;

		private readonly Dictionary<string, string> transitionTable = new Dictionary<string, string>();

		private readonly Dictionary<string, StateBase> states = new Dictionary<string, StateBase>();

		private readonly List<AnimatorUiBase> uis = new List<AnimatorUiBase>();

		private StateBase currentState;

		private Action<object> onFinishedChildScene;

		public GameFacilitator Facilitator { get; private set; }

		internal void Begin(GameFacilitator facilitator, object parameter, Action<object> onFinished)
		{
			Facilitator = facilitator;
			onFinishedChildScene = onFinished;
			foreach (var transition in transitions)
			{
				var words = transition.Split(' ');
				transitionTable[words[0] + " " + words[1]] = words[2];
			}
			Facilitator.RunSceneCode(() => EnterState(transitions[0].Split(' ')[0], parameter));
		}

		/// <summary>
		/// Leaves the current state and enters the one the table gives for the event.
		/// </summary>
		public void SendEvent(string eventName, object parameter = null)
		{
			Facilitator.RunSceneCode(() =>
			{
				var from = currentState.GetType().Name;
				if (!transitionTable.TryGetValue(from + " " + eventName, out var to))
				{
					throw new MilarelException(NoTransitionErrorCode, $"[{GetType().Name}] {from} に {eventName} の遷移がありません.");
				}
				currentState.OnExitState();
				EnterState(to, parameter);
			});
		}

		private void EnterState(string stateName, object parameter)
		{
			if (!states.TryGetValue(stateName, out var state))
			{
				Type stateType = null;
				for (var type = GetType(); stateType == null && type != null; type = type.BaseType)
				{
					stateType = type.GetNestedType(stateName);
				}
				state = states[stateName] = (StateBase)Activator.CreateInstance(stateType ?? throw new ArgumentException("Not found state. " + stateName));
				state.scene = this;
			}
			currentState = state;
			state.OnEnterState(parameter);
		}

		public void AddUI(AnimatorUiBase ui, UICanvas.Layers layer)
		{
			AddUI(ui, Facilitator.UICanvas.GetLayer(layer));
		}

		/// <summary>
		/// Puts the UI under the layer; it is destroyed with the scene.
		/// </summary>
		protected void AddUI(AnimatorUiBase ui, Transform layer)
		{
			ui.transform.SetParent(layer, false);
			uis.Add(ui);
		}

		public ResourceLoader.ResourceLoader GetResourceLoader()
		{
			return Facilitator.GetResourceLoader();
		}

		/// <summary>
		/// Runs a scene over this one; it ends with FinishChildScene, whose value goes to onFinished.
		/// </summary>
		public void StartChildScene(string path, object parameter, Action<object> onFinished)
		{
			Facilitator.StartChildScene(path, parameter, onFinished);
		}

		public void FinishChildScene(object returnParameter = null)
		{
			Facilitator.FinishChildScene(this, onFinishedChildScene, returnParameter);
		}

		public virtual void OnFinishScene()
		{
		}

		internal void End()
		{
			Facilitator.RunSceneCode(OnFinishScene);
			currentState = null;
			foreach (var ui in uis)
			{
				if (ui != null)
				{
					Destroy(ui.gameObject);
				}
			}
			Destroy(gameObject);
		}

		internal void PressBackKey()
		{
			Facilitator.RunSceneCode(() => currentState?.OnPressBackKey());
		}

		private void Update()
		{
			if (currentState != null)
			{
				Facilitator.RunSceneCode(currentState.OnUpdateFrame);
			}
		}
	}
}
