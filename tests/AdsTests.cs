/*
 * Drives the game's advertising front end inside the container that the GameTest base's Boot
 * returns. Each test resolves AdvertiseShow and the controller held by AdvertiseManager. The
 * controller's settable Ready and Answer decide what the ad network replies. Results are mostly
 * read from the shared Log text, so the asserts depend on the exact wording of log lines. Some
 * tests also change Application.internetReachability or the saved ad-free flag, or use Restart to
 * see what survives a new container.
 */
using System.Collections.Generic;
using System.Linq;
using Acme.Cloud.DataService.Interfaces;
using Acme.Gui;
using Adrvertise;
using Advertising;
using Advertising.Enums;
using DefaultNamespace;
using Other;
using Statistics;
using Survival.Helpers;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using Zenject;

namespace Game.Tests
{
    public class AdsTests : GameTest
    {
        private readonly DiContainer _container;
        private readonly AdvertiseShow _ads;
        private readonly AdvertiseController _sdk;

        public AdsTests()
        {
            _container = Boot();
            _ads = _container.Resolve<AdvertiseShow>();
            // Tests set Interstitial().Ready and Video().Answer on this controller to choose
            // whether the next interstitial is ready and what result a rewarded video reports.
            _sdk = _container.Resolve<AdvertiseManager>().Controller;
        }

        /// <summary>
        /// Counts lines, not occurrences: the log is split on newlines and each line that holds the
        /// text counts once, so one line holding it twice gives 1.
        /// </summary>
        private int Count(string text) => Log.ToString().Split('\n').Count(line => line.Contains(text));

        [Fact]
        public void SpecialOfferEventsAndButtonGroup()
        {
            var analytics = _container.Resolve<AnalyticsRaft>();
            analytics.OpenSpecialOffer();
            analytics.CloseSpecialOffer();
            analytics.ClickOnPurchseInSpecialOffer();
            analytics.PlaceButtonSpecialOffer(0);
            analytics.PlaceButtonSpecialOffer(2);

            Assert.Contains("ab.show.windows", Log.ToString());
            Assert.Contains("ab.push.close", Log.ToString());
            Assert.Contains("ab.push.purchase", Log.ToString());
            Assert.Contains("ab.test {\"group\":\"button_up\"}", Log.ToString());
            Assert.Contains("ab.test {\"group\":\"button_down\"}", Log.ToString());
        }

        [Fact]
        public void InterstitialShowsSplashUntilTheAdAnswersAndSendsTheImpression()
        {
            _ads.ShowInterstitial("shop");

            var log = Log.ToString();
            // IndexOf finds the first occurrence of each line, so the splash must appear before
            // the interstitial answers and hide only after it.
            Assert.True(log.IndexOf("SHOW SPLASH") < log.IndexOf("interstitial answers") && log.IndexOf("interstitial answers") < log.IndexOf("HIDE SPLASH"));
            Assert.Contains("ad.impression.interstitial {\"ad_place\":\"shop\"}", log);
            Assert.False(_container.Resolve<AdvertiseSplash>().gameObject.activeSelf);
        }

        [Fact]
        public void InterstitialIsSkippedWhenNotReadyOfflineOrDisabled()
        {
            // Each of the three skip causes is tried alone with the previous one restored;
            // disabling ads comes last because it stays in effect, as the restart test shows.
            _sdk.Interstitial().Ready = false;
            _ads.ShowInterstitial("shop");
            _sdk.Interstitial().Ready = true;
            Application.internetReachability = NetworkReachability.NotReachable;
            _ads.ShowInterstitial("shop");
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            _ads.DisableAdvertise();
            _ads.ShowInterstitial("shop");

            Assert.Equal(0, Count("interstitial answers"));
        }

        [Fact]
        public void RewardedVideoRunsLoadingSendsTheImpressionAndCallsBack()
        {
            var results = new List<Result>();
            var plain = 0;

            // The first overload passes the Result; the second takes no argument and, per the
            // failure test, runs only on success. Each successful showing logs one impression,
            // hence 2.
            _ads.ShowVideo("chest", results.Add);
            _ads.ShowVideo("chest", () => plain++);

            Assert.Equal(new[] {Result.Success}, results);
            Assert.Equal(1, plain);
            Assert.Equal(2, Count("ad.impression.vast {\"ad_place\":\"chest\"}"));
            Assert.False(_container.Resolve<Loading>().gameObject.activeSelf);
        }

