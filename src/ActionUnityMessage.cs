/*
 * A "Unity Message" action that calls MethodName on the target through Unity's SendMessage or
 * BroadcastMessage. It passes either no argument or one argument, chosen by ParamType from the
 * matching value field. An Object argument falls back to this component's own GameObject when
 * ObjectParam is empty.
 */
using UnityEngine;

[ComponentDescriptionAttribute( Name = "Unity Message" )]
public class ActionUnityMessage : ActionBase {
    
    //--------------------------------------------------------------------------
    public enum SendType
    {
        /// <summary>
        /// Send reaches components on the target only, and Broadcast also reaches the target's
        /// children.
        /// </summary>
        Send,
        Broadcast,
    }

    //--------------------------------------------------------------------------
    public enum ParameterType
    {
        None,
        Integer,
        Float,
        String,
        Object,
    }

    //--------------------------------------------------------------------------
    public SendType  HowToSend = SendType.Send;
    public ParameterType  ParamType = ParameterType.None;

    public int     IntParam = default( int );
    public float   FloatParam = default( float );
    public Object  ObjectParam = default( Object );

    public string  MethodName = string.Empty;
    /// <summary>
    /// The default DontRequireReceiver lets the call go through silently when no component has the
    /// method.
    /// </summary>
    public SendMessageOptions  Options = SendMessageOptions.DontRequireReceiver;
    public string  StringParam = string.Empty;

    //--------------------------------------------------------------------------
    protected override void DoActionImpl( GameObject target )
    {
        // With no parameter, the overloads without an argument are used.
        if ( ParamType == ParameterType.None )
        {
            switch ( HowToSend )
            {
                case SendType.Send:         target.SendMessage( MethodName, Options ); break;
                case SendType.Broadcast:    target.BroadcastMessage( MethodName, Options ); break;
            }
        }
        else
        {
            System.Object  tempParam = null;
            switch ( ParamType )
            {
                case ParameterType.Integer : tempParam = IntParam;  break;
                case ParameterType.Float :   tempParam = FloatParam;  break;
                case ParameterType.String :  tempParam = StringParam;  break;
                case ParameterType.Object :
                    // An empty ObjectParam sends this action's own GameObject, so the receiver
                    // always gets an object.
                    if ( ObjectParam == null )
                    {
                        tempParam = this.gameObject;
                    }
                    else
                    {
                        tempParam = ObjectParam;
                    }
                    break;
            }
            // The message is sent only when a value was chosen for the argument.
            if ( tempParam != null )
            {
                switch ( HowToSend )
                {
                    case SendType.Send:         target.SendMessage( MethodName, tempParam, Options ); break;
                    case SendType.Broadcast:    target.BroadcastMessage( MethodName, tempParam, Options ); break;
                }
            }
        }
    }
}
