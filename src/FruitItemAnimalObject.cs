/*
 * Moves one fruit item's icon around its parent's origin on a loop made of two quadratic Bezier
 * arcs: a lower front arc and an upper back arc. The panel switches between a front and a back
 * depth as the icon changes arc. Show sets up the sprites, arcs and starting phase, Update
 * advances the phase while status is Play, and Pause and Resume toggle that.
 */
using UnityEngine;

/// <summary>
/// Control points of one quadratic Bezier arc.
/// </summary>
[System.Serializable]
public class BezierPositions{
    public Vector3[] positions;

}

public class FruitItemAnimalObject : MonoBehaviour {
    /// <summary>
    /// Control point height; the curve itself reaches only half of it at its middle.
    /// </summary>
    private const float DEFAULT_HEIGHT = 100;
    private const float DEFAULT_WIDTH_INTERVAL = 50;


    private Transform m_cacheTransform;
    public Transform cacheTransform
    {
        get
        {
            if(!m_cacheTransform)
            {
                m_cacheTransform = transform;
            }
            return m_cacheTransform;
        }
        protected set
        {
            m_cacheTransform = value;
        }
    }

    private GameObject m_cacheGameObject;
    public GameObject cacheGameObject
    {
        get
        {
            if(!m_cacheGameObject)
            {
                m_cacheGameObject = gameObject;
            }
            return m_cacheGameObject;
        }
        protected set
        {
            m_cacheGameObject = value;
        }
    }   
    public float Speed = 0.5f;

    public UIPanel m_panel;
    public UISprite m_iconSprite;
    public UISprite m_effectSprite;

    private int m_showDepth;
    private int m_hideDepth;


    public enum Status{
        Play,
        Pause,
        None,
    }

    /// <summary>
    /// Index 0 is the front arc drawn at show depth; index 1 is the back arc drawn at hide depth.
    /// </summary>
    private BezierPositions[] m_positions = new BezierPositions[2]; 
    public Status status = Status.None;

    
    /// <summary>
    /// Phase from 0 to 1 along the current arc.
    /// </summary>
    private float time = 0;
    private int m_index = 0;

    private FruitItem m_fruitItem;
    /// <summary>
    /// With width 200 the arc ends sit at x = ±150. The front arc runs right to left through (0,
    /// -50) at t = 0.5, and the back arc returns through (0, 50). A null item hides the object and
    /// leaves status None.
    /// </summary>
    public void Show(FruitItem fruitItem, int showDepth,int hideDepth, float width, int index)
    {
        m_fruitItem = fruitItem;
        m_showDepth = showDepth;
        m_hideDepth = hideDepth;

        cacheGameObject.SetActive(null != fruitItem);
        if(fruitItem)
        {
            if(m_iconSprite)
            {
                m_iconSprite.spriteName = string.Format("{0}_small", fruitItem.Data.IconPrefixFileName);
                // Takes its size from the atlas sprite so the icon shows at native size.
                m_iconSprite.width = m_iconSprite.GetAtlasSprite().width;
                m_iconSprite.height = m_iconSprite.GetAtlasSprite().height;
            }
            if(m_effectSprite)
            {
                if(0 < fruitItem.Grade)
                {
                    m_effectSprite.spriteName = string.Format("grade_{0}_small", fruitItem.Grade);
                }
                // The grade effect is hidden for grade 0 or below.
                m_effectSprite.cachedGameObject.SetActive((0 < fruitItem.Grade));
            }
        }

        m_positions[0] = new BezierPositions();
        m_positions[0].positions = new Vector3[3];
        
        m_positions[0].positions[0] = new Vector3(width * 0.5f + DEFAULT_WIDTH_INTERVAL, 0);
        m_positions[0].positions[1] = new Vector3(0, -DEFAULT_HEIGHT);
        m_positions[0].positions[2] = new Vector3(-(width * 0.5f + DEFAULT_WIDTH_INTERVAL), 0);

        
        m_positions[1] = new BezierPositions();
        m_positions[1].positions = new Vector3[3];
        
        m_positions[1].positions[0] = new Vector3(-(width * 0.5f + DEFAULT_WIDTH_INTERVAL), 0);
        m_positions[1].positions[1] = new Vector3(0, DEFAULT_HEIGHT);
        m_positions[1].positions[2] = new Vector3(width * 0.5f + DEFAULT_WIDTH_INTERVAL, 0);

        status = fruitItem != null ? Status.Play : Status.None;
        

        time = 0;
        // Start phases space three icons a third of the loop apart: index 0 at front 0, index 1 at
        // front 0.66, index 2 at back 0.33.
        if(index == 1)
        {
            time = 0.66f;
        }
        else if(index == 2)
        {
            time = 0.33f;
        }

        // floor(index / 2) maps indices 0 and 1 to the front arc and 2 and 3 to the back arc.
        m_index = (int)Mathf.Floor(index / 2f);
        if(m_panel)
        {
            m_panel.depth = m_index == 0 ? m_showDepth : m_hideDepth;
            m_panel.sortingOrder = m_panel.depth;
        }
    }

    void Update()
    {
        if(status == Status.Play)
        {
            // At the end of an arc, switches to the other arc and updates the depth; any overshoot
            // past 1 is dropped.
            if(1f <= time)
            {
                time = 0f;
                m_index ++;
                if(m_positions.Length <= m_index)
                {
                    m_index = 0;
                }
                if(m_panel)
                {
                    m_panel.depth = m_index == 0 ? m_showDepth : m_hideDepth;
                    m_panel.sortingOrder = m_panel.depth;
                }
            }

            // With Speed 0.5, one arc takes 10 s and a full loop takes 20 s.
            time += Time.deltaTime / 5f * Speed;
            Vector3 pos = BezierCurve(time, m_positions[m_index].positions[0], m_positions[m_index].positions[1], m_positions[m_index].positions[2]);
            cacheTransform.localPosition = pos;

            // Front scale runs from 0.9 at the ends to 1.0 in the middle, and back scale from 0.9
            // to 0.8, so the scale matches at each switch.
            float scale = 0;
            if(m_index == 0)
            {
                scale = 1 - Mathf.Abs(0.5f - time) * 0.2f;
            }
            else
            {
                scale = 0.8f + Mathf.Abs(0.5f - time) * 0.2f;
            }

            if(m_panel)
            {
                m_panel.cachedTransform.localScale = new Vector3(scale, scale, 1);
            }
        }
    }

    public void Pause()
    {
        status = Status.Pause;
    }

    public void Resume()
    {
        status = m_fruitItem != null ? Status.Play : Status.None;
    }

    private Vector3 BezierCurve(float t, Vector3 p0, Vector3 p1) {
		return (1f - t) * p0 + t * p1;
	}

    /// <summary>
    /// Interpolating twice gives (1-t)²p0 + 2t(1-t)p1 + t²p2.
    /// </summary>
    private Vector3 BezierCurve(float t, Vector3 p0, Vector3 p1, Vector3 p2) {
		Vector3 p0hat = BezierCurve(t, p0, p1);
		Vector3 p1hat = BezierCurve(t, p1, p2);
		return BezierCurve(t, p0hat, p1hat);
	}
}
