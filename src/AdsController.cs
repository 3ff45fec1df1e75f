/*
 * Shows an interstitial ad when the player loses, but only if ads are enabled in settings, the
 * loss is not the first game since launch, and at least _minSecondsBetweenAds seconds have passed
 * since the last ad closed or since Awake. The banner is hidden on any in-app purchase.
 */
using System;
using UnityEngine;

public class AdsController : MonoBehaviour
{
    DateTime _lastAdDate;

    int _deathsUntilAd;
    int _adCountdown;

    int _minSecondsBetweenAds = 20;

    bool _firstGameSinceLaunch = true;


    private void Awake()
    {
        SetupAdsConditions();
        // Seeding with Awake's time means a loss within the first 20 seconds shows no ad even
        // without a prior ad.
        _lastAdDate = DateTime.Now;
    }

    private void OnEnable()
    {
        GameController.OnLose += GameOver;
        IAPController.OnIAPPurchase += NoAdsPurchase;
        GoogleMobileAdsController.OnInterstitialClosed += OnInterstitialClosed;
    }



    private void OnDisable()
    {
        GameController.OnLose -= GameOver;
        IAPController.OnIAPPurchase -= NoAdsPurchase;
        GoogleMobileAdsController.OnInterstitialClosed -= OnInterstitialClosed;
    }
    void OnInterstitialClosed()
    {
        _lastAdDate = DateTime.Now;
    }

    void GameOver()
    {
        if (!MonoSingleton<SettingsController>.Instance.Ads)
            return;

        if (_firstGameSinceLaunch)
        {
            _firstGameSinceLaunch = false;
            return;
        }
        // For example, closing an ad and losing 15 seconds later gives 15 < 20, so no ad; at 20
        // seconds or more one is shown.
        double secondsSinceLastAd = (DateTime.Now - _lastAdDate).TotalSeconds;
        if (secondsSinceLastAd >= _minSecondsBetweenAds)
        {
            MonoSingleton<GoogleMobileAdsController>.Instance.ShowInterstitial();
        }
    }


    void SetupAdsConditions()
    {
        // Alternates between 3 and 2; from the default 0 it gives 3.
        _deathsUntilAd = _deathsUntilAd == 3 ? 2 : 3;
        _adCountdown = _deathsUntilAd;
    }



    void NoAdsPurchase(string id)
    {
        MonoSingleton<GoogleMobileAdsController>.Instance.HideBanner();
    }
}
