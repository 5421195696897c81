/*
 * A component whose public ANIMATION_EVENT method takes an event name and raises the EventPoint of
 * the first entry with that name, passing this GameObject. Through IEventsProvider it also lists
 * every entry as a named event point for other code. Entries marked invalid are listed with
 * ":invalid" after their name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ComponentDescriptionAttribute( Name = "Animation Events" )]
public class CAnimationEvents : ComponentBase, IEventsProvider {
    
    //--------------------------------------------------------------------------
    public List<EventEntry>  EventEntries = new List<EventEntry>();

    //--------------------------------------------------------------------------
    [Serializable]
    public class  EventEntry
    {
        public EventPoint  OnEvent = new EventPoint();
        public String  EventName = String.Empty;
        /// <summary>
        /// IsValid only changes the name that is listed; an invalid entry still fires when its name
        /// arrives.
        /// </summary>
        public bool    IsValid = true;
    }

    //--------------------------------------------------------------------------
    public const string  FuncName = "ANIMATION_EVENT";

    //--------------------------------------------------------------------------
    IList<EventPointDesc> IEventsProvider.EventPoints
    {
        get {
            // A new list is built on every read, so changes to EventEntries show up at once.
            var  eventPoints = new List<EventPointDesc>();
            EventEntries.ForEach( (EventEntry entry) => eventPoints.Add( new EventPointDesc {
                        EventPoint = entry.OnEvent,
                        Name = entry.IsValid == false ? string.Format( "{0}:invalid", entry.EventName ) : entry.EventName
                    } ) );
            return eventPoints;
        }
    }

    //--------------------------------------------------------------------------
    public void  ANIMATION_EVENT( String eventName )
    {
        // Names that match no entry are ignored, and with duplicate names only the first entry
        // ever fires.
        var  foundEntry = EventEntries.Find( (EventEntry e) => e.EventName == eventName );
        if ( foundEntry != null )
        {
            foundEntry.OnEvent.Raise( this.gameObject );
        }
    }
}
