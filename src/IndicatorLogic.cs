/*
 * Shows progress as the y scale of this object, moved by SetProgress in steps of 1/Steps and
 * clamped to 0.01..1, raising OnComplete at the top and OnEmpty at the bottom.
 */
using UnityEngine;

[ComponentDescription(Name = "Indicator Logic", WorkingScene = "scene-02")]
public class IndicatorLogic : ComponentBase
{
    public EventPoint OnComplete = new EventPoint();
    public EventPoint OnEmpty = new EventPoint();

    public int Steps;

    float m_progressStep;
    float m_currentValue;

    void Start()
    {
        // With Steps of 4 the step is 0.25, and the bar starts at 0.25.
        m_progressStep = 1.0f/Steps;

        m_currentValue += m_progressStep;
        SetValue(m_currentValue);
    }

    void SetProgress(int direction)
    {
        m_currentValue += direction*m_progressStep;

        // Example: from 0.25 with direction -1, the value 0 is raised to 0.01, which raises
        // OnEmpty.
        if (m_currentValue < 0.01f) m_currentValue = 0.01f;
        if (m_currentValue > 1.0f) m_currentValue = 1.0f;

        SetValue(m_currentValue);

        if (m_currentValue >= 1.0f) OnComplete.Raise(gameObject);
        if (m_currentValue <= 0.01f) OnEmpty.Raise(gameObject);
    }

    void SetValue(float value)
    {
        Vector3 scale = transform.localScale;
        scale.y = value;
        transform.localScale = scale;
    }
}
