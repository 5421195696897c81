/*
 * Turns mouse button 0 into touches and drag and drop. On press it raises the global TouchBegan
 * event and sends "Touched" to the nearest object hit by a ray from the main camera. If that
 * object is an IDragSource that gives something to drag, the dragged object follows the pointer at
 * its own depth while the button is held. On release, the nearest IDragDestination under the
 * pointer, other than the dragged object itself, may accept and perform the drop, and every source
 * is told the outcome. Hits need colliders and a camera tagged MainCamera.
 */
using UnityEngine;

/// <summary>
/// The scene's input: touches of the pointer, the touched objects and drag and drop
/// </summary>
public class InputEvents : MonoBehaviour
{
    //--------------------------------------------------------------------------
    public class TouchBegan : GEvents.ActionEvent<TouchBegan>
    {
        public Vector3  Position;   // on the screen
    }

    //--------------------------------------------------------------------------
    IDragSource  m_source;      // the touched one
    IDragSource  m_dragged;     // what it gave to drag
    /// <summary>
    /// This offset runs from the pointer's world point to the dragged object, with z zeroed, so the
    /// object doesn't jump onto the pointer when the drag starts.
    /// </summary>
    Vector3      m_dragOffset;

    //--------------------------------------------------------------------------
    void  Update()
    {
        Vector3  position = Input.mousePosition;

        // A press takes priority. Holding and releasing are only handled while something is
        // dragged, so a plain touch needs no release step.
        if ( Input.GetMouseButtonDown( 0 ) )
        {
            Press( position );
        }
        else if ( Input.GetMouseButton( 0 ) && m_dragged != null )
        {
            var  dragged = ( (Component) m_dragged ).transform;
            var  to = ToWorld( position ) + m_dragOffset;
            // The object keeps its own z, so dragging doesn't change its depth.
            dragged.position = new Vector3( to.x, to.y, dragged.position.z );
        }
        else if ( Input.GetMouseButtonUp( 0 ) && m_dragged != null )
        {
            Release( position );
        }
    }

    //--------------------------------------------------------------------------
    static Vector3  ToWorld( Vector3 screenPosition )
    {
        return Camera.main.ScreenToWorldPoint( screenPosition );
    }

    //--------------------------------------------------------------------------
    // the nearest object under the point that holds a T (any object when T is Component), but 'except'
    static T  Under<T>( Vector3 screenPosition, GameObject except ) where T : class
    {
        // RaycastAll returns hits in no set order, so the hit with the smallest distance is kept
        // by hand. With T = Transform every collider qualifies, since every object has a
        // Transform.
        T  nearest = null;
        float  distance = float.MaxValue;
        foreach ( var hit in Physics.RaycastAll( Camera.main.ScreenPointToRay( screenPosition ) ) )
        {
            var  found = hit.collider.GetComponent( typeof( T ) ) as T;
            if ( found != null && hit.collider.gameObject != except && hit.distance < distance )
            {
                nearest = found;
                distance = hit.distance;
            }
        }
        return nearest;
    }

    //--------------------------------------------------------------------------
    void  Press( Vector3 position )
    {
        GEvents.ActionEvent<TouchBegan>.Call( new TouchBegan { Position = position } );

        var  touched = Under<Transform>( position, null );
        if ( touched == null )
        {
            return;
        }
        // With DontRequireReceiver, objects without a Touched method are fine.
        touched.SendMessage( "Touched", SendMessageOptions.DontRequireReceiver );

        m_source = touched.GetComponent( typeof( IDragSource ) ) as IDragSource;
        // The source may hand over another object to drag, or null to refuse.
        m_dragged = m_source != null ? m_source.StartDrag() : null;
        if ( m_dragged != null )
        {
            m_dragOffset = ( (Component) m_dragged ).transform.position - ToWorld( position );
            m_dragOffset.z = 0f;
        }
    }

    //--------------------------------------------------------------------------
    void  Release( Vector3 position )
    {
        // The dragged object is excluded so its own collider under the pointer can't be taken as
        // the destination.
        var  dst = Under<IDragDestination>( position, ( (Component) m_dragged ).gameObject );
        // The && chain short-circuits, so PerformDrag runs only after AcceptDrag agrees.
        bool  performed = dst != null && dst.AcceptDrag( m_dragged ) && dst.PerformDrag( m_dragged );

        // When the source handed over a different object, both are told the outcome; when they are
        // the same, it is told once.
        var  sources = m_source == m_dragged ? new [] { m_dragged } : new [] { m_dragged, m_source };
        m_source = m_dragged = null;

        foreach ( var source in sources )
        {
            if ( performed )
            {
                source.DragPerformed( dst );
            }
            else
            {
                source.DragStoped();
            }
        }
    }
}
