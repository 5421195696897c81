/*
 * Moves Runner back and forth between LowerBoard and UpperBoard, starting after the
 * StartTellerIsDone event. Each leg lasts TimeCicle seconds. On every tween update it checks
 * whether Runner's Y lies inside the green zone, raising OnGreenZone or OnRedZone only when it
 * enters or leaves. StopRunner and ResumeRunner pause and continue the current leg. IncreaseSpeed
 * shortens the legs and restarts the climb from the bottom.
 */
using UnityEngine;

[ComponentDescription(Name = "Runner Indicator Logic", WorkingScene = "scene-12")]
[UserComponent("ПАРАМЕТРЫ БЕГУНКА")]
public class RunnerIndicatorLogic : ComponentBase
{
	public GameObject Runner;
	public Transform UpperBoard;
	public Transform LowerBoard;
	public Transform GreenZoneUpper;
	public Transform GreenZoneLower;
	
	[UserProperty("Скорость движения в секундах, время прохождения от низа до верха")]
	public float TimeCicle = 0f;
	[UserProperty("Инкрементация скорости, после успешного удара")]
	public float TimeCicleIncrease;
	
	private bool m_greenZone = false;
	/// <summary>
	/// m_greenZone and m_redZone always flip together, acting as a single inside/outside flag;
	/// starting outside lets the first entry fire.
	/// </summary>
	private bool m_redZone = true;
	
	private int m_showHelpCount = 0;
	
	public EventPoint OnGreenZone = new EventPoint();
	public EventPoint OnRedZone = new EventPoint();
	public EventPoint OnShowHelp = new EventPoint();
	
	private void Start()
    {
		Runner.transform.position = LowerBoard.position;
	}
	
	[GEvents.EventHandler]
	private void OnMashaHided(Page.StartTellerIsDone ev)
	{	
		iTween.MoveTo(Runner, Utils.Hash(
			"position", UpperBoard.position,
			"time", TimeCicle,
			"easetype", iTween.EaseType.linear,
			"oncomplete", "OnUpperComplete",
			"force_ignore_physics", true,
			"oncompletetarget", gameObject,
			"onupdate", "OnUpdate",
			"onupdatetarget", gameObject
			));
	}
	
	private void StopRunner()
	{
		iTween.Pause(Runner);	
	}
	
	private void ResumeRunner()
	{
		iTween.Resume(Runner);
	}
	
	private void IncreaseSpeed()
	{
		iTween.Stop(Runner);
		
		// A TimeCicleIncrease above 1 shortens each leg: 4 s divided by 1.25 gives 3.2 s.
		TimeCicle /= TimeCicleIncrease;
		Runner.transform.position = LowerBoard.position;
		
		iTween.MoveTo(Runner, Utils.Hash(
				"position", UpperBoard.position,
				"time", TimeCicle,
				"easetype", iTween.EaseType.linear,
				"oncomplete", "OnUpperComplete",
				"force_ignore_physics", true,
				"oncompletetarget", gameObject,
				"onupdate", "OnUpdate",
				"onupdatetarget", gameObject
				));
	}
	
	private void OnUpdate()
	{
		// Both bounds count as inside; if GreenZoneLower sits above GreenZoneUpper, no Y satisfies
		// this.
		if(Runner.transform.position.y >= GreenZoneLower.position.y && Runner.transform.position.y <= GreenZoneUpper.position.y)
		{
			// Events fire only on the transition, not on every update spent inside.
			if(m_redZone && !m_greenZone)
			{
				OnGreenZone.Raise(gameObject);
				m_greenZone = true;
				m_redZone = false;
				// Help is raised on the first two zone entries only.
				if(m_showHelpCount < 2)
				{
					OnShowHelp.Raise(gameObject);
					m_showHelpCount += 1;
				}
			}
				
		}
		else
		{
			if(!m_redZone && m_greenZone)
			{
				OnRedZone.Raise(gameObject);
				m_greenZone = false;
				m_redZone = true;
			}
		}
	}
	
	/// <summary>
	/// Legs alternate forever, each passing through the zone, until IncreaseSpeed or a stop
	/// replaces them.
	/// </summary>
	private void OnUpperComplete()
	{
		iTween.MoveTo(Runner, Utils.Hash(
			"position", LowerBoard.position,
			"time", TimeCicle,
			"easetype", iTween.EaseType.linear,
			"oncomplete", "OnLowerComplete",
			"force_ignore_physics", true,
			"oncompletetarget", gameObject,
			"onupdate", "OnUpdate",
			"onupdatetarget", gameObject
			));
	}
	
	private void OnLowerComplete()
	{
		iTween.MoveTo(Runner, Utils.Hash(
			"position", UpperBoard.position,
			"time", TimeCicle,
			"easetype", iTween.EaseType.linear,
			"oncomplete", "OnUpperComplete",
			"force_ignore_physics", true,
			"oncompletetarget", gameObject,
			"onupdate", "OnUpdate",
			"onupdatetarget", gameObject
			));
	}
}
