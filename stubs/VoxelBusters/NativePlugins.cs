// Stand-in for VoxelBusters Native Plugins (VoxelBusters.NativePlugins): local notifications are kept in a
// list (NotificationService.Scheduled, for tests; each scheduling and cancelling logs a line), the review
// prompt only logs, and WebView keeps its frame and visibility, loads nothing and reports the load finished
// on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }
    public enum eNotificationRepeatInterval { NONE }

    public class CrossPlatformNotification
    {
        internal string id;
        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public IDictionary UserInfo { get; set; }
        public string SoundName { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }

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
    }

    public class NotificationService
    {
        static readonly List<CrossPlatformNotification> scheduled = new List<CrossPlatformNotification>();
        static int next;
        NotificationType enabled;

        /// <summary>
        /// Each Engine reset clears the scheduled list and the enabled types, so no scheduled
        /// notification or registration carries over from a previous run.
        /// </summary>
        static NotificationService() => Engine.OnReset += () => { scheduled.Clear(); NPBinding.NotificationService.enabled = NotificationType.None; };

        // The local notifications scheduled and not cancelled, in scheduling order.
        public static IReadOnlyList<CrossPlatformNotification> Scheduled => scheduled;

        /// <summary>
        /// Neither launch event is ever raised here, unlike the plugin, which raises them when the
        /// app is opened from a notification.
        /// </summary>
        public static event Action<CrossPlatformNotification> DidLaunchWithLocalNotificationEvent;
        public static event Action<CrossPlatformNotification> DidLaunchWithRemoteNotificationEvent;

        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            notification.id = "local-" + ++next;
            scheduled.Add(notification);
            Debug.Log($"[Notification] scheduled {notification.id} at {notification.FireDate:yyyy-MM-dd HH:mm}: {notification.AndroidProperties?.ContentTitle} | {notification.AlertBody}");
            return notification.id;
        }
        public void CancelLocalNotification(string notificationID) => scheduled.RemoveAll(n => n.id == notificationID);
        public void CancelAllLocalNotification()
        {
            Debug.Log($"[Notification] cancelled all ({scheduled.Count})");
            scheduled.Clear();
        }

        // As on Android, registering (with any types) leaves alerts, badges and sounds enabled.
        public void RegisterNotificationTypes(NotificationType types) => enabled = NotificationType.Alert | NotificationType.Badge | NotificationType.Sound;
        public NotificationType EnabledNotificationTypes() => enabled;
    }

    public class RateMyApp
    {
        public void AskForReviewNow() => Debug.Log("[RateMyApp] review requested");
    }

    public class Utility
    {
        public RateMyApp RateMyApp { get; } = new RateMyApp();
    }

    public static class NPBinding
    {
        public static NotificationService NotificationService { get; } = new NotificationService();
        public static Utility Utility { get; } = new Utility();
    }

    public class WebView : MonoBehaviour
    {
        public static event Action<WebView> DidFinishLoadEvent;
        public Rect Frame { get; set; }
        public bool ScalesPageToFit { get; set; }
        public bool ShowSpinnerOnLoad { get; set; }
        public bool AutoShowOnLoadFinish { get; set; }
        public bool IsVisible { get; private set; }

        public void Show() => IsVisible = true;
        public void Hide() => IsVisible = false;
        /// <summary>
        /// Destroy only hides the view; the component and its frame stay, unlike the plugin, where
        /// the native web view is destroyed.
        /// </summary>
        public void Destroy() => IsVisible = false;

        public void LoadRequest(string url) => Engine.Post(() =>
        {
            if (AutoShowOnLoadFinish) Show();
            DidFinishLoadEvent?.Invoke(this);
        });
    }
}
