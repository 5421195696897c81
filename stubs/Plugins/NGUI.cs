// Stand-in for the NGUI asset-store plug-in: the UI root's height, a panel's and a scroll bar's
// values, the UI camera lookup and NGUITools.FindInParents. Nothing is drawn; NGUI's drag messages
// (OnDragStart, OnDrag(delta), OnDragEnd) are sent by the host.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
}

public class UIScrollBar : MonoBehaviour
{
    public float alpha = 1f;
    public float value;
    public float barSize = 1f;
}

public class UICamera : MonoBehaviour
{
    /// <summary>The first UI camera whose camera draws that layer.</summary>
    public static UICamera FindCameraForLayer(int layer)
    {
        foreach (UICamera ui in Object.FindObjectsOfType(typeof(UICamera)))
        {
            var cam = ui.camera;
            if (cam != null && (cam.cullingMask & (1 << layer)) != 0)
            {
                return ui;
            }
        }
        return null;
    }
}

public static class NGUITools
{
    /// <summary>The T on the object or on the nearest of its parents.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (var t = go.transform; t != null; t = t.parent)
        {
            var found = t.GetComponent<T>();
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
