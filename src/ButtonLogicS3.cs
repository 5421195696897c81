/*
 * Turns Activate, Deactivate and ShowHelp calls into events raised from this object; the
 * m_showHelp flag lets OnShowHelp fire on the first ShowHelp call only, and later calls do
 * nothing.
 */
using UnityEngine;

[ComponentDescription(Name = "Button Logic", WorkingScene = "scene-03")]
public class ButtonLogicS3 : ComponentBase
{
    public EventPoint OnActivate = new EventPoint();
    public EventPoint OnDeactivate = new EventPoint();
    public EventPoint OnShowHelp = new EventPoint();

    bool m_showHelp = false;

    void ShowHelp()
    {
        if (!m_showHelp)
        {
            OnShowHelp.Raise(gameObject);
            m_showHelp = true;
        }
    }

    void Activate()
    {
        OnActivate.Raise(gameObject);
    }

    void Deactivate()
    {
        OnDeactivate.Raise(gameObject);
    }
}
