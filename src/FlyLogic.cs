/*
 * Flies the object around a looping Path. After a random pause, it dives toward Dummy_Target and
 * raises OnJack on arrival. Entering the trigger of any object not tagged Player kills it: it
 * spins, rises, then falls far down. Restart, ReturnToStart and StopLogic are private and reached
 * by name. The first two bring it back onto Path[0] and resume the loop with a new attack timer.
 * StopLogic blocks Restart and sends it home, then deactivates it.
 */
using UnityEngine;
using System.Collections;

[UserComponent("Параметры Мухи")]
[ComponentDescription(Name = "Fly Logic Component", WorkingScene = "scene-07")]
public class FlyLogic : ComponentBase
{
	public Color PathColor;	
	public Color PointColor;
	public Transform[] Path;
	[UserProperty("Скорость")]
	public float Speed = 0f;
	
	public Transform Dummy_Target;
	
	public EventPoint OnFlying = new EventPoint();
	public EventPoint OnJack = new EventPoint();
	public EventPoint OnDeath = new EventPoint();
	public EventPoint OnShowHelpCow = new EventPoint();	
	
	[UserProperty("Минимальная пауза перед след. атакой на Джека")]
	public float PauseBeforeJackAttackMin = 0f;
	[UserProperty("Максимальная пауза перед след. атакой на Джека")]
	public float PauseBeforeJackAttackMax = 0f;
	
	public float DeathRotationTime = 0f;
	
	private bool m_stopGame = false;
	
	private Vector3 m_oldPosition = Vector3.zero;
	/// <summary>
	/// Spawn point: Restart teleports back here and StopLogic flies back here.
	/// </summary>
	private Vector3 m_storePosition = Vector3.zero;
	
	/// <summary>
	/// Lets OnShowHelpCow fire only on the first attack.
	/// </summary>
	private bool m_showHelpCow = true;
	
	private void Start()
	{
		m_storePosition = m_oldPosition = transform.position;
		
		// movetopath false skips iTween's generated lead-in from the current position to the
		// path's first point.
		iTween.MoveTo(gameObject, Utils.Hash(
			"path", Path,
			"speed", Speed,
			"looptype", iTween.LoopType.loop,
			"easetype", iTween.EaseType.linear,
			"movetopath", false,
			"onupdate", "OnUpdate",
			"onupdatetarget", gameObject
			));
		
		OnFlying.Raise(gameObject);
	}
	
	[GEvents.EventHandler]
	private void OnMashaHided(Page.StartTellerIsDone ev)
	{
		// The attack timer starts only after the StartTellerIsDone event, not at Start.
		StartCoroutine(WaitForJackAttack());
	}
	
	private void OnTriggerEnter(Collider colliderInfo)
	{
		if (colliderInfo.gameObject.tag != "Player")
		{
			// The collider goes off before YouKilled so the trigger cannot fire twice.
			collider.enabled = false;
			YouKilled();
			
		}
	}
	
	private void ReturnToStart()
	{
		OnFlying.Raise(gameObject);
		
		iTween.MoveTo(gameObject, Utils.Hash(
			"position", Path[0].position,
			"speed", Speed,
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", "OnUpdate",
			"onupdatetarget", gameObject,
			"oncomplete", "OnReturnComplete",
			"oncompletetarget", gameObject
			));
	}
	
	private void OnReturnComplete()
	{
		iTween.MoveTo(gameObject, Utils.Hash(
			"path", Path,
			"speed", Speed,
			"looptype", iTween.LoopType.loop,
			"easetype", iTween.EaseType.linear,
			"movetopath", false,
			"onupdate", "OnUpdate",
			"onupdatetarget", gameObject
			));
		
		StartCoroutine(WaitForJackAttack());
	}
	
