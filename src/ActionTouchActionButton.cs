/*
 * Publishes a CActionButton.ActionTouch event whenever this action fires, carrying the configured
 * Action type and this component's own object as Sender.
 */
using UnityEngine;

[ComponentDescription(Name = "Action Touch Button Action", WorkingScene="scene-11")]
public class ActionTouchActionButton : ActionBase 
{
	public CActionButton.ActionTouch.ActionType Action;
	
	protected override void DoActionImpl (GameObject sender)
	{
		CActionButton.ActionTouch ev = new CActionButton.ActionTouch();
		ev.TypeAction = Action;
		ev.Sender = gameObject;
		GEvents.ActionEvent<CActionButton.ActionTouch>.Call(ev);
	}
}
