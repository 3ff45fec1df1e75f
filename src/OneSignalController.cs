/*
 * Starts the OneSignal push SDK when the scene starts, with its automatic permission prompt off,
 * and lets other code ask for push permission and read the SDK's permission and subscription
 * state.
 */
using System.Collections.Generic;
using UnityEngine;

public class OneSignalController : MonoSingleton<OneSignalController>
{
    [SerializeField] private string _appID;

    private void Start()
    {
        OneSignal.UnityBuilder unityBuilder = OneSignal.StartInit(_appID);

        unityBuilder.HandleNotificationOpened(HandleNotificationOpened);

        // With auto prompt off, the permission dialog appears only when PromptForPermission is
        // called.
        unityBuilder.Settings(new Dictionary<string, bool>() { { "kOSSettingsAutoPrompt", false } }).EndInit();

        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
    }

    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
    }

    private void OnPermissionResponse(bool accepted)
    {

    }

    public void PromptForPermission()
    {
        OneSignal.PromptForPushNotificationsWithUserResponse(OnPermissionResponse);
    }

    public bool HasGrantedPermission()
    {
        // Reads the subscription flag rather than the permission status, querying the SDK anew on
        // each call.
        return OneSignal.GetPermissionSubscriptionState().subscriptionStatus.subscribed;
    }

    public bool HasBeenPromptedForPermission()
    {
        return OneSignal.GetPermissionSubscriptionState().permissionStatus.hasPrompted;
    }
}
