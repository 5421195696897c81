/*
 * Runs a timed mouth cycle after the story finishes: wait, raise OnRotOpen, wait
 * WaitForCarrotTime, raise OnRotClose, then wait RotOpenPeriod and repeat. A carrot passed in
 * through CarrotInRot counts only while m_rotOpen is set, and only RotOpen sets it, not the cycle.
 * A success stops the cycle, and ResetSequence restarts it unless StopSequence has run.
 */
using UnityEngine;
using System.Collections;

[ComponentDescription(Name = "Personage Logic", WorkingScene = "scene-02")]
public class PersonageLogicS2 : ComponentBase
{
	public EventPoint OnRotOpen = new EventPoint();
    public EventPoint OnRotClose = new EventPoint();
    public EventPoint OnEating = new EventPoint();
    public EventPoint OnStradaine = new EventPoint();
    public EventPoint OnWrong = new EventPoint();
    public float WaitForCarrotTime;
	public float RotOpenPeriod;
    
    bool m_stopped = false;
	bool m_rotOpen = false;
    bool m_empty = false;
    
    [GEvents.EventHandler]
    void OnMashaHided(Page.StartTellerIsDone ev)
    {
        StartCoroutine(WaitForRotOpen(0.5f));
    }

    IEnumerator WaitForRotOpen(float time)
    {
        yield return new WaitForSeconds(time);
        
		if( !m_empty )
		{
			OnRotOpen.Raise(gameObject);
			StartCoroutine(WaitForCarrot());
		}	
    }
	
    IEnumerator WaitForCarrot()
    {
        yield return new WaitForSeconds(WaitForCarrotTime);
		
        OnRotClose.Raise(gameObject);
		if( !m_empty )
		{		
			m_rotOpen = false;
			StartCoroutine(WaitForRotOpen(RotOpenPeriod));
		}
    }

    void RotOpen()
    {
		m_rotOpen = true;
    }
	
	void RotClose()
	{
		m_rotOpen = false;
	}

    void CarrotInRot()
    {
        // Feeding clears the m_empty flag set by Stradanie, so a later ResetSequence cycle opens
        // the mouth again.
        m_empty = false;

        if (m_rotOpen)
        {
            StopAllCoroutines();

            OnEating.Raise(gameObject);
        }
        else
        {
            OnWrong.Raise(gameObject);
        }
    }

    void ResetSequence()
    {
        if (!m_stopped)
        {
            StartCoroutine(WaitForRotOpen(RotOpenPeriod));
        }
    }

    void StopSequence()
    {
        m_stopped = true;
        // Nothing here clears m_stopped, so ResetSequence does nothing after this.
        collider.enabled = false;

        StopAllCoroutines();
    }

    void Stradanie()
    {
        m_empty = true;
        StopAllCoroutines();

        OnStradaine.Raise(gameObject);
    }
}
