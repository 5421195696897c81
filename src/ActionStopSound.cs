/*
 * A "Stop Sound" action that stops the sender's AudioSource, either at once or by fading its
 * volume to zero over FadeTime seconds and then restoring the volume. When the sender has no
 * AudioSource, it sends an "AttemptToStopSound" message carrying AudioClip.
 */
using System.Collections;
using UnityEngine;

[ComponentDescriptionAttribute( Name = "Stop Sound" )]
public class ActionStopSound : ActionBase
{
    //--------------------------------------------------------------------------
    public float  FadeTime = 0.0f;
    public AudioClip  AudioClip;

    //--------------------------------------------------------------------------
    protected override void  DoActionImpl( GameObject sender )
    {
        // The audio property is Unity's shortcut to the AudioSource component on the GameObject,
        // and it is null when the GameObject has none.
        AudioSource  source = sender.audio;
        if ( source != null )
        {
            if ( FadeTime > 0.0f )
            {
                StartCoroutine( FadeAndStop_Routine( source, FadeTime ) );
            }
            else
            {
                source.Stop();
            }
        }
        else
        {
            // DontRequireReceiver keeps the message from logging an error when nothing on the
            // sender handles it.
            sender.SendMessage( "AttemptToStopSound", AudioClip, SendMessageOptions.DontRequireReceiver );
        }
    }

    //--------------------------------------------------------------------------
    IEnumerator FadeAndStop_Routine( AudioSource source, float fadeTime )
    {
        float  baseVolume = source.volume;

        float  tt = fadeTime;
        do
        {
            // Remaining time is clamped to zero so the final volume is exactly zero.
            tt -= Time.deltaTime;
            if ( tt < 0.0f )
            {
                tt = 0.0f;
            }
            // Example: with fadeTime 1 and baseVolume 0.8, after 0.25 s tt is 0.75 and the volume
            // is 0.6.
            source.volume = tt / fadeTime * baseVolume;
            if ( tt > 0.0f )
            {
                // включаем корутину только если нужно
                yield return null;
            }
        }
        while ( tt > 0.0f );

        source.Stop();
        // The volume is restored after stopping, so the next play starts at the original level.
        source.volume = baseVolume;
    }
}
