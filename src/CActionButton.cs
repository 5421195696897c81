/*
 * Runs a touch-the-right-button game. Button positions are shuffled at start. After
 * Page.StartTellerIsDone the buttons pulse one after another and touches are accepted. The
 * expected action advances TREE, STANDUP, CRY; it is kept in m_currentTrueAction and pushed to
 * Personage by SendMessage. A touch dims every button until AnimationComplete judges the chosen
 * action, advances or finishes, and re-enables them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Вся логика по управлению кнопками
/// </summary>
[ComponentDescription(Name="Action Button Logic Component", WorkingScene="scene-11")]
[RequireComponent(typeof(AutoSubscriber))]
public class CActionButton : ComponentBase 
{


	/// <summary>
	/// Класс реагирующий на касания кнопок
	/// </summary>
	[GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
	public class ActionTouch : GEvents.ActionEvent<ActionTouch>
	{
		public enum ActionType
		{
			TREE,
			STANDUP,
			CRY,
			EAT,
			KICK,
			NONE
		}

		public ActionType TypeAction;
		public GameObject Sender = null;
	}
	
	
	/// <summary>
	/// Коллекция кнопок, которые будут управлять шотом
	/// </summary>
	[SerializeField] public List<GameObject> ActionButtons;
	
	public GameObject Personage = null;
	
	public EventPoint OnGoodAction = new EventPoint();
	public EventPoint OnBadAction = new EventPoint();
	public EventPoint OnFinish = new EventPoint();
	
	/// <summary>
	/// Starts as TREE, the enum's first member, so the expected sequence begins there.
	/// </summary>
	private ActionTouch.ActionType m_currentTrueAction;
	/// <summary>
	/// NONE means no correct action is awaiting judgement; touches are ignored while it holds
	/// anything else.
	/// </summary>
	private ActionTouch.ActionType m_currentAction = ActionTouch.ActionType.NONE;
	
	private List<GameObject> m_currentActionButtonPosition = null;
	
	private bool m_startGame = false;
	
	private int m_currentIconPulse = 0;
	
	private void Start()
	{
		// Positions are read from ActionButtons in its order and handed out to the permuted list,
		// so entry i of m_currentActionButtonPosition ends at the i-th original slot.
		m_currentActionButtonPosition = Randomizer.PermutateList(ActionButtons);
		
		List<Vector3> posContainer = new List<Vector3>();
		
		foreach(GameObject go in ActionButtons)
			posContainer.Add(go.transform.position);
		
		for (int i = 0; i < m_currentActionButtonPosition.Count; ++i)
			m_currentActionButtonPosition[i].transform.position = posContainer [i];
	}
	
	[GEvents.EventHandler]
	private void OnMashaHided(Page.StartTellerIsDone ev)
	{
		// The game opens only here, after Personage has been told the first expected action.
		Personage.SendMessage("SetCurrentTrueAction", m_currentTrueAction);
		m_startGame = true;
		IconPulsation();
	}
	
	private void IconPulsation()
	{
		GameObject icon = m_currentActionButtonPosition[m_currentIconPulse];
		
		// Grows the icon by 1.25 over 0.1 s; OnUpComplete then divides the scale by 1.25 over 0.25
		// s, returning it to its earlier size.
		iTween.ScaleTo (icon, Utils.Hash (
			"scale", icon.transform.localScale * 1.25f,
			"time", 0.1,
			"easetype", iTween.EaseType.linear,
			"oncomplete", "OnUpComplete",
			"oncompletetarget", gameObject,
			"oncompleteparams", icon		
			));
		
		StartCoroutine(WaitForNextPulsation());
	}

	private void OnUpComplete(GameObject icon)
	{
		iTween.ScaleTo (icon, Utils.Hash (
			"scale", icon.transform.localScale / 1.25f,
			"time", 0.25f,
			"easetype", iTween.EaseType.linear
			));
	}
	
	private IEnumerator WaitForNextPulsation()
	{
		yield return new WaitForSeconds(0.1f);
		
		// m_currentIconPulse is never reset, so the sweep runs once; with five icons, pulses start
		// at 0, 0.1, 0.2, 0.3 and 0.4 s.
		++m_currentIconPulse;
		
		if(m_currentIconPulse < m_currentActionButtonPosition.Count)
			IconPulsation();
	}

	/// <summary>
	/// True when the expected action is STANDUP.
	/// </summary>
	public bool IsSitDown()
	{
		if(m_currentTrueAction == ActionTouch.ActionType.STANDUP)
			return true;
		else
			return false;
	}
	
	/// <summary>
	/// Логика запускаемая при реакции на касания кнопок
	/// </summary>
	[GEvents.EventHandler]
	private void OnTouchActionButtons(ActionTouch ev)
	{
		if (!m_startGame)
			return;
		
		if (m_currentAction != ActionTouch.ActionType.NONE)
	        return;
			
		// Buttons are dimmed for every accepted touch, even a wrong one; only AnimationComplete
		// turns them back on.
		SetActionButtonState(false);
        switch (ev.TypeAction)
        {
        case ActionTouch.ActionType.EAT:
        {
			// Raises a page event named after the action, such as "EAT_HIDE"; EAT and KICK are
			// never the expected action, so m_currentAction stays NONE and AnimationComplete will
			// count them as bad.
			Page.I.RaiseEventByName(ev.TypeAction.ToString() + "_HIDE");
		
			CollapseActionButton(ev.Sender);
            break;
        }
        case ActionTouch.ActionType.KICK:
        {
			Page.I.RaiseEventByName(ev.TypeAction.ToString() + "_HIDE");
		
			CollapseActionButton(ev.Sender);
            break;
		}
        case ActionTouch.ActionType.TREE:
        case ActionTouch.ActionType.STANDUP:
        case ActionTouch.ActionType.CRY:
            {
				// A non-matching TREE, STANDUP or CRY touch changes nothing here beyond the
				// dimming, and is later judged bad.
				if(m_currentTrueAction == ev.TypeAction)
				{
					m_currentAction = ev.TypeAction;
		
					CollapseActionButton(ev.Sender);
					
					Page.I.RaiseEventByName(m_currentAction.ToString() + "_HIDE");
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Private, so it is reached only from this class or by Unity's name-based messaging. On a
	/// match TREE moves to STANDUP and STANDUP to CRY, both re-enabling the buttons. CRY disables
	/// every button and raises OnFinish. OnGoodAction follows in all three cases. After a CRY match
	/// m_currentAction stays CRY, so later touches are ignored.
	/// </summary>
	private void AnimationComplete()
	{
		if(m_currentTrueAction == m_currentAction)
		{
			switch (m_currentTrueAction)
			{
			case ActionTouch.ActionType.TREE:
			{
				m_currentTrueAction = ActionTouch.ActionType.STANDUP;
				m_currentAction = ActionTouch.ActionType.NONE;
				Personage.SendMessage("SetCurrentTrueAction", m_currentTrueAction);
				SetActionButtonState(true);
				break;
			}
			case ActionTouch.ActionType.STANDUP:
			{
				m_currentTrueAction = ActionTouch.ActionType.CRY;
				m_currentAction = ActionTouch.ActionType.NONE;
				Personage.SendMessage("SetCurrentTrueAction", m_currentTrueAction);
				SetActionButtonState(true);
				break;
			}
			case ActionTouch.ActionType.CRY:
			{
				DisableAllButtons();
				OnFinish.Raise(gameObject);
				break;
			}
			
			}
			OnGoodAction.Raise(gameObject);
		}
		else
		{
			SetActionButtonState(true);
			OnBadAction.Raise(gameObject);	
		}
		
		// Personage is told to reset after every judgement, good or bad.
		Personage.SendMessage("ResetState");
	}
	
	private void CollapseActionButton(GameObject hiddedObject)
	{
		int hiddedButtonIndex = m_currentActionButtonPosition.IndexOf(hiddedObject);
		
		Dictionary<int, Vector3> tempPos = new Dictionary<int, Vector3>();
		
		// Buttons before the removed one each move to the next one's position; later buttons are
		// sent to their own position, so they stay. Touching index 2 of four sends button 0 to
		// slot 1 and button 1 to slot 2. If the index is 0, nothing moves. If the object is not
		// found (-1), every button keeps its place and Remove changes nothing.
		if(hiddedButtonIndex != 0)
		{
			for(int i = 0; i < m_currentActionButtonPosition.Count; ++i)
			{
				if(i > hiddedButtonIndex)
					tempPos.Add(i, m_currentActionButtonPosition[i].transform.position);
				else if(i < hiddedButtonIndex)
					tempPos.Add(i, m_currentActionButtonPosition[i+1].transform.position);
			}
		}
	
		foreach(int i in tempPos.Keys)
		{
			iTween.MoveTo(m_currentActionButtonPosition[i], Utils.Hash(
				"position", tempPos[i],
				"time", 1f,
				"easetype", iTween.EaseType.easeOutQuad,
				"force_ignore_physics", true
				));
		}
		
		m_currentActionButtonPosition.Remove(hiddedObject);
	}
	
	private void SetActionButtonState(bool state)
	{
		 foreach(GameObject obj in ActionButtons)
		 {
			if(obj == null)
                continue;

 	        exSprite sprite = obj.GetComponent<exSprite>();
 	        Color color = sprite.color;
 	        // Disabled buttons are drawn at half alpha and lose their collider, so they cannot be
 	        // touched.
 	        color.a = state ? 1f : 0.5f;
 	        sprite.color = color;
         
 	        obj.collider.enabled = state;
		 }
	}
	
	private void DisableAllButtons()
	{
		foreach(GameObject obj in ActionButtons)
			obj.SetActive(false);
	}
}
