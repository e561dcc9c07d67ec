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
        /// <summary>
        /// Each read makes a new texture holding the raw bytes, undecoded; Unity decodes the image
        /// data into the texture.
        /// </summary>
        public Texture2D texture => data == null ? null : new Texture2D { bytes = data };
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;

        public override bool isDone => task.IsCompleted;
    }

    public class UnityWebRequest : System.IDisposable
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

        public string error { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { task = Send() };

        async Task Send()
        {
            try
            {
                using (var response = await client.GetAsync(url))
                {
                    isHttpError = (int)response.StatusCode >= 400;
                    error = isHttpError ? $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}" : null;
                    if (!isHttpError)
                    {
                        downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                    }
                }
            }
            catch (HttpRequestException e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }

        /// <summary>Releases the downloaded data, as Unity frees the native handler.</summary>
        public void Dispose() => downloadHandler.data = null;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, new DownloadHandlerTexture());
    }
}
