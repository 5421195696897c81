/*
 * Fades an alpha between 0 and 1 with a linear change run as a coroutine, reporting every step,
 * the final one included, through OnFade.
 */
using System;
using UnityEngine;

/// <summary>
/// Fades a UI in and out: OnFade gets the alpha as it goes
/// </summary>
public class FadeUiHelper : MonoBehaviour
{
    public event Action<float>  OnFade;

    /// <summary>
    /// The alpha starts at 0. A new fade starts from the value reached, so reversing midway goes
    /// back smoothly.
    /// </summary>
    float  m_alpha;

    //--------------------------------------------------------------------------
    public void  FadeIn( float seconds )
    {
        Fade( 1f, seconds );
    }

    //--------------------------------------------------------------------------
    public void  FadeOut( float seconds )
    {
        Fade( 0f, seconds );
    }

    //--------------------------------------------------------------------------
    void  Fade( float to, float seconds )
    {
        // Stopping all coroutines first cancels a fade still running, so two fades never set the
        // alpha at once. The fade runs on game time, so it makes no progress while Time.timeScale
        // is 0.
        StopAllCoroutines();
        StartCoroutine( MotionHelper.ChangeLinear( m_alpha, to, seconds, () => Time.deltaTime, a => {
            m_alpha = a;
            if ( OnFade != null )
            {
                OnFade( a );
            }
        } ) );
    }
}