        [Fact]
        public void RewardedVideoFailuresOpenTheirAlertsBeforeTheCallback()
        {
            var results = new List<Result>();
            var plain = 0;
            var loading = _container.Resolve<Loading>();
            _sdk.Video().Answer = Result.NoAdvertise;
            _ads.ShowVideo("chest", () => plain++);
            // The callback's own asserts fix the order: when it runs, loading is already hidden
            // and the last log line is the NoVideo alert.
            _ads.ShowVideo("chest", r =>
            {
                results.Add(r);
                Assert.False(loading.gameObject.activeSelf);
                Assert.EndsWith("open AlertAttentionPopupManager with NoVideo", Log.ToString().Trim());
            });
            _sdk.Video().Answer = Result.NoInternet;
            _ads.ShowVideo("chest", results.Add);
            Assert.Contains("open AlertAttentionPopupManager with NoInternet", Log.ToString());

            // Offline, the request never reaches the network: video answers stays at 3 from the
            // calls above and results gains nothing, yet a second NoInternet alert opens, making
            // that count 2.
            Application.internetReachability = NetworkReachability.NotReachable;
            _ads.ShowVideo("chest", results.Add);

            Assert.Equal(new[] {Result.NoAdvertise, Result.NoInternet}, results);
            Assert.Equal(0, plain);
            Assert.Equal(2, Count("open AlertAttentionPopupManager with NoInternet"));
            Assert.Equal(3, Count("video answers"));
            Assert.Equal(0, Count("ad.impression.vast"));
        }

        [Fact]
        public void BannerShowsUntilTheAdFreeFlagIsSaved()
        {
            _ads.ShowBanner(BannerPlace.Main);
            // Writing the flag straight into the data service is enough: the next ShowBanner hides
            // the banner instead, giving one shown line and one hidden line.
            _container.Resolve<IDataService>().SetBool("advertise.disable", true);
            _ads.ShowBanner(BannerPlace.Main);

            Assert.Equal(1, Count("banner shown at HorizontalTopCenter, place 0"));
            Assert.Equal(1, Count("banner hidden"));
        }

        [Fact]
        public void AdFreePurchaseIsKeptAcrossARestart()
        {
            _ads.DisableAdvertise();
            // Restart gives a new container, and the ad-free choice made before it must block both
            // the interstitial and the banner there.
            var restarted = Restart();
            restarted.Resolve<AdvertiseShow>().ShowInterstitial("shop");
            restarted.Resolve<AdvertiseShow>().ShowBanner(BannerPlace.Main);

            Assert.Equal(0, Count("interstitial answers"));
            Assert.Equal(0, Count("banner shown"));
        }

        [Fact]
        public void VolumeGoesThroughTheMixer()
        {
            _ads.SetVolume(-12.5f);

            _container.Resolve<AudioMixer>().GetFloat("Volume", out var volume);
            Assert.Equal(-12.5f, volume);
            Assert.Equal(-12.5f, _ads.GetVolume());
        }

        [Fact]
        public void SplashGoesUnderTheHudOrACanvasOrStaysAndHidesUnderTheProjectContext()
        {
            var splash = _container.Resolve<AdvertiseSplash>();
            var holder = new GameObject("holder").transform;
            // First case, with no Hud and no Canvas: Show keeps the present parent and zeroes the
            // local position, so (5,5,0) becomes (0,0,0).
            splash.transform.parent = holder;
            splash.transform.localPosition = new Vector3(5, 5, 0);
            splash.Show();
            Assert.Same(holder, splash.transform.parent);
            Assert.Equal(Vector3.zero, splash.transform.localPosition);

            var canvas = new GameObject("Canvas").AddComponent<Canvas>();
            splash.Show();
            Assert.Same(canvas.transform, splash.transform.parent);

            // A UIHudController wins over the Canvas. Show resets scale 3 to 1 and puts the splash
            // at the Hud's world position (10,20,0), which means local zero with the stub's
            // additive positions.
            var hud = new GameObject("Hud").AddComponent<UIHudController>();
            hud.transform.position = new Vector3(10, 20, 0);
            splash.transform.localScale = new Vector3(3, 3, 3);
            splash.Show();
            Assert.Same(hud.transform, splash.transform.parent);
            Assert.Equal((new Vector3(1, 1, 1), new Vector3(10, 20, 0)), (splash.transform.localScale, splash.transform.position));
            Assert.True(splash.gameObject.activeSelf);

            // A focus message hides the splash and parks it under the ProjectContext, which the
            // stub SceneContext creates when none exists.
            splash.gameObject.SendMessage("OnApplicationFocus", true);
            Assert.False(splash.gameObject.activeSelf);
            Assert.Same(Object.FindObjectOfType<ProjectContext>().transform, splash.transform.parent);
        }

        [Fact]
        public void OnlyTheSecondBackpackRequestEverShowsAnInterstitial()
        {
            ClearScene();
            var (scene, container) = Wake();
            var backpack = container.Resolve<InterstitialController>();
            // The request made before the scene's Start shows nothing; of the two after it, only
            // one logs a backpack impression.
            backpack.Show();
            scene.SendMessage("Start");
            backpack.Show();
            backpack.Show();
            Assert.Equal(1, Count("ad.impression.interstitial {\"ad_place\":\"backpack\"}"));
            // After a pause message and a restart, two more requests add no impression: the log
            // still holds one in all, and the interstitial.show statistic totals 1.
            scene.SendMessage("OnApplicationPause", true);

            backpack = Restart().Resolve<InterstitialController>();
            backpack.Show();
            backpack.Show();
            Assert.Equal(1, Count("ad.impression.interstitial"));
            Assert.Equal(1, container.Resolve<StatisticsManager>().GetEntry("interstitial.show").Total);
        }
    }
}
