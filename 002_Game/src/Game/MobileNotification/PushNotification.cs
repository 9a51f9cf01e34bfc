/*
 * Keeps the ids of scheduled Android local notifications so they can all be cancelled later, and
 * persists that id list through ClientPrefs as JSON. Scheduling adds each returned id, and
 * DoCleanAllNotify cancels and forgets them. SavePushNotificationIds and LoadPushNotificationIds
 * carry the list from one session to the next, and loading consumes the saved copy.
 */
using System.Collections.Generic;
using Game.Core.Common;
using Newtonsoft.Json;

namespace Game.MobileNotification
{
    public class PushNotification
    {
        private static PushNotification _pnInstance;

        private List<int> _notifications;

        public PushNotification()
        {
            _notifications = new List<int>();
        }
        /// <summary>
        /// Created on first read. The constructor is public as well, so any other instance keeps
        /// its own separate id list.
        /// </summary>
        public static PushNotification Instance
        {
            get
            {
                if (_pnInstance == null)
                {
                    _pnInstance = new PushNotification();
                }
                return _pnInstance;
            }
        }
        public void DoCleanAllNotify()
        {
            for (int i = 0; i < _notifications.Count; i++)
            {
                EtceteraAndroid.cancelNotification(_notifications[i]);
            }
            _notifications.Clear();
        }
        public void ScheduleNotifyAfter(long secondsFromNow,string title,string message,string tickerText)
        {
            int random = EtceteraAndroid.scheduleNotification(secondsFromNow, title, message, tickerText, string.Empty, -1);
            _notifications.Add(random);
        }

        public void ScheduleNotifyAt(System.DateTime fireDate, string title, string message, string tickerText)
        {
            System.TimeSpan diff = fireDate.Subtract(System.DateTime.Now);
            // Fractional seconds are truncated, so 90.7 seconds ahead becomes 90. A time less than
            // one second ahead, or in the past, gives 0 or less, and nothing is scheduled.
            long sec = (long)diff.TotalSeconds;
            if (sec > 0)
            {
                ScheduleNotifyAfter(sec,title,message,tickerText);
            }

        }

        public void SavePushNotificationIds()
        {
            string allIds = JsonConvert.SerializeObject(_notifications);
            ClientPrefs.PushNotificationIds = allIds;
        }
        public void LoadPushNotificationIds()
        {
            string allIds = ClientPrefs.PushNotificationIds;
            if (allIds != null && !allIds.Equals(string.Empty))
            {
                _notifications = JsonConvert.DeserializeObject<List<int>>(allIds);
                // The stored string is cleared after loading, so a second load with no save in
                // between starts with an empty list.
                ClientPrefs.PushNotificationIds = string.Empty;
            }
            else
            {
                _notifications = new List<int>();
            }
        }
    }
}
