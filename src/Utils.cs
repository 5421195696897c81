/*
 * Gathers small static helpers: building Hashtables from key-value pairs, running an action after
 * a delay or after a coroutine on a host behaviour, raising a GEvents event only when it has
 * handlers, collecting components by interface, tinting exSprites and adding a default collider.
 * The delay helpers chain: DoWithDelay wraps a WaitForSeconds routine and hands it to DoAfter,
 * whose outer routine yields it and then runs the action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Utils
{
    //--------------------------------------------------------------------------
    public static readonly Color  Transparent = new Color( 1f, 1f, 1f, 0f );

    //--------------------------------------------------------------------------
    public static Hashtable  Hash( params object[] args )
    {
        var  table = new Hashtable();
        // Reads args as key, value pairs. An odd last argument is dropped, and a repeated key
        // keeps its later value: Hash("a", 1, "a", 2, "b") gives {a: 2}.
        for ( int i = 0 ; i + 1 < args.Length ; i += 2 )
        {
            table[ args[ i ] ] = args[ i + 1 ];
        }
        return table;
    }

    //--------------------------------------------------------------------------
    public static void  DoWithDelay( MonoBehaviour host, float seconds, Action action )
    {
        DoAfter( host, Delay_Routine( seconds ), action );
    }

    //--------------------------------------------------------------------------
    static IEnumerator  Delay_Routine( float seconds )
    {
        yield return new WaitForSeconds( seconds );
    }

    //--------------------------------------------------------------------------
    public static void  DoAfter( MonoBehaviour host, IEnumerator routine, Action action )
    {
        // The coroutine belongs to host, so if host's object is deactivated or host is destroyed
        // first, the coroutine stops and the action never runs.
        host.StartCoroutine( After_Routine( routine, action ) );
    }

    //--------------------------------------------------------------------------
    static IEnumerator  After_Routine( IEnumerator routine, Action action )
    {
        // Yielding the routine runs it as a nested coroutine, so the action waits until it has
        // finished.
        yield return routine;
        action();
    }

    //--------------------------------------------------------------------------
    // raises the event when it has a handler, else does nothing
    public static void  SafeActionEvent<T>( T ev ) where T : GEvents.ActionEvent<T>, new()
    {
        if ( GEvents.Subscriptions.HasHandlers( typeof( T ) ) )
        {
            GEvents.ActionEvent<T>.Call( ev );
        }
    }

    //--------------------------------------------------------------------------
    // the object's components that implement T
    public static T[]  GetAllInterfaces<T>( this GameObject obj ) where T : class
    {
        var  found = new List<T>();
        foreach ( var component in obj.GetComponents<Component>() )
        {
            var  t = component as T;
            if ( t != null )
            {
                found.Add( t );
            }
        }
        return found.ToArray();
    }

    //--------------------------------------------------------------------------
    // colours every sprite of the object and its children
    public static void  SetColor( GameObject obj, Color color )
    {
        // Passing true includes inactive children too.
        foreach ( var sprite in obj.GetComponentsInChildren<exSprite>( true ) )
        {
            sprite.color = color;
        }
    }

    //--------------------------------------------------------------------------
    public static Action<Color>  SetColor_Action( GameObject obj )
    {
        return color => SetColor( obj, color );
    }

    //--------------------------------------------------------------------------
    public static void  SetupDefaultCollider( GameObject obj )
    {
        if ( obj.collider == null )
        {
            obj.AddComponent<BoxCollider>();
        }
    }
}
