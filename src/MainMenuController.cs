/*
 * Asks the server for the main menu "show" response when the menu appears. If that response has
 * not arrived, it asks again when the network comes back while scene 0 is loaded.
 */
using UnityEngine;
using ND.ClientServer ;


[RequireComponent(typeof(AutoSubscriber))]
[RequireComponent(typeof(ND.ClientServer.AutoResponseSubscriber))]
public class MainMenuController : MonoBehaviour {

	bool m_requestIsProcessed ;
    
    [ND.ClientServer.ResponseHandler("MainMenu", "show")]
    void HandleResponse()
    {
        // Once the response is handled, later network changes no longer trigger a request.
        m_requestIsProcessed = true ;
    }
   
   [GEvents.EventHandler]
   void HandleMenuShowed(AppLaunchState.MainMenuShowed ev)
   {
       ServerInteraction.Instance.DoRequest("MainMenu", "show") ;
   }
   
   [GEvents.EventHandler]
   void NetworkAvailabilityChanged(ND.Network.NetworkAvailabilityChanged ev)
   {
        if ( ev.NetworkAvailable && Application.loadedLevel == 0 && ! m_requestIsProcessed ) {
            ServerInteraction.Instance.DoRequest("MainMenu", "show") ;
        }
   }
}
