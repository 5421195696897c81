/*
 * Turns IconAction events into one of two event points. IconAction.Good and IconAction.Wrong raise
 * the event with IsGood set, and the handler raises OnGood when IsGood is true, else OnWrong,
 * passing its own object.
 */
using UnityEngine;

/// <summary>
/// The narrator's icon: it shows whether the child's answer was good or wrong
/// </summary>
public class TellerIcon : ComponentBase
{
    //--------------------------------------------------------------------------
    public class IconAction : GEvents.ActionEvent<IconAction>
    {
        /// <summary>
        /// False by default, so an IconAction built without setting it counts as wrong.
        /// </summary>
        public bool  IsGood;

        public static void  Good()
        {
            Call( new IconAction { IsGood = true } );
        }

        public static void  Wrong()
        {
            Call( new IconAction { IsGood = false } );
        }
    }

    //--------------------------------------------------------------------------
    public EventPoint  OnGood = new EventPoint();
    public EventPoint  OnWrong = new EventPoint();

    //--------------------------------------------------------------------------
    [GEvents.EventHandler]
    void  HandleIconAction( IconAction ev )
    {
        ( ev.IsGood ? OnGood : OnWrong ).Raise( gameObject );
    }
}
