/*
 * Routes server answers to methods marked with ResponseHandler. AutoResponseSubscriber registers
 * its object's components with the ServerInteraction singleton while enabled. DoRequest gets the
 * answer from GameServer and, for each returned command, calls every handler whose
 * "controller/action" string matches, in registration order. Requests are dropped with a warning
 * while the internet isn't reachable. Update raises the global NetworkAvailabilityChanged event
 * whenever reachability changes, which components such as ActiveInactiveButton listen for.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ND.ClientServer
{
    /// <summary>
    /// Marks a method that handles the server's (controller, action) command
    /// </summary>
    [AttributeUsage( AttributeTargets.Method )]
    public class ResponseHandlerAttribute : Attribute
    {
        public readonly string  Controller;
        public readonly string  Action;

        public ResponseHandlerAttribute( string controller, string action )
        {
            Controller = controller;
            Action = action;
        }
    }

    /// <summary>
    /// The game's client of its server: requests go out while the network is there, and the
    /// commands of the answer go to their response handlers
    /// </summary>
    public class ServerInteraction : Singleton<ServerInteraction>
    {
        //----------------------------------------------------------------------
        class Handler
        {
            public string  Command;
            public Action  Call;
        }

        //----------------------------------------------------------------------
        readonly List<Handler>  m_handlers = new List<Handler>();
        /// <summary>
        /// This is the last seen reachability. It is taken in Awake, so the first Update raises
        /// nothing unless it has changed since.
        /// </summary>
        NetworkReachability  m_reachability;

        //----------------------------------------------------------------------
        static string  CommandName( string controller, string action )
        {
            // For example, ("GameInfo", "settings") gives "GameInfo/settings"; handlers and answer
            // commands are matched on this joined string.
            return controller + "/" + action;
        }

        //----------------------------------------------------------------------
        // the target's [ResponseHandler] methods, at any visibility, base classes too
        public void  Subscribe( object target )
        {
            foreach ( var m in InteractiveFramework.ReflectionHelper.MethodsWith( target.GetType(), typeof( ResponseHandlerAttribute ) ) )
            {
                var  attr = (ResponseHandlerAttribute) Attribute.GetCustomAttribute( m, typeof( ResponseHandlerAttribute ) );
                // Creating an Action delegate needs a method with no parameters returning void;
                // any other signature makes CreateDelegate throw. Subscribing the same target
                // twice adds its handlers twice, so each then runs twice per command.
                m_handlers.Add( new Handler {
                    Command = CommandName( attr.Controller, attr.Action ),
                    Call = (Action) m.CreateDelegate( typeof( Action ), target )
                } );
            }
        }

        //----------------------------------------------------------------------
        public void  Unsubscribe( object target )
        {
            // Handlers are removed by delegate target, so all of that object's handlers go,
            // whatever command they serve.
            m_handlers.RemoveAll( h => h.Call.Target == target );
        }

        //----------------------------------------------------------------------
        public void  DoRequest( string controller, string action )
        {
            if ( Application.internetReachability == NetworkReachability.NotReachable )
            {
                Debug.LogWarning( Logs.Fmt( "Network isn't reachable: request '{0}' is dropped", CommandName( controller, action ) ) );
                return;
            }

            // Each answer entry pairs a controller (Key) with an action (Value).
            foreach ( var command in GameServer.Answer( controller, action ) )
            {
                string  name = CommandName( command.Key, command.Value );
                // FindAll returns a new list, so a handler that subscribes or unsubscribes while
                // running doesn't disturb this loop.
                foreach ( var handler in m_handlers.FindAll( h => h.Command == name ) )
                {
                    handler.Call();
                }
            }
        }

        //----------------------------------------------------------------------
        void  Awake()
        {
            m_reachability = Application.internetReachability;
        }

        //----------------------------------------------------------------------
        void  Update()
        {
            if ( m_reachability != Application.internetReachability )
            {
                m_reachability = Application.internetReachability;
                // Any change counts, including one between carrier and local network;
                // NetworkAvailable is true for every state but NotReachable.
                GEvents.ActionEvent<ND.Network.NetworkAvailabilityChanged>.Call( new ND.Network.NetworkAvailabilityChanged {
                    NetworkAvailable = m_reachability != NetworkReachability.NotReachable
                } );
            }
        }
    }

    /// <summary>
    /// Subscribes the [ResponseHandler] methods of every component on its object while it is enabled
    /// </summary>
    public class AutoResponseSubscriber : MonoBehaviour
    {
        void  OnEnable()
        {
            foreach ( var component in GetComponents<MonoBehaviour>() )
            {
                ServerInteraction.Instance.Subscribe( component );
            }
        }

        void  OnDisable()
        {
            // When no ServerInteraction exists, unsubscribing is skipped, so disabling doesn't go
            // through Instance then.
            if ( Singleton<ServerInteraction>.Exists )
            {
                foreach ( var component in GetComponents<MonoBehaviour>() )
                {
                    ServerInteraction.Instance.Unsubscribe( component );
                }
            }
        }
    }
}

namespace ND.Network
{
    public class NetworkAvailabilityChanged : GEvents.ActionEvent<NetworkAvailabilityChanged>
    {
        public bool  NetworkAvailable;
    }
}
