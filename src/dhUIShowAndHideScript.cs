/*
 * Fades and slides a panel in or out. Show activates the object, plays the alpha tweens forward
 * and slides from y -40 to (1,1,1). Hide plays the alpha tweens in reverse and slides from (1,1,1)
 * to y 40, but never deactivates the object. FinishedCallback schedules Hide one second later.
 */
using UnityEngine;

public class dhUIShowAndHideScript : MonoBehaviour
{
    public TweenAlpha[] m_tweenAlphas;
    public dhTweenPosition m_tweenPosition;

    public void Show()
    {
        gameObject.SetActive(true);

        foreach (TweenAlpha alpha in m_tweenAlphas)
        {
            alpha.PlayForward();
        }

        if (m_tweenPosition)
        {
            m_tweenPosition.from = new Vector3(0, -40, 0);
            m_tweenPosition.to = Vector3.one;
            // Puts the widget at the tween's start first, so the slide begins there wherever the
            // widget was.
            m_tweenPosition.transform.localPosition = m_tweenPosition.from;
            m_tweenPosition.Play();
        }
    }

    public void Hide()
    {
        foreach (TweenAlpha alpha in m_tweenAlphas)
        {
            alpha.PlayReverse();
        }

        if (m_tweenPosition)
        {
            m_tweenPosition.from = Vector3.one;
            m_tweenPosition.to = new Vector3(0, 40, 0);
            m_tweenPosition.transform.localPosition = m_tweenPosition.from;
            m_tweenPosition.Play();
        }
    }

    public void FinishedCallback()
    {
        // Invoke finds the method by its string name, so renaming Hide stops this call without a
        // compile error.
        Invoke("Hide", 1f);
    }
}
