using UnityEngine;

/// <summary>
/// A page of the book: the narrator tells the task (StartTeller), then the page's games start
/// </summary>
public class Page : MonoBehaviour
{
    //--------------------------------------------------------------------------
    public class StartTellerIsDone : GEvents.ActionEvent<StartTellerIsDone>
    {
    }

    //--------------------------------------------------------------------------
    public static Page  I { get; private set; }

    public SoundSource2  StartTeller;

    //--------------------------------------------------------------------------
    void  Awake()
    {
        I = this;
    }

    //--------------------------------------------------------------------------
    void  Start()
    {
        StartTeller.Play( () => GEvents.ActionEvent<StartTellerIsDone>.Call() );
    }

    //--------------------------------------------------------------------------
    // raises the page's named event point (its CAnimationEvents entry)
    public void  RaiseEventByName( string name )
    {
        SendMessage( CAnimationEvents.FuncName, name );
    }
}
