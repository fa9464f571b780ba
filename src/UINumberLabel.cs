/*
 * Draws a non-negative integer with child quads, shifting each child material's texture offset to
 * a digit cell of one sheet. Update calls ReDraw every frame. ReDraw caches the children and their
 * materials once, then lays out the digits with per-digit width adjustments and shifts the root
 * for alignment. It also collapses unused children to zero scale and pushes alpha into _Color only
 * when alpha changed. SetValue and SetAlpha only store values, so they take effect on the next
 * Update.
 */
using UnityEngine;

public class UINumberLabel : MonoBehaviour {
	
	public enum LabelAlign {
		Left, Right, Center
	}

	public int m_appliedValue = -1;
	/// <summary>
	/// Starting at -1 makes the first ReDraw push alpha into every material.
	/// </summary>
	private float m_appliedAlpha = -1;
	private Material[] m_childsM;
	private Transform[] m_childsT;
	private Transform TransformObject;
	
	private bool m_isInit = false;
	
	public int value = 1234567890;
	public float alpha = 0;
	
	public float fontDefWidth = 32;
	
	/// <summary>
	/// Width adjustment indexed by digit value, applied on both sides of that glyph.
	/// </summary>
	public float[] fontDefWidthPrefix = {-4f, -9f, -4f, -5f, -4f, -4f, -5f, -3f, -7f, -2f};
	
	public LabelAlign labelAlign = LabelAlign.Right;
	
	public Vector2 fontSize = new Vector2(28f, 32f);
	
	public Vector2[] offsets = {
		new Vector2(	0	, 0.75f	),	new Vector2(	0.21875f	, 0.75f	),	new Vector2(	0.4375f	, 0.75f	),	new Vector2(	0.65625f	, 0.75f	),
		new Vector2(	0	, 0.50f	),	new Vector2(	0.21875f	, 0.50f	),	new Vector2(	0.4375f	, 0.50f	),	new Vector2(	0.65625f	, 0.50f	),
		new Vector2(	0	, 0.25f	),	new Vector2(	0.21875f	, 0.25f	)	};
	
	
	private void Awake()
	{
		init();
	}
	
	/// <summary>
	/// Reading Renderer.material creates a material instance per renderer, so these instances are
	/// destroyed here.
	/// </summary>
	private void OnDestroy()
	{
		if ( m_childsM != null )
		{
			for ( int i = 0; i < m_childsM.Length; i ++ )
			{
				if ( m_childsM[i] != null )
				{
					DestroyImmediate( m_childsM[i] );
				}
			}
			
			m_childsM = null;
		}
	}
	
	/// <summary>
	/// Returns the digit at place i counting from the ones place, or -1 once 10^i exceeds value;
	/// for example, 42 with i=1 gives 4.
	/// </summary>
	private int get(int i)
	{
		if ( value == 0 )
		{
			return 0;
		}
		
		int t = (int)Mathf.Pow( 10, i );
		
		if ( t > value )
		{
			return -1;
		}
		
		return ( value / t ) % 10;
	}
	
	private void init()
	{
		if ( !m_isInit )
		{
			m_isInit = true;
			
			TransformObject = transform;
			
			int childCount = 0;

			m_childsT = new Transform[TransformObject.childCount];

			for (int i = 0; i < TransformObject.childCount; ++i ) 
			{
				m_childsT[childCount++] = TransformObject.GetChild(i);
			}

			m_childsM = new Material[childCount];
			
			for ( int i = 0; i < childCount; i ++ )
			{
				m_childsM[i] = m_childsT[i].GetComponent<Renderer>().material;
			}
		}
	}
	
	/// <summary>
	/// Digit count: 0 gives 1, and 999 gives floor(2.9996)+1=3.
	/// </summary>
	public int intLen(int i)
	{
		if ( i == 0 )
		{
			return 1;
		}

		return (int)System.Math.Floor( System.Math.Log10( i ) ) + 1;
	}
	
	private void ReDraw()
	{
		init();
		
		value = value >= 0 ? value : 0;
		
		m_appliedValue = value;
		
		int len = intLen(value);
		
		float x = 0;
		
		// Right and Center walk from the ones digit leftward with x decreasing, so digit i lands
		// in child i.
		if ( labelAlign != LabelAlign.Left )
		{
			for ( int i = 0; i < len; i ++ )
			{
				int v = get(i);
				
				if ( v < 0 )
				{
					return;
				}
				
				if ( i != 0 )
				{
					x+=-fontDefWidthPrefix[v];
				}
				
				
				m_childsT[i].localPosition = new Vector3(x,0,0);
				
				x+=-fontDefWidthPrefix[v]+-fontDefWidth;
				
				m_childsM[i].mainTextureOffset = offsets[v];
			}
		}
		else
		{
			// Left starts at the most significant digit at x=0 and moves rightward.
			for ( int i = len-1; i >= 0; i -- )
			{
				int v = get(i);
				
				if ( v < 0 )
				{
					return;
				}
				
				if ( i != 0 )
				{
					x+=fontDefWidthPrefix[v];
				}
				
				
				m_childsT[i].localPosition = new Vector3(x,0,0);
				
				x+=fontDefWidthPrefix[v]+fontDefWidth;
				
				m_childsM[i].mainTextureOffset = offsets[v];
			}
		}
		
		float xx = 0;
		
		if ( labelAlign != LabelAlign.Left )
		{
			// The root shifts by half a zero glyph's advance. Center also subtracts half the run
			// x, which is negative, so the row moves right by half its length.
			xx+= ( (-fontDefWidthPrefix[0])+(-fontDefWidth) ) / 2;
			
			if ( labelAlign == LabelAlign.Center )
			{
				xx+=-( x / 2);
			}
		}
		else
		{
			xx+= ( (fontDefWidthPrefix[0])+(fontDefWidth) ) / 2;
		}
		
		TransformObject.localPosition = new Vector3(xx, 0, 0);
		
		for ( int i = 0; i < m_childsT.Length; i ++ )
		{
			// Children beyond the digit count stay active but are collapsed to zero scale.
			m_childsT[i].localScale = i >=  len ? Vector3.zero : new Vector3( fontSize.x, fontSize.y ,fontSize.y );
		}
		
		if ( alpha != m_appliedAlpha )
		{
			m_appliedAlpha = alpha;
			
			for ( int i = 0; i < m_childsM.Length; i ++ )
			{
				m_childsM[i].SetColor("_Color", new Color(1,1,1,m_appliedAlpha));
			}
		}
		
	
	}
	
	public void SetAlpha(float a)
	{
		alpha = a;
	}
	
	public void SetValue(int v)
	{
		if ( value != v )
		{
			value = v;
		}
	}
	
	private void Update()
	{
		ReDraw();
	}
	
}
