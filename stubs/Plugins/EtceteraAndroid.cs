// Stand-in for the Etcetera plug-in's Android local notifications: logs what it is given.
using UnityEngine;

public static class EtceteraAndroid
{
    private static int _lastId;

    /// <summary>Returns the id that cancels the notification.</summary>
    public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText,
        string extraData, int requestCode)
    {
        int id = ++_lastId;
        Debug.Log(string.Format("EtceteraAndroid.scheduleNotification #{0} in {1} s: {2} / {3} / {4} / {5} / {6}",
            id, secondsFromNow, title, subtitle, tickerText, extraData, requestCode));
        return id;
    }

    public static void cancelNotification(int id)
    {
        Debug.Log("EtceteraAndroid.cancelNotification #" + id);
    }
}
