/*
 * Starts Facebook SDK initialization on Awake when it is not yet initialized; both callbacks are
 * empty.
 */
using UnityEngine;
using Facebook.Unity;

public class FacebookController : MonoBehaviour
{
    void Awake()
    {
        if (!FB.IsInitialized)
        {
            FBInit();
        }
    }

    void FBInit()
    {
        FB.Init(OnInitComplete, OnHideUnity);
    }

    void OnInitComplete()
    {
    }

    void OnHideUnity(bool appFocus)
    {
    }
}
