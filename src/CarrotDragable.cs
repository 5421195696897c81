/*
 * Dragged carrot copy: it starts no further drag of its own and destroys its game object whether
 * the drag is performed or stopped.
 */
using UnityEngine;

public class CarrotDragable : MonoBehaviour, IDragSource
{
	#region IDragSource
    IDragSource IDragSource.StartDrag()
    {
        return null;
    }

    void IDragSource.DragPerformed(IDragDestination dst)
    {
        Destroy(gameObject);
    }

    void IDragSource.DragStoped()
    {
        Destroy(gameObject);
    }
	#endregion
}
