/*
 * Wraps the advertising controller for interstitials, rewarded video and banners. Each call checks
 * the persisted disable flag, Internet reachability or ad readiness first, then shows the ad and
 * waits for its result callback. On success it sends an impression event tagged with the caller's
 * place name; on failure it opens an alert popup through Transitions. The constructor subscribes
 * to the ad switch and pause signals, and Initialize loads the disable flag from the data service.
 */
using System;
using System.Collections.Generic;
using Acme.Analytics;
using Acme.Cloud.DataService.Interfaces;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Advertising;
using Advertising.Enums;
using Other;
using Survival.Windows;
using UnityEngine;
using UnityEngine.Audio;
using Zenject;
using NetworkReachability = UnityEngine.NetworkReachability;
using Survival.Signals;

namespace DefaultNamespace
{
    public class AdvertiseShow : IInitializable
    {
        private readonly AdvertiseSplash _splash;
        private readonly AdvertiseManager _advertise;
        private readonly AnalyticsManager _analyticsManager;
        private readonly Transitions _transitions;
        private readonly TestAdvSwitch _advSwitch;
        private readonly IDataService _dataService;
        private readonly Pause _pause;
        private readonly AudioMixer _audioMixer;
        private readonly Loading _loading;

        private Action<Result> _videoShowResult;
        private Action _videoShow;
        private string _placeShowVideo;

        private bool _isAdvEnable;
        /// <summary>
        /// Storage key for the persisted disable flag, which is read in LoadDisabledAdvertise and
        /// written in DisableAdvertise.
        /// </summary>
        private const string ADV_SAVE_KEY = "advertise.disable";

        private bool _advDisabled;
        private bool _currentPause = true;
        private float _previousVolume;
        private bool _needRemovePause;

        #region Constructor

        /// <summary>
        /// Subscribing inside the constructor means the switch and pause signals reach this object
        /// as soon as it is injected, before Initialize runs.
        /// </summary>
        public AdvertiseShow(AdvertiseSplash splash, AdvertiseManager advertise, AnalyticsManager analyticsManager,
            Transitions transition, TestAdvSwitch advSwitch, IDataService dataService, Pause pause,
            AudioMixer audioMixer,
            Loading loading)
        {
            _splash = splash;
            _advertise = advertise;
            _analyticsManager = analyticsManager;
            _transitions = transition;
            _advSwitch = advSwitch;
            _dataService = dataService;
            _pause = pause;
            _audioMixer = audioMixer;
            _loading = loading;
            _advSwitch.Listen(AdvSwitch);
            _pause.Listen(OnPause);
        }

        #endregion

        /// <summary>
        /// Returns without any feedback when ads are disabled, no interstitial is ready or there is
        /// no Internet. Otherwise it covers the screen with the splash and hides it again in the
        /// result callback, whatever the result. The impression event is sent only when the result
        /// is Success.
        /// </summary>
        public void ShowInterstitial(string place)
        {
            if (_advDisabled)
                return;

            if (!_advertise.Controller.Interstitial().IsReady() || NoInternet())
                return;

            if (_splash != null)
                _splash.Show();

            SetPauseForIOS(true);

            _advertise.Controller.Interstitial().Show(result =>
            {
                SetPauseForIOS(false);

                Debug.Log("Interstitial show result=" + result);

                if (_splash != null)
                    _splash.Hide();

                if (result == Result.Success)
                    _analyticsManager.Event("ad.impression.interstitial", new Dictionary<string, object>
                    {
                        {"ad_place", place}
                    });
            });
        }

        /// <summary>
        /// Unlike interstitials and banners, video is not blocked by the disable flag. The check is
        /// only for Internet, which shows the "NoInternet" alert. The loading indicator started
        /// here is stopped in OnComplete.
        /// </summary>
        public void ShowVideo(string place, Action<Result> onComplete)
        {
            Debug.Log("реклама включена= " + _isAdvEnable);

            if (NoInternet())
            {
                _transitions.Alert.Fire("NoInternet");
                return;
            }

            _loading.Run();

            // Callback and place are kept in fields, so only one video request can be pending; a
            // second call before the result overwrites both.
            _videoShowResult = onComplete;
            _placeShowVideo = place;

            SetPauseForIOS(true);

            _advertise.Controller.Video().Show(OnComplete);
        }

