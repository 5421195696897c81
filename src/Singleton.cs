using UnityEngine;

/// <summary>
/// The one T of the scene: found there, or made on a new object
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    //--------------------------------------------------------------------------
    static T  m_instance;

    //--------------------------------------------------------------------------
    public static T  Instance
    {
        get {
            if ( m_instance == null )
            {
                m_instance = (T) FindObjectOfType( typeof( T ) );
            }
            if ( m_instance == null )
            {
                // built inactive, then activated, as a scene load does: its handlers get subscribed
                var  host = new GameObject( typeof( T ).Name );
                host.SetActive( false );
                m_instance = host.AddComponent<T>();
                host.SetActive( true );
            }
            return m_instance;
        }
    }

    //--------------------------------------------------------------------------
    public static bool  Exists
    {
        get { return m_instance != null || FindObjectOfType( typeof( T ) ) != null; }
    }
}
