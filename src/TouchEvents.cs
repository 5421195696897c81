using UnityEngine;

/// <summary>
/// Raises OnTouched when InputEvents touches its object
/// </summary>
public class TouchEvents : ComponentBase
{
    //--------------------------------------------------------------------------
    public EventPoint  OnTouched = new EventPoint();

    //--------------------------------------------------------------------------
    void  Touched()
    {
        OnTouched.Raise( gameObject );
    }
}
