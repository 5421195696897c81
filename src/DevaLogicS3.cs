/*
 * Relays PlaceBucket and GetBucket calls, which can be reached by name through SendMessage, as
 * OnPlaceBucket and OnGetBucket events from this object.
 */
using UnityEngine;

[ComponentDescription(Name = "Girl Logic", WorkingScene = "scene-03")]
public class DevaLogicS3 : ComponentBase
{
    public EventPoint OnPlaceBucket = new EventPoint();
    public EventPoint OnGetBucket = new EventPoint();

    void PlaceBucket()
    {
        OnPlaceBucket.Raise(gameObject);
    }

    void GetBucket()
    {
        OnGetBucket.Raise(gameObject);
    }
}
