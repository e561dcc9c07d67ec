/*
 * Loaders share one contract: run Load as a coroutine, then read GetResource, and call Unload to
 * release. ResourcesAllLoader and ResourcesLoader read from Unity's Resources folders; the first
 * takes every asset of a type under a path, the second loads one asset asynchronously.
 * TextureLoader downloads an image with UnityWebRequest.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Wellano
{
    public abstract class BaseLoader<T> 
    {
        public abstract T GetResource();

        public abstract IEnumerator Load(string URL);

        public abstract void Unload();
    }

    /// <summary>
    /// 指定したディレクトリにあるアセットを全取得.
    /// </summary>
    public class ResourcesAllLoader<TArray, T> : BaseLoader<TArray> where TArray : IEnumerable where T : UnityEngine.Object
    {
        private TArray asset;

        public override IEnumerator Load(string URL)
        {
            // LoadAll is synchronous, so this Load finishes on its first step.
            var requestArray = Resources.LoadAll(URL, typeof(T));

            // The untyped Object[] becomes a T[]; the cast through object only succeeds when a T[]
            // is a TArray, for example TArray = Sprite[] with T = Sprite.
            this.asset = (TArray)(object)Array.ConvertAll(requestArray, input => (T)input);

            yield break;
        }

        public override TArray GetResource()
        {
            return this.asset;
        }

        public override void Unload()
        {
            if (this.asset != null)
            {
                // Every element is unloaded before the field is reset, so later GetResource calls
                // return default.
                foreach (var each in this.asset)
                {
                    Resources.UnloadAsset((UnityEngine.Object)each);
                }
                this.asset = default(TArray);
            }
        }
    }

    /// <summary>
    /// Resources から読み込んだAsssetBundleのアセット.
    /// </summary>
    public class ResourcesLoader<T> : BaseLoader<T> where T : UnityEngine.Object
    {
        private T asset;

        public override IEnumerator Load(string URL)
        {
            var request = Resources.LoadAsync(URL, typeof(T));
            // Unity resumes the coroutine when the async request completes.
            yield return request;

            // request.asset is null when no asset of type T exists at the path, which leaves the
            // resource null.
            this.asset = (T)request.asset;
        }

        public override T GetResource()
        {
            return this.asset;
        }

        public override void Unload()
        {
            if (this.asset != null)
            {
                Resources.UnloadAsset(this.asset);
                this.asset = null;
            }
        }
    }

    /// <summary>
    /// Texture2D 専用のローダー.
    /// .png, .jpg などを使用する場合.
    /// </summary>
    public class TextureLoader : BaseLoader<Texture2D>
    {
        private Texture2D texture2D;

        public override IEnumerator Load(string URL)
        {
            // using var disposes the request when the enumerator ends or is dropped.
            using var www = UnityWebRequestTexture.GetTexture(URL);
            yield return www.SendWebRequest();

            // On either failure the error is logged and texture2D keeps its earlier value, which
            // is null for a fresh loader.
            if (www.isNetworkError )
            {
                Debug.LogError(www.error);
            }
            else if ( www.isHttpError )
            {
                Debug.LogError(www.error);
            }
            else
            {
                texture2D = ((DownloadHandlerTexture)www.downloadHandler).texture;
                yield break;
            }
            yield break;
        }

        public override Texture2D GetResource()
        {
            return this.texture2D;
        }

        public override void Unload()
        {
            if (texture2D != null)
            {
                Resources.UnloadAsset(texture2D);
                this.texture2D = null;
            }
        }
    }
}
