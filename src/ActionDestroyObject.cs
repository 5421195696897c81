/*
 * An action that destroys the sender GameObject, either at once or, when Delayed is set, at the
 * end of the current frame through a coroutine.
 */
using System.Collections;
using UnityEngine;

[ComponentDescriptionAttribute( Name = "Destroy Object" )]
public class ActionDestroyObject : ActionBase
{
    //--------------------------------------------------------------------------
    public bool  Delayed = true;

    //--------------------------------------------------------------------------
    protected override void  DoActionImpl( GameObject sender )
    {
        if ( Delayed )
        {
            StartCoroutine( Destroy_Routine( sender ) );
        }
        else
        {
            DestroyIt( sender );
        }
    }

    //--------------------------------------------------------------------------
    IEnumerator  Destroy_Routine( GameObject sender )
    {
        // Waiting for the end of the frame lets the rest of the frame's work still use the object
        // before it is destroyed.
        yield return new WaitForEndOfFrame();
        DestroyIt( sender );
    }

    //--------------------------------------------------------------------------
    void  DestroyIt( GameObject target )
    {
        TargetObject = null;  // Т.к. удаляем объект, ссылка на него должна сброситься, иначе ждём когда GC всё это порушит
        // Object.Destroy itself takes effect only after the current update.
        Object.Destroy( target );
    }
}
