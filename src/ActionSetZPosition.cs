/*
 * An action that moves the sender to ZPosition along the world z axis and keeps its x and y.
 */
using UnityEngine;

[ComponentDescriptionAttribute( Name = "Set Z Pos" )]
public class ActionSetZPosition : ActionBase {

    //--------------------------------------------------------------------------
    public float  ZPosition = 0.0f;

    //--------------------------------------------------------------------------
    protected override void  DoActionImpl( GameObject sender )
    {
        Vector3  to = sender.transform.position;
        to.z = ZPosition;
        sender.transform.position = to;
    }
}
