/*
 * Uses the object's Y scale as a fill bar. After the StartTellerIsDone event it fills from 0 to 1
 * over GameTime, then raises OnComplete. ShutDown, reached by name, drains the bar from its
 * current height to 0 over DownTime and then starts the fill again. It does nothing once the fill
 * has completed.
 */
using UnityEngine;

[ComponentDescription(Name = "Indicator Logic", WorkingScene = "scene-07")]
public class IndicatorLogicS7 : ComponentBase
{
	public float GameTime = 0;
	public float DownTime = 0;
	
	public EventPoint OnComplete = new EventPoint();
	
	private bool m_gameComplete = false;
	
	[GEvents.EventHandler]
	private void OnMashaHided(Page.StartTellerIsDone ev)
	{	
		OnDownComplete();
	}
	
	private void OnUpdate(float value)
	{
		Vector3 tempScale = transform.localScale;
		tempScale.y = value;
		transform.localScale = tempScale;
	}
	
	private void OnGameComplete()
	{
		m_gameComplete = true;
		OnComplete.Raise(gameObject);
	}
	
	private void ShutDown()
	{
		if (m_gameComplete)
			return;
		
		iTween.Stop(gameObject);
		
		// DownTime is the full drain duration from any height: at Y 0.6 with DownTime 2 the drain
		// still takes 2 s.
		iTween.ValueTo (gameObject, Utils.Hash (
			"from", transform.localScale.y,
			"to", 0f, 	
			"time", DownTime,
			"easetype", iTween.EaseType.linear,
			"onupdate", "OnUpdate",
			"onupdatetarget", gameObject,
			"oncomplete", "OnDownComplete",
			"oncompletetarget", gameObject
			));
	}
	
	private void OnDownComplete()
	{
		// Stops any drain still running before the refill begins.
		iTween.Stop(gameObject);
		
		iTween.ValueTo (gameObject, Utils.Hash (
			"from", 0f,
			"to", 1f, 	
			"time", GameTime,
			"easetype", iTween.EaseType.linear,
			"onupdate", "OnUpdate",
			"onupdatetarget", gameObject,
			"oncomplete", "OnGameComplete",
			"oncompletetarget", gameObject
			));
	}
}
