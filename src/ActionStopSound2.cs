/*
 * A "Stop Sound2" action that stops sounds through the target's ISoundPlaybackControl components:
 * either every sound they play, or only the ids whose sound entry name equals Sound and which are
 * still playing.
 */
using UnityEngine;
using System.Collections.Generic;

[ComponentDescriptionAttribute( Name = "Stop Sound2" )]
public class ActionStopSound2 : ActionBase
{
    //--------------------------------------------------------------------------
    public bool    StopAll = false;
    public string  Sound = string.Empty;

    //--------------------------------------------------------------------------
    protected override void  DoActionImpl( GameObject target )
    {
        if ( StopAll == false )
        {
            var  stopList = new List<Sounds.SoundUid>();
            foreach ( var  playbackControl in target.GetAllInterfaces<Sounds.ISoundPlaybackControl>() )
            {
                foreach ( var  uid in playbackControl.CurrentSounds )
                {
                    var  info = Sounds.GetSoundInfo.Call( uid );
                    // Each id is queried for its current state, and ids reported by more than one
                    // control are stopped only once.
                    if ( info.IsPlayed && info.EntryName == Sound && stopList.Contains( uid ) == false )
                    {
                        stopList.Add( uid );
                    }
                }
            }
            stopList.ForEach( Sounds.StopSound.Call );
        }
        else
        {
            foreach ( var  playbackControl in target.GetAllInterfaces<Sounds.ISoundPlaybackControl>() )
            {
                playbackControl.StopAll();
            }
        }
    }
}
