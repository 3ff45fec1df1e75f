/*
 * Singleton holding inspector-set app keys for iOS and Android, a placement toggle and reward,
 * interstitial and banner placement names, with a Start and a focus callback.
 */
using System;
using UnityEngine;

public class AppodealController : MonoSingleton<AppodealController>
{

    [SerializeField]bool _usePlacements;
    [SerializeField] string _iOSAppKey = String.Empty;
    [SerializeField] string _androidAppKey = String.Empty;
    [SerializeField] string _rvPlacementName = String.Empty;
    [SerializeField] string _interstitialPlacementName = string.Empty;
    [SerializeField] string _bannerPlacementName = string.Empty;

    // Start is called before the first frame update
    void Start()
    {
        string appKey = _androidAppKey;
    }

    void OnApplicationFocus(bool hasFocus)
    {


        if (hasFocus)
        {
        }
    }
}
