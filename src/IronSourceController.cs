using UnityEngine;

public class IronSourceController : MonoSingleton<IronSourceController> {
  [SerializeField] string _iOSAppKey = string.Empty;
  [SerializeField] string _androidAppKey = string.Empty;
  [SerializeField] string _rvPlacementName = string.Empty;
  [SerializeField] string _interstitialPlacementName = string.Empty;

  protected override void Awake (){
    base.Awake();
    string appKey = string.Empty;
#if UNITY_ANDROID
    appKey = _androidAppKey;
#elif UNITY_IPHONE
    appKey = _iOSAppKey;
#endif
  }

  private void OnEnable (){
  }

  private void OnDisable () {
  }

  private void OnApplicationPause(bool isPaused) {
  }

  public bool ShowRewardedAd () {
    return true;
  }

  public bool ShowInterstitial (){
    return true;
  }
}
