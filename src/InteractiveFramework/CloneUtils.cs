/*
 * Copies a component onto another GameObject by adding a new component of the same runtime type
 * and copying each public instance field that is serialized. Field types that have a registered
 * FieldCloningMethod are copied through it; every other field value is assigned as is, so
 * reference-type values end up shared. Clone_EventPoint is one such method: it gives the copied
 * EventPoint its own action list and clones every attached action through CloneComponent, so
 * action chains are copied recursively.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;

namespace InteractiveFramework
{

public static class  CloneUtils
{
    //--------------------------------------------------------------------------
    static Dictionary<Type, object>  m_cloneMethods = null;

    //--------------------------------------------------------------------------
    static object  GetCloneMethod( Type fieldType )
    {
        // The table is built lazily on first use, with one instance per field type created by its
        // parameterless constructor; Dictionary.Add throws if two entries share a key.
        if ( m_cloneMethods == null )
        {
            m_cloneMethods = new Dictionary<Type, object>();

            foreach ( var entry in ReflectionHelper.GetAllGenericEditors( typeof(FieldCloningMethod<>) ) )
            {
                object  hm = System.Activator.CreateInstance( entry.Value );
                m_cloneMethods.Add( entry.Key, hm );
            }
        }

        object  t;
        // Returns null when no cloning method exists for the exact field type, and subclasses are
        // not matched.
        return m_cloneMethods.TryGetValue( fieldType, out t ) ? t : null;
    }

    //--------------------------------------------------------------------------
    public static Component  CloneComponent( GameObject dstHost, Component srcComponent )
    {
        if ( dstHost == null || srcComponent == null )
        {
            throw new System.ArgumentException();
        }

        System.Type  srcType = srcComponent.GetType();
        // The copy starts as a new default component, and the loop below overwrites its fields.
        Component  dstComponent = dstHost.AddComponent( srcType );

        foreach ( var  field in srcType.GetFields( BindingFlags.Public | BindingFlags.Instance ) )
        {
            // Fields marked NonSerialized keep the values the new component starts with.
            if ( field.IsNotSerialized )
            {
                continue;
            }
            var  fhm = GetCloneMethod( field.FieldType );
            if ( fhm != null )
            {
                ISpecialCloning  fhmCloning = (ISpecialCloning) fhm;
                object  srcData = field.GetValue( srcComponent );
                // The cloner gets the source value and a fresh instance of the field type, which
                // therefore needs a parameterless constructor.
                object  dstData = fhmCloning.ClonePostprocess( srcData, System.Activator.CreateInstance( field.FieldType ), dstHost );
                field.SetValue( dstComponent, dstData );
            }
            else
            {
                object  srcData = field.GetValue( srcComponent );
                // A plain assignment, so for reference types the source and the copy point to the
                // same object.
                field.SetValue( dstComponent, srcData );
            }
        }

        return dstComponent;
    }
}

} // namespace InteractiveFramework {

namespace InteractiveFramework.Cloning
{
    public class Clone_EventPoint : FieldCloningMethod<EventPoint>
    {
        public override EventPoint  Clone( EventPoint source, EventPoint destination, GameObject host )
        {
            // A new list is needed so the copy does not share actions with the source EventPoint.
            destination.AttachedActions = new List<ActionBase>();

            source.AttachedActions.ForEach( ( ActionBase srcAction ) => {
                    // Each action is added as a new component on the destination host, so its own
                    // EventPoint fields are cloned the same way.
                    var  newAction = CloneUtils.CloneComponent( host, srcAction ) as ActionBase;
                    destination.AttachedActions.Add( newAction );
                } );

            return destination;
        }
    }
}
