/*
 * Plays the action a touched button asked for by raising the matching state EventPoint. Touches
 * count only after the StartTellerIsDone event, and only while the state is NONE, so one action
 * plays until ResetState clears it. SetCurrentTrueAction and ResetState are private, and their
 * names match the messages CActionButton sends to its Personage. CheckCurrentAnswer compares the
 * stored expected action with the played one.
 */
using UnityEngine;

/// <summary>
/// Логика Жака для 11 сцены 
/// </summary>
[RequireComponent(typeof(AutoSubscriber))]
[ComponentDescription(Name = "Jack Logic", WorkingScene = "scene-11")]
public class JackLogicS11 : ComponentBase
{													
	public EventPoint OnEatState = new EventPoint();
	public EventPoint OnKickState = new EventPoint();
	public EventPoint OnTreeState = new EventPoint();
	public EventPoint OnStandupState = new EventPoint();
	public EventPoint OnCryState = new EventPoint();
	
	private bool m_startGame = false;
	
	private CActionButton.ActionTouch.ActionType m_currentState = CActionButton.ActionTouch.ActionType.NONE;
	private CActionButton.ActionTouch.ActionType m_currentTrueAction = CActionButton.ActionTouch.ActionType.NONE;
	
	[GEvents.EventHandler]
	private void OnMashaHided(Page.StartTellerIsDone ev)
	{
		m_startGame = true;
	}
	
	[GEvents.EventHandler]
	private void OnTouchActionButtons(CActionButton.ActionTouch ev)
	{
		if (!m_startGame)
			return;
		
		if (m_currentState != CActionButton.ActionTouch.ActionType.NONE)
	        return;
		
		// A NONE touch matches no case below, so nothing plays and the state stays NONE.
		m_currentState = ev.TypeAction;
		PlayStateAnimation(m_currentState);
	}
	
	public bool CheckCurrentAnswer()
	{
		// True only when the played action equals the expected one; both start as NONE, so it is
		// true before any play.
		return m_currentTrueAction == m_currentState ? true : false;
	}
	
	private void SetCurrentTrueAction(CActionButton.ActionTouch.ActionType at)
	{
		m_currentTrueAction = at;
	}
	
	private void ResetState()
	{
		m_currentState = CActionButton.ActionTouch.ActionType.NONE;
	}
	
	private void PlayStateAnimation(CActionButton.ActionTouch.ActionType state)
	{
		switch (state)
		{
		case CActionButton.ActionTouch.ActionType.EAT:
			OnEatState.Raise(gameObject);
			break;
		case CActionButton.ActionTouch.ActionType.KICK:
			OnKickState.Raise(gameObject);
			break;
		case CActionButton.ActionTouch.ActionType.TREE:
			OnTreeState.Raise(gameObject);
			break;
		case CActionButton.ActionTouch.ActionType.STANDUP:
			OnStandupState.Raise(gameObject);
			break;
		case CActionButton.ActionTouch.ActionType.CRY:
			OnCryState.Raise(gameObject);
			break;
		}
	}
}
