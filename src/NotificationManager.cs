/*
 * Wraps the SimpleAndroidNotifications plugin's NotificationManager, which shares this class's
 * name and so is written fully qualified. It schedules a Christmas notification one day ahead and
 * keeps its id for cancelling. It also schedules generic notifications for a given time.
 */
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using Random = UnityEngine.Random;

public class NotificationManager
{
    private const string ChristmasNotificationHeader = "Icy Ropes Christmas!";
    private const string ChristmasNotificationBody = "A new Christmas Level Is Ready To Play!";

    bool tokenRecieved = false;
    /// <summary>
    /// Holds only the id of the most recently scheduled Christmas notification, so an earlier one
    /// can no longer be cancelled through CancelChristmasNotif.
    /// </summary>
    static int christmasNotifId;

    public static void Init()
    {
    }

    public static void ScheduleChristmasNotif()
    {
        christmasNotifId = Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(System.TimeSpan.FromDays(1), ChristmasNotificationHeader, ChristmasNotificationBody, Color.green, NotificationIcon.Bell);
    }

    public static void CancelChristmasNotif()
    {
        Assets.SimpleAndroidNotifications.NotificationManager.Cancel(christmasNotifId);
    }
    
    public static void CancelAllNotifications()
    {
        Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();
    }

    public static void ScheduleGenericNotification(string _header, string _body, System.DateTime _scheduledDate, string _audioSound = "")
    {
        // The delay is the target minus local DateTime.Now; a target two hours ahead gives a
        // two-hour delay.
        Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(_scheduledDate - System.DateTime.Now, _header, _body, Color.green, NotificationIcon.Bell);
    }

}
