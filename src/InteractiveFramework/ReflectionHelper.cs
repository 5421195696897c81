/*
 * Reflection lookups over types. GetAllGenericEditors maps each type argument X to the concrete
 * class that derives from genericType<X>. MethodsWith collects the instance methods that carry an
 * attribute, walking up through the base classes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace InteractiveFramework
{
    public static class ReflectionHelper
    {
        //----------------------------------------------------------------------
        // (X, type) for every concrete type that derives from genericType<X>
        public static Dictionary<Type, Type>  GetAllGenericEditors( Type genericType )
        {
            // Only the assembly that declares genericType is scanned, and a later class for the
            // same X overwrites an earlier one; for example, class FooEditor : Editor<Foo> gives
            // Foo → FooEditor.
            var  editors = new Dictionary<Type, Type>();
            foreach ( var  type in genericType.Assembly.GetTypes() )
            {
                if ( type.IsAbstract || type.IsGenericTypeDefinition )
                {
                    continue;
                }
                // The whole base chain is walked, so a class two levels below genericType<X>
                // counts too; the nearest matching base wins.
                for ( var  b = type.BaseType ; b != null ; b = b.BaseType )
                {
                    if ( b.IsGenericType && b.GetGenericTypeDefinition() == genericType )
                    {
                        editors[ b.GetGenericArguments()[ 0 ] ] = type;
                        break;
                    }
                }
            }
            return editors;
        }

        //----------------------------------------------------------------------
        // the methods of the type and its base classes, at any visibility, that carry the attribute
        public static List<MethodInfo>  MethodsWith( Type type, Type attribute )
        {
            var  methods = new List<MethodInfo>();
            for ( var  t = type ; t != null ; t = t.BaseType )
            {
                // DeclaredOnly lists each method at the class that declares it, so an override and
                // the base method it overrides are separate entries.
                foreach ( var  m in t.GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
                {
                    // inherit is false, so an override is included only if it carries the
                    // attribute itself.
                    if ( m.IsDefined( attribute, false ) )
                    {
                        methods.Add( m );
                    }
                }
            }
            return methods;
        }
    }
}
