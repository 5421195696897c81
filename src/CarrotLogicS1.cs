/*
 * When an object tagged Player enters the trigger, the carrot raises OnFly and flies along a
 * three-point arc to TargetFly while spinning without end. When it arrives it stops all its tweens
 * and raises OnTarget.
 */
using UnityEngine;


[ComponentDescription(
    Name = "Carrot Logic",
    WorkingScene = "scene-01"
)]
public class CarrotLogicS1 : ComponentBase
{
    public Transform    TargetFly ;
    public Transform    UpperPoint ;
    public float        FlyTime ;
    public float        RotateTime ;
    
    void OnTriggerEnter(Collider colliderInfo)
    {
        if ( colliderInfo.gameObject.tag == "Player" ) {
            
            OnFly.Raise(gameObject) ;
            
            // fly
            collider.enabled = false ;
            // Any tween already running on the carrot is stopped before the flight path starts.
            iTween.Stop(gameObject) ;
            
            Vector3 middle = transform.position ;
            // The middle point is halfway between carrot and target on x but always to the right,
            // because the half-distance is taken as an absolute value. For example, a carrot at x
            // 2 and a target at x -4 give a middle x of 5. The height comes from UpperPoint.
            middle.x += Mathf.Abs((TargetFly.position.x - transform.position.x)/2f) ;
            middle.y  = UpperPoint.position.y ;
            
            iTween.MoveTo(gameObject, Utils.Hash(
                "path",     new [] { transform.position, middle, TargetFly.position },
                "time",     FlyTime,
                "easetype", iTween.EaseType.linear,
                
                "oncomplete",       "OnFlyComplete",
                "oncompletetarget", gameObject
            )) ;
            
            // rotate
            iTween.RotateBy(gameObject, Utils.Hash(
                "amount",   -Vector3.forward,
                "time",     RotateTime,
                "looptype", iTween.LoopType.loop,
                "easetype", iTween.EaseType.linear
            )) ;
        }
    }
    
    void OnFlyComplete()
    {
        // Stopping here also ends the looping rotation, which would otherwise run forever.
        iTween.Stop(gameObject) ;
        
        OnTarget.Raise(gameObject) ;
    }
    
    public EventPoint OnTarget = new EventPoint() ;
    public EventPoint OnFly = new EventPoint() ;
}
