/*
 * Lets only one window be open at a time: OpenWindow claims the slot unless another window holds
 * it, and CloseWindow frees it only for the holder.
 */
using UnityEngine;

/// <summary>
/// One window at a time
/// </summary>
public class OpenedWindowManager : Singleton<OpenedWindowManager>
{
    MonoBehaviour  m_opened;

    //--------------------------------------------------------------------------
    // false while another window is open
    public bool  OpenWindow( MonoBehaviour window )
    {
        // A window that already holds the slot may open again and still gets true.
        if ( m_opened != null && m_opened != window )
        {
            return false;
        }
        m_opened = window;
        return true;
    }

    //--------------------------------------------------------------------------
    public void  CloseWindow( MonoBehaviour window )
    {
        // Closing a window that doesn't hold the slot does nothing.
        if ( m_opened == window )
        {
            m_opened = null;
        }
    }
}
