/*
 * Loads a cross-promotion manifest, removes apps already installed on the device and keeps at most
 * MAX_APPS entries with their icons. Start downloads the manifest, and OnLoadedJson parses and
 * filters it. If the cached version matches, it tries the disk cache before downloading each icon
 * and saving it to disk. IsLoaded becomes true once every icon is available, and CrossPromoObject
 * polls that flag. A single instance persists across scenes, and any duplicate is destroyed in
 * Awake.
 */
using System;
using Plugins.Extensions.CrossPromoModule.Classes;
using UnityEngine;

namespace Plugins.Extensions.CrossPromoModule
{
    public class CrossPromoManager : MonoBehaviour
    {
        [HideInInspector] public bool IsLoaded;
        /// <summary>
        /// Also sizes the sprite array; GetCount caps at this value, so indices from it always fit
        /// the array.
        /// </summary>
        public const int MAX_APPS = 10;
        public static CrossPromoManager Instance;

        // === PRIVATE FIELD ===
        private int _countLoadingSprites;
        private string folderPath = Environment.GetEnvironmentVariable("CROSSPROMO_URL") ?? "http://203.0.113.10/crosspromo/";
        private string formatImage = ".png";

        private CrossPromoOnDisk _crossPromoOnDisk;
        private readonly Sprite[] _sprite = new Sprite[MAX_APPS];
        private JsonParser.CrossPromo _crossPromoArray;

        private string Url { get => folderPath + "manifest.json"; }

        public string GetUrlImage(int number) => folderPath + _crossPromoArray.GetPictures(number) + formatImage;
        public string GetNameImage(int number) => _crossPromoArray.GetPictures(number);

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
                DestroyImmediate(gameObject);
        }

        private void Start()
        {
            IsLoaded = false;
            StartCoroutine(Downloader.Instance.LoadingResource(Url, OnLoadedJson));
        }
        /// <summary>
        /// Null or empty responses and manifests that fail to parse end here with IsLoaded still
        /// false.
        /// </summary>
        public void OnLoadedJson(string json)
        {
            if (string.IsNullOrEmpty(json)) return;

            D.Plain("[CrpssPromoManager] Loaded json=" + json).Green.Log();

            if (!JsonParser.Instance.TryParseJson(json)) return;

            _crossPromoArray = JsonParser.Instance.crossPromo;

            D.Plain("[CrpssPromoManager] Parse json ok. count apps=" + GetCount()).Green.Log();
            D.Plain("[CrpssPromoManager] Ver=" + JsonParser.Instance.Version).Green.Log();

            // Installed apps are dropped before the cache is used, so neither path promotes them.
            // Marking and removing are separate passes so indices stay stable while SetEnabled
            // walks the list.
            for (int number = 0; number < GetCount(); number++)
                _crossPromoArray.SetEnabled(number, !IsAppInstalled(_crossPromoArray.GetPackage(number)));

            _crossPromoArray.RemoveAllDisabled();

            D.Plain("[CrpssPromoManager] count apps after removed disabled=" + GetCount()).Green.Log();

            _crossPromoOnDisk = new CrossPromoOnDisk();

            // If any cached picture is missing, LoadFromDisk returns false and every icon is
            // downloaded again, overwriting sprites that had already been filled.
            if (_crossPromoOnDisk.IsSameVersion(JsonParser.Instance.Version))
            {
                IsLoaded = LoadFromDisk();
                if (IsLoaded) return;
            }

            // With no apps left after filtering, nothing is downloaded and IsLoaded remains false.
            if (GetCount() > 0)
                OnJsonLoaded();
        }

        public string GetLink(int number) => _crossPromoArray.GetLink(number);
        /// <summary>
        /// A manifest with 15 apps reports 10, so entries beyond MAX_APPS are never shown.
        /// </summary>
        public int GetCount() => _crossPromoArray.GetLength() > MAX_APPS ? MAX_APPS : _crossPromoArray.GetLength();
        public string GetTitle(int number) => _crossPromoArray.GetTitle(number);
        public string GetDescription(int number) => _crossPromoArray.GetDescription(number);
        public string GetPackage(int number) => _crossPromoArray.GetPackage(number);
        public Sprite GetPicture(int number) => _sprite[number];

        /// <summary>
        /// Uses the manifest's link when it has one; otherwise it opens the Google Play listing
        /// built from the package name.
        /// </summary>
        public void OpenAppLink(int number)
        {
            if (!string.IsNullOrEmpty(GetLink(number)))
                Application.OpenURL(GetLink(number));
            else
                Application.OpenURL("https://play.google.com/store/apps/details?id=" + GetPackage(number));
        }

        /// <summary>
        /// Stops at the first missing picture and returns false; it returns true only when all
        /// GetCount() pictures were found.
        /// </summary>
        private bool LoadFromDisk()
        {
            for (int number = 0; number < GetCount(); number++)
            {
                D.Plain("[CrossPromoManager] load sprite from disk=" + (number + 1) + "/" + GetCount()).Green.Log();

                var texture = _crossPromoOnDisk.LoadPicture(GetNameImage(number));
                if (texture == null)
                    return false;

                _sprite[number] = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }

            return true;
        }

        private void OnJsonLoaded()
        {
            _countLoadingSprites = 0;

            for (int number = 0; number < GetCount(); number++)
            {
                D.Plain("[CrossPromoManager] start load sprite =" + (number + 1) + "/" + GetCount()).Green.Log();

                StartCoroutine(Downloader.Instance.LoadingResource(GetUrlImage(number), number, OnLoadedTexture));
            }
        }

        /// <summary>
        /// A failed download returns before the counter is incremented, so one missing icon keeps
        /// IsLoaded false. Each received texture is saved under its picture name, so the next
        /// launch with the same manifest version can load it from disk.
        /// </summary>
        private void OnLoadedTexture(Texture2D texture, int number)
        {
            if (texture == null) return;

            _crossPromoOnDisk.SavePicture(GetNameImage(number), texture);

            _sprite[number] = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

            _countLoadingSprites++;

            D.Plain("[CrossPromoManager] loaded sprite =" + _countLoadingSprites + "/" + GetCount()).Green.Log();

            if (_countLoadingSprites >= GetCount())
                IsLoaded = true;
        }

        /// <summary>
        /// Asks the Android package manager for a launch intent. A null intent, or an exception
        /// that is logged, counts as not installed.
        /// </summary>
        public bool IsAppInstalled(string bundleID)
        {
            using AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            using AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
            using AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");

            Debug.Log(" ********LaunchOtherApp ");

            AndroidJavaObject launchIntent = null;

            try
            {
                launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
            }
            catch (Exception ex)
            {
                Debug.LogError("exception" + ex.Message);
            }

            if (launchIntent == null)
                return false;

            launchIntent.Dispose();
            return true;
        }
    }
}
