using UnityEngine;

/// <summary>
/// Subscribes the [GEvents.EventHandler] methods of every component on its object while it is enabled
/// </summary>
public class AutoSubscriber : MonoBehaviour
{
    void  OnEnable()
    {
        foreach ( var component in GetComponents<MonoBehaviour>() )
        {
            GEvents.Subscriptions.Subscribe( component );
        }
    }

    void  OnDisable()
    {
        foreach ( var component in GetComponents<MonoBehaviour>() )
        {
            GEvents.Subscriptions.Unsubscribe( component );
        }
    }
}
