/*
 * Plays the cross-promo server with an HttpListener on a free loopback port and hands its URL to
 * the game through CROSSPROMO_URL. A background Serve loop answers manifest.json with the current
 * _manifest text and each .png with a fixed icon, unless the name is in _missing. It counts icon
 * requests in _iconRequests. StartManager makes a fresh CrossPromoManager and sends it Start, so
 * tests can change the manifest or missing icons between runs and compare request counts and files
 * saved under persistentDataPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Plugins.Extensions.CrossPromoModule;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The cross-promo server is played by the test itself on 127.0.0.1.
    /// </summary>
    public class CrossPromoTests : GameTest
    {
        /// <summary>
        /// Bytes served as the body of every icon that is not marked missing.
        /// </summary>
        private static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        private readonly HttpListener _server = new HttpListener();
        private readonly HashSet<string> _missing = new HashSet<string>();
        private string _manifest;
        /// <summary>
        /// Counts every .png request, including those answered 404; Interlocked is used because
        /// Serve runs on its own thread.
        /// </summary>
        private int _iconRequests;

        public CrossPromoTests()
        {
            // Port 0 lets the system pick a free loopback port, which is read back and released so
            // the HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint) probe.LocalEndpoint).Port}/promo/";
            probe.Stop();
            _server.Prefixes.Add(url);
            _server.Start();
            new Thread(Serve) {IsBackground = true}.Start();
            Environment.SetEnvironmentVariable("CROSSPROMO_URL", url);
            Manifest(1, 3);
        }

        public override void Dispose()
        {
            _server.Close();
            base.Dispose();
        }

        private void Serve()
        {
            while (_server.IsListening)
            {
                HttpListenerContext context;
                try { context = _server.GetContext(); }
                catch (HttpListenerException) { return; }
                // Only the last path segment matters, so /promo/app3.png is answered as app3.png.
                var name = Path.GetFileName(context.Request.Url.AbsolutePath);
                if (name.EndsWith(".png")) Interlocked.Increment(ref _iconRequests);
                // manifest.json gets the current _manifest text, a .png not in _missing gets the
                // icon, and anything else gets 404 with no body.
                var body = name == "manifest.json" ? Encoding.UTF8.GetBytes(_manifest) : name.EndsWith(".png") && !_missing.Contains(name) ? Png : null;
                context.Response.StatusCode = body == null ? 404 : 200;
                if (body != null) context.Response.OutputStream.Write(body);
                context.Response.Close();
            }
        }

        /// <summary>Apps app0, app1, ...; the odd ones have a link of their own.</summary>
        private void Manifest(int version, int count) =>
            _manifest = "{\"version\": " + version + ", \"apps\": [" + string.Join(",", Enumerable.Range(0, count).Select(i =>
                $"{{\"title\": \"App {i}\", \"description\": \"About {i}\", \"package\": \"com.example.app{i}\", " +
                $"\"link\": \"{(i % 2 == 1 ? "https://example.com/app" + i : "")}\", \"pictures\": \"app{i}\"}}")) + "]}";

        private static CrossPromoManager StartManager()
        {
            CrossPromoManager.Instance = null;
            var manager = new GameObject("CrossPromoManager").AddComponent<CrossPromoManager>();
            // The tests read IsLoaded right after this, so they rely on loading being finished
            // once Start returns.
            manager.gameObject.SendMessage("Start");
            return manager;
        }

        [Fact]
        public void FirstStartDropsInstalledAppsAndLoadsAtMostTenIcons()
        {
            // Twelve apps with app0 installed: app0 is dropped and of the eleven left only App 1
            // to App 10 are kept, so ten icons are fetched and app10.png is saved.
            Manifest(1, 12);
            AndroidJavaObject.InstalledPackages.Add("com.example.app0");

            var manager = StartManager();

            Assert.True(manager.IsLoaded);
            Assert.Equal(10, manager.GetCount());
            Assert.Equal(("App 1", "About 1", "com.example.app1", "https://example.com/app1"),
                (manager.GetTitle(0), manager.GetDescription(0), manager.GetPackage(0), manager.GetLink(0)));
            Assert.All(Enumerable.Range(0, 10), i => Assert.NotNull(manager.GetPicture(i)));
            Assert.Equal(10, _iconRequests);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "crosspromo", "app10.png")));

            // App 1 has its own link; App 2's link is empty, so its package is used in the Play
            // store URL.
            manager.OpenAppLink(0);
            manager.OpenAppLink(1);
            Assert.Contains("OpenURL https://example.com/app1", Log.ToString());
            Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.app2", Log.ToString());
        }

        [Fact]
        public void SameVersionLoadsFromDiskAndStillDropsInstalledApps()
        {
            // The first start fetches three icons. The second start has the same version, fetches
            // none and only drops the newly installed app1, which leaves App 0 and App 2.
            StartManager();
            AndroidJavaObject.InstalledPackages.Add("com.example.app1");

            var manager = StartManager();

            Assert.True(manager.IsLoaded);
            Assert.Equal(3, _iconRequests);
            Assert.Equal(new[] {"App 0", "App 2"}, new[] {manager.GetTitle(0), manager.GetTitle(1)});
            Assert.Equal(2, manager.GetCount());
        }

        [Fact]
        public void MissingIconFileOrNewVersionDownloadsAgain()
        {
            StartManager();
            // One deleted icon file makes the next start fetch all three again (3 to 6), and so
            // does a new manifest version (6 to 9).
            File.Delete(Path.Combine(Application.persistentDataPath, "crosspromo", "app2.png"));
            Assert.True(StartManager().IsLoaded);
            Assert.Equal(6, _iconRequests);

            Manifest(2, 3);
            Assert.True(StartManager().IsLoaded);
            Assert.Equal(9, _iconRequests);
        }

        [Fact]
        public void FailedIconEmptyOrBadManifestLeavesItNotLoaded()
        {
            // One icon answered 404, an empty manifest or a cut-off manifest each leave IsLoaded
            // false.
            _missing.Add("app1.png");
            Assert.False(StartManager().IsLoaded);
            _manifest = "";
            Assert.False(StartManager().IsLoaded);
            _manifest = "{\"version\": 3, \"apps\": [";
            Assert.False(StartManager().IsLoaded);
        }

        [Fact]
        public void TileShowsOneAppOnceLoadedAndItsClickOpensIt()
        {
            // Built inactive so the view fields can be set before the component wakes on
            // activation.
            var tile = new GameObject("CrossPromoObject");
            tile.SetActive(false);
            var promo = tile.AddComponent<CrossPromoObject>();
            var body = new GameObject("Body");
            var icon = new GameObject("Icon").AddComponent<Image>();
            var title = new GameObject("Title").AddComponent<Text>();
            SetField(promo, "_body", body);
            SetField(promo, "_appIcon", icon);
            SetField(promo, "_appName", title);
            tile.SetActive(true);

            CrossPromoManager.Instance = null;
            var manager = new GameObject("CrossPromoManager").AddComponent<CrossPromoManager>();
            tile.SendMessage("Update");
            Assert.False(body.activeSelf);

            manager.gameObject.SendMessage("Start");
            tile.SendMessage("Update");
            // There are two Updates after loading, yet the log must hold exactly one random pick,
            // so the app is chosen once.
            tile.SendMessage("Update");

            // The title reads "App N", and skipping its first four characters yields N.
            var app = int.Parse(title.text.Substring(4));
            Assert.True(body.activeSelf);
            Assert.Same(manager.GetPicture(app), icon.sprite);
            Assert.Single(Log.ToString().Split('\n'), line => line.Contains("App random index selected"));
            promo.OnClick();
            // App 1 opens its own link; any other app opens its store page by package.
            Assert.Contains(app == 1 ? "OpenURL https://example.com/app1" : "details?id=com.example.app" + app, Log.ToString());
        }
    }
}
