// Stand-in for the OneSignal SDK, a push service that can't be had here. The permission dialog is
// the device's: once asked, hasPrompted stays true, and the answer is "not subscribed".
using System;
using System.Collections.Generic;
using UnityEngine;

public class OneSignal
{
    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification
    }

    public class UnityBuilder
    {
        internal string AppId;

        /// <summary>
        /// This stub drops the handler, so an opened notification never reaches the game; OneSignal
        /// calls it when the user opens a notification.
        /// </summary>
        public UnityBuilder HandleNotificationOpened(Action<OSNotificationOpenedResult> handler)
        {
            return this;
        }

        public UnityBuilder Settings(Dictionary<string, bool> settings)
        {
            return this;
        }

        public void EndInit()
        {
            Debug.Log("OneSignal: initialised " + AppId);
        }
    }

    public static OSInFocusDisplayOption inFocusDisplayType;

    static bool _prompted;

    public static UnityBuilder StartInit(string appId)
    {
        return new UnityBuilder { AppId = appId };
    }

    public static void PromptForPushNotificationsWithUserResponse(Action<bool> onResponse)
    {
        Debug.Log("OneSignal: asked for permission to send notifications");
        _prompted = true;
        onResponse(false);
    }

    public static OSPermissionSubscriptionState GetPermissionSubscriptionState()
    {
        OSPermissionSubscriptionState state = new OSPermissionSubscriptionState();
        state.permissionStatus.hasPrompted = _prompted;
        return state;
    }
}

public class OSNotificationOpenedResult
{
}

public class OSPermissionSubscriptionState
{
    public OSPermissionState permissionStatus = new OSPermissionState();
    public OSSubscriptionState subscriptionStatus = new OSSubscriptionState();
}

public class OSPermissionState
{
    public bool hasPrompted;
}

public class OSSubscriptionState
{
    public bool subscribed;
}
