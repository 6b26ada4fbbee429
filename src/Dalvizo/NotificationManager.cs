using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;
using VoxelBusters.DebugPRO;
using VoxelBusters.Utility;
using VoxelBusters.NativePlugins.UI;

namespace Dalvizo
{

    public class NotificationManager : MonoBehaviour
    {

        //Singleton instance
        private static NotificationManager instance;

        /// <summary>
        /// Low-life reminders are scheduled only at or below this many lives; the delay formula in
        /// LivesChanged assumes it stays at or below 5.
        /// </summary>
        public static int LOW_LIFE_ALERT_THRESHOLD = 2;

        [EnumMaskField( typeof(NotificationType) )]
        [SerializeField]
        private NotificationType m_notificationType	= NotificationType.All;

        /// <summary>
        /// IDs here are cancelled and replaced at each launch; IDs in the exempt list are kept
        /// across launches.
        /// </summary>
        private List <string>   m_scheduledNotificationIDList  = new List<string>();
        private List <string>   m_scheduledNotificationIDExemptList  = new List<string>();

        private static AlertDialogCompletion        aed;

        private string  m_Title           = "Having fun?";
        private string  m_Message         = "If you truly enjoy Gods & Mazes, it would be GREATLY appreciated *wink* if you take a moment to give it a great rating. It won't take more than a minute! Thanks for your support!";
        private string[]  m_buttonList    = new string[]{"SURE! I like this game!", "No, Thanks"};




/*
 * Properties
 */

        //Instance of the notification manager
        public static NotificationManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // Prefers the component referenced by GameState and only adds a new one to its
                    // object when none exists.
                    instance =  GameState.Instance.notificationManager;
                    
                    if (instance == null)
                    {
                        //Add it to the object that the game state is on in case there isn't one in the scene
                        instance = GameState.Instance.gameObject.AddComponent<NotificationManager>();
                    }
                }
                
                return instance;
            }
            set
            {
                instance = value;
            }
        }


        /// <summary>
        /// Are the notifications currently enabled.
        /// </summary>
        public static bool NotificationsEnabled
        {
            get
            {
                // Both the stored user choice and the platform alert permission must be on; either
                // one alone counts as disabled.
                return PlayerPrefsX.GetBool("NOTIFICATIONS_ENABLED", false) && (GetRegisteredNotificationTypes() & NotificationType.Alert) != 0;
            }
        }

        public static bool NotificationsActivated
        {
            get
            {
                // Reflects only the platform permission, ignoring the user's in-game choice.
                return ((GetRegisteredNotificationTypes() & NotificationType.Alert) != 0);
            }
        }

        /// <summary>
        /// Is the notification for the first day done scheduled
        /// </summary>
        public static bool FirstDayNotificationScheduled
        {
            get
            {
                return PlayerPrefsX.GetBool("FIRST_DAY_NOTIFICATION_SCHEDULED", false);
            }
            set
            {
                PlayerPrefsX.SetBool("FIRST_DAY_NOTIFICATION_SCHEDULED", value);
                PlayerPrefs.Save();
            }
        }

            /// <summary>
        /// What is the first day notification id
        /// </summary>
        public static string FirstDayNotificationID
        {
            get
            {
                return PlayerPrefs.GetString("FIRST_DAY_NOTIFICATION_ID", string.Empty);
            }
            set
            {
                PlayerPrefs.SetString("FIRST_DAY_NOTIFICATION_ID", value);
                PlayerPrefs.Save();
            }
        }

            /// <summary>
        /// What is the first day notification day
        /// </summary>
        public static int FirstDayNotificationDay
        {
            get
            {
                return PlayerPrefs.GetInt("FIRST_DAY_NOTIFICATION_DAY", -1);
            }
            set
            {
                PlayerPrefs.SetInt("FIRST_DAY_NOTIFICATION_DAY", value);
                PlayerPrefs.Save();
            }
        }

        public static string LowLifeNotificationID
        {
            get
            {
                return PlayerPrefs.GetString("LOW_LIFE_NOTIFICATION_ID", string.Empty);
            }
            set
            {
                PlayerPrefs.SetString("LOW_LIFE_NOTIFICATION_ID", value);
                PlayerPrefs.Save();
            }
        }

        public static int CurrentLives
        {
            get
            {
                return PlayerPrefs.GetInt("LIFE_COUNT", 0);
            }
        }

