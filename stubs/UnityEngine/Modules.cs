// Stand-in for the Unity engine's UI, audio and networking modules (plain, but for a real HTTP GET).
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        /// <summary>
        /// Accepts any name, unlike Unity, which returns false for an unexposed parameter.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : System.Text.Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient {Timeout = TimeSpan.FromSeconds(10)};
        private readonly string _url;

        private UnityWebRequest(string url) => _url = url;

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public string error { get; private set; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url);

        /// <summary>
        /// Blocks until the response arrives and returns null, unlike Unity, which returns an
        /// asynchronous operation that the coroutine waits on.
        /// </summary>
        public object SendWebRequest()
        {
            try
            {
                var response = Client.GetAsync(_url).GetAwaiter().GetResult();
                if (response.IsSuccessStatusCode)
                    downloadHandler.data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                else
                    error = "HTTP/1.1 " + (int) response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return null;
        }

        public void Dispose()
        {
        }
    }
}
