using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class GoogleMobileAdsController : MonoSingleton<GoogleMobileAdsController> {
  public delegate void AdEvent();

  public static event AdEvent OnInterstitialClosed;

  [SerializeField] string _iOSAppID;
  [SerializeField] string _iOSBannerAdUnitID;
  [SerializeField] string _iOSInterstitialAdUnitID;
  [SerializeField] string _iOSRVAdUnitID;
  [SerializeField] string _androidAppID;
  [SerializeField] string _androidBannerAdUnitID;
  [SerializeField] string _androidInterstitialAdUnitID;
  [SerializeField] string _androidRVAdUnitID;

  private string _bannerAdUnitID;
  private string _interstitialAdUnitID;
  private string _rvAdUnitID;

  private BannerView _bannerView;
  private InterstitialAd _interstitial;
  private RewardBasedVideoAd _rewardBasedVideo;

  private bool _shouldLoadInterstitial;
  private bool _shouldLoadRewardedVideo;
  private bool _shouldResumeApp;
  private bool _shouldPauseApp;

  public RewardBasedVideoAd RV {
    get {
      return _rewardBasedVideo;
    }
  }

  void Start (){
#if UNITY_ANDROID
    string appId = _androidAppID;
    _bannerAdUnitID = _androidBannerAdUnitID;
    _rvAdUnitID = _androidRVAdUnitID;
    _interstitialAdUnitID = _androidInterstitialAdUnitID;
#elif UNITY_IPHONE
    string appId = _iOSAppID;
    _bannerAdUnitID = _iOSBannerAdUnitID;
    _rvAdUnitID = _iOSRVAdUnitID;
    _interstitialAdUnitID = _iOSInterstitialAdUnitID;
#else
    string appId = "unexpected_platform";
#endif

    MobileAds.Initialize(appId);
    _rewardBasedVideo = RewardBasedVideoAd.Instance;
    _rewardBasedVideo.OnAdClosed += OnRewardedVideoAdClosed;
    LoadRewardedVideo();
    if (MonoSingleton<SettingsController>.Instance.Ads) {
      LoadInterstitial();
      LoadBanner();
    }
  }
  
  void LateUpdate (){
    if (_shouldLoadInterstitial) {
      _interstitial.Destroy();
      LoadInterstitial();
      if (OnInterstitialClosed != null) {
        OnInterstitialClosed();
      }
    }
    if (_shouldLoadRewardedVideo) {
      LoadRewardedVideo();
    }
    if (_shouldResumeApp) {
      ResumeApp();
    }
  }

  private void LoadRewardedVideo (){
    AdRequest request = new AdRequest.Builder().Build();
    _rewardBasedVideo.LoadAd(request, _rvAdUnitID);
    _shouldLoadRewardedVideo = false;
  }

  private void LoadInterstitial (){
    _interstitial = new InterstitialAd(_interstitialAdUnitID);
    _interstitial.OnAdClosed += OnInterstitialAdClosed;
    AdRequest request = new AdRequest.Builder().Build();
    _interstitial.LoadAd(request);
    _shouldLoadInterstitial = false;
  }

  private void LoadBanner (){
    _bannerView = new BannerView(_bannerAdUnitID, AdSize.Banner, AdPosition.Bottom);
    _bannerView.OnAdClosed += OnBannerAdClosed;
    AdRequest request = new AdRequest.Builder().Build();
    _bannerView.LoadAd(request);
  }

  private void PauseApp (){
    bool isMusicEnabled = PlayerPrefs.GetInt("Music", 1) == 1;
    if (isMusicEnabled) {
      AudioListener.pause = true;
    }

    Time.timeScale = 0f;
    _shouldPauseApp = false;
  }

  private void ResumeApp (){
    bool isMusicEnabled = PlayerPrefs.GetInt("Music", 1) == 1;
    if (isMusicEnabled) {
      AudioListener.pause = false;
    }

    Time.timeScale = 1f;
    _shouldResumeApp = false;
  }

  private void OnBannerAdClosed (object sender, EventArgs args){
    _shouldResumeApp = true;
  }

  private void OnInterstitialAdClosed (object sender, EventArgs args){
    _shouldResumeApp = true;
    _shouldLoadInterstitial = true;
  }

  public void OnRewardedVideoAdClosed (object sender, EventArgs args){
    _shouldResumeApp = true;
    _shouldLoadRewardedVideo = true;
  }

  public void HideBanner (){
    _bannerView.Hide();
    _bannerView.Destroy();
  }

  public bool ShowInterstitial (){
    if (_interstitial.IsLoaded()) {
      PauseApp();
      _interstitial.Show();
      return true;
    }
    return false;
  }

  public bool ShowRewardedVideo (){
    if (_rewardBasedVideo.IsLoaded()) {
      PauseApp();
      _rewardBasedVideo.Show();
      return true;
    }
    return false;
  }
}
