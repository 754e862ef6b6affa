// Part of the engine stand-in (replaces Unity): UnityWebRequest, UnityWebRequestTexture, DownloadHandler and DownloadHandlerTexture.
// There is no network here: a request finishes at once with a network error and downloads nothing.
using System;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public void Dispose() { }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>The downloaded texture: none, as nothing can be downloaded here.</summary>
        public static Texture2D GetContent(UnityWebRequest www)
        {
            return null;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        internal const string NoNetwork = "Cannot resolve destination host";

        private bool sent;

        public UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            this.downloadHandler = downloadHandler;
        }

        public DownloadHandler downloadHandler { get; set; }

        /// <summary>Sends the request: it is done at once, failed.</summary>
        public AsyncOperation Send()
        {
            sent = true;
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        public bool isNetworkError { get { return sent; } }

        public string error { get { return sent ? NoNetwork : null; } }

        public void Dispose()
        {
            if (downloadHandler != null)
            {
                downloadHandler.Dispose();
            }
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
        {
            return new UnityWebRequest(uri, new DownloadHandlerTexture());
        }
    }
}
