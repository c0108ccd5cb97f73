// Stand-in for the ad SDK (plain): no ad is shown; each unit answers at once with what a run sets (ready, Success by default).
using System;
using UnityEngine;

namespace Advertising.Enums
{
    public enum Result
    {
        Success,
        NoInternet,
        NoAdvertise
    }

    public enum BannerPosition
    {
        HorizontalTopCenter
    }
}

namespace Advertising
{
    using Advertising.Enums;

    public class AdvertiseManager
    {
        public AdvertiseController Controller { get; } = new AdvertiseController();
    }

    public class AdvertiseController
    {
        private readonly AdUnit _interstitial = new AdUnit("interstitial");
        private readonly AdUnit _video = new AdUnit("video");
        private readonly Banner _banner = new Banner();

        public AdUnit Interstitial() => _interstitial;
        public AdUnit Video() => _video;
        public Banner Banner() => _banner;
    }

    public class AdUnit
    {
        private readonly string _kind;

        public AdUnit(string kind) => _kind = kind;

        public bool Ready { get; set; } = true;
        public Result Answer { get; set; } = Result.Success;

        public bool IsReady() => Ready;

        public void Show(Action<Result> onComplete)
        {
            Debug.Log("[Advertising] " + _kind + " answers " + Answer);
            onComplete(Answer);
        }
    }

    public class Banner
    {
        public void Show(BannerPosition position, int place) => Debug.Log("[Advertising] banner shown at " + position + ", place " + place);
        public void Hide() => Debug.Log("[Advertising] banner hidden");
    }
}
