/*
 * Keeps a static map from interface type to gateway, so code can fetch a gateway by any of its
 * interface types, or wait until one is registered and has reached a lifecycle state. Registering
 * files a gateway under every key it lists, and a later registration under the same key replaces
 * the earlier gateway.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Wellano
{
    /// <summary>
    /// Registry of the semi-singleton gateways, each under every key its GetInterfaceKeys gives.
    /// </summary>
    public class SemiSingletonContainer : SingletonBehaviour<SemiSingletonContainer>
    {
        private static readonly Dictionary<Type, ISemiSingletonGateway> gateways = new Dictionary<Type, ISemiSingletonGateway>();

        public static void RegisterGateway(ISemiSingletonGateway gateway)
        {
            foreach (var key in gateway.GetInterfaceKeys())
            {
                gateways[key] = gateway;
            }
        }

        public static bool ContainGateway<T>() where T : class, ISemiSingletonGateway
        {
            return gateways.ContainsKey(typeof(T));
        }

        public static T GetGateway<T>() where T : class, ISemiSingletonGateway
        {
            if (!gateways.TryGetValue(typeof(T), out var gateway))
            {
                throw new InvalidOperationException($"[{typeof(T).Name}] が登録されていません.");
            }
            return (T)gateway;
        }

        public static void RemoveGateway<T>() where T : class, ISemiSingletonGateway
        {
            // T is looked up only to learn that gateway's keys, and all of them are dropped, so
            // removing by one interface removes the others too, even a key another gateway has
            // since taken; an unregistered T does nothing.
            if (gateways.TryGetValue(typeof(T), out var gateway))
            {
                foreach (var key in gateway.GetInterfaceKeys())
                {
                    gateways.Remove(key);
                }
            }
        }

        /// <summary>
        /// Ends once T is registered and its behaviour has reached the state; Ready is past every
        /// other state.
        /// </summary>
        public static CustomYieldInstruction Wait<T>(BehaviourState behaviourState) where T : class, ISemiSingletonGateway
        {
            return new WaitUntil(() => ContainGateway<T>() && (GetGateway<T>().IsBehaviourState(behaviourState) || GetGateway<T>().IsReady()));
        }

        public static CoroutineEx CreateCoroutineEx(Func<IEnumerator> creator)
        {
            return new CoroutineEx(creator, I);
        }

        protected override void AwakeInternal()
        {
        }

        protected override IEnumerator WarmUp()
        {
            yield break;
        }

        protected override void StartInternal()
        {
        }

        protected override void OnDestroyInternal()
        {
            // The map is static and outlives this instance, so clearing it here leaves no gateways
            // behind for a later container.
            gateways.Clear();
        }
    }
}
