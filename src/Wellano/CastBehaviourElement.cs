/*
 * Component that borrows the domain of the ICastBehaviour on its own GameObject or an ancestor,
 * and waits until that owner is Ready. Its own warm-up, and so its Start and Ready states, always
 * come after the owner's. Its domain stays default until then.
 */
using System.Collections;
using UnityEngine;

namespace Wellano
{
    public abstract class CastBehaviourElement<T> :
        BaseBehaviour,
        ICastBehaviourElement,
        ICastDomainOwner 
        where T : ICastDomain
    {
        protected T domain;

        protected override void AwakeInternal()
        {
            AwakeCastElement();
        }

        protected abstract void AwakeCastElement();

        protected override IEnumerator WarmUpInternal()
        {
            ICastBehaviour parentBehaviour = GetComponentInParent<ICastBehaviour>();

            yield return new WaitUntil(() => parentBehaviour.IsReady());

            // The cast throws InvalidCastException if the owner's domain is not a T.
            domain = (T)parentBehaviour.GetDomain();

            yield return WarmUpCastElement();
        }

        protected abstract IEnumerator WarmUpCastElement();

        protected override void StartInternal()
        {
            StartCastElement();
        }

        protected abstract void StartCastElement();

        protected override void OnDestroyInternal()
        {
            OnDestroyCastElement();
        }

        protected abstract void OnDestroyCastElement();

        public ICastDomain GetDomain()
        {
            return domain;
        }
    }
}