/*
 * Member methods
 */
        /// <summary>
        /// This function is called when the object becomes enabled and active.
        /// </summary>
        void OnEnable ()
        {
            // Reloads IDs saved in earlier sessions so cancels can find reminders scheduled before
            // this launch.
            LoadIds();

            NotificationService.DidFinishRegisterForRemoteNotificationEvent     += DidFinishRegisterForRemoteNotificationEvent;
            NotificationService.DidLaunchWithLocalNotificationEvent             += DidLaunchWithLocalNotificationEvent;
            NotificationService.DidLaunchWithRemoteNotificationEvent            += DidLaunchWithRemoteNotificationEvent;
            NotificationService.DidReceiveLocalNotificationEvent                += DidReceiveLocalNotificationEvent;
            NotificationService.DidReceiveRemoteNotificationEvent               += DidReceiveRemoteNotificationEvent;

        }
        
        /// <summary>
        /// This function is called when the behaviour becomes disabled.
        /// </summary>
        void OnDisable ()
        {
            // Saved here as well so the ID lists persist when the component is disabled or
            // destroyed.
            SaveIds();

            NotificationService.DidFinishRegisterForRemoteNotificationEvent     -= DidFinishRegisterForRemoteNotificationEvent;
            NotificationService.DidLaunchWithLocalNotificationEvent             -= DidLaunchWithLocalNotificationEvent;
            NotificationService.DidLaunchWithRemoteNotificationEvent            -= DidLaunchWithRemoteNotificationEvent;
            NotificationService.DidReceiveLocalNotificationEvent                -= DidReceiveLocalNotificationEvent;
            NotificationService.DidReceiveRemoteNotificationEvent               -= DidReceiveRemoteNotificationEvent;
        }


        //Add A New NotificationID
        private void AddId(string id)
        {
            m_scheduledNotificationIDList.Add(id);
            SaveIds();
        }

        //Add A New exempt NotificationID
        private void AddExemptId(string id)
        {
            m_scheduledNotificationIDExemptList.Add(id);
            SaveIds();
        }

        //Remove an ID
        private void RemoveId(string id)
        {
            m_scheduledNotificationIDList.Remove(id);
            m_scheduledNotificationIDExemptList.Remove(id);
            SaveIds();
        }

        private void LoadIds()
        {
            m_scheduledNotificationIDList = new List<string>(); //start with a clean list
            m_scheduledNotificationIDExemptList = new List<string>(); //start with a clean list

            // Each list is read from numbered keys starting at index 0.
            int i = 0;
            // The list ends at the first missing or empty slot, so IDs must be stored contiguously
            // from index 0; an empty ID saved mid-list hides every ID after it.
            while(!string.IsNullOrEmpty(PlayerPrefs.GetString("NOTIFICATION_ID_"+i, string.Empty)))
            {
                m_scheduledNotificationIDList.Add(PlayerPrefs.GetString("NOTIFICATION_ID_"+i, string.Empty));
                i++;
            }

            i = 0;
            while(!string.IsNullOrEmpty(PlayerPrefs.GetString("EXEMPT_NOTIFICATION_ID_"+i, string.Empty)))
            {
                m_scheduledNotificationIDExemptList.Add(PlayerPrefs.GetString("EXEMPT_NOTIFICATION_ID_"+i, string.Empty));
                i++;
            }
        }

        private void SaveIds()
        {
            // Blank every old slot first so a list that shrank, for example from 5 IDs to 3,
            // leaves no stale IDs at indexes 3 and 4 for the next load to pick up.
            int i = 0;
            while(!string.IsNullOrEmpty(PlayerPrefs.GetString("NOTIFICATION_ID_"+i, string.Empty)))
            {
                PlayerPrefs.SetString("NOTIFICATION_ID_"+i, string.Empty);
                i++;
            }
            for(int j = 0; j < m_scheduledNotificationIDList.Count; j++)
            {
                PlayerPrefs.SetString("NOTIFICATION_ID_"+j, m_scheduledNotificationIDList[j]);
            }

            i = 0;
            while(!string.IsNullOrEmpty(PlayerPrefs.GetString("EXEMPT_NOTIFICATION_ID_"+i, string.Empty)))
            {
                PlayerPrefs.SetString("EXEMPT_NOTIFICATION_ID_"+i, string.Empty);
                i++;
            }
            for(int j = 0; j < m_scheduledNotificationIDExemptList.Count; j++)
            {
                PlayerPrefs.SetString("EXEMPT_NOTIFICATION_ID_"+j, m_scheduledNotificationIDExemptList[j]);
            }

            PlayerPrefs.Save();
        }

        public static void GameLaunched()
        {
            Instance.LoadIds();
            // Exempt reminders such as the next-day and low-life ones survive a relaunch; only the
            // weekly reminders are cleared and scheduled again below, so relaunching never stacks
            // more than one weekly reminder.
            CancelAllNonExemptNotifications();

            if (NotificationsEnabled)
            {
                RegisterNotifications();
                // Today at midnight plus 7 days and 20 hours gives 8pm a week from today
                // regardless of the current time, e.g. launched Monday 10:00 it fires the
                // following Monday at 20:00.
                System.DateTime availability = System.DateTime.Today.AddDays(7).AddHours(20); //7 days at 8pm
                // The span always exceeds six days here, so the cast to int cannot overflow or
                // turn negative.
                int inSeconds = (int)(availability - System.DateTime.Now).TotalSeconds;
                ScheduleLocalNotification(inSeconds, eNotificationRepeatInterval.WEEK, false);
            }

            //confirm first day notice has expired
            if (FirstDayNotificationScheduled && !string.IsNullOrEmpty( FirstDayNotificationID ) && FirstDayNotificationDay >= 0)
            {
                // Only the day of the month is compared, so a launch on the same day number in a
                // later month also cancels the next-day reminder.
                if (System.DateTime.Now.Day == FirstDayNotificationDay)
                {
                    DeactivateFirstDay();
                }
            }
            // Runs even when notifications are off so any pending low-life alert is cancelled
            // rather than left stale.
            LivesChanged();
        }

        public static void ActivateFirstDay()
        {
            // Registration must happen before the check below, because NotificationsActivated
            // reads the types the platform reports as enabled.
            RegisterNotifications();
            if (NotificationsActivated)
            {
                // The user preference is turned on only when the platform actually allows alerts,
                // so a denied permission leaves it false.
                PlayerPrefsX.SetBool("NOTIFICATIONS_ENABLED", true);

                //schedule notification 7 days out
                System.DateTime availability = System.DateTime.Today.AddDays(7).AddHours(20); //7 days at 8pm
                int inSeconds = (int)(availability - System.DateTime.Now).TotalSeconds;
                ScheduleLocalNotification(inSeconds, eNotificationRepeatInterval.WEEK, false);


                // Fires at 8pm tomorrow; launched at 23:30 that is 20.5 hours away.
                availability = System.DateTime.Today.AddDays(1).AddHours(20); //tomorrow at 8pm
                inSeconds = (int)(availability - System.DateTime.Now).TotalSeconds;
                // Marked exempt so the relaunch cleanup in GameLaunched does not cancel it.
                string firstDayNotificationID = ScheduleLocalNotification(inSeconds, eNotificationRepeatInterval.NONE, true, "You are their only hope, help Dalvizo and Chloe escape! They need you, PLAY NOW!");
                // Only the day of the month is kept; GameLaunched compares it against the current
                // date's day.
                int firstDayNotificationDay = availability.Day;

                FirstDayNotificationID = firstDayNotificationID;
                FirstDayNotificationDay = firstDayNotificationDay;
                // Set last, after the ID and day are saved, so the flag never claims a reminder
                // whose details were not stored.
                FirstDayNotificationScheduled = true;

                AnalyticsManager.OnToggleNotifications(true);
            }

            LivesChanged();

        }

        public static void DeactivateFirstDay()
        {
            FirstDayNotificationScheduled = false;
            if (!string.IsNullOrEmpty(FirstDayNotificationID))
            {
                // Only IDs still held in the scheduled lists are cancelled; CancelNotification
                // ignores any other ID.
                CancelNotification(FirstDayNotificationID);
            }
        }

        //Lives have changed, we need to reschedule the low life notification
        public static void LivesChanged()
        {

            //Cancel any low life notifaction
            if (!string.IsNullOrEmpty(LowLifeNotificationID))
            {
                CancelNotification(LowLifeNotificationID);
                // The stored ID is cleared even if the cancel found nothing to remove, so a stale
                // ID is never retried.
                LowLifeNotificationID = string.Empty;
            }

            //Reschedule
            if (CurrentLives <= LOW_LIFE_ALERT_THRESHOLD && NotificationsEnabled)
            {
                // One life comes back every HEART_COOLDOWN_MINS (30) minutes, so this gives 90
                // minutes at 2 lives, 120 at 1 and 150 at 0; the result grows as lives drop and is
                // never zero or negative while lives stay at or below 5.
                int timeToNotify = (int) ( (InventoryController.MAX_LIVES - CurrentLives) * InventoryController.HEART_COOLDOWN_MINS * 60f ); 
                LowLifeNotificationID = ScheduleLocalNotification(timeToNotify, eNotificationRepeatInterval.NONE, true, "All your lives have fully regenerated! Hades has nothing on you! PLAY NOW!");
            }
        }

        //Toggle notification events
        public static void TurnOffNotifications()
        {
            PlayerPrefsX.SetBool("NOTIFICATIONS_ENABLED", false);
            // Cancels exempt and non-exempt reminders alike, unlike the cleanup done at launch.
            CancelAllNotifications();
            AnalyticsManager.OnToggleNotifications(false);
        }

        //Toggle notification events
        public static void TurnOnNotifications()
        {
            // The preference is set before GameLaunched so its NotificationsEnabled check sees it
            // and schedules the weekly reminder.
            PlayerPrefsX.SetBool("NOTIFICATIONS_ENABLED", true);
            RegisterNotifications();
            GameLaunched();
            AnalyticsManager.OnToggleNotifications(true);
        }

        //Get notification Usr Enabled Preference
        public static bool GetUserNotificationEnabledPreference ()
        {
            return PlayerPrefsX.GetBool("NOTIFICATIONS_ENABLED", false);
        }

        //Get notification Enabled
        public static bool GetNotificationEnabled ()
        {
            return NotificationsEnabled;
        }

        //Register or check current status for notification types
        public static void RegisterNotifications()
        {
            Instance.RegisterNotificationTypes(Instance.m_notificationType);
        }

        public static NotificationType GetRegisteredNotificationTypes()
        {
            return Instance.EnabledNotificationTypes();
        }

        public static void RegisterRemoteNotifications()
        {
            Instance.RegisterForRemoteNotifications();
        }

        public static void UnregisterRemoteNotifications()
        {
            Instance.UnregisterForRemoteNotifications();
        }

        // Schedules a new local notification with passed user info
        public static string ScheduleLocalNotification(int seconds, eNotificationRepeatInterval repeatInterval, bool isExempt = false, string notificationText = "Dalvizo and Chloe need your help to escape Hades! PLAY NOW!", string androidContentTitle = "Gods ＆ Mazes", string androidIconName = "NotificationIcon.png", string iOSSlideToX = "play", string notificationType = "reminder") 
        {
            string notificationID = Instance.ScheduleLocalNotification(Instance.CreateNotification(seconds, repeatInterval, notificationText, androidContentTitle, androidIconName, iOSSlideToX, notificationType));
            // Non-exempt IDs are the ones cleared on every launch; exempt IDs are removed only by
            // a direct cancel or by cancelling everything.
            if (!isExempt)
            {
                Instance.AddId(notificationID);
            }
            else
            {
                Instance.AddExemptId(notificationID);
            }
            return notificationID;
        }

        // Cancel Local Notificaitons
        public static bool CancelNotification(string id)
        {
            // An ID is cancelled only if this manager recorded it; unknown IDs are left alone and
            // reported as false.
            if ((Instance.m_scheduledNotificationIDList.Count > 0 && Instance.m_scheduledNotificationIDList.Contains(id)) 
                || (Instance.m_scheduledNotificationIDExemptList.Count > 0 && Instance.m_scheduledNotificationIDExemptList.Contains(id)) )
            {
                Debug.Log("Cancelling notification with ID="+id);
                Instance.CancelLocalNotification(id);
                // RemoveId drops the ID from both lists and saves at once, so the stored copy
                // always matches memory after a cancel.
                Instance.RemoveId(id);
                return true;
            }
            Debug.LogWarning("There are no scheduled notifications to cancel.");
            return false;
        }

        public static void CancelAllNonExemptNotifications()
        {
            // Walking backwards keeps the remaining indexes valid while CancelNotification removes
            // each ID from this same list.
            for (int i = Instance.m_scheduledNotificationIDList.Count-1; i >= 0 ; i--) //must go in reverse order to ensure CancelNotification works since it removes items from m_scheduledNotificationIDList
            {
                CancelNotification(Instance.m_scheduledNotificationIDList[i]);
            }
            // After the reverse loop only IDs that CancelNotification declined to remove could
            // remain; this drops them.
            Instance.m_scheduledNotificationIDList.Clear();  // not necessary, as it was gradually cleared out above.
            Instance.SaveIds();
            Debug.Log("Scheduled NON-EXEMPT notifications are invalidated");
        }

        // Cancel all the Local Notifications that were previously scheduled
        public static void CancelAllNotifications()
        {
            // The stored lists are emptied before the platform cancel, so saved IDs never outlive
            // this call.
            Instance.m_scheduledNotificationIDList.Clear();
            Instance.m_scheduledNotificationIDExemptList.Clear();
            Instance.SaveIds();

            Instance.CancelAllLocalNotifications();
            Debug.Log("Scheduled notifications are invalidated");
        }
        
        //Clear all notification from the notification bar
        public static void ClearAllNotifications()
        {
            Instance.ClearNotifications();
            
            Debug.Log("Cleared notifications from notification bar.");
        }


        //Register the way notifications are going to be handled in the app
        private void    RegisterNotificationTypes(NotificationType _notificationTypes)
        {
            NPBinding.NotificationService.RegisterNotificationTypes(_notificationTypes);
        }

        private NotificationType EnabledNotificationTypes()
        {
            return NPBinding.NotificationService.EnabledNotificationTypes();
        }

        private void RegisterForRemoteNotifications()
        {
            NPBinding.NotificationService.RegisterForRemoteNotifications();
        }

        private void UnregisterForRemoteNotifications()
        {
            NPBinding.NotificationService.UnregisterForRemoteNotifications();
        }

        // Send notification
        private string ScheduleLocalNotification(CrossPlatformNotification _notification)
        {
            return NPBinding.NotificationService.ScheduleLocalNotification(_notification);
        }

        //Call to cancel local notification
        private void    CancelLocalNotification(string _notificationID)
        {            
            NPBinding.NotificationService.CancelLocalNotification(_notificationID);
        }

        private void CancelAllLocalNotifications()
        {            
            NPBinding.NotificationService.CancelAllLocalNotification();
        }

        //Clear any notifications
        private void ClearNotifications()
        {
            NPBinding.NotificationService.ClearNotifications();
        }

        void    DidLaunchWithLocalNotificationEvent (CrossPlatformNotification _notification)
        {
            Debug.Log ("DidLaunchWithLocalNotificationEvent");
        }

        void    DidLaunchWithRemoteNotificationEvent (CrossPlatformNotification _notification)
        {
            Debug.Log ("DidLaunchWithRemoteNotificationEvent");
        }

        void    DidReceiveLocalNotificationEvent (CrossPlatformNotification _notification)
        {
            Debug.Log ("DidReceiveLocalNotificationEvent");
        }

        void    DidReceiveRemoteNotificationEvent (CrossPlatformNotification _notification)
        {
            Debug.Log ("DidReceiveRemoteNotificationEvent");
        }   

        void DidFinishRegisterForRemoteNotificationEvent (string _deviceToken, string _error)
        {
            Debug.Log ("DidFinishRegisterForRemoteNotificationEvent");
        }

        //Will create a cross platform notification
        private CrossPlatformNotification CreateNotification(long _fireAfterSec, eNotificationRepeatInterval _repeatInterval, string notificationText = "Dalvizo and Chloe need your help to escape Hades! PLAY NOW!", string androidContentTitle = "Gods ＆ Mazes", string androidIconName = "NotificationIcon.png", string iOSSlideToX = "play", string notificationType = "reminder")
        {       
            // Set data that will come back, if user launches the game from this notification
            IDictionary             notificationData    = new Dictionary<string, string>();
            notificationData["notificationType"]    = notificationType;
            
            //Setup iOS properties
            CrossPlatformNotification.iOSSpecificProperties iOSProperties     = new CrossPlatformNotification.iOSSpecificProperties();
            iOSProperties.HasAction                     = true;                     // Set this property to true, if you want to show "slide to action" button
            iOSProperties.AlertAction                   = iOSSlideToX;              // Sets titles for "slide to action" button
            
            //Setup Android properties
            CrossPlatformNotification.AndroidSpecificProperties androidProperties     = new CrossPlatformNotification.AndroidSpecificProperties();
            androidProperties.ContentTitle             = androidContentTitle;           // Set message title to display in notification tray
            androidProperties.TickerText               = notificationText;           // If you have set content title, then ticker text will appear adjacent to it, otherwise instead of content title ticket will be displayed
            androidProperties.LargeIcon                = androidIconName;        // Name of the file that resides in Plugins/Android/NativePlugins.plugin/Resources
            
            
            return new CrossPlatformNotification()
            {
                AlertBody       = notificationText,                                            // Set message to display in notification tray
                FireDate        = System.DateTime.Now.AddSeconds(_fireAfterSec),    // Date interval after which notification should get triggered                
                RepeatInterval  = _repeatInterval,                                  // Set time interval at which notification gets reschedules after fire date   
                SoundName       = "notificationalert.mp3",                             // Name of the audio clip that resides in Plugins/iOS/NativePlugins.plugin/Resources
                UserInfo        = notificationData,                                 // Information that will be sent back (via Const.kNotificationDidLaunchEvent or Const.kNotificationDidReceiveEvent) when user launches the game from this notification
                iOSProperties   = iOSProperties,                                    // Setting iOS properties
                AndroidProperties   = androidProperties                             // Setting android properties
            };
        }

        public static void ShowRateMeDialog()
        {

            NPBinding.UI.ShowAlertDialogWithMultipleButtons(Instance.m_Title, Instance.m_Message, Instance.m_buttonList, (string _buttonName) =>    {
                // Any button other than the first, including an unexpected name, is treated as
                // declining.
                if(_buttonName.Equals(Instance.m_buttonList[0])){
                    Instance.OnPressingRateMyApp();
                }else{
                    Instance.OnPressingDontShow();
                }
            });
        }

        protected void OnPressingRateMyApp(){
            // Opens the store page for the identifier set in the plugin settings.
            NPBinding.Utility.OpenStoreLink( NPSettings.Application.StoreIdentifier );
        }

        protected void OnPressingDontShow(){
            Debug.Log ("Elected not to rate");
        }
    }

}
