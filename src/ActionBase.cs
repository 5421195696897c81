using UnityEngine;

/// <summary>
/// An action attached to an EventPoint: done on TargetObject when it is set, else on the sender
/// </summary>
public abstract class ActionBase : ComponentBase
{
    //--------------------------------------------------------------------------
    public GameObject  TargetObject;

    //--------------------------------------------------------------------------
    public void  DoAction( GameObject sender )
    {
        DoActionImpl( TargetObject != null ? TargetObject : sender );
    }

    //--------------------------------------------------------------------------
    protected abstract void  DoActionImpl( GameObject target );
}
