// Stand-in for the Simple Android Notifications asset: keeps the scheduled local notifications
// (id, fire time, texts, icon) in a list instead of handing them to Android; Cancel and CancelAll
// remove them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon
    {
        Bell,
        Clock,
        Event,
        Heart,
        Message,
        Star
    }

    public static class NotificationManager
    {
        /// <summary>A notification waiting to fire.</summary>
        public sealed class ScheduledNotification
        {
            public readonly int Id;
            public readonly DateTime FireTime;
            public readonly string Title;
            public readonly string Message;
            public readonly Color SmallIconColor;
            public readonly NotificationIcon SmallIcon;

            public ScheduledNotification(int id, DateTime fireTime, string title, string message, Color smallIconColor, NotificationIcon smallIcon)
            {
                Id = id;
                FireTime = fireTime;
                Title = title;
                Message = message;
                SmallIconColor = smallIconColor;
                SmallIcon = smallIcon;
            }
        }

        /// <summary>The notifications scheduled and not cancelled, in scheduling order (for tests).</summary>
        public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

        private static int lastId;

        /// <summary>Schedules a notification to fire after the delay; returns its new id.</summary>
        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon)
        {
            int id = ++lastId;
            Scheduled.Add(new ScheduledNotification(id, DateTime.Now + delay, title, message, smallIconColor, smallIcon));
            TimeSpan shownDelay = TimeSpan.FromSeconds(Math.Round(delay.TotalSeconds));
            Debug.Log("[Notifications] scheduled #" + id + " in " + shownDelay + ": " + title + " / " + message);
            return id;
        }

        public static void Cancel(int id)
        {
            if (Scheduled.RemoveAll(n => n.Id == id) > 0)
            {
                Debug.Log("[Notifications] cancelled #" + id);
            }
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
            Debug.Log("[Notifications] cancelled all");
        }

    }
}
