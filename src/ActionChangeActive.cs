/*
 * An action that sets the target GameObject active or inactive according to Activate, and does
 * nothing when there is no target.
 */
using UnityEngine;

[ComponentDescriptionAttribute( Name = "Change Active" )]
public class ActionChangeActive : ActionBase {

    //--------------------------------------------------------------------------
    public bool  Activate = true;

    //--------------------------------------------------------------------------
    protected override void  DoActionImpl( GameObject target )
    {
        if ( target != null )
        {
            target.SetActive( Activate );
        }
    }
}
