/*
 * Global events keyed by their class type. Subscriptions keeps, per event type, delegates built
 * from objects' [EventHandler] methods. ActionEvent<T>.Call and FuncEvent<T,R>.Call take a
 * snapshot of those delegates and call them in subscription order. Handler methods are found by
 * reflection once per type and cached; a method qualifies only if it takes exactly one parameter,
 * whose type names the event. Calling an event whose class is marked Required throws when no
 * handler is subscribed.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace GEvents
{
    public enum HandlerRequirementType
    {
        Required,
        NotRequired,
    }

    /// <summary>
    /// Describes a global event: a Required event must have a handler when it is called
    /// </summary>
    [AttributeUsage( AttributeTargets.Class, Inherited = false )]
    public class EventDescriptionAttribute : Attribute
    {
        /// <summary>
        /// The default is NotRequired, so an event class without the attribute may be called with
        /// nobody listening. With Inherited = false, a subclass of a Required event isn't Required
        /// unless it carries the attribute itself.
        /// </summary>
        public HandlerRequirementType  HandlerRequirement = HandlerRequirementType.NotRequired;
    }

    /// <summary>
    /// Marks a method taking one event as its handler (AutoSubscriber subscribes it)
    /// </summary>
    [AttributeUsage( AttributeTargets.Method )]
    public class EventHandlerAttribute : Attribute
    {
    }

    /// <summary>
    /// Handlers of the global events, by event type
    /// </summary>
    public static class Subscriptions
    {
        //----------------------------------------------------------------------
        class Handler
        {
            /// <summary>
            /// Target and Method are kept so that duplicate subscriptions can be spotted and a
            /// target's handlers removed.
            /// </summary>
            public object      Target;
            public MethodInfo  Method;
            public Delegate    Call;
        }

        //----------------------------------------------------------------------
        static readonly Dictionary<Type, List<Handler>>  m_handlers = new Dictionary<Type, List<Handler>>();
        static readonly Dictionary<Type, List<MethodInfo>>  m_handlerMethods = new Dictionary<Type, List<MethodInfo>>();

        //----------------------------------------------------------------------
        static List<Handler>  HandlersOf( Type eventType )
        {
            List<Handler>  list;
            // The first lookup of a type adds an empty list for it, so even HasHandlers and ToCall
            // create entries.
            if ( m_handlers.TryGetValue( eventType, out list ) == false )
            {
                list = new List<Handler>();
                m_handlers.Add( eventType, list );
            }
            return list;
        }

        //----------------------------------------------------------------------
        // [EventHandler] methods of the type and its base classes, at any visibility
        static List<MethodInfo>  HandlerMethods( Type type )
        {
            List<MethodInfo>  methods;
            if ( m_handlerMethods.TryGetValue( type, out methods ) == false )
            {
                // Methods with any other parameter count are skipped without notice, even if
                // marked.
                methods = InteractiveFramework.ReflectionHelper.MethodsWith( type, typeof( EventHandlerAttribute ) )
                    .FindAll( m => m.GetParameters().Length == 1 );
                m_handlerMethods.Add( type, methods );
            }
            return methods;
        }

        //----------------------------------------------------------------------
        public static void  Subscribe( object target )
        {
            foreach ( var m in HandlerMethods( target.GetType() ) )
            {
                var  eventType = m.GetParameters()[ 0 ].ParameterType;
                var  list = HandlersOf( eventType );
                // A method already subscribed for this target is skipped, so enabling the same
                // object twice doesn't call its handlers twice.
                if ( list.Exists( h => h.Target == target && h.Method == m ) == false )
                {
                    // A void method becomes an Action<E>, and one with a result becomes a Func<E,
                    // R>, the shape FuncEvent expects; for example, bool Handle(Foo e) gives
                    // Func<Foo, bool>.
                    var  delegateType = m.ReturnType == typeof( void )
                        ? Expression.GetActionType( eventType )
                        : Expression.GetFuncType( eventType, m.ReturnType );
                    list.Add( new Handler { Target = target, Method = m, Call = m.CreateDelegate( delegateType, target ) } );
                }
            }
        }

        //----------------------------------------------------------------------
        public static void  Unsubscribe( object target )
        {
            foreach ( var list in m_handlers.Values )
            {
                // The target is removed from every event's list; emptied lists stay in the
                // dictionary.
                list.RemoveAll( h => h.Target == target );
            }
        }

        //----------------------------------------------------------------------
        public static bool  HasHandlers( Type eventType )
        {
            return HandlersOf( eventType ).Count > 0;
        }

        //----------------------------------------------------------------------
        // the handlers to call now; a Required event without any throws
        internal static Delegate[]  ToCall( Type eventType )
        {
            var  list = HandlersOf( eventType );
            if ( list.Count == 0 )
            {
                var  desc = (EventDescriptionAttribute) Attribute.GetCustomAttribute( eventType, typeof( EventDescriptionAttribute ) );
                if ( desc != null && desc.HandlerRequirement == HandlerRequirementType.Required )
                {
                    throw new InvalidOperationException( string.Format(
                        "Required event '{0}' is called, but it has no handler",
                        eventType.FullName
                        ) );
                }
            }
            // An array copy is returned, so handlers that subscribe or unsubscribe during the call
            // only affect later calls.
            return list.ConvertAll( h => h.Call ).ToArray();
        }
    }

    /// <summary>
    /// Global event: every subscribed handler of T is called
    /// </summary>
    public class ActionEvent<T> where T : new()
    {
        public static void  Call( T ev )
        {
            // foreach casts each delegate to Action<T>, so a handler made from a method with a
            // result is a Func and the cast throws InvalidCastException.
            foreach ( Action<T> handler in Subscriptions.ToCall( typeof( T ) ) )
            {
                handler( ev );
            }
        }

        public static void  Call()
        {
            // This needs T's parameterless constructor, which the new() constraint guarantees.
            Call( new T() );
        }
    }

    /// <summary>
    /// Global event with a result: the (last) handler's result
    /// </summary>
    public class FuncEvent<T, R> where T : new()
    {
        public static R  Call( T ev )
        {
            // With no handlers the result is default(R). With several, all of them run and the
            // last one's result wins; a void handler or another return type fails the cast to
            // Func<T, R>.
            R  result = default( R );
            foreach ( Func<T, R> handler in Subscriptions.ToCall( typeof( T ) ) )
            {
                result = handler( ev );
            }
            return result;
        }
    }
}
