/*
 * Parses the cross-promo manifest with Newtonsoft into a CrossPromo held on the shared Instance,
 * which callers then read app by app through index getters. TryParseJson replaces the held
 * manifest only when parsing succeeds and apps is present, so a bad download leaves the previous
 * manifest in place.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Plugins.Extensions.CrossPromoModule.Classes
{
    /// <summary>
    /// Reads the cross-promo manifest: {"version": 1, "apps": [{"title", "description", "package",
    /// "link", "pictures"}]}.
    /// </summary>
    public class JsonParser
    {
        public static readonly JsonParser Instance = new JsonParser();

        public CrossPromo crossPromo;

        /// <summary>
        /// Throws until a manifest has been parsed, since crossPromo is null before then.
        /// </summary>
        public int Version => crossPromo.version;

        public bool TryParseJson(string json)
        {
            try
            {
                var parsed = JsonConvert.DeserializeObject<CrossPromo>(json);
                if (parsed == null || parsed.apps == null) return false;
                crossPromo = parsed;
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        public class CrossPromo
        {
            public int version;
            public List<App> apps;

            public int GetLength() => apps.Count;
            public string GetTitle(int number) => apps[number].title;
            public string GetDescription(int number) => apps[number].description;
            public string GetPackage(int number) => apps[number].package;
            public string GetLink(int number) => apps[number].link;
            public string GetPictures(int number) => apps[number].pictures;

            public void SetEnabled(int number, bool enabled)
            {
                apps[number].enabled = enabled;
            }

            /// <summary>
            /// Apps start enabled. SetEnabled marks the ones to drop, and this removes them all at
            /// once, shifting later indexes down, so index-based reads must come after it.
            /// </summary>
            public void RemoveAllDisabled()
            {
                apps.RemoveAll(app => !app.enabled);
            }
        }

        public class App
        {
            public string title;
            public string description;
            public string package;
            public string link;
            public string pictures;
            /// <summary>
            /// Not read from the manifest, so every parsed app starts enabled.
            /// </summary>
            [JsonIgnore] public bool enabled = true;
        }
    }
}
