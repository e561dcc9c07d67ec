/*
 * Behaviour that owns a domain object. During Awake it creates the domain, binds it to itself and
 * clears it before the subclass's AwakeCast runs. At warm-up it clears the domain again before
 * WarmUpCast. Domain creation goes through the virtual CreateDomain, which SemiSingletonBehaviour
 * overrides.
 */
using System.Collections;
using System;

namespace Wellano
{
    public abstract class CastBehaviour<T0, T1> :
        BaseBehaviour,
        ICastBehaviour,
        ICastDomainOwner
        where T0 : ICastBehaviour
        where T1 : ICastDomain, new()
    {
        protected T1 domain;

        protected sealed override void AwakeInternal()
        {
            domain = CreateDomain();
            // Init comes before the clears so the domain already knows its behaviour and has its
            // use-case table when AwakeCast registers use cases.
            domain.Init(this);
            domain.ClearOnAwake();
            AwakeCast();
        }

        protected abstract void AwakeCast();

        protected sealed override IEnumerator WarmUpInternal()
        {
            domain.ClearOnWarmUp();
            yield return WarmUpCast();
        }

        protected abstract IEnumerator WarmUpCast();

        protected sealed override void StartInternal()
        {
            StartCast();
        }

        protected abstract void StartCast();

        protected sealed override void OnDestroyInternal()
        {
            OnDestroyCast();
        }

        protected abstract void OnDestroyCast();

        protected virtual T1 CreateDomain()
        {
            return Activator.CreateInstance<T1>();
        }

        public ICastDomain GetDomain()
        {
            return domain;
        }

    }
}