	private void YouKilled()
	{
		// Cancels any pending attack timer so a dying object does not dive at the target.
		StopAllCoroutines();
		collider.enabled = false;
		Vector3 upconner = transform.position;
		upconner.y += 25f;
		
		// iTween's RotateBy amount is in full turns, so this spins once around -Z every
		// DeathRotationTime seconds, looping until stopped.
		iTween.RotateBy(gameObject, Utils.Hash(
			"amount", -Vector3.forward,
			"time", DeathRotationTime,
			"looptype", iTween.LoopType.loop,
			"easetype", iTween.EaseType.linear
			));
		
		
		// Rises 25 units at 2.5 times Speed; OnDeathUpComplete then drops it 700 units.
		iTween.MoveTo(gameObject, Utils.Hash (
			"position", upconner,
			"speed", 2.5f * Speed,
			"easetype", iTween.EaseType.easeOutQuad,
			"oncomplete", "OnDeathUpComplete",
			"oncompletetarget"	, gameObject	
			));
		
		OnDeath.Raise(gameObject);
	}
	
	private void OnDeathUpComplete()
	{
		Vector3 finish = transform.position;
		finish.y -= 700f;
		
		iTween.MoveTo(gameObject, Utils.Hash (
			"position", finish,
			"speed", 2.5f * Speed,
			"easetype", iTween.EaseType.easeInQuad
			));
	}
	
	private void Restart()
	{
		// Once StopLogic has run, Restart does nothing.
		if (m_stopGame)
			return;
		
		transform.position = m_storePosition;
		transform.rotation = Quaternion.identity;
		collider.enabled = true;
		
		// Clears the death tweens, including the endless rotation, before the return flight
		// begins.
		iTween.Stop(gameObject);
		
		iTween.MoveTo(gameObject, Utils.Hash(
			"position", Path[0].position,
			"speed", Speed,
			"easetype", iTween.EaseType.linear,
			"onupdate", "OnUpdate",
			"onupdatetarget", gameObject,
			"oncomplete", "OnMoveOnPathCompelte",
			"oncompletetarget", gameObject
			));
		
		OnFlying.Raise(gameObject);
	}
	
	private void OnMoveOnPathCompelte()
	{
		iTween.MoveTo(gameObject, Utils.Hash(
			"path", Path,
			"speed", Speed,
			"looptype", iTween.LoopType.loop,
			"easetype", iTween.EaseType.linear,
			"movetopath", false,
			"onupdate", "OnUpdate",
			"onupdatetarget", gameObject
			));
		
		// The loop and attack timer resume only after Path[0] is reached; ReturnToStart does the
		// same through OnReturnComplete.
		StartCoroutine(WaitForJackAttack());
	}
	
	private IEnumerator WaitForJackAttack()
	{
		// Random.Range on floats includes both ends: with min 2 and max 5 the wait is 2 to 5 s.
		yield return new WaitForSeconds(Random.Range(PauseBeforeJackAttackMin, PauseBeforeJackAttackMax));
			
		collider.enabled = true;
		
		// Ends the looping path tween so the dive starts from wherever the object is.
		iTween.Stop(gameObject);
			
		// The dive runs at half the path speed.
		iTween.MoveTo(gameObject, Utils.Hash(
			"position", Dummy_Target.position,
			"speed", Speed * 0.5f,
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", "OnUpdate",
			"onupdatetarget", gameObject,
			"oncomplete", "OnMoveComplete",
			"oncompletetarget", gameObject
			));
		
		if(m_showHelpCow)
		{
			m_showHelpCow = false;
			OnShowHelpCow.Raise(gameObject);
		}
	}
	
	private void OnMoveComplete()
	{
		OnJack.Raise(gameObject);
	}
	
	private void StopLogic()
	{
		m_stopGame = true;
		StopAllCoroutines();
		
		// Stops the current tween before the flight home; StopAllCoroutines already cancelled any
		// pending attack.
		iTween.Stop(gameObject);
		
		iTween.MoveTo(gameObject, Utils.Hash(
			"position", m_storePosition,
			"speed", Speed,
			"easetype", iTween.EaseType.linear,
			"oncomplete", "OnStopLogicComplete",
			"oncompletetarget", gameObject
			));
	}
	
	private void OnStopLogicComplete()
	{
		gameObject.SetActive(false);
	}
	
	private void OnDrawGizmos()
	{
		// Needs at least two path points to draw.
		if (Path.Length < 2)
			return;
		
		iTween.DrawPathGizmos(Path, PathColor);
		Gizmos.color = PointColor;
		foreach(Transform transform in Path)
			Gizmos.DrawWireSphere(transform.position, 20f);
	}
}
