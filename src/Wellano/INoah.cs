/*
 * Gateway that hands out typed resource handles for URIs, loading through a given loader, and
 * reloads or removes them.
 */
namespace Wellano
{
    public interface INoah : ISemiSingletonGateway
    {
        ResourceHandle<T> Load<T>(string uri, BaseLoader<T> loader);

        ResourceHandle<T> LoadFromResources<T>(string uri) where T : UnityEngine.Object;

        ResourceHandle<T> Reload<T>(string uri);

        void Remove(BaseResourceHandle rHandleTarget);

        void RemoveAll();
    }
}
