using UnityEngine;

/// <summary>
/// Keeps when an advert was last shown
/// </summary>
public static class AdDisplayController
{
    public static float  LastAdvertShowedTime { get; private set; }

    public static void  NotifyAdvertShowed()
    {
        LastAdvertShowedTime = Time.realtimeSinceStartup;
    }
}
