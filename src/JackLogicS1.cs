/*
 * Moves the character sideways one step at a time. NextCarrot tweens it by the given x distance
 * over MoveTime, raising OnMove at the start and OnIdle at the end. A StartTellerIsDone event
 * turns its collider on, and ShowHelp raises OnShowHelp only the first time it is called.
 */
using UnityEngine;


[ComponentDescription(
    Name = "Jack Logic",
    WorkingScene = "scene-01"
)]
public class JackLogicS1 : ComponentBase
{
    public float MoveTime ;
    
    bool m_showHelp ;
    
    [GEvents.EventHandler]
    void OnMashaHided(Page.StartTellerIsDone ev)
    {
        collider.enabled = true ;
    }
    
    void ShowHelp()
    {
        if ( ! m_showHelp ) {
            m_showHelp = true ;
            OnShowHelp.Raise(gameObject) ;
        }
    }
    
    // Cabbage-selector interface
    
    void NextCarrot(float distance)
    {
        Vector3 startPos = transform.position ;
        Vector3 endPos = new Vector3(startPos.x + distance, startPos.y, startPos.z) ;
        
        iTween.MoveTo(gameObject, Utils.Hash(
            "position", endPos,
            "time",      MoveTime,
            "easetype",  iTween.EaseType.linear,
            
            "oncomplete", "OnMoveNextCarrotComplete",
            "oncompletetarget", gameObject
        )) ;
        
        // The collider stays off until OnMoveNextCarrotComplete turns it back on at the end of the
        // move.
        collider.enabled = false ;
        OnMove.Raise(gameObject) ; // notify about start moving
    }
    
    void OnMoveNextCarrotComplete()
    {
        OnIdle.Raise(gameObject) ;
        collider.enabled = true ;
    }
    
    
    // event
    
    public EventPoint OnMove = new EventPoint() ;
    public EventPoint OnIdle = new EventPoint() ;
    public EventPoint OnShowHelp = new EventPoint() ;
}
