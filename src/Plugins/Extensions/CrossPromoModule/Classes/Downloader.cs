/*
 * Coroutine helpers for GET requests. Each yields on SendWebRequest, then calls its callback once:
 * with the text or a decoded texture, or with null when the request reports an error, which is
 * also logged.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Plugins.Extensions.CrossPromoModule.Classes
{
    /// <summary>
    /// Coroutines that download the manifest and the icons; a failed request hands null to the
    /// callback.
    /// </summary>
    public class Downloader
    {
        public static readonly Downloader Instance = new Downloader();

        public IEnumerator LoadingResource(string url, Action<string> onLoaded)
        {
            using (var request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                onLoaded(Failed(request) ? null : request.downloadHandler.text);
            }
        }

        /// <summary>
        /// The number is handed back unchanged, so a caller can match each texture to its request.
        /// A body that is not an image also gives null.
        /// </summary>
        public IEnumerator LoadingResource(string url, int number, Action<Texture2D, int> onLoaded)
        {
            using (var request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                var texture = new Texture2D(2, 2);
                onLoaded(!Failed(request) && texture.LoadImage(request.downloadHandler.data) ? texture : null, number);
            }
        }

        private static bool Failed(UnityWebRequest request)
        {
            if (request.error != null)
                Debug.LogError("[Downloader] " + request.error);
            return request.error != null;
        }
    }
}
