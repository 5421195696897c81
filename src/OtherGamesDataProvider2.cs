/*
 * Keeps a list of game entries and hands it out through GEvents action events. Start raises
 * FinishInitializeData, then GamesCanBeProcessed, which carries nothing. Process raises
 * GamesDataLoaded and then, in list order, one GameIconLoaded for each entry whose Icon is set.
 * Every data event carries the Games list object itself, not a copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The maker's other games that the panel shows
/// </summary>
public class OtherGamesDataProvider2 : Singleton<OtherGamesDataProvider2>
{
    //--------------------------------------------------------------------------
    [Serializable]
    public class GameEntry
    {
        public string   Uid;
        public string   Title;
        public Texture  Icon;
    }

    //--------------------------------------------------------------------------
    public List<GameEntry>  Games = new List<GameEntry>();

    //--------------------------------------------------------------------------
    public bool  IsReady
    {
        // False while the list is empty, even after Start has raised its events.
        get { return Games.Count > 0; }
    }

    //--------------------------------------------------------------------------
    void  Start()
    {
        GEvents.ActionEvent<OtherGamesEvents2.FinishInitializeData>.Call( new OtherGamesEvents2.FinishInitializeData { GameEntries = Games } );
        GEvents.ActionEvent<OtherGamesEvents2.GamesCanBeProcessed>.Call();
    }

    //--------------------------------------------------------------------------
    // hands out the games' data, then their icons
    public void  Process()
    {
        GEvents.ActionEvent<OtherGamesEvents2.GamesDataLoaded>.Call( new OtherGamesEvents2.GamesDataLoaded { GameEntries = Games } );

        foreach ( var entry in Games )
        {
            // Entries without an icon raise nothing here, so with three entries and one icon
            // missing only two GameIconLoaded events go out.
            if ( entry.Icon != null )
            {
                GEvents.ActionEvent<OtherGamesEvents2.GameIconLoaded>.Call( new OtherGamesEvents2.GameIconLoaded { Uid = entry.Uid, TextureIcon = entry.Icon } );
            }
        }
    }
}

//------------------------------------------------------------------------------
public static class OtherGamesEvents2
{
    public class FinishInitializeData : GEvents.ActionEvent<FinishInitializeData>
    {
        public List<OtherGamesDataProvider2.GameEntry>  GameEntries;
    }

    public class GamesCanBeProcessed : GEvents.ActionEvent<GamesCanBeProcessed>
    {
    }

    public class GamesDataLoaded : GEvents.ActionEvent<GamesDataLoaded>
    {
        public List<OtherGamesDataProvider2.GameEntry>  GameEntries;
    }

    public class GameIconLoaded : GEvents.ActionEvent<GameIconLoaded>
    {
        /// <summary>
        /// The Uid of the entry whose icon this is.
        /// </summary>
        public string   Uid;
        public Texture  TextureIcon;
    }
}
