// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api), an ad service that can't be had here.
// No ad is fetched: an ad is loaded once LoadAd is called; Show logs it, raises OnAdRewarded (for a
// rewarded video) and OnAdClosed, and the ad is no longer loaded.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>
        /// Starts the SDK afresh, with a new rewarded video that nothing listens to yet.
        /// </summary>
        public static void Initialize(string appId)
        {
            Debug.Log("Ads: initialised " + appId);
            RewardBasedVideoAd.Instance = new RewardBasedVideoAd();
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class Reward : EventArgs
    {
    }

    public abstract class FullScreenAd
    {
        protected string _unitId;
        bool _loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        protected void Load(string unitId)
        {
            _unitId = unitId;
            _loaded = true;
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        public void Show()
        {
            Debug.Log("Ads: " + GetType().Name + " " + _unitId + " shown");
            _loaded = false;
            Rewarded();
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        protected virtual void Rewarded()
        {
        }

        public void Destroy()
        {
            _loaded = false;
        }
    }

    public class InterstitialAd : FullScreenAd
    {
        public InterstitialAd(string unitId)
        {
            _unitId = unitId;
        }

        public void LoadAd(AdRequest request)
        {
            Load(_unitId);
        }
    }

    public class RewardBasedVideoAd : FullScreenAd
    {
        public static RewardBasedVideoAd Instance { get; internal set; }

        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string unitId)
        {
            Load(unitId);
        }

        protected override void Rewarded()
        {
            if (OnAdRewarded != null) OnAdRewarded(this, new Reward());
        }
    }

    public class BannerView
    {
        readonly string _unitId;

        public event EventHandler<EventArgs> OnAdClosed;

        public BannerView(string unitId, AdSize size, AdPosition position)
        {
            _unitId = unitId;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("Ads: banner " + _unitId + " shown");
        }

        public void Hide()
        {
            Debug.Log("Ads: banner " + _unitId + " hidden");
        }

        public void Destroy()
        {
        }
    }
}
