/*
 * Asks the server for the game settings on Start. When the answer holds a "GameInfo/settings"
 * command, it marks the settings ready and raises GameSettingsReady. The required
 * AutoResponseSubscriber registers HandleSettings with ServerInteraction in OnEnable, which Unity
 * runs before Start, so the handler is in place before the request is made.
 */
using UnityEngine;

/// <summary>
/// The game's settings, as the server gives them
/// </summary>
[RequireComponent( typeof( ND.ClientServer.AutoResponseSubscriber ) )]
public class GameInfo : Singleton<GameInfo>
{
    //--------------------------------------------------------------------------
    public class GameSettingsReady : GEvents.ActionEvent<GameSettingsReady>
    {
    }

    //--------------------------------------------------------------------------
    public bool  GameSettingsIsReady { get; private set; }

    //--------------------------------------------------------------------------
    void  Start()
    {
        ForceRefreshSettings();
    }

    //--------------------------------------------------------------------------
    public void  ForceRefreshSettings()
    {
        // While the network isn't reachable, the request is dropped with a warning and
        // GameSettingsIsReady keeps its value; a later call can try again.
        ND.ClientServer.ServerInteraction.Instance.DoRequest( "GameInfo", "settings" );
    }

    //--------------------------------------------------------------------------
    [ND.ClientServer.ResponseHandler( "GameInfo", "settings" )]
    void  HandleSettings()
    {
        // The flag is set before the event is raised, so handlers that read it already see true.
        GameSettingsIsReady = true;
        GEvents.ActionEvent<GameSettingsReady>.Call();
    }
}
