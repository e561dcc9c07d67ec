// Stand-in for UnityEngine.Networking: a texture download is a real HTTP GET, the texture holds the bytes.
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture => data == null ? null : new Texture2D { bytes = data };
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;

        public override bool isDone => task.IsCompleted;
    }

    public class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient();
        readonly string url;

        internal UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.downloadHandler = downloadHandler;
        }

        public DownloadHandler downloadHandler { get; }

        public bool isNetworkError { get; private set; }

        public bool isHttpError { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { task = Send() };

        async Task Send()
        {
            try
            {
                using (var response = await client.GetAsync(url))
                {
                    isHttpError = (int)response.StatusCode >= 400;
                    if (!isHttpError)
                    {
                        downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                    }
                }
            }
            catch (HttpRequestException)
            {
                isNetworkError = true;
            }
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, new DownloadHandlerTexture());
    }
}
