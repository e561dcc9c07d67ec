/*
 * Public entry point for resource requests. It returns the cached handle for a URI or creates a
 * new one. Any handle not yet Ready is queued for NoahDomain to load on a later frame.
 */
using UnityEngine;

namespace Wellano
{
    public class NoahGateway : SemiSingletonGateway<NoahDomain>, INoah
    {
        public ResourceHandle<T> Load<T>(string uri, BaseLoader<T> loader)
        {
            BaseResourceHandle rHandle;
            if (domain.rHandleDict.ContainsKey(uri))
            {
                rHandle = domain.rHandleDict[uri];
            }
            else
            {
                rHandle = new ResourceHandle<T>(uri, loader);
                domain.rHandleDict.Add(uri, rHandle);
            }

            if (rHandle.CurrentResourceHandleState != ResourceLoadState.Ready)
            {
                domain.rHandleQueue.Enqueue(rHandle);
            }
            // The cast throws InvalidCastException if the URI was first registered with a
            // different T.
            return (ResourceHandle<T>)rHandle;
        }

        public ResourceHandle<T> LoadFromResources<T>(string uri) where T : UnityEngine.Object
        {
            // A fresh loader is built on every call, even though a cached handle ignores it.
            BaseLoader<T> loader = new ResourcesLoader<T>();
            return Load(uri, loader);
        }

        public ResourceHandle<T> Reload<T>(string uri)
        {
            domain.rHandleDict.TryGetValue(uri, out BaseResourceHandle rHandle);

            // Reload expects the URI to be cached already; the handle keeps its loader and is
            // loaded again through the queue.
            rHandle.CurrentResourceHandleState = ResourceLoadState.Wait;
            domain.rHandleQueue.Enqueue(rHandle);
            return (ResourceHandle<T>)rHandle;
        }

        public void Remove(BaseResourceHandle rHandleTarget)
        {
            domain.rHandleDict.Remove(rHandleTarget.URI);
            rHandleTarget.Unload();
            rHandleTarget = null;
        }

        public void RemoveAll()
        {
            // Clears the cache and queue without unloading any handle; Remove is the method that
            // unloads.
            domain.rHandleDict.Clear();
            domain.rHandleQueue.Clear();
        }
    }
}
