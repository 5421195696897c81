/*
 * A "Play Sound 2" action that starts one named sound on a channel through a global start-sound
 * event and keeps the ids of the sounds it started. A stop handler registered for each id removes
 * that id and raises OnSoundStoped. Through the ISoundPlaybackControl interface, other code can
 * read the current ids and stop them all. Disabling the component stops every sound it is
 * tracking.
 */
using UnityEngine;
using System.Collections.Generic;

[ComponentDescriptionAttribute( Name = "Play Sound 2", TargetUnused = true )]
public class ActionPlaySound2 : ActionBase
         , Sounds.ISoundPlaybackControl {
    
    //--------------------------------------------------------------------------
    public string  Channel;
    public string  Sound;
    public int     Repeats = 1;
    public bool    AllowMultiple;
    public EventPoint  OnSoundStoped = new EventPoint();

    //--------------------------------------------------------------------------
    private List<Sounds.SoundUid>  m_currentSounds = new List<Sounds.SoundUid>();
    
    //--------------------------------------------------------------------------
    string[] Sounds.ISoundPlaybackControl.AvailableSounds { get { return new string[]{ Sound }; } }
    /// <summary>
    /// Returns a copy, so callers can iterate it while the stop handlers change the list.
    /// </summary>
    Sounds.SoundUid[] Sounds.ISoundPlaybackControl.CurrentSounds { get { return m_currentSounds.ToArray(); } }

    //--------------------------------------------------------------------------
    void Sounds.ISoundPlaybackControl.StartSound()
    {
        // Missing Channel or Sound only logs a warning and starts nothing.
        if ( string.IsNullOrEmpty( Channel ) )
        {
            Debug.LogWarning( Logs.Fmt(
                "Attempt to play sound, but 'Channel' isn't specified on '{0}'",
                this.gameObject
                ) );
            return;
        }

        if ( string.IsNullOrEmpty( Sound ) )
        {
            Debug.LogWarning( Logs.Fmt(
                "Attempt to play sound, but 'Sound' isn't specified on '{0}'",
                this.gameObject
                ) );
            return;
        }

        // When AllowMultiple is false, a new start is refused while any earlier sound is still
        // tracked.
        if ( m_currentSounds.Count > 0 && AllowMultiple == false )
        {
            Debug.LogWarning( Logs.Fmt(
                "Attempt to play sound '{0}', but multiple sounds is not allowed on '{1}'",
                Sound, this.gameObject
                ) );
            return;
        }

		var  evt = new Sounds.StartSound { Channel = Channel, Sound = Sound, Repeats = Repeats };
        var  suid = GEvents.FuncEvent<Sounds.StartSound, Sounds.SoundUid>.Call( evt );

        // An empty id means nothing was started, so no id is tracked and no handler is registered.
        if ( suid.IsEmpty )
        {
            return;
        }

        // The same id is never tracked twice, even if the event returns an id that is already in
        // the list.
        if ( m_currentSounds.Contains( suid ) == false )
        {
            m_currentSounds.Add( suid );
        }

        Sounds.SetSoundEventHandler.Call( suid, Sounds.SoundEvent.Stoped, () => {
            // Unity's equality reports a destroyed component as null, so the handler does nothing
            // once this component is gone.
            if ( this == null )
            {
                return;
            }
            m_currentSounds.Remove( suid );
            OnSoundStoped.Raise( this.gameObject );
        } );
    }

    //--------------------------------------------------------------------------
    void Sounds.ISoundPlaybackControl.StopAll()
    {
        // Sends a stop request for each tracked id; removing the ids is left to the stop handlers.
        m_currentSounds.ForEach( (Sounds.SoundUid soundUid) => {
            Utils.SafeActionEvent( new Sounds.StopSound { SoundUid = soundUid } );
        } );
    }

    //--------------------------------------------------------------------------
    protected override void  DoActionImpl( GameObject target )
    {
        ( this as Sounds.ISoundPlaybackControl ).StartSound();
    }

    //--------------------------------------------------------------------------
    void  OnDisable()
    {
        ( this as Sounds.ISoundPlaybackControl ).StopAll();
    }
}
