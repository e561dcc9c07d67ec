/*
 * A resource handle tracks the load state of one URI and hands the actual loading and unloading to
 * a BaseLoader. Its state is Wait on construction, Loading while Load runs, Ready when Load ends
 * and Unloaded after Unload. Dispose just calls Unload, so a handle can sit in a using block.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Wellano
{
    /// <summary>
    /// 汎用リソースハンドル
    /// </summary>
    public abstract class BaseResourceHandle : IDisposable
    {
        public string URI { get; protected set; }

        public ResourceLoadState CurrentResourceHandleState { get; set; }

        public bool IsReady()
        {
            return CurrentResourceHandleState == ResourceLoadState.Ready;
        }

        public CustomYieldInstruction WaitReady()
        {
            // Callers yield this inside a coroutine to block until some Load run has completed.
            return new WaitUntil(() => CurrentResourceHandleState == ResourceLoadState.Ready);
        }

        public abstract IEnumerator Load();

        public abstract void Unload();

        public void Dispose()
        {
            Unload();
        }
    }

    public class ResourceHandle<T> : BaseResourceHandle
    {
        private T resource;

        private BaseLoader<T> loader;

        public ResourceHandle(string URI,BaseLoader<T> loader)
        {
            this.URI = URI;
            this.loader = loader;
            this.CurrentResourceHandleState = ResourceLoadState.Wait;
        }

        public T GetResource()
        {
            return this.resource;
        }

        public override IEnumerator Load()
        {
            this.CurrentResourceHandleState = ResourceLoadState.Loading;
            // Ready afterwards only means the loader's enumerator finished; GetResource can still
            // return default, for example when TextureLoader logged a request error.
            yield return this.loader.Load(this.URI);
            // The resource is copied from the loader once, after loading, so reading it while
            // Loading gives whatever value the field held before.
            this.resource = this.loader.GetResource();
            this.CurrentResourceHandleState = ResourceLoadState.Ready;
        }

        public override void Unload()
        {
            this.loader.Unload();
            this.CurrentResourceHandleState = ResourceLoadState.Unloaded;
        }
    }
}
