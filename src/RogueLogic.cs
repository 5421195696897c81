/*
 * Animates one wolf through a spawn, a touch window and one of two endings. Spawn hides the wolf
 * at zero scale, grows it to ScaleGross and shrinks it back to the scale saved in Start, then
 * enables the collider and starts a WaitingTouchTime countdown. A touch before the countdown ends
 * pops the wolf, shrinks it to nothing and returns it to its saved position; if the countdown ends
 * first, the wolf vanishes and reappears at Dummy_TargetForFear with ScaleFearMode. Each step is
 * chained through iTween oncomplete callbacks on this object.
 */
using UnityEngine;
using System.Collections;

[ComponentDescription(Name = "Rogue Logic", WorkingScene = "scene-06")]
public class RogueLogic : ComponentBase
{
    public EventPoint OnSpawn = new EventPoint();
    public EventPoint OnFearing = new EventPoint();
    public EventPoint OnShowHelp = new EventPoint();

    public GameObject HelpHand;

    public Transform Dummy_Help; 
    public Transform Dummy_TargetForFear;

    public Vector3 ScaleGross;
    public Vector3 ScaleFearMode;

    public float ScaleGrossTime;
    public float ScaleSmallTime;
    public float DelaySpawnTime;
    public float WaitingTouchTime;

    private Vector3 m_storePosition = Vector3.zero;
    private Vector3 m_storeScale = Vector3.zero;

    private bool m_showHelp = false;

    /// <summary>
    /// Saved once; later hides and restarts return to these values, so the pose at start defines
    /// the wolf's resting state.
    /// </summary>
    void Start ()
    {
        m_storePosition = transform.position;
        m_storeScale = transform.localScale;
	}

    void GameComplete()
    {
        StopAllCoroutines();
        collider.enabled = false;

        // Runs the same pop-and-hide ending as Touch, ending with the wolf back at its saved
        // position.
        iTween.ScaleTo(gameObject, Utils.Hash("scale", ScaleGross,
                                                "time", ScaleSmallTime,
                                                "easetype", iTween.EaseType.linear,
                                                "oncomplete", "OnGrossComplete",
                                                "oncompletetarget", gameObject));
    }

    void Spawn(bool delayed)
    {
        // The collider stays off until OnSpawnComplete, so the wolf cannot be touched while it
        // grows or waits out DelaySpawnTime.
        collider.enabled = false;
        transform.localScale = Vector3.zero;

        if (!delayed)
        {
            SpawnAction();
        }
        else
        {
            StartCoroutine(WaitForDelaySpawnTime());
        }
    }
	
	IEnumerator WaitForDelaySpawnTime()
	{
		yield return new WaitForSeconds(DelaySpawnTime);
		SpawnAction();
	}
	
	void SpawnAction()
	{
		OnSpawn.Raise(gameObject);
		
		iTween.ScaleTo(gameObject, Utils.Hash("scale", ScaleGross,
											"time", ScaleGrossTime,
											"easetype", iTween.EaseType.linear,
											"oncomplete", "OnUpComplete",
											"oncompletetarget", gameObject));
	}

    void OnUpComplete()
    {
        iTween.ScaleTo(gameObject, Utils.Hash("scale", m_storeScale,
                                        "time", ScaleSmallTime,
                                        "easetype", iTween.EaseType.linear,
                                        "oncomplete", "OnSpawnComplete",
                                        "oncompletetarget", gameObject));
    }

    void OnSpawnComplete()
    {
        collider.enabled = true;
        StartCoroutine(WaitForWaitingTouchTime());

        // The help hand is placed only after the first completed spawn of this component.
        if (!m_showHelp)
        {
            m_showHelp = true;
            // Detaching first makes the 0.5 scale a world scale; assigning the parent back keeps
            // that world scale and the position, so the hand then follows the wolf. Only x and y
            // are taken from Dummy_Help, and z is kept.
            HelpHand.transform.parent = null;
            HelpHand.transform.localScale = new Vector3(0.5f,0.5f,1);
            Vector3 pos = HelpHand.transform.position;

            pos.x = Dummy_Help.position.x;
            pos.y = Dummy_Help.position.y;
            HelpHand.transform.position = pos;

            HelpHand.transform.parent = this.transform;


            OnShowHelp.Raise(gameObject);
        }
    }

    IEnumerator WaitForWaitingTouchTime()
    {
        yield return new WaitForSeconds(WaitingTouchTime);
        // Turning the collider off ends the touch window before the wolf shrinks away.
        collider.enabled = false;

        iTween.ScaleTo(gameObject, Utils.Hash("scale", Vector3.zero,
                                        "time", ScaleGrossTime,
                                        "easetype", iTween.EaseType.linear,
                                        "oncomplete", "OnHideForFearComplete",
                                        "oncompletetarget", gameObject));
    }

    void OnHideForFearComplete()
    {
        iTween.Stop(gameObject);
        transform.parent = null;
        transform.position = Dummy_TargetForFear.position;
        OnFearing.Raise(gameObject);

        iTween.ScaleTo(gameObject, Utils.Hash("scale", ScaleFearMode,
                                        "time", ScaleGrossTime,
                                        "easetype", iTween.EaseType.linear));
    }

    void Touch()
    {
        // Stops the touch countdown so the fear ending cannot start after a touch.
        StopAllCoroutines();
        collider.enabled = false;

        iTween.ScaleTo(gameObject, Utils.Hash("scale", ScaleGross,
                                                "time", ScaleSmallTime,
                                                "easetype", iTween.EaseType.linear,
                                                "oncomplete", "OnGrossComplete",
                                                "oncompletetarget", gameObject));
    }

    void OnGrossComplete()
    {
        iTween.ScaleTo(gameObject, Utils.Hash("scale", Vector3.zero,
                                                  "time", ScaleGrossTime,
                                                  "easetype", iTween.EaseType.linear,
                                                  "oncomplete", "OnHideComplete",
                                                  "oncompletetarget", gameObject));
    }

    void OnHideComplete()
    {
        iTween.Stop(gameObject);
        // Scale stays zero here; the next Spawn grows the wolf again.
        transform.position = m_storePosition;
    }
    
    [GEvents.EventHandler]
    void OnRestartGame(ActionRestartGame.RestartGame ev)
    {
        // Restores the pose saved in Start, undoing the fear-mode move and scale.
        transform.position = m_storePosition;
        transform.localScale = m_storeScale;
    }
}
