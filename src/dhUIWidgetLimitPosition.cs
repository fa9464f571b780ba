/*
 * Lets the user drag a widget sideways and fling it, using OnPress and OnDrag events. While
 * pressed, each drag delta moves the widget once. On release, the last drag speed carries on as a
 * fling that loses 50 units per second on each axis until it stops. Only x is applied, and it is
 * clamped to [minX, maxX] on every frame.
 */
using UnityEngine;

public class dhUIWidgetLimitPosition : MonoBehaviour
{
    public float minX = -1280;
    public float maxX = 0;

    private Transform m_cachedTransform;

    private Vector2 m_moveSpeed = Vector2.zero;
    private Vector3 m_springMoveSpeed = Vector3.one;

    private float m_decelerateSpeed = 50f;
    private bool isPressed;

    public Transform cachedTransform
    {
        get
        {
            if(m_cachedTransform == null)
                m_cachedTransform = transform;

            return m_cachedTransform;
        }
    }

    void Update()
    {
        if(isPressed)
        {
            // No fresh drag arrived this frame, so the remembered speed decays; holding still long
            // enough before release leaves no fling.
            if(Vector3.Magnitude(m_moveSpeed) < 0.1f)
            {
                if(Mathf.Sign(m_springMoveSpeed.x) > 0)
                    m_springMoveSpeed.x = Mathf.Max(0, m_springMoveSpeed.x - m_decelerateSpeed * Time.deltaTime);
                else
                    m_springMoveSpeed.x = Mathf.Min(0, m_springMoveSpeed.x + m_decelerateSpeed * Time.deltaTime);

                if(Mathf.Sign(m_springMoveSpeed.y) > 0)
                    m_springMoveSpeed.y = Mathf.Max(0, m_springMoveSpeed.y - m_decelerateSpeed * Time.deltaTime);
                else
                    m_springMoveSpeed.y = Mathf.Min(0, m_springMoveSpeed.y + m_decelerateSpeed * Time.deltaTime);
            }
            else
            {
                m_springMoveSpeed = m_moveSpeed;
            }
        }
        else
        {
            // Each axis moves toward zero without crossing it: a speed of 10 with deltaTime 0.02
            // becomes 9, and it stops after 0.2 seconds.
            if(Mathf.Sign(m_moveSpeed.x) > 0)
                m_moveSpeed.x = Mathf.Max(0, m_moveSpeed.x - m_decelerateSpeed * Time.deltaTime);
            else
                m_moveSpeed.x = Mathf.Min(0, m_moveSpeed.x + m_decelerateSpeed * Time.deltaTime);

            if(Mathf.Sign(m_moveSpeed.y) > 0)
                m_moveSpeed.y = Mathf.Max(0, m_moveSpeed.y - m_decelerateSpeed * Time.deltaTime);
            else
                m_moveSpeed.y = Mathf.Min(0, m_moveSpeed.y + m_decelerateSpeed * Time.deltaTime);
        }

        // Speed is added once per frame rather than scaled by deltaTime, so the distance covered
        // depends on frame rate.
        cachedTransform.localPosition = new Vector3(Mathf.Clamp(cachedTransform.localPosition.x + m_moveSpeed.x, minX, maxX), cachedTransform.localPosition.y, cachedTransform.localPosition.z);

        // A drag delta moves the widget once; held still, the fling speed decays above.
        if(isPressed)
            m_moveSpeed = Vector2.zero;
    }

    void OnPress(bool isPressed)
    {
	    // Release turns the remembered speed into the moving speed; a press clears the remembered
	    // speed.
	    if(isPressed == false)
	        m_moveSpeed = m_springMoveSpeed;
        else
            m_springMoveSpeed = Vector3.zero;
		
		this.isPressed = isPressed;
    }

    void OnDrag(Vector2 delta)
    {
		// A 20 pixel drag becomes 16 units of x movement on the next Update.
		m_moveSpeed = delta * 0.8f;
    }
}
