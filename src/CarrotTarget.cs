/*
 * Drop target that takes only CarrotDragable sources: AcceptDrag and PerformDrag both reject
 * anything else, and a performed carrot drop raises OnPerformDrag from this object.
 */
using UnityEngine;

[ComponentDescription(Name = "Carrot Logic", WorkingScene = "scene-02")]
public class CarrotTarget : ComponentBase, IDragDestination
{
    public EventPoint OnPerformDrag = new EventPoint();

    #region IDragDestination
    bool IDragDestination.AcceptDrag(IDragSource source)
    {
        CarrotDragable carrotDrag = source as CarrotDragable;

        if (carrotDrag == null)
        {
            return false;
        }
        return true;
    }

    bool IDragDestination.PerformDrag(IDragSource source)
    {
        if ((source as CarrotDragable) == null) return false;

        OnPerformDrag.Raise(gameObject);

        return true;
    }
    #endregion
}
