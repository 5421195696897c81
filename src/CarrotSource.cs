/*
 * Starts carrot drags from a pile: a touch records its world position and raises OnGetCarrot, and
 * StartDrag then clones DragableObject at that point and returns the clone's CarrotDragable
 * component. DragStoped raises OnCarrotMiss, while DragPerformed does nothing here.
 */
using UnityEngine;

[ComponentDescription(Name = "Carrot Source", WorkingScene = "scene-02")]
public class CarrotSource : ComponentBase, IDragSource
{
    public EventPoint OnGetCarrot = new EventPoint();
    public EventPoint OnCarrotMiss = new EventPoint();
    public GameObject DragableObject;

    Vector3 m_currentTouchPosition = Vector3.zero;
    int m_currentStates = 0;

    #region IDragSource
    IDragSource IDragSource.StartDrag()
    {
        GameObject resultObj = (GameObject)Instantiate(DragableObject, m_currentTouchPosition, Quaternion.identity);
        // GetComponent returns null if the prefab carries no CarrotDragable.
        return resultObj.GetComponent<CarrotDragable>();
    }
     
    void IDragSource.DragPerformed(IDragDestination dst)
    {
    }

    void IDragSource.DragStoped()
    {
        OnCarrotMiss.Raise(gameObject);
    }
    #endregion
	
	[GEvents.EventHandler]
	void TouchBegan(InputEvents.TouchBegan ev)
	{
		m_currentTouchPosition = Camera.main.ScreenToWorldPoint(ev.Position);
		OnGetCarrot.Raise(gameObject);
	}
}
