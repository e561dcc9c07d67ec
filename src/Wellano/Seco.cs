/*
 * Static shortcuts over SemiSingletonContainer. They look up a gateway by type, give yield
 * instructions that wait for a semi-singleton to reach Start or Ready, and run a CoroutineEx
 * created by the container.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Wellano 
{
    public static class Seco
    {
        public static T Get<T>() where T : class, ISemiSingletonGateway
        {
            return SemiSingletonContainer.GetGateway<T>();
        }

        public static CustomYieldInstruction WaitStart<T>() where T : class, ISemiSingletonGateway
        {
            return SemiSingletonContainer.Wait<T>(BehaviourState.Start);
        }

        public static CustomYieldInstruction WaitReady<T>() where T : class,ISemiSingletonGateway
        {
            return SemiSingletonContainer.Wait<T>(BehaviourState.Ready);
        }

        public static CoroutineEx StartCoroutine( Func<IEnumerator> creator )
        {
            // The coroutine starts immediately; the returned object is how callers pause, stop or
            // restart it.
            var coroutineEx = SemiSingletonContainer.CreateCoroutineEx(creator);
            coroutineEx.Start();
            return coroutineEx;
        }
    }
}
