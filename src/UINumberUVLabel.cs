/*
 * Draws a non-negative integer with child quads whose texture offsets come from a colCnt by rowCnt
 * grid computed once at startup. Up to three offset sets can be built, and a back icon and a front
 * icon can frame the digits. SetValue picks a set and redraws at once. Update redraws too, but
 * layout reruns only when the value differs from the last drawn one. Alpha is one static shared by
 * all instances and only switches children on or off.
 */
using UnityEngine;

public class UINumberUVLabel : MonoBehaviour {

	private float m_appliedAlpha = 1f;
	private Material[] m_childsM;
	private Transform[] m_childsT;
	private Transform TransformObject;
	
	private bool m_isInit = false;

	public int m_value = 1234567890;
	public int m_appliedValue = -1;

    /// <summary>
    /// Shared by every instance, so a single SetAlpha call reaches all labels on their next redraw.
    /// </summary>
    private static float m_alpha = 1f;
	
	public bool IsUseFrontIcon;
	public bool IsUseBackIcon;
	public int frontFontDefWidthPrefix;
	public int backFontDefWidthPrefix;

    /// <summary>
    /// The grid cell where the first set begins. init advances it by one set length per type, so
    /// after startup it holds the end position.
    /// </summary>
    public int prefixCnt = 0;
	public int colCnt = 7;
	public int rowCnt = 7; 
	
	public Vector2 frontFontOffsets = new Vector2();
	public Vector2 backFontOffsets = new Vector2();

	public Vector2 frontFontOffsets_type2 = new Vector2();
	public Vector2 backFontOffsets_type2 = new Vector2();

	public Vector2 frontFontOffsets_type3 = new Vector2();
	public Vector2 backFontOffsets_type3 = new Vector2();

	private Vector2 m_frontFontOffsets;
	private Vector2 m_backFontOffsets;
	private Vector2[] m_offsets;

	public int fontDefWidth = 38;
	
	public int[] fontDefWidthPrefix = {-4, -9, -4, -5, -4, -4, -5, -3, -7, -2};
	
	public Vector2 frontFontSize = new Vector2();
	public Vector2 backFontSize = new Vector2();

	public int typeCnt = 1;

	public bool rightAlign = true;
	
	
	/// <summary>
	/// Indexed by digit value 0-9. init overwrites the set of every type below typeCnt with grid
	/// positions.
	/// </summary>
	public Vector2[] offsets = {
		new Vector2(	0	, 0.75f	),	new Vector2(	0.21875f	, 0.75f	),	new Vector2(	0.4375f	, 0.75f	),	new Vector2(	0.65625f	, 0.75f	),
		new Vector2(	0	, 0.50f	),	new Vector2(	0.21875f	, 0.50f	),	new Vector2(	0.4375f	, 0.50f	),	new Vector2(	0.65625f	, 0.50f	),
		new Vector2(	0	, 0.25f	),	new Vector2(	0.21875f	, 0.25f	)	};

	public Vector2[] offsets_type2 = {
		new Vector2(	0	, 0.75f	),	new Vector2(	0.21875f	, 0.75f	),	new Vector2(	0.4375f	, 0.75f	),	new Vector2(	0.65625f	, 0.75f	),
		new Vector2(	0	, 0.50f	),	new Vector2(	0.21875f	, 0.50f	),	new Vector2(	0.4375f	, 0.50f	),	new Vector2(	0.65625f	, 0.50f	),
		new Vector2(	0	, 0.25f	),	new Vector2(	0.21875f	, 0.25f	)	};

	public Vector2[] offsets_type3 = {
		new Vector2(	0	, 0.75f	),	new Vector2(	0.21875f	, 0.75f	),	new Vector2(	0.4375f	, 0.75f	),	new Vector2(	0.65625f	, 0.75f	),
		new Vector2(	0	, 0.50f	),	new Vector2(	0.21875f	, 0.50f	),	new Vector2(	0.4375f	, 0.50f	),	new Vector2(	0.65625f	, 0.50f	),
		new Vector2(	0	, 0.25f	),	new Vector2(	0.21875f	, 0.25f	)	};

	public Vector2[] size = {
		new Vector2(	0	, 0.75f	),	new Vector2(	0.21875f	, 0.75f	),	new Vector2(	0.4375f	, 0.75f	),	new Vector2(	0.65625f	, 0.75f	),
		new Vector2(	0	, 0.50f	),	new Vector2(	0.21875f	, 0.50f	),	new Vector2(	0.4375f	, 0.50f	),	new Vector2(	0.65625f	, 0.50f	),
		new Vector2(	0	, 0.25f	),	new Vector2(	0.21875f	, 0.25f	)	};

	public float offsetSize = 0.1429f;
	
	private void Awake()
	{
		init();
	}
	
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
	/// Returns the digit at place i counting from the ones place, or -1 once 10^i exceeds m_value
	/// past the ones place (so 0 gives 0); for example, 507 with i=2 gives 5.
	/// </summary>
	private int get(int i)
	{
		int t = (int)Mathf.Pow( 10, i );
		
		if ( t > m_value && i > 0 )
		{
			return -1;
		}
		
		return ( m_value / t ) % 10;
	}
	
