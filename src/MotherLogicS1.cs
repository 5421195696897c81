/*
 * Drives the mother in the carrot scene: once the story finishes her collider is enabled, touching
 * her hides the current carrot and asks Jack to show help, NextCarrot walks her to the next entry
 * of SourceCarrots, and ThrowCarrot sends a copy of Carrot up and back down onto the current
 * carrot's spot. m_currentCarrot selects the SourceCarrots entry for all of these, and the
 * collider is off while she moves or after a touch until a thrown carrot lands.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ComponentDescription(Name = "Mother Logic", WorkingScene = "scene-01")]
public class MotherLogicS1 : ComponentBase
{
    public EventPoint OnMove = new EventPoint();
    public EventPoint OnIdle = new EventPoint();
    public EventPoint OnGetCarrot = new EventPoint();
    public EventPoint OnHideCarrot = new EventPoint();
    public EventPoint OnHideAndDestroyCarrot = new EventPoint();
    public EventPoint OnShowCarrot = new EventPoint();
    public EventPoint OnShowCollectedCarrot = new EventPoint();

    public GameObject Jack;
    public GameObject Carrot;
	
	public Transform SourcePlaceCarrot;
	public Transform ThrowTargetCarrot;

	public List<CarrotData> SourceCarrots;
	public float ThrowTime;
	public float MoveTime;
	
	private int m_currentCarrot = 0;

    //EventHandlers
    [GEvents.EventHandler]
    void OnMashaHided(Page.StartTellerIsDone ev)
    {
        collider.enabled = true;
    }
	
	//Logic
	void Touch()
	{
        OnGetCarrot.Raise(gameObject);
        // This event is raised on the carrot object itself, not on the mother.
        OnHideCarrot.Raise(SourceCarrots[m_currentCarrot].Carrot);
		
		collider.enabled = false;
		
		Jack.SendMessage("ShowHelp");
	}
	
	void NextCarrot()
	{
        OnShowCollectedCarrot.Raise(SourceCarrots[m_currentCarrot].CollectedCarrot);
		// At the last carrot, only the collected carrot is shown; the index stays the same and she
		// does not move.
		if(m_currentCarrot >= SourceCarrots.Count-1) return;
		
		m_currentCarrot++;
		
		// Only the x distance is used, and it is always added to the right: carrots at x 2 and x 5
		// give a step of 3, which Jack also receives.
		float moveStep = Mathf.Abs(SourceCarrots[m_currentCarrot].Carrot.transform.position.x - SourceCarrots[m_currentCarrot-1].Carrot.transform.position.x);
		
		Vector3 movePos = transform.position;
		movePos.x += moveStep;
		
        OnMove.Raise(gameObject);
        iTween.MoveTo(gameObject, Utils.Hash("position", movePos, "time", MoveTime, "easetype", iTween.EaseType.linear, "oncomplete", "OnMoveNextCarrotComplete", "oncompletetarget", gameObject));
		Jack.SendMessage("NextCarrot", moveStep);
		
		collider.enabled = false;
	}
	
	void OnMoveNextCarrotComplete()
	{
        OnIdle.Raise(gameObject);
		collider.enabled = true;
	}
	
	void ThrowCarrot()
	{
        GameObject carrot = (GameObject)Instantiate(Carrot, SourcePlaceCarrot.position, Quaternion.identity);


        iTween.MoveTo(carrot, Utils.Hash("position", ThrowTargetCarrot.position, "time", ThrowTime, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnThrowUpComplete", "oncompleteparams", carrot, "oncompletetarget", gameObject));
        // The spin lasts ThrowTime*2, matching the up and down legs of ThrowTime each.
        iTween.RotateBy(carrot, Utils.Hash("amount", Vector3.forward, "time", ThrowTime*2.0f, "easetype", iTween.EaseType.linear));
	}
	
	void OnThrowUpComplete(GameObject carrot)
	{
		// The landing spot is read when this leg starts, using the carrot index at that moment.
		iTween.MoveTo(carrot, Utils.Hash("position", SourceCarrots[m_currentCarrot].Carrot.transform.position, "time", ThrowTime, "easetype", iTween.EaseType.easeInSine, "oncomplete", "OnThrowDownComplete", "oncompleteparams", carrot, "oncompletetarget", gameObject));
	}
	
	void OnThrowDownComplete(GameObject carrot)
	{
		carrot.collider.enabled = false;
		
        OnHideAndDestroyCarrot.Raise(carrot);
        OnShowCarrot.Raise(SourceCarrots[m_currentCarrot].Carrot);
		
		collider.enabled = true;
	}
	
	[Serializable]
	public class CarrotData
	{
		public GameObject Carrot;
        public GameObject CollectedCarrot;
	}
}
