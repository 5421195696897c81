/*
 * An action that writes the sender and Text to the Unity log as a plain debug message.
 */
using UnityEngine;

[ComponentDescriptionAttribute( Name = "Text to Log" )]
public class ActionToLog : ActionBase {

    //--------------------------------------------------------------------------
    public string  Text = "text";

    //--------------------------------------------------------------------------
    protected override void DoActionImpl( GameObject sender )
    {
        Debug.Log( Logs.Fmt("from '{0}': '{1}'", sender, Text) );
    }
}
