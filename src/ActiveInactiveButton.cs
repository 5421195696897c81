/*
 * Keeps a button's collider on only while the subclass's IsActive says so. The check runs once at
 * Start and again whenever the global NetworkAvailabilityChanged event reports the network back,
 * after NetworkMakesAvailable lets the subclass update first.
 */
using UnityEngine;

/// <summary>
/// A button that can be touched only while it is active (its collider is on)
/// </summary>
public abstract class ActiveInactiveButton : ComponentBase
{
    //--------------------------------------------------------------------------
    protected abstract bool  IsActive { get; }

    //--------------------------------------------------------------------------
    protected virtual void  NetworkMakesAvailable()
    {
    }

    //--------------------------------------------------------------------------
    protected void  CheckEnabled()
    {
        // With the collider off, raycasts such as InputEvents' touch test pass through the button.
        collider.enabled = IsActive;
    }

    //--------------------------------------------------------------------------
    void  Start()
    {
        CheckEnabled();
    }

    //--------------------------------------------------------------------------
    [GEvents.EventHandler]
    void  HandleNetworkAvailabilityChanged( ND.Network.NetworkAvailabilityChanged ev )
    {
        // A loss of network is ignored here, so the collider keeps its state until the next check.
        if ( ev.NetworkAvailable )
        {
            NetworkMakesAvailable();
            CheckEnabled();
        }
    }
}
