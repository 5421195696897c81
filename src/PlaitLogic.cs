/*
 * Move sends the object to DownTarget over DownTime. It then returns it to the position captured
 * at Start over UpTime.
 */
using UnityEngine;

[ComponentDescription(Name = "Plait Logic", WorkingScene = "scene-12")]
public class PlaitLogic : ComponentBase
{
	public float DownTime = 0f;	
	public float UpTime = 0f;
	
	public Transform DownTarget;
	
	private Vector3 m_storePosition = Vector3.zero;
	
	private void Start()
	{
		// The return point is fixed here once; later moves always come back to it.
		m_storePosition = transform.position;
	}
	
	private void Move()
	{
		iTween.MoveTo(gameObject, Utils.Hash(
			"position", DownTarget.position,
			"time", DownTime,
			"easetype", iTween.EaseType.linear,
			"oncomplete", "OnDownComplete",
			"force_ignore_physics", true,
			"oncompletetarget", gameObject
			));
	}
	
	private void OnDownComplete()
	{
		iTween.MoveTo(gameObject, Utils.Hash(
			"position", m_storePosition,
			"time", UpTime,
			"easetype", iTween.EaseType.linear
			));
	}
}
