// Stand-in for the Simple Android Notifications plugin (Assets.SimpleAndroidNotifications): keeps the scheduled notifications in a list and prints each one scheduled or cancelled; shows nothing.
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
        Star,
        Wrench
    }

    public class ScheduledNotification
    {
        public int Id;
        public DateTime FireTime;
        public string Title;
        public string Message;
        public Color SmallIconColor;
        public NotificationIcon SmallIcon;
    }

    public static class NotificationManager
    {
        private static int nextId = 1;

        /// <summary>Notifications scheduled and not cancelled, for tests to read.</summary>
        internal static readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();

        /// <summary>Schedules a notification after the delay; returns its id.</summary>
        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor,
            NotificationIcon smallIcon = NotificationIcon.Bell, bool silent = false)
        {
            var notification = new ScheduledNotification
            {
                Id = nextId++,
                FireTime = DateTime.UtcNow + delay,
                Title = title,
                Message = message,
                SmallIconColor = smallIconColor,
                SmallIcon = smallIcon
            };
            scheduled.Add(notification);
            Print("scheduled", notification);
            return notification.Id;
        }

        public static void CancelAll()
        {
            foreach (var n in scheduled)
                Print("cancelled", n);
            scheduled.Clear();
        }

        /// <summary>Prints the notification: its title, its text and the delay left until it shows.</summary>
        static void Print(string what, ScheduledNotification n)
        {
            Debug.Log("Notification " + what + ": \"" + n.Title + "\" \"" + n.Message + "\" in " + (int)Math.Round((n.FireTime - DateTime.UtcNow).TotalSeconds) + " s");
        }
    }
}
