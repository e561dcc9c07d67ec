/*
 * Singleton placed in the scene. Awake publishes the instance through the static I. Start runs
 * WarmUp as a coroutine on this object, then switches to Ready and calls StartInternal.
 */
using System.Collections;
using UnityEngine;

namespace Wellano
{
    /// <summary>
    /// Unity事前生成シングルトン.
    /// Hierarchyに設置しておく.
    /// </summary>
    public abstract class SingletonBehaviour<T> : MonoBehaviour
        where T : SingletonBehaviour<T>
    {
        public static T I { get; private set; }

        public BehaviourState CurrentBehaviourState { get; set; }

        protected Coroutine warmUpCoroutine;

        private void Awake()
        {
            // A second instance throws in its own Awake.
            if (I != null)
            {
                throw new System.InvalidOperationException();
            }
            I = this as T;
            CurrentBehaviourState = BehaviourState.Awake;

            AwakeInternal();
        }

        protected abstract void AwakeInternal();

        IEnumerator Start()
        {
            CurrentBehaviourState = BehaviourState.WarmUp;
            // The handle stays visible to subclasses while warm-up runs and is cleared once it
            // completes.
            warmUpCoroutine = StartCoroutine(WarmUp());

            yield return warmUpCoroutine;
            warmUpCoroutine = null;

            // Unlike BaseBehaviour, Ready is set before StartInternal runs.
            CurrentBehaviourState = BehaviourState.Ready;
            StartInternal();
        }

        protected abstract IEnumerator WarmUp();

        protected abstract void StartInternal();

        private void OnDestroy()
        {
            OnDestroyInternal();

            // Cleared so a later scene can register a new instance; a duplicate leaves the first
            // one registered.
            if (I == this)
            {
                I = null;
            }
        }

        protected abstract void OnDestroyInternal();
    }
}
