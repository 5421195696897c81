using UnityEngine;

/// <summary>
/// The game's statistics events
/// </summary>
public class StatManager : Singleton<StatManager>
{
    public void  OtherGamesPanelOpenedEvent()
    {
        Debug.Log( "Statistics event: OtherGamesPanelOpened" );
    }
}
