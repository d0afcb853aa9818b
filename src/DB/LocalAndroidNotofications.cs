/*
 * Schedules local Android notifications when the app loses focus or closes, and cancels them all
 * when focus returns. Init builds one instance, which subscribes to the focus and close events and
 * starts in the focused state. currentFocusState records which side was last applied, so
 * scheduling and cancelling happen only on a real change. Reminders cover fuel refill, the free
 * chest and a long absence.
 */
using DB.Chest;
using DB.Progress;
using LanteTra;
using UnityEngine;
using Assets.SimpleAndroidNotifications;

namespace DB
{
    public class LocalAndroidNotofications
    {
        /// <summary>
        /// True after cancelling, false after scheduling; stops a close after focus loss from
        /// scheduling a second set.
        /// </summary>
        private bool currentFocusState;
        private static bool inited = false;
        private LocalAndroidNotofications()
        {
            LanteTra.Application.applicationFocusChanged += FocusChanged;
            LanteTra.Application.applicationClosed += ApplicationClosed;
            ClearAllNotifications();
        }

        private void ApplicationClosed()
        {
            if (currentFocusState) InitNotoficationTimers();
        }

        private void FocusChanged(bool focus)
        {
            if (currentFocusState != focus)
            {
                if (focus) ClearAllNotifications();
                else InitNotoficationTimers();
            }
        }

        private void ClearAllNotifications()
        {
            currentFocusState = true;
            NotificationManager.CancelAll();
        }

        private void InitNotoficationTimers()
        {
            currentFocusState = false;
            // If this one key is missing, no reminder is scheduled at all.
            if (!Localization.StringExists("notification.fuel.title")) return;

            // Delay is missing fuel times restore time, e.g. fuel 2, maxFuel 10, restore 300 gives
            // 2400 seconds.
            if (PlayerState.fuel < 4 && PlayerState.maxFuel > 5)
                NotificationManager.SendWithAppIcon(System.TimeSpan.FromSeconds((PlayerState.maxFuel - PlayerState.fuel) *
                                                                                PlayerState.fuelRestoreTime),
                    Localization.GetString("notification.fuel.title"), Localization.GetString("notification.fuel.desc"),
                    Color.white, NotificationIcon.Bell);

            if (GameProgress.GetFlag(ProgressFlag.freeChestAvailable))
            {
                int cd = Chest.Chest.GetFreeCooldown();
                // With no cooldown left, a fixed 1800-second (30-minute) delay is used instead.
                if (cd > 0)
                    NotificationManager.SendWithAppIcon(System.TimeSpan.FromSeconds(cd),
                        Localization.GetString("notification.freeChest.title"),
                        Localization.GetString("notification.freeChest.desc"),
                        Color.white, NotificationIcon.Bell);
                else
                    NotificationManager.SendWithAppIcon(System.TimeSpan.FromSeconds(1800),
                        Localization.GetString("notification.freeChest.title"),
                        Localization.GetString("notification.freeChest.desc"),
                        Color.white, NotificationIcon.Bell);
            }
            
            // 864000 seconds is ten days, scheduled on every focus loss.
            NotificationManager.SendWithAppIcon(System.TimeSpan.FromSeconds(864000),
                Localization.GetString("notification.miss.title"),
                Localization.GetString("notification.miss.desc"),
                Color.white, NotificationIcon.Bell);
        }

        public static void Init()
        {
            // The static flag keeps the events from being subscribed twice.
            if (inited) return;
            inited = true;
            new LocalAndroidNotofications();
        }

    }
}
