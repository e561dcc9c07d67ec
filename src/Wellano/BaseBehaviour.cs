/*
 * Base lifecycle for behaviours. Awake runs AwakeInternal and then launches WarmUp through Seco.
 * Unity's Start coroutine waits until WarmUp reaches the Start state, then runs StartInternal and
 * marks the behaviour Ready. The state field moves Awake → WarmUp → Start → Ready, and returns to
 * None on destroy.
 */
using System.Collections;
using UnityEngine;

namespace Wellano
{
    public abstract class BaseBehaviour : MonoBehaviour,IBehaviour
    {
        protected BehaviourState currentBehaviourState;

        private CoroutineEx coroutineWarmUp;

        protected abstract void AwakeInternal();
        protected virtual void Awake()
        {
            currentBehaviourState = BehaviourState.Awake;
            AwakeInternal();
            coroutineWarmUp = Seco.StartCoroutine(() =>WarmUp());
        }

        protected abstract IEnumerator WarmUpInternal();
        protected virtual IEnumerator WarmUp()
        {
            currentBehaviourState = BehaviourState.WarmUp;
            yield return WarmUpInternal();
            currentBehaviourState = BehaviourState.Start;
        }

        protected abstract void StartInternal();
        protected virtual IEnumerator Start()
        {
            // StartInternal cannot run until WarmUpInternal has completed, however many frames
            // that takes.
            yield return new WaitUntil(() => currentBehaviourState == BehaviourState.Start);
            StartInternal();
            // Ready is set only after StartInternal returns, so IsReady is still false while
            // StartInternal runs.
            currentBehaviourState = BehaviourState.Ready;
        }

        protected abstract void OnDestroyInternal();
        protected virtual void OnDestroy()
        {
            OnDestroyInternal();
            currentBehaviourState = BehaviourState.None;
        }

        public bool IsReady()
        {
            return currentBehaviourState == BehaviourState.Ready;
        }

        public bool IsNotReady()
        {
            return currentBehaviourState != BehaviourState.Ready;
        }

        public BehaviourState GetCurrentBehaviourState()
        {
            return currentBehaviourState;
        }
    }
}
