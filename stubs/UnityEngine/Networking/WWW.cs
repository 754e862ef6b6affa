// Part of the engine stand-in (replaces Unity): WWW. A request goes over HTTP only to a host that the host maps to
// this machine (EngineHost.MapHost), and is done when the answer has come; every other request is done at once,
// with an error, as there is no network here.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>A POST request with that body (a GET without one), to the address that the url's host is mapped to.</summary>
        public WWW(string url, byte[] postData)
        {
            Uri uri;
            string address;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !EngineHost.TryGetLocalAddress(uri.Host, out address))
            {
                error = UnityEngine.Networking.UnityWebRequest.NoNetwork;
                return;
            }
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, "http://" + address + uri.PathAndQuery);
            if (postData != null)
            {
                // As the engine sends a body given as bytes.
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            try
            {
                using (HttpResponseMessage response = client.Send(request))
                {
                    text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (HttpRequestException e)
            {
                error = e.Message;
            }
            catch (TaskCanceledException)
            {
                error = "Request timeout";
            }
        }

        public bool isDone { get { return true; } }

        /// <summary>Null when the request succeeded.</summary>
        public string error { get; private set; }

        /// <summary>The response body, empty when none came.</summary>
        public string text { get; private set; } = string.Empty;
    }
}
