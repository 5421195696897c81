/*
 * Moves objects through iTween on behalf of callers and then runs each caller's own completion
 * action. The action goes to iTween as the oncomplete parameter, and iTween sends OnMoveComplete,
 * with that action, to this singleton's object.
 */
using System;
using UnityEngine;

//------------------------------------------------------------------------------
public class TweenData
{
    /// <summary>
    /// Seconds the move lasts.
    /// </summary>
    public float  Time;
}

/// <summary>
/// Runs iTween motions for anyone, calling back at their end
/// </summary>
public class iTweenGlobal : Singleton<iTweenGlobal>
{
    //--------------------------------------------------------------------------
    public void  MoveTo( GameObject obj, Vector3 position, TweenData data, Action onComplete )
    {
        iTween.MoveTo( obj, Utils.Hash(
            "position", position,
            "time", data.Time,
            "oncomplete", "OnMoveComplete",
            "oncompletetarget", gameObject,
            "oncompleteparams", onComplete
            ) );
    }

    //--------------------------------------------------------------------------
    void  OnMoveComplete( Action onComplete )
    {
        onComplete();
    }
}
