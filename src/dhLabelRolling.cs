/*
 * A number label that rolls: after the given delay (0 = now), InitValue shows a value outright and
 * MoveToTime counts from the shown value to a target over m_duration seconds of unscaled time.
 */
using UnityEngine;

public class dhLabelRolling : MonoBehaviour
{
    public UILabel m_label;
    public float m_duration = 0.5f;

    long m_from;
    long m_to;
    long m_value;
    float m_time;

    public void InitValue(float delay, long value)
    {
        m_from = m_to = value;
        m_time = -delay;
        if (delay <= 0)
            SetValue(value);
    }

    public void MoveToTime(float delay, long value)
    {
        m_from = m_value;
        m_to = value;
        m_time = -delay;
    }

    void Update()
    {
        if (m_time < m_duration)
        {
            m_time += RealTime.deltaTime;
            SetValue(m_from + (long)((m_to - m_from) * Mathf.Clamp01(m_time / m_duration)));
        }
    }

    void SetValue(long value)
    {
        m_value = value;
        if (m_label)
            m_label.text = value.ToString();
    }
}
