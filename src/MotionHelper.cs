using System;
using System.Collections;
using UnityEngine;

public static class MotionHelper
{
    //--------------------------------------------------------------------------
    // sets the colour from 'from' to 'to' over the game time, one step a frame
    public static IEnumerator  ChangeColor( Color from, Color to, float seconds, Action<Color> setter )
    {
        return ChangeLinear( 0f, 1f, seconds, () => Time.deltaTime, t => setter( Color.Lerp( from, to, t ) ) );
    }

    //--------------------------------------------------------------------------
    // sets the value from 'from' to 'to' over the time the delta source measures, one step a frame
    public static IEnumerator  ChangeLinear( float from, float to, float seconds, Func<float> delta, Action<float> setter )
    {
        for ( float t = 0f ; t < seconds ; t += delta() )
        {
            setter( Mathf.Lerp( from, to, t / seconds ) );
            yield return null;
        }
        setter( to );
    }

    //--------------------------------------------------------------------------
    // the real time since its last call
    public static Func<float>  GetRealtimeDelta()
    {
        float  last = Time.realtimeSinceStartup;
        return () => {
            float  now = Time.realtimeSinceStartup;
            float  delta = now - last;
            last = now;
            return delta;
        };
    }
}
