// Part of the engine stand-in (replaces Unity): WWW. There is no network here: a request is done at once, with an error.
namespace UnityEngine
{
    public class WWW
    {
        /// <summary>A POST request with that body.</summary>
        public WWW(string url, byte[] postData) { }

        public bool isDone { get { return true; } }

        public string error { get { return UnityEngine.Networking.UnityWebRequest.NoNetwork; } }

        /// <summary>The response body: none came.</summary>
        public string text { get { return string.Empty; } }
    }
}
