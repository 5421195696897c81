/*
 * Counts ProgressAdd events and writes the count over Total into the TextMesh that
 * RequireComponent guarantees on its object. Start shows the starting 0/Total, and each event adds
 * one and rewrites the text.
 */
using UnityEngine;

/// <summary>
/// Shows the progress made, "count/Total", in the TextMesh on its object
/// </summary>
[RequireComponent( typeof( TextMesh ) )]
public class ProgressTextHelper : ComponentBase
{
    //--------------------------------------------------------------------------
    public class ProgressAdd : GEvents.ActionEvent<ProgressAdd>
    {
    }

    //--------------------------------------------------------------------------
    public int  Total;

    /// <summary>
    /// Not capped at Total: a fourth event with Total 3 shows 4/3.
    /// </summary>
    int  m_count;

    //--------------------------------------------------------------------------
    void  Start()
    {
        Show();
    }

    //--------------------------------------------------------------------------
    [GEvents.EventHandler]
    void  HandleProgressAdd( ProgressAdd ev )
    {
        ++m_count;
        Show();
    }

    //--------------------------------------------------------------------------
    void  Show()
    {
        GetComponent<TextMesh>().text = Logs.Fmt( "{0}/{1}", m_count, Total );
    }
}
