/*
 * A typed base for field cloning methods: the untyped ISpecialCloning call casts its arguments to
 * T and forwards them to Clone.
 */
using System;
using UnityEngine;

namespace InteractiveFramework
{
    [AttributeUsage( AttributeTargets.Field )]
    public class SpecialCloningAttribute : Attribute {}

    public abstract class FieldCloningMethod<T> : ISpecialCloning
    {
        object ISpecialCloning.ClonePostprocess( object source, object destination, GameObject host )
        {
            // The casts throw InvalidCastException if the values are not of type T.
            return this.Clone( (T)source, (T)destination, host );
        }

        public abstract T  Clone( T source, T destination, GameObject host );
    }
}
