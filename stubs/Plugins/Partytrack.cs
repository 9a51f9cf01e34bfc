// Stand-in for the Partytrack ad-tracking plug-in: logs what it is given.
using UnityEngine;

public static class Partytrack
{
    public static void start(int appId, string appKey)
    {
        Debug.Log("Partytrack.start " + appId);
    }

    public static void sendEvent(int eventId)
    {
        Debug.Log("Partytrack.sendEvent " + eventId);
    }
}
