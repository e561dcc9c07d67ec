/*
 * State behind Noah: a cache of handles by URI, a FIFO queue of handles waiting to load, and a
 * count of running load coroutines.
 */
using System.Collections;
using System.Collections.Generic;

namespace Wellano
{
    public class NoahDomain : SemiSingletonDomain<Noah>
    {
        public Dictionary<string, BaseResourceHandle> rHandleDict;

        public Queue<BaseResourceHandle> rHandleQueue;

        /// <summary>
        /// 開始したコルーチンの数.
        /// </summary>
        public int loadingCoroutineCount;

        public override void ClearOnAwake()
        {
            // CastBehaviour calls ClearOnAwake even on a reused domain, so a recreated Noah starts
            // with an empty cache and queue.
            this.rHandleDict = new Dictionary<string, BaseResourceHandle>();
            this.rHandleQueue = new Queue<BaseResourceHandle>();
        }

        public override void ClearOnWarmUp()
        {
        }

        public void CheckRequest()
        {
            if (rHandleQueue.Count > 0)
            {
                var rHandle = rHandleQueue.Dequeue();
                // Each dequeued handle loads in its own coroutine, so several loads can overlap.
                Seco.StartCoroutine(() => LoadResource(rHandle));
            }
        }

        public IEnumerator LoadResource(BaseResourceHandle rHandle)
        {
            // Counts from when a load starts until its Load enumerator finishes.
            this.loadingCoroutineCount++;
            yield return rHandle.Load();
            this.loadingCoroutineCount--;
        }
    }
}
