/*
 * Turns touches into OnHit or OnMiss, depending on a green-zone flag set by name. SmoothMoves
 * animation user triggers are forwarded as OnPull. After StopGame, touches do nothing.
 */
using UnityEngine;

[ComponentDescription(Name = "Jack Logic", WorkingScene = "scene-12")]
public class JackLogicS12 : ComponentBase
{
	public EventPoint OnPull = new EventPoint();
	public EventPoint OnHit = new EventPoint();
	public EventPoint OnMiss = new EventPoint();
	
	private bool m_inGreenZone = false;
	private bool m_gameStoped = false;
	
	private void Start()
	{
		collider.enabled = false;
		
		GetComponent<SmoothMoves.BoneAnimation>().RegisterUserTriggerDelegate(Blow);
	}
	
	public void Blow(SmoothMoves.UserTriggerEvent trigerEvent)
	{
		OnPull.Raise(gameObject);
	}
	
	public bool IsStoped()
	{
		return m_gameStoped;
	}
	
	private void StopGame()
	{
		m_gameStoped = true;
	}
	
	private void SetGreenZone(int state)
	{
		// Any positive state counts as inside the zone; 0 or negative counts as outside.
		m_inGreenZone = state > 0 ? true : false;
	}
	
	private void Touch()
	{
		if(m_gameStoped)
			return;
		
		if (m_inGreenZone)
			OnHit.Raise(gameObject);
		else
			OnMiss.Raise(gameObject);
	}
}
