// Stand-in for the LocalNotification plugin (Android device notifications): a notification is kept as
// pending and printed; cancelling drops it. Pending shows them to tests.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class LocalNotification
{
    public enum NotificationExecuteMode
    {
        Inexact,
        Exact,
        ExactAndAllowWhileIdle
    }

    static readonly Dictionary<int, string> pending = new Dictionary<int, string>();

    public static IDictionary<int, string> Pending { get; } = new ReadOnlyDictionary<int, string>(pending);

    public static void SendNotification(int id, long delaySeconds, string title, string message, Color32 color,
        bool sound, bool vibrate, bool lights, string bigIcon, NotificationExecuteMode executeMode)
    {
        pending[id] = title + ": " + message + " (in " + delaySeconds + " s)";
        Debug.Log("Notification " + id + " scheduled: " + pending[id]);
    }

    public static void CancelNotification(int id)
    {
        if (pending.Remove(id))
        {
            Debug.Log("Notification " + id + " cancelled");
        }
    }
}