        /// <summary>
        /// Stores the plain callback and routes the result through OnShow, so onComplete runs only
        /// when the video finished with Success.
        /// </summary>
        public void ShowVideo(string place, Action onComplete)
        {
            _videoShow = onComplete;
            ShowVideo(place, OnShow);
        }

        private void OnShow(Result result)
        {
            if (result != Result.Success) return;
            if (_videoShow != null) _videoShow();
        }

        /// <summary>
        /// Shared completion handler for both ShowVideo overloads. Success sends the impression
        /// event with the stored place; NoInternet and NoAdvertise open their alerts, and any other
        /// result shows nothing.
        /// </summary>
        private void OnComplete(Result result)
        {
            _loading.Stop();

            SetPauseForIOS(false);

            switch (result)
            {
                case Result.Success:
                    _analyticsManager.Event("ad.impression.vast",
                        new Dictionary<string, object> {{"ad_place", _placeShowVideo}});
                    break;
                case Result.NoInternet:
                    _transitions.Alert.Fire("NoInternet");
                    break;
                case Result.NoAdvertise:
                    Debug.Log("result=" + result);
                    _transitions.Alert.Fire("NoVideo");
                    break;
            }

            // The caller's callback receives every result, including failures, after the alerts
            // above have fired.
            if (_videoShowResult != null)
                _videoShowResult(result);
        }

        /// <summary>
        /// Reloads the flag from storage on every call, so a DisableAdvertise done earlier takes
        /// effect here. When ads are disabled it also hides a banner that may already be showing.
        /// </summary>
        public void ShowBanner(BannerPlace place)
        {
            LoadDisabledAdvertise();

            if (_advDisabled)
            {
                HideBanner();
                return;
            }

            _advertise.Controller.Banner().Show(BannerPosition.HorizontalTopCenter, (int) place);
        }

        public void HideBanner()
        {
            _advertise.Controller.Banner().Hide();
        }

        public bool IsVideoReady() => _advertise.Controller.Video().IsReady();

        public bool NoInternet() => Application.internetReachability == NetworkReachability.NotReachable;

        public void Initialize()
        {
            LoadDisabledAdvertise();
        }

        /// <summary>
        /// Persists the flag and saves at once, so ads stay disabled after a restart; nothing in
        /// this class sets it back to false.
        /// </summary>
        public void DisableAdvertise()
        {
            _advDisabled = true;
            _dataService.SetBool(ADV_SAVE_KEY, _advDisabled);
            _dataService.Save();
        }

        /// <summary>
        /// Resets the flag to false first, so a missing key means ads are enabled.
        /// </summary>
        private void LoadDisabledAdvertise()
        {
            _advDisabled = false;
            if (!_dataService.Has(ADV_SAVE_KEY)) return;
            _advDisabled = _dataService.GetBool(ADV_SAVE_KEY);
        }

        private void OnPause(bool current)
        {
            _currentPause = current;
        }
        
        private void SetPauseForIOS(bool pause)
        {
        }

        public void SetVolume(float value)
        {
            _audioMixer.SetFloat("Volume", value);
        }

        public float GetVolume()
        {
            float volume;
            _audioMixer.GetFloat("Volume", out volume);
            return volume;
        }

        private void AdvSwitch(bool isAdvEnable) => _isAdvEnable = isAdvEnable;

        /// <summary>
        /// Holds the signal that opens the alert popup with a message key such as "NoInternet" or
        /// "NoVideo".
        /// </summary>
        public class Transitions
        {
            public readonly OpenSignal<AlertAttentionPopupManager, string> Alert;

            public Transitions(WindowsController windows)
            {
                Alert = windows.Window<AlertAttentionPopupManager, string>();
            }
        }
    }
}
