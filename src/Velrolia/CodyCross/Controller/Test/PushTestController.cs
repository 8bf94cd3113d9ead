/*
 * A debug screen, drawn with Unity's immediate-mode GUI, that calls the notification and
 * review-prompt services and appends one line of text to a UI Text for each action and callback.
 * Start registers the badge, sound and alert notification types once. After that, OnGUI redraws
 * the box, the delay field and the buttons on every GUI event. Each button that does something
 * logs first, then calls the native plugin or NotificationService. The private callbacks only log
 * what they are given, so txt must be assigned before a button is pressed or a callback arrives.
 */
using Velrolia.CodyCross.Service;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;
using NotificationType = VoxelBusters.NativePlugins.NotificationType;
using NotificationService = Velrolia.CodyCross.Service.NotificationService;

namespace Velrolia.CodyCross.Controller.Test
{
    public class PushTestController : SceneController
    {
        /// <summary>
        /// Holds the raw text of the delay field, so it can contain anything the user types;
        /// nothing here parses it.
        /// </summary>
        private string localNotificationSeconds = "20";
        public Text txt;

        // Use this for initialization
        private void Start()
        {
            // Register device to receive notification
            NPBinding.NotificationService.RegisterNotificationTypes(
                NotificationType.Badge | NotificationType.Sound | NotificationType.Alert);
        }

        private void OnGUI()
        {
            GUI.Box(new Rect(10f, 10f, 500f, 300f), "Push Menu Test");

            GUI.Label(new Rect(20f, 50f, 160f, 40f), "Local Notif. delay: ");
            // TextField returns the edited text on each GUI pass, and assigning it back is what
            // keeps the typed value from one frame to the next.
            localNotificationSeconds = GUI.TextField(new Rect(220f, 50f, 160f, 40f), localNotificationSeconds);


            // Pressing this only writes the current delay text to the log.
            if (GUI.Button(new Rect(20f, 100f, 360f, 40f), "Make Local Notification"))
                log("Creating local notification with delay: " + localNotificationSeconds);


            //Cancel notifications 
            if (GUI.Button(new Rect(20f, 150f, 360f, 40f), "Cancel all Local Notifications"))
            {
                log("Canceling all local notifications");
                // Cancels every scheduled local notification through the plugin, not just those
                // created from this screen.
                NPBinding.NotificationService.CancelAllLocalNotification();
            }

            if (GUI.Button(new Rect(20f, 200f, 360f, 40f), "Load local notifications from server"))
            {
                log("Load local notifications from server");
                NotificationService.UpdateLocalNotifications();
            }

            if (GUI.Button(new Rect(20f, 240f, 360f, 40f), "Create DB"))
            {
            }


            if (GUI.Button(new Rect(20f, 300f, 360f, 40f), "RateMyApp popup"))
            {
                log("RateMyApp");
                NPBinding.Utility.RateMyApp.AskForReviewNow();
            }
        }

        /// <summary>
        /// Adds each message on a new line, so the text keeps growing and is never cleared here; if
        /// txt is not assigned, this throws.
        /// </summary>
        private void log(string msg)
        {
            txt.text += "\n" + msg;
        }

        // -------------------------------------------
        // Callbacks
        // -------------------------------------------
        private void OnFinishedRemoteNotificationRegistration(string _deviceToken, string _error)
        {
            log("OnFinishedRemoteNotificationRegistration. DeviceToken: " + _deviceToken + " Error: " + _error);
        }

        private void OnLaunchedWithLocalNotification(CrossPlatformNotification _notification)
        {
            log("OnLaunchedWithLocalNotification. _notification: " + _notification);
        }

        private void OnLaunchedWithRemoteNotification(CrossPlatformNotification _notification)
        {
            log("OnLaunchedWithRemoteNotification. _notification: " + _notification);
        }

        private void OnReceivingLocalNotification(CrossPlatformNotification _notification)
        {
            log("OnReceivingLocalNotification. _notification: " + _notification);
        }

        private void OnReceivingRemoteNotification(CrossPlatformNotification _notification)
        {
            log("OnReceivingRemoteNotification. _notification: " + _notification);
        }


        /// <summary>
        /// This scene does nothing with the init result it is given.
        /// </summary>
        public override void MasterInitResult(GameManager.SceneData data, GameManager.SceneData result)
        {
        }
    }
}
