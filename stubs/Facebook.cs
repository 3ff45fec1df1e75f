// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service that can't be had here: Init
// marks it initialised and calls back.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Action onInitComplete, Action<bool> onHideUnity)
        {
            IsInitialized = true;
            Debug.Log("Facebook: initialised");
            onInitComplete();
        }
    }
}