	private void init()
	{
		if ( !m_isInit )
		{
			m_isInit = true;

			int childCount = 0;

			m_childsT = new Transform[transform.childCount];

			foreach (Transform t in transform) {
				m_childsT[childCount++] = t;
			}

			m_childsM = new Material[childCount];
			
			for ( int i = 0; i < childCount; i ++ )
			{
				m_childsM[i] = m_childsT[i].GetComponent<Renderer>().material;
			}

			// Cells per set are ten digits plus one per enabled icon, for example 12 with both
			// icons.
			int count = 10 + (IsUseFrontIcon ? 1 : 0) + (IsUseBackIcon ? 1 : 0);

			for ( int j=0; j<typeCnt; j++ )
			{
				int z = 0;
				for ( int i=prefixCnt; i<count + prefixCnt; i++ )
				{
					// Cells are numbered row by row from the top of the sheet, and the top row
					// gets the largest v. With colCnt and rowCnt both 7, cell 9 is row 1, column
					// 2, giving the offset (2/7, 5/7).
					int row = Mathf.FloorToInt((float)i/colCnt);
					int col = i%colCnt;

					Vector2 v = new Vector2(1f / colCnt * col , 1f / rowCnt * (rowCnt-1-row) );

					// The first cell of a set is an icon when IsUseFrontIcon is set and the last
					// cell is one when IsUseBackIcon is set. Digits 0-9 fill the cells between, in
					// order.
					if ( i == prefixCnt + count - 1 && IsUseBackIcon )
					{
						switch(j)
						{
							case 0:
							backFontOffsets = v;
							break;
							
							case 1:
							backFontOffsets_type2 = v;
							break;
							
							case 2:
							backFontOffsets_type3 = v;
							break;
						}
					}
					else if ( i == prefixCnt && IsUseFrontIcon )
					{
						switch(j)
						{
							case 0:
							frontFontOffsets = v;
							break;
							
							case 1:
							frontFontOffsets_type2 = v;
							break;
							
							case 2:
							frontFontOffsets_type3 = v;
							break;
						}						
					}
					else
					{
						switch(j)
						{
							case 0:
							offsets[z] = v;
							break;
							
							case 1:
							offsets_type2[z] = v;
							break;
							
							case 2:
							offsets_type3[z] = v;
							break;
						}

						z++;
					}
				}
				
				prefixCnt += count;
			}

			TransformObject = transform;
		}		
	}
	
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

		// Unchanged values skip the layout, so only the alpha check runs each frame.
		if ( m_appliedValue != m_value )
		{
			m_value = m_value >= 0 ? m_value : 0;
			
			m_appliedValue = m_value;
			
			int len = intLen( m_value );

			int j = 0;

			int x = 0;

			// With IsUseBackIcon, child 0 holds an icon at x=0, to the right of the ones digit,
			// and x then moves left by its width.
			if ( IsUseBackIcon )
			{
				m_childsT[j].localPosition = new Vector3(x,0,0);

				x+=-backFontDefWidthPrefix-fontDefWidth;

				m_childsM[j].mainTextureOffset = m_backFontOffsets;
				m_childsT[j].localScale = backFontSize;
				
				j++;
			}
			
			// Digits are placed right to left from the ones place, and child j follows the icon if
			// there is one.
			for ( int i = 0; i < len; i ++ )
			{
				int v = get(i);
				
				if ( v < 0 )
				{
					return;
				}
				
				if ( j != 0 )
				{
					x+=-fontDefWidthPrefix[v];
				}
				
				
				m_childsT[j].localPosition = new Vector3(x,0,0);
				
				// The last digit skips its trailing advance unless the front icon follows it.
				if ( i < len-1 || IsUseFrontIcon )
				{
					x+=-fontDefWidthPrefix[v]+-fontDefWidth;
				}
			
				m_childsM[j].mainTextureOffset = m_offsets[v];
				m_childsT[j].localScale = size[v];

				j++;
			}

			if ( IsUseFrontIcon )
			{
				// With IsUseFrontIcon, an icon sits leftmost, pulled in by its own width
				// adjustment.
				x+=-frontFontDefWidthPrefix;

				m_childsT[j].localPosition = new Vector3(x,0,0);
				m_childsM[j].mainTextureOffset = m_frontFontOffsets;
				m_childsT[j].localScale = frontFontSize;

				j++;
			}

			// When not right-aligned, the root moves by half the negative run; for example, x=-100
			// gives 50, centring the row on the parent.
			if ( !rightAlign )
			{
				TransformObject.localPosition = new Vector3((int)(-x/2),0,0);
			}

			
			for ( int i = j; i < m_childsT.Length; i ++ )
			{
				m_childsT[i].localScale = Vector3.zero;
			}

		}

		if ( m_alpha != m_appliedAlpha )
		{
			m_appliedAlpha = m_alpha;

			foreach ( Transform t in m_childsT )
			{
				// Any alpha other than exactly 1 hides every child, so there are no partial fades.
				if ( m_appliedAlpha != 1 )
				{
					t.gameObject.SetActive( false );
				}
				else
				{
					t.gameObject.SetActive( true );	
				}
			}
		}
	}
	
	public static void SetAlpha(float a)
	{
		m_alpha = a;
	}
	
	int m_currentType = 0;
	
	/// <summary>
	/// Redraws immediately when the value or type changed. Only this method selects the offsets
	/// that ReDraw uses, and a type other than 0, 1 or 2 keeps the previous selection.
	/// </summary>
	public void SetValue(int v, int type = 0)
	{
		if ( m_value != v || m_currentType != type )
		{
			m_value = v;
			m_currentType = type;
			m_appliedValue = -1;

			switch(m_currentType)
			{
				case 0:
				m_frontFontOffsets = frontFontOffsets;
				m_backFontOffsets = backFontOffsets;
				m_offsets = offsets;
				break;
			
				case 1:
				m_frontFontOffsets = frontFontOffsets_type2;
				m_backFontOffsets = backFontOffsets_type2;
				m_offsets = offsets_type2;
				break;
			
				case 2:
				m_frontFontOffsets = frontFontOffsets_type3;
				m_backFontOffsets = backFontOffsets_type3;
				m_offsets = offsets_type3;
				break;
			}
	
			ReDraw();
		}
	}
	
	private void Update()
	{
		ReDraw();
	}
	
}
