using System;
using System.Collections.Generic;

namespace InteractiveFramework
{
    public static class ReflectionHelper
    {
        //----------------------------------------------------------------------
        // (X, type) for every concrete type that derives from genericType<X>
        public static Dictionary<Type, Type>  GetAllGenericEditors( Type genericType )
        {
            var  editors = new Dictionary<Type, Type>();
            foreach ( var  type in genericType.Assembly.GetTypes() )
            {
                if ( type.IsAbstract || type.IsGenericTypeDefinition )
                {
                    continue;
                }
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
    }
}
