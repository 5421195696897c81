/*
 * A "Call Method" action that invokes a public static method chosen by type name and method name,
 * with int, float or string arguments stored on the component. TypeEntry turns a System.Type into
 * an assembly kind plus a full name that can be stored, and turns it back on use. SetUsedType and
 * SetMethod fill MethodName and CallParameters from reflection, and DoActionImpl later resolves
 * and invokes the method from those stored values. GetSuitableMethods and CanCall decide which
 * methods qualify. GetSuitableTypes caches, in one static shared by all instances, the sorted list
 * of types that have at least one such method.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;

[ComponentDescriptionAttribute( Name = "Call Method", TargetUnused = true )]
public class ActionCallMethod : ActionBase
{
    //--------------------------------------------------------------------------
    public enum AssemblyType
    {
        /// <summary>
        /// Unknown is the default for a fresh TypeEntry and makes GetRealType throw, so SetType
        /// must run before the entry is resolved.
        /// </summary>
        Unknown,
        Engine,
        Local
    }

    //--------------------------------------------------------------------------
    public enum ParameterType
    {
        Unknown,
        Integer,
        Float,
        String,
        Object,
    }

    //--------------------------------------------------------------------------
    [Serializable]
    public class TypeEntry
    {
        /// <summary>
        /// The type is kept as an assembly kind and a full name instead of a Type, and GetRealType
        /// rebuilds the Type from these two values.
        /// </summary>
        public AssemblyType  AssemblyOfType = AssemblyType.Unknown;

        public string  TypeName = string.Empty;

        //----------------------------------------------------------------------
        public void  SetType( System.Type t )
        {
            // Only two assemblies are accepted: the one that holds ActionBase (Local) and the one
            // that holds Application (Engine); any other type throws and leaves the entry
            // unchanged.
            if ( Assembly.GetAssembly( t ) == Assembly.GetAssembly( typeof( ActionBase ) ) )
            {
                AssemblyOfType = AssemblyType.Local;
            }
            else
            if ( Assembly.GetAssembly( t ) == Assembly.GetAssembly( typeof( Application ) ) )
            {
                AssemblyOfType = AssemblyType.Engine;
            }
            else
            {
                throw new System.ArgumentException( string.Format(
                        "Can't use this type [{0}] - assembly !",
                        t
                        ) );
            }
            TypeName = t.FullName;
        }

        //----------------------------------------------------------------------
        public System.Type  GetRealType()
        {
            // Picks the assembly from the stored kind, then looks the name up in it; an Unknown
            // kind, an empty name or a name missing from that assembly each throw
            // InvalidOperationException.
            Assembly  asm = null;
            switch ( AssemblyOfType )
            {
                case AssemblyType.Local :  asm = Assembly.GetAssembly( typeof( ActionBase ) );  break;
                case AssemblyType.Engine:  asm = Assembly.GetAssembly( typeof( Application ) );  break;
                case AssemblyType.Unknown: throw new System.InvalidOperationException(
                    "Attempt to GetType, but assembly is unknown !" );
            }

            if ( string.IsNullOrEmpty( TypeName ) )
            {
                throw new System.InvalidOperationException(
                    "Attempt to GetType, but TypeName is unknown !" );
            }
            var  type = asm.GetType( TypeName );
            if ( type == null )
            {
                throw new System.InvalidOperationException( string.Format(
                    "Fail to GetType( '{0}' ) when assembly is [{1}]",
                    TypeName,
                    AssemblyOfType
                    ) );
            }

            return type;
        }
    }

    //--------------------------------------------------------------------------
    [Serializable]
    public class  ParameterEntry
    {
        /// <summary>
        /// One argument slot that holds a value for every kind, of which only the field selected by
        /// ParameterType is used.
        /// </summary>
        public int     IntParam = default( int );
        public float   FloatParam = default( float );
        public UnityEngine.Object  ObjectParam = default( UnityEngine.Object );
        public string  Name = string.Empty;
        public ParameterType  ParameterType = ParameterType.Integer;
        public string  StringParam = string.Empty;

        //----------------------------------------------------------------------
        public System.Object  GetParam()
        {
            // Returns the selected value boxed, for example an Integer entry with IntParam 5 gives
            // a boxed Int32 5; Unknown matches no case and yields null.
            System.Object  result = null;
            switch ( this.ParameterType )
            {
                case ParameterType.Integer:  result = IntParam;  break;
                case ParameterType.Float:   result = FloatParam;  break;
                case ParameterType.String:  result = StringParam;  break;
                case ParameterType.Object:  result = ObjectParam;  break;
            }
            return result;
        }
    }

    //--------------------------------------------------------------------------
    public TypeEntry  UsedType = new TypeEntry();
    /// <summary>
    /// Empty means no method is chosen, and DoActionImpl then does nothing.
    /// </summary>
    public string     MethodName = string.Empty;
    public List<ParameterEntry>  CallParameters = new List<ParameterEntry>();

    //--------------------------------------------------------------------------
    protected override void  DoActionImpl( GameObject target )
    {
        // Nothing is called until both a type and a method name are set.
        if ( string.IsNullOrEmpty( UsedType.TypeName ) == false
            && string.IsNullOrEmpty( MethodName ) == false )
        {
            System.Type  realType = UsedType.GetRealType();
            // The overload is found by name plus the runtime type of each stored value; for
            // example one String entry makes "Foo" match Foo(string) and not Foo(int).
            var  mi = realType.GetMethod( MethodName, CallParameters.ConvertAll( p => p.GetParam().GetType() ).ToArray() );
            if ( mi == null )
            {
                throw new System.InvalidOperationException( string.Format(
                    "Can't call method [{0}] on [{1}]",
                    MethodName,
                    realType
                    ) );
            }
            // Null is passed as the target because only static methods are listed; a parameterless
            // method gets a null argument array.
            if ( CallParameters.Count == 0 )
            {
                mi.Invoke( null, null );
            }
            else
            {
                // Arguments are passed in the same order as CallParameters, which SetMethod built
                // in the method's declared parameter order.
                object[]  paramList = new object[ CallParameters.Count ];

                for ( int i = 0 ; i < CallParameters.Count ; ++i )
                {
                    paramList[ i ] = CallParameters[ i ].GetParam();
                }
                mi.Invoke( null, paramList );
            }
        }
    }

    //--------------------------------------------------------------------------
    public void  SetUsedType( System.Type t )
    {
        // SetType throws for types outside the two accepted assemblies, and in that case nothing
        // below runs.
        UsedType.SetType( t );
        // Clearing the name first keeps SetMethod from returning early when the new type has a
        // method with the same name as before, so its parameters are rebuilt.
        MethodName = string.Empty;
        var  sm = SuitableMethods;
        // The first suitable method is selected by default, or none if the type has no suitable
        // methods.
        SetMethod( sm.Length <= 0 ? string.Empty : sm[ 0 ] );
    }

    //--------------------------------------------------------------------------
    public string[]  SuitableMethods
    {
        get {
            // Returns an empty array when no type is set; overloads show up as repeated names, one
            // per suitable method.
            string[]  names = new string[ 0 ];
            if ( string.IsNullOrEmpty( UsedType.TypeName ) == false )
            {
                List<MethodInfo>  sm = GetSuitableMethods( UsedType.GetRealType() );
                names = new string[ sm.Count ];
                for ( int i = 0 ; i < sm.Count ; ++i )
                {
                    names[ i ] = sm[ i ].Name;
                }
            }
            return names;
        }
    }

    //--------------------------------------------------------------------------
    static ParameterEntry  ParamEntryFromInfo( ParameterInfo paramInfo )
    {
        // Maps a reflected parameter to a slot: Int32, float and String are the only kinds
        // produced here, and any other type throws.
        System.Type realType = paramInfo.ParameterType;

        ParameterEntry  param = new ParameterEntry {
            Name = paramInfo.Name,
            ParameterType = ParameterType.Unknown,
        };

        if ( realType == typeof( Int32 ) )
        {
            param.ParameterType = ParameterType.Integer;
        }
        else
        if ( realType == typeof( float ) )
        {
            param.ParameterType = ParameterType.Float;
        }
        else
        if ( realType == typeof( String ) )
        {
            param.ParameterType = ParameterType.String;
        }
        if ( param.ParameterType == ParameterType.Unknown )
        {
            throw new System.InvalidOperationException( string.Format(
                "Unsupported parameter type [{0}]",
                realType
                ) );
        }
        return param;
    }

    //--------------------------------------------------------------------------
    public void  SetMethod( string methodName )
    {
        // Calling again with the current name keeps the existing parameter values.
        if ( methodName == MethodName )
        {
            return;
        }

        // The old choice is cleared before lookup, so if the lookup throws, the component is left
        // with no method and no parameters.
        MethodName = string.Empty;
        CallParameters.Clear();

        if ( string.IsNullOrEmpty( methodName ) == false )
        {
            System.Type  realType = UsedType.GetRealType();
            // The first suitable method with that name is taken, so for overloads the parameters
            // come from whichever one GetSuitableMethods lists first.
            var  mi = GetSuitableMethods( realType ).Find( m => m.Name == methodName );
            
            if ( mi == null )
            {
                throw new System.ArgumentException( string.Format(
                    "Can't set method [{0}] form type [{1}]",
                    methodName,
                    UsedType.TypeName
                    ) );
            }

            foreach ( var  param in mi.GetParameters() )
            {
                CallParameters.Add( ParamEntryFromInfo( param ) );
            }
            // The name is stored only after every parameter slot was built, so an unsupported
            // parameter leaves MethodName empty.
            MethodName = methodName;
        }
    }

    //--------------------------------------------------------------------------
    static bool  CanCall( MethodInfo mi )
    {
        // A method qualifies only if every parameter is int, float or string, and a method with no
        // parameters qualifies as well.
        foreach ( var  param in mi.GetParameters() )
        {
            if ( param.ParameterType != typeof( Int32 )
                && param.ParameterType != typeof( float )
                && param.ParameterType != typeof( String ) )
            {
                return false;
            }
        }
        return true;
    }

    //--------------------------------------------------------------------------
    static List<MethodInfo>  GetSuitableMethods( System.Type t )
    {
        List<MethodInfo>  methods = new List<MethodInfo>();
        // Only public static methods are considered, which matches the null target used when
        // invoking.
        var  mset = t.GetMethods( BindingFlags.Static|BindingFlags.Public|BindingFlags.InvokeMethod );
        if ( mset.Length > 0 )
        {
            var  isAccessor = new Predicate<MethodInfo>(
                (MethodInfo m) => {
                    // Property getters and setters are compiled as special-name methods with these
                    // prefixes and are left out, so only plain methods are listed.
                    return m.IsSpecialName && ( m.Name.StartsWith( "get_" ) || m.Name.StartsWith( "set_" ) );
                } );

            foreach ( var  mi in mset )
            {
                if ( isAccessor( mi ) == false && CanCall( mi ) )
                {
                    methods.Add( mi );
                }
            }
        }
        return methods;
    }

    //--------------------------------------------------------------------------
    public class SuitableTypeEntries
    {
        /// <summary>
        /// Types and TypeNames are parallel: index i in TypeNames is the FullName of Types[i].
        /// </summary>
        public List<System.Type>  Types = new List<System.Type>();
        public string[]  TypeNames = null;
    }

    //--------------------------------------------------------------------------
    static SuitableTypeEntries  m_suitableTypes = null;

    //--------------------------------------------------------------------------
    public static SuitableTypeEntries  GetSuitableTypes()
    {
        // Built once on first call and then reused for the life of the process, so types added
        // later are not seen.
        if ( m_suitableTypes == null )
        {
            m_suitableTypes = new SuitableTypeEntries();

            var  step = new System.Action<Assembly>(
                    (Assembly asm) => {
                        foreach ( var  t in asm.GetTypes() )
                        {
                            // A type is listed only if it has at least one static method that
                            // passes CanCall and is not an accessor.
                            if ( GetSuitableMethods( t ).Count > 0 )
                            {
                                m_suitableTypes.Types.Add( t );
                            }
                        }
                    }
                );

            step.Invoke( Assembly.GetAssembly( typeof( ActionBase ) ) );
            step.Invoke( Assembly.GetAssembly( typeof( Application) ) );

            // Sorting by FullName mixes the Local and Engine types into a single alphabetical
            // list.
            m_suitableTypes.Types.Sort( (System.Type t1, System.Type t2) => {
                        return t1.FullName.CompareTo( t2.FullName );
                    } );

            // TypeNames is filled after the sort, so it follows the sorted order.
            m_suitableTypes.TypeNames = new string[ m_suitableTypes.Types.Count ];
            for ( int i = 0 ; i < m_suitableTypes.Types.Count ; ++i )
            {
                m_suitableTypes.TypeNames[ i ] = m_suitableTypes.Types[ i ].FullName;
            }
        }
        return m_suitableTypes;
    }
}
