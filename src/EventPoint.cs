/*
 * An EventPoint runs its actions in list order when raised and passes the sender, which an action
 * uses unless it has its own TargetObject. EventPointDesc names a point, and IEventsProvider lets
 * a component list its points.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A point where a component raises its event: every attached action is done
/// </summary>
[Serializable]
public class EventPoint
{
    //--------------------------------------------------------------------------
    public List<ActionBase>  AttachedActions = new List<ActionBase>();

    //--------------------------------------------------------------------------
    public void  Raise( GameObject sender )
    {
        // The list is iterated directly, so an action that adds to or removes from this same list
        // while running makes the foreach throw.
        foreach ( var action in AttachedActions )
        {
            action.DoAction( sender );
        }
    }
}

//------------------------------------------------------------------------------
public class EventPointDesc
{
    public EventPoint  EventPoint;
    public string      Name;
}

//------------------------------------------------------------------------------
public interface IEventsProvider
{
    IList<EventPointDesc>  EventPoints { get; }
}
