/// <summary>
/// An object that can be picked by a touch: StartDrag gives what the pointer drags (or null)
/// </summary>
public interface IDragSource
{
    IDragSource  StartDrag();
    void  DragPerformed( IDragDestination dst );
    void  DragStoped();
}

/// <summary>
/// An object that a dragged one can be dropped on
/// </summary>
public interface IDragDestination
{
    bool  AcceptDrag( IDragSource source );
    bool  PerformDrag( IDragSource source );
}
