// Stand-in for VoxelBusters Native Plugins (NPBinding: notifications, UI dialogs, utility): local
// notifications are kept in memory, the permission given for them in a file (as the device keeps it);
// an alert dialog answers at once with the button NPBindingUI.answerButtonIndex picks (the first by
// default); a store link goes to Application.OpenURL.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Named in usings only: the markers make the assembly export these namespaces.
namespace VoxelBusters.DebugPRO { internal static class NamespaceMarker { } }
namespace VoxelBusters.NativePlugins.UI { internal static class NamespaceMarker { } }

namespace VoxelBusters.Utility
{
    public class EnumMaskFieldAttribute : PropertyAttribute
    {
        public Type TargetType { get; }
        public EnumMaskFieldAttribute(Type targetType) { TargetType = targetType; }
    }
}

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4, All = Badge | Sound | Alert }

    public enum eNotificationRepeatInterval { NONE, MINUTE, HOUR, DAY, WEEK, MONTH, YEAR }

    public delegate void AlertDialogCompletion(string _buttonPressed);

    public class CrossPlatformNotification
    {
        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }
            public string AlertAction { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
            public string LargeIcon { get; set; }
        }

        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public string SoundName { get; set; }
        public IDictionary UserInfo { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }
    }

    /// <summary>The plugin's object: made on first use, kept across scenes, holding the services.</summary>
    public class NPBinding : MonoBehaviour
    {
        static NPBinding instance;

        static NPBinding Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("NPBinding");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<NPBinding>();
                    go.AddComponent<NotificationService>();
                    go.AddComponent<NPBindingUI>();
                    go.AddComponent<NPBindingUtility>();
                }
                return instance;
            }
        }

        public static NotificationService NotificationService => Instance.GetComponent<NotificationService>();
        public static NPBindingUI UI => Instance.GetComponent<NPBindingUI>();
        public static NPBindingUtility Utility => Instance.GetComponent<NPBindingUtility>();
    }

    public class NotificationService : MonoBehaviour
    {
        public delegate void ReceivedNotificationResponse(CrossPlatformNotification _notification);
        public delegate void RegisterForRemoteNotificationCompletion(string _deviceToken, string _error);

        public static event RegisterForRemoteNotificationCompletion DidFinishRegisterForRemoteNotificationEvent;
        public static event ReceivedNotificationResponse DidLaunchWithLocalNotificationEvent;
        public static event ReceivedNotificationResponse DidLaunchWithRemoteNotificationEvent;
        public static event ReceivedNotificationResponse DidReceiveLocalNotificationEvent;
        public static event ReceivedNotificationResponse DidReceiveRemoteNotificationEvent;

        /// <summary>The permission once given, kept across launches in the persistent data folder.</summary>
        static string PermissionFile => Path.Combine(Application.persistentDataPath, "notification-types.txt");

        /// <summary>Scheduled local notifications by id.</summary>
        public readonly Dictionary<string, CrossPlatformNotification> ScheduledNotifications = new Dictionary<string, CrossPlatformNotification>();

        public bool RegisteredForRemoteNotifications { get; private set; }

        public void RegisterNotificationTypes(NotificationType _notificationTypes) { File.WriteAllText(PermissionFile, _notificationTypes.ToString()); }

        public NotificationType EnabledNotificationTypes()
        {
            return File.Exists(PermissionFile) ? Enum.Parse<NotificationType>(File.ReadAllText(PermissionFile)) : NotificationType.None;
        }

        /// <summary>No push server here: registration fails with an error at once.</summary>
        public void RegisterForRemoteNotifications()
        {
            RegisteredForRemoteNotifications = false;
            DidFinishRegisterForRemoteNotificationEvent?.Invoke(null, "Remote notifications are not available");
        }

        public void UnregisterForRemoteNotifications() { RegisteredForRemoteNotifications = false; }

        public string ScheduleLocalNotification(CrossPlatformNotification _notification)
        {
            string id = "local-" + Guid.NewGuid().ToString("N");   // unique across launches, as the device's ids
            ScheduledNotifications[id] = _notification;
            Debug.Log("Notification " + id + " scheduled for " + _notification.FireDate + ": " + _notification.AlertBody);
            return id;
        }

        public void CancelLocalNotification(string _notificationID)
        {
            if (_notificationID != null) ScheduledNotifications.Remove(_notificationID);
        }

        public void CancelAllLocalNotification() { ScheduledNotifications.Clear(); }

        /// <summary>Clears the notification bar: nothing is shown here, so nothing to do.</summary>
        public void ClearNotifications() { }
    }

    public class NPBindingUI : MonoBehaviour
    {
        /// <summary>Which button every dialog answers with (host or test setting; back to 0 on
        /// Engine.Reset); clamped to the list.</summary>
        public static int answerButtonIndex = 0;

        static NPBindingUI() { Engine.ResetEvent += () => answerButtonIndex = 0; }

        public void ShowAlertDialogWithMultipleButtons(string _title, string _message, string[] _buttonsList, AlertDialogCompletion _onCompletion)
        {
            string button = _buttonsList == null || _buttonsList.Length == 0 ? null
                : _buttonsList[Mathf.Clamp(answerButtonIndex, 0, _buttonsList.Length - 1)];
            Debug.Log("Dialog: " + _title + " - " + _message + " -> " + button);
            _onCompletion?.Invoke(button);
        }
    }

    public class NPBindingUtility : MonoBehaviour
    {
        /// <summary>Opens the store page as the Android build does (the engine records the URL).</summary>
        public void OpenStoreLink(string _applicationID)
        {
            UnityEngine.Application.OpenURL("market://details?id=" + _applicationID);
        }
    }

    public class ApplicationSettings
    {
        public string StoreIdentifier { get; set; } = "";
    }

    public static class NPSettings
    {
        public static ApplicationSettings Application { get; } = new ApplicationSettings();
    }
}
