/*
 * Connects the game to the native notification plugin and to Firebase Messaging. Init attaches
 * launch handlers, which set OpenedFromNotification and report the open to analytics, and once
 * Firebase is ready it attaches the token and message handlers. UpdateLocalNotifications stores
 * notification definitions fetched from the server, and ScheduleAll later reads them back and
 * schedules them through CreateNotification. Register and IsRegistered request and check the
 * notification types the platform allows.
 */
using Velrolia.CodyCross.DataMapper;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.CodyCross.Domain;
using System;
using System.Linq;
using System.Collections.Generic;
using Velrolia.CodyCross.Controller;
using VoxelBusters.NativePlugins;
using Firebase.Messaging;

namespace Velrolia.CodyCross.Service
{
	public class NotificationService : BaseService
	{
		static string CONTROLLER = "LocalNotification";
		static string ACTION_LIST = CONTROLLER + "/List";
		
		/// <summary>
		/// Shared static flag: Init resets it and either launch handler sets it true.
		/// </summary>
		public static bool OpenedFromNotification = false;
		
		public NotificationService()
		{

		}
		
		public static void Init()
		{
			OpenedFromNotification = false;
			VoxelBusters.NativePlugins.NotificationService.DidLaunchWithLocalNotificationEvent += OnOpenWithLocalNotification;
			VoxelBusters.NativePlugins.NotificationService.DidLaunchWithRemoteNotificationEvent += OnOpenWithRemoteNotification;
			// ContinueWith runs whether or not the dependency task succeeded. The Firebase
			// handlers are attached on the main thread through ThreadManager.
			Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith(a => {
				ThreadManager.RunOnMainThread("NotificationService.Init", () =>
				{
					FirebaseMessaging.TokenReceived += OnTokenReceived;
					FirebaseMessaging.MessageReceived += OnMessageReceived;
				});
			});
		}
		
		/// <summary>
		/// Passes each new push token on to PlayerService.
		/// </summary>
		public static void OnTokenReceived(System.Object sender, TokenReceivedEventArgs token) {
			PlayerService.UpdateFirebasePushId(token.Token);
		}
		
		public static void OnMessageReceived(System.Object sender, MessageReceivedEventArgs e) {
			
			// Returns at the first null among the event, message, notification, title, body, sound
			// and icon.
			if(e == null) {
				return;
			}
			
			if(e.Message == null) {
				return;
			}
			
			if(e.Message.Notification == null) {
				return;
			}

			if(e.Message.Notification.Title == null) {
				return;
			}

			if(e.Message.Notification.Body == null) {
				return;
			}

			if(e.Message.Notification.Sound == null) {
				return;
			}
			
			if(e.Message.Notification.Icon == null) {
				return;
			}
			
		}

        private static void OnOpenWithLocalNotification(CrossPlatformNotification _notification)
		{
            OpenedFromNotification = true;
			// Reads the "notificationId" entry that CreateNotification puts into UserInfo.
			string id = _notification.UserInfo["notificationId"].ToString();
			AnalyticsService.GeneralPush(id);
        }
        
        public static void OnOpenWithRemoteNotification(CrossPlatformNotification _notification)
		{
            OpenedFromNotification = true;
			// Remote opens are all reported with the same fixed id.
			string id = "remote";
			AnalyticsService.GeneralPush(id);
        }
        
        public static void UpdateLocalNotifications()
		{
			// On success, all stored LocalNotification records are replaced in one transaction. A
			// failed or null response leaves the existing records as they were, and no callback is
			// offered.
			Post(ACTION_LIST, null, response => {
				
				if(response != null && response.Ok)
				{
					
					List<LocalNotification> notifications = ParseRecords(response).Select(x => new LocalNotification(x)).ToList();
					
					using(Session session = new Session())
					{
						using(var transaction = session.BeginTransaction())
						{
							session.DeleteAll<LocalNotification>();
							session.SaveAll<LocalNotification>(notifications);
							transaction.Commit();
						}
					}
					
				}
				
			}, 16);
			
		}
		
		private static void Schedule(CrossPlatformNotification _notification)
		{
			NPBinding.NotificationService.ScheduleLocalNotification(_notification);
		}
		
		public static void ScheduleAll()
		{
			// Mundo is the player's saved world for the current language. If it exceeds
			// GetNumberOfWorlds, nothing is scheduled; for example, in English (28 worlds) a Mundo
			// of 29 returns here.
			int nextPuzzlePack = PlayerService.CarregarProgressoLocal(LanguageService.GetLanguage().Id).Mundo;

			if (nextPuzzlePack > LanguageService.GetNumberOfWorlds()) {
				return;
			}

            List<LocalNotification> local;

            using (Session session = new Session()){
    			LocalNotificationRepository repository = new LocalNotificationRepository(session);
    			local = repository.FindAll();
            }

			foreach(LocalNotification notification in local) {
				// Each stored record is scheduled with an empty sound name, so SoundName stays
				// unset, and with the same large icon.
				Schedule(CreateNotification(notification.Title, notification.Body, notification.Action, notification.Seconds, string.Empty, "NotificationIcon.png"));
			}
		}
		
		private static void Unschedule(string notificationId)
		{
			NPBinding.NotificationService.CancelLocalNotification(notificationId);
		}
		
		public static void UnscheduleAll()
		{
			NPBinding.NotificationService.CancelAllLocalNotification();
		}
		
		/// <summary>
		/// The notification fires timeout seconds after the current local time and does not repeat.
		/// Its id is "cody_time_bomb_" plus the timeout, so 3600 gives "cody_time_bomb_3600", and
		/// records with equal Seconds share an id. Sound and large icon are set only when they are
		/// non-null and non-empty.
		/// </summary>
		private static CrossPlatformNotification CreateNotification(string title, string body, string action, long timeout, string soundName = "", string largeIcon = "")
		{
			CrossPlatformNotification.iOSSpecificProperties iOSProperties = new CrossPlatformNotification.iOSSpecificProperties()
			{
				HasAction = true,
				AlertAction = action
			};
			
			CrossPlatformNotification.AndroidSpecificProperties androidProperties = new CrossPlatformNotification.AndroidSpecificProperties()
			{
				ContentTitle = title,
				TickerText = body
			};
			
			if(largeIcon != null && !largeIcon.Equals(string.Empty)) {
				androidProperties.LargeIcon = largeIcon;
			}
			
			System.Collections.IDictionary customData = new System.Collections.Generic.Dictionary<string, string>();
			
			customData["notificationId"] = "cody_time_bomb_" + timeout;
			
			CrossPlatformNotification notification = new CrossPlatformNotification()
			{
				AlertBody = body,
				FireDate = System.DateTime.Now.AddSeconds(timeout),
				RepeatInterval = eNotificationRepeatInterval.NONE,
				UserInfo = customData
			};

			if (soundName != null && !soundName.Equals(string.Empty)) {
				notification.SoundName = soundName;
			}
			
			notification.iOSProperties = iOSProperties;
			notification.AndroidProperties = androidProperties;
			
			return notification;
		}
		
		/// <summary>
		/// Counts as registered when the platform reports any enabled notification type.
		/// </summary>
		public static bool IsRegistered()
		{
			NotificationType result = NPBinding.NotificationService.EnabledNotificationTypes();
			if(result == NotificationType.None) {
				return false;
			}
			return true;
		}
		
		public static void Register()
		{
			// Asks for alert, badge and sound permissions together.
			NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
		}
	}
}
