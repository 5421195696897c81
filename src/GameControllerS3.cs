/*
 * Runs the well game as a small state machine: after the story finishes the first girl places her
 * bucket, TouchDown lowers it, TouchUp raises it one step at a time, and reaching the top opens a
 * timed window for TouchGetWater. Every height change goes through one iTween value tween on this
 * object, whose OnWellUpdate callback moves the bucket and indicator and stores the height in
 * m_currentTime. The touch handlers use that value as the start of the next tween. A successful
 * tap hands the bucket back and removes the girl from the front of Girls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[ComponentDescription(Name = "Game Controller", WorkingScene = "scene-03")]
public class GameControllerS3 : ComponentBase
{
    public ButtonData Buttons;
    public WellData Well;

    public List<GameObject> Girls;
    public EventPoint OnPlaceBucketToWell = new EventPoint();
    public EventPoint OnBucketUp = new EventPoint();
    public EventPoint OnBucketComplete = new EventPoint();
    public EventPoint OnPlaceBucketToEarth = new EventPoint();
    public EventPoint OnBucketDownFail = new EventPoint();
    public EventPoint OnQTEStart = new EventPoint();
    public EventPoint OnQTEFail = new EventPoint();
    public EventPoint OnBucketUpFail = new EventPoint();

    enum BucketState
    {
        Up,
        Down,
        GetWater,
        None,
    }

    /// <summary>
    /// Last value written by OnWellUpdate: the bucket's normalized height between 0.01 and 1, not a
    /// time.
    /// </summary>
    float m_currentTime;

    /// <summary>
    /// None before the first bucket and after each successful tap; TouchDown then lowers the bucket
    /// from full height 1.0.
    /// </summary>
    BucketState m_currentState = BucketState.None;

    //EventHandlers
    [GEvents.EventHandler]
    void OnMashaHided(Page.StartTellerIsDone ev)
    {
        NextGirls();
    }

    /// <summary>
    /// Girls must not be empty, because this sends PlaceBucket to Girls[0], and TouchGetWater later
    /// indexes the same entry.
    /// </summary>
    void NextGirls()
    {
        Buttons.Up.SendMessage("Activate");
        Buttons.Down.SendMessage("Activate");
        Buttons.Down.SendMessage("ShowHelp");

        Girls[0].SendMessage("PlaceBucket");

        OnPlaceBucketToWell.Raise(gameObject);
    }

    //Logic
    void TouchDown()
    {
        // Down is not listed, so pressing down while the bucket is already lowering does nothing.
        // Interrupting a rise or leaving the top without tapping raises OnBucketDownFail.
        switch (m_currentState)
        {
            case BucketState.Up:
                BucketDown(m_currentTime);
                OnBucketDownFail.Raise(gameObject);
                break;
            case BucketState.None:
                BucketDown(1.0f);
                break;
            case BucketState.GetWater:
                BucketDown(1.0f);
                OnBucketDownFail.Raise(gameObject);
                break;
        }
    }

    void TouchUp()
    {
        // Ignored in None and GetWater, so the bucket cannot be raised before it has been lowered
        // or while the tap window is open.
        switch (m_currentState)
        {
            case BucketState.Up:
                BucketUp(m_currentTime);
                break;
            case BucketState.Down:
                BucketUp(m_currentTime);
                break;
        }
    }

    void TouchGetWater()
    {
        // Cancels the pending WaitForQTETimer, so its failure path cannot fire after a successful
        // tap.
        StopAllCoroutines();
        iTween.Stop(Buttons.GetWater);
        Buttons.GetWater.transform.localScale = Vector3.one;
        // Disabling the collider closes the tap window; it is enabled again only in
        // OnBucketUpComplete at full height.
        Buttons.GetWater.collider.enabled = false;

        m_currentState = BucketState.None;

        Buttons.Up.SendMessage("Deactivate");
        Buttons.Down.SendMessage("Deactivate");

        OnPlaceBucketToEarth.Raise(gameObject);

        Girls[0].SendMessage("GetBucket");
        Girls.RemoveAt(0);
    }

    void BucketDown(float startVlue)
    {
        // Leaving the tap window early stops the QTE timer and the pulse, so they do not fire
        // after the bucket starts down.
        if (m_currentState == BucketState.GetWater)
        {
            StopAllCoroutines();
            iTween.Stop(Buttons.GetWater);
            Buttons.GetWater.transform.localScale = Vector3.one;
            Buttons.GetWater.collider.enabled = false;
        }
        // The wheel is restarted only on a state change, so repeated downward tweens keep one
        // continuous rotation.
        if (m_currentState != BucketState.Down)
        {
            iTween.Stop(Well.Wheel);
            iTween.RotateBy(Well.Wheel, Utils.Hash("amount", Vector3.forward,
                                             "time", Well.WheelDownRotationTime,
                                             "looptype", iTween.LoopType.loop,
                                             "easetype", iTween.EaseType.linear));
        }
        // Stops the previous height tween on this object, so its completion callback cannot fire
        // late.
        iTween.Stop(gameObject);

        m_currentState = BucketState.Down;
        // Duration scales with distance to keep the speed constant: with BucketDownTime 4 and a
        // start of 0.5, the tween runs 2 seconds down to 0.01.
        iTween.ValueTo(gameObject, Utils.Hash("from", startVlue,
                                        "to", 0.01f,
                                        "time", Well.BucketDownTime * startVlue,
                                        "easetype", iTween.EaseType.linear,
                                        "onupdate", "OnWellUpdate",
                                        "onupdatetarget", gameObject,
                                        "oncomplete", "OnBucketDownComplete",
                                        "oncompletetarget", gameObject));
    }

    void BucketUp(float startValue)
    {
        // Cancels a pending WaitForTouchUp, so pressing up within its 0.5 seconds continues the
        // climb instead of dropping the bucket.
        StopAllCoroutines();
        if (m_currentState != BucketState.Up)
        {
            iTween.Stop(Well.Wheel);
            iTween.RotateBy(Well.Wheel, Utils.Hash("amount", -Vector3.forward,
                                             "time", Well.WheelRotationTime,
                                             "looptype", iTween.LoopType.loop,
                                             "easetype", iTween.EaseType.linear));
        }
        iTween.Stop(gameObject);

        m_currentState = BucketState.Up;
        OnBucketUp.Raise(gameObject);

        // Each call climbs at most BucketUpStep, capped at 1. Example: with a step of 0.25 from
        // 0.9, the target is 1.0 and the time is BucketUpTime times 0.1/0.25, which is 0.4 of a
        // full step, so the speed stays the same.
        float toValue = startValue + Well.BucketUpStep;
        iTween.ValueTo(gameObject, Utils.Hash("from", startValue,
                                        "to", toValue > 1.0f ? 1.0f : toValue,
                                        "time", Well.BucketUpTime * ((1 - startValue >= Well.BucketUpStep) ? 1.0f : (1 - startValue) / Well.BucketUpStep),
                                        "easetype", iTween.EaseType.linear,
                                        "onupdate", "OnWellUpdate",
                                        "onupdatetarget", gameObject,
                                        "oncomplete", "OnBucketUpComplete",
                                        "oncompletetarget", gameObject));
    }

    void OnWellUpdate(float value)
    {
        Vector3 scale = Buttons.Indicator.localScale;
        scale.y = value;
        Buttons.Indicator.localScale = scale;

        Vector3 pos = Well.Bucket.transform.position;
        // Maps the value linearly between the two heights: 0 is BucketLowerPos and 1 is
        // BucketUpperPos.
        pos.y = Well.BucketLowerPos + value*(Well.BucketUpperPos - Well.BucketLowerPos);
        Well.Bucket.transform.position = pos;

        m_currentTime = value;
    }

    void OnBucketDownComplete()
    {
        iTween.Stop(Well.Wheel.gameObject);

        // State stays Down, so only TouchUp acts next; the sprite swap shows the bucket as filled.
        Buttons.Up.SendMessage("ShowHelp");

        Well.BucketFull.color = Color.white;
        Well.BucketEmpty.color = Utils.Transparent;
    }

    void OnBucketUpComplete()
    {
		// Raised after every upward step, whether or not the top was reached.
		OnBucketComplete.Raise(gameObject);
		
        // Reaching the cap of 1.0 opens the tap window; below it, the bucket waits briefly for
        // another press.
        if (m_currentTime >= 1.0f)
        {
            m_currentState = BucketState.GetWater;

            StartCoroutine(WaitForQTETimer());

            Buttons.GetWater.collider.enabled = true;

            iTween.ScaleTo(Buttons.GetWater, Utils.Hash("scale", Buttons.GWScalePulsation,
                                                  "time", Buttons.PulsationTime,
                                                  "looptype", iTween.LoopType.pingPong,
                                                  "easetype", iTween.EaseType.easeOutSine));
            // The wheel stops while the bucket waits at the top; BucketDown restarts it when the
            // window ends, because the state is not Down then.
            iTween.Stop(Well.Wheel.gameObject);
            OnQTEStart.Raise(gameObject);
        }
        else
        {
            StartCoroutine(WaitForTouchUp());
        }
    }

    IEnumerator WaitForTouchUp()
    {
        // If no TouchUp arrives within 0.5 seconds, the bucket slides back from its current height
        // and OnBucketUpFail is raised.
        yield return new WaitForSeconds(0.5f);

        BucketDown(m_currentTime);
        OnBucketUpFail.Raise(gameObject);
    }

    IEnumerator WaitForQTETimer()
    {
        // On expiry the button is reset and the bucket falls from the top, as it would after
        // pressing down in GetWater.
        yield return new WaitForSeconds(Buttons.QTETimer);

        iTween.Stop(Buttons.GetWater);
        Buttons.GetWater.transform.localScale = Vector3.one;
        Buttons.GetWater.collider.enabled = false;

        BucketDown(1.0f);

        OnQTEFail.Raise(gameObject);
    }

    /// <summary>
    /// Inspector groups: ButtonData holds the controls and tap-window timing, and WellData holds
    /// the wheel and bucket animation settings.
    /// </summary>
    [Serializable]
    public class ButtonData
    {
        public GameObject Up;
        public GameObject Down;
        public GameObject GetWater;
        public Transform Indicator;
        public float QTETimer;
        public Vector3 GWScalePulsation;
        public float PulsationTime;
    }

    [Serializable]
    public class WellData
    {
        public GameObject Wheel;
        public float WheelRotationTime;
        public float WheelDownRotationTime;

        public GameObject Bucket;
        public exSprite BucketFull;
        public exSprite BucketEmpty;
        public float BucketUpperPos;
        public float BucketLowerPos;
        public float BucketUpTime;
        public float BucketDownTime;
        public float BucketUpStep;
    }
}
