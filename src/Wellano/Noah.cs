/*
 * Semi-singleton driver for resource loading that does no lifecycle work of its own. Its attribute
 * places it after SemiSingletonContainer in the core order category.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Wellano
{
    [ExecutionOrderAfter(WellanoDef.CORE_EXECUTION_ORDER_KEY, typeof(SemiSingletonContainer))]
    public class Noah :
        SemiSingletonBehaviour<Noah, NoahDomain, NoahGateway>
    {
        protected override void AwakeSemiSingleton()
        {
        }

        protected override IEnumerator WarmUpSemiSingleton()
        {
            yield break;
        }

        protected override void StartSemiSingleton()
        {
        }

        protected override void OnDestroySemiSingleton()
        {
        }

        /// <summary>
        /// Once Ready, each frame lets the domain start at most one queued load, so N queued
        /// requests begin over N frames.
        /// </summary>
        public void Update()
        {
            if (IsNotReady())
            {
                return;
            }
            domain.CheckRequest();
        }

    }
}
