/*
 * Behaviour whose gateway T2 is registered in SemiSingletonContainer when its domain is created,
 * so other code can reach it by type. A new instance that finds no gateway registers one. If it
 * finds a gateway left by an earlier instance, that domain's mode decides whether it is reused or
 * replaced. On destroy, the gateway is removed only while the domain's mode is
 * DestroyWithBehaviour; a subclass that switches its domain to a ghost mode keeps the gateway
 * alive after this object is gone.
 */
using System.Collections;
using UnityEngine;

namespace Wellano
{
    public abstract class SemiSingletonBehaviour< T0, T1, T2 > :
        CastBehaviour< T0, T1 >,
        ISemiSingletonBehaviour
        where T0 : ISemiSingletonBehaviour
        where T1 : class,ISemiSingletonDomain, new()
        where T2 : class,ISemiSingletonGateway, new()
    {
        protected sealed override void AwakeCast()
        {
            AwakeSemiSingleton();
        }

        protected abstract void AwakeSemiSingleton();

        protected sealed override IEnumerator WarmUpCast()
        {
            yield return WarmUpSemiSingleton();
        }

        protected abstract IEnumerator WarmUpSemiSingleton();

        protected sealed override void StartCast()
        {
            StartSemiSingleton();
        }

        protected abstract void StartSemiSingleton();

        protected sealed override void OnDestroyCast()
        {
            OnDestroySemiSingleton();
        }

        protected abstract void OnDestroySemiSingleton();

        /// <summary>
        /// Replaces BaseBehaviour.OnDestroy entirely, so the container cleanup runs between
        /// OnDestroyInternal and the state reset.
        /// </summary>
        protected override void OnDestroy()
        {
            OnDestroyInternal();

            if (domain.GetSemiSingletonMode() == SemiSingletonMode.DestroyWithBehaviour)
            {
                SemiSingletonContainer.RemoveGateway<T2>();
            }

            currentBehaviourState = BehaviourState.None;
        }

        protected override T1 CreateDomain()
        {
            ISemiSingletonDomain localDomain = null;
            ISemiSingletonGateway semiSingletonGateway = null;

            // A gateway registered at this point is one an earlier instance left behind.
            if (SemiSingletonContainer.ContainGateway<T2>())
            {
                semiSingletonGateway = SemiSingletonContainer.GetGateway<T2>();

                localDomain = semiSingletonGateway.GetDomain();

                switch (localDomain.GetSemiSingletonMode())
                {
                    case SemiSingletonMode.GhostAndReuse:
                        // Reuse keeps the old domain and its data; calling Init again on the
                        // gateway with that same domain rebuilds its key list.
                        semiSingletonGateway.Init(localDomain);
                        break;
                    case SemiSingletonMode.GhostAndRecreate:
                        // Recreate discards the old domain and swaps in a new gateway bound to a
                        // fresh domain.
                        localDomain = System.Activator.CreateInstance<T1>();
                        SemiSingletonContainer.RemoveGateway<T2>();
                        SemiSingletonContainer.RegisterGateway(CreateGateway(localDomain));
                        break;
                    // Any other mode, including DestroyWithBehaviour from a still-live instance,
                    // throws InvalidOperationException.
                    default:
                        throw new System.InvalidOperationException($"[{this.GetType()}] が無効な Mode で再生成されました.");
                }
            }
            else
            {
                localDomain = System.Activator.CreateInstance<T1>();
                SemiSingletonContainer.RegisterGateway(CreateGateway(localDomain));
            }

            // Every instance starts in DestroyWithBehaviour; a ghost mode has to be set
            // afterwards.
            localDomain.SetSemiSingletonMode(SemiSingletonMode.DestroyWithBehaviour);
            return( T1 )localDomain;
        }

        private ISemiSingletonGateway CreateGateway(ISemiSingletonDomain localDomain)
        {
            var gateway = System.Activator.CreateInstance<T2>();
            gateway.Init(localDomain);
            return gateway;
        }
    }
}
