/*
 * Lays out a row of child sprite items right to left from this object's pivot, either as the
 * digits of a number or as a count of icons. It then shifts this object so the row sits left,
 * right or centred on its starting position. SetNumber and ShowIcon compute positions and active
 * flags at once. Update later applies those flags to the GameObjects and, when IsPlayAnimation is
 * set, steps through the animated digits one at a time, re-placing them while their widths change.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteTable : MonoBehaviour
{
	/// <summary>
	/// Last value passed to SetNumber, kept even when negative; -1 until the first call.
	/// </summary>
	public int Num {
		get {
			return m_num;
		}
	} int m_num = -1;

	/// <summary>
	/// Width of the last laid-out row before xScale, in the same units as sprite width times
	/// WidthRate.
	/// </summary>
	public float TotalWidth {
		get {
			return m_totalWidth;
		}
	} float m_totalWidth = 0.0f;

	/// <summary>
	/// Ordered right to left: index 0 is placed rightmost, so for numbers it holds the ones digit.
	/// </summary>
	public List<SpriteTableItem> spriteItemArray = new List<SpriteTableItem>();
	/// <summary>
	/// Icon-typed entries of spriteItemArray in the same order, filled once by _init.
	/// </summary>
	private List<SpriteTableItem> spriteIconItemArray = new List<SpriteTableItem>();
	public string strSpriteNumNamePrefix = "score_num_";
	public string strSpriteNumNamePostfix = string.Empty;
	/// <summary>
	/// Set while enabled; together with m_isNumberSet it gates applying IsActive to the GameObjects
	/// in Update.
	/// </summary>
	bool m_isUpdate = false;
	bool m_isNumberSet = false;
	
	public enum Align {
		Left,
		Right,
		Center
	};

	public Align align = Align.Center;
	public float WidthRate = 1.0f;
	
	public float xScale = 1.0f;
	
	bool m_isScoring = false;
	bool m_isInited = false;
	
	public bool IsScoring {
		get {
			return m_isScoring;
		}
	}
	
	public bool IsPlayAnimation = false;
	float m_scoringTimer = 0;
	/// <summary>
	/// Minimum seconds a digit's animation runs before it may stop on its value.
	/// </summary>
	float m_scoringTime = 0.4f;
	int m_scoringIndex = 0;
	
	/// <summary>
	/// Captured at init; alignment offsets are added to it, so repeated layouts do not accumulate.
	/// </summary>
	Vector3 defaultLocalPosition = Vector3.zero;

	public void Awake()
	{
		if (!m_isInited)
		{
			_init();
		}
	}
	
	/// <summary>
	/// Item Init hides every item, so nothing is visible until a layout is applied.
	/// </summary>
	void _init()
	{		
		for (int i = 0;i < spriteItemArray.Count;i++)
		{
			spriteItemArray[i].Init();
			if (spriteItemArray[i].Type == SpriteTableItem.ItemType.Icon)
			{
				spriteIconItemArray.Add(spriteItemArray[i]);
			}
		}
		defaultLocalPosition = transform.localPosition;
		m_isInited = true;
	}

	public void ShowIcon(int n)
	{
		if (!m_isInited)
		{
			_init();
		}
		
		// n equal to the icon count shows every icon; 0 hides them all.
		if (n < 0 || n > spriteIconItemArray.Count)
		{
			return;
		}
		
		for (int i = 0;i < spriteIconItemArray.Count;i++)
		{
			spriteIconItemArray[i].IsActive = false;
			spriteIconItemArray[i].gameObject.SetActive(false);
		}
		
		m_totalWidth = 0;
		float x = 0.0f;
		
		SpriteTableItem lastItem = null;
		float firstWidth = 0.0f;
		// Walks from icon n-1 down to 0, so icon n-1 lands rightmost and icon 0 leftmost.
		for (int i = n - 1;i >= 0;i--)
		{
			spriteIconItemArray[i].Width = spriteIconItemArray[i].SpriteImage.GetAtlasSprite().width * WidthRate;
			spriteIconItemArray[i].IsActive = true;
			spriteIconItemArray[i].gameObject.SetActive(true);
			
			// Without a fixed margin each item spans its own width centred on its slot; with one,
			// RightMargin comes before its centre and LeftMargin after, ignoring the width. For
			// example, widths 20 and 30 give a first centre at -10 with x then 20, and a second
			// centre at -35 with x then 50.
			if (!spriteIconItemArray[i].FixedMargin)
			{
				x += spriteIconItemArray[i].Width/2;
			}
			else
			{
				x += spriteIconItemArray[i].RightMargin;
			}
			
			spriteIconItemArray[i].transform.localPosition = new Vector3(-x, spriteIconItemArray[i].transform.localPosition.y, spriteIconItemArray[i].transform.localPosition.z);
			

			if (!spriteIconItemArray[i].FixedMargin)				
			{
				x += spriteIconItemArray[i].Width/2;
			}
			else
			{
				x += spriteIconItemArray[i].LeftMargin;
			}
			

			lastItem = spriteIconItemArray[i];
			
			if (firstWidth == 0.0f)
			{
				firstWidth = spriteIconItemArray[i].Width;
			}
			
		}
		
		// When the last item has a fixed margin, its trailing LeftMargin is replaced by half its
		// width, so the total ends at its visible edge.
		if (lastItem != null && lastItem.FixedMargin)
			m_totalWidth = x - lastItem.LeftMargin + lastItem.Width / 2;
		else
			m_totalWidth = x;
			
		float tempAdditionWidth = 0;
		
		// Children sit at negative x, so moving this object right shifts the whole row. Right puts
		// the rightmost item's centre on the start position; Center puts the row's midpoint there;
		// Left puts the leftmost item's centre there. Every offset is multiplied by xScale.
		switch (align)
		{
		case Align.Right:
			tempAdditionWidth = firstWidth/2;
			transform.localPosition = new Vector3(tempAdditionWidth * xScale + defaultLocalPosition.x, transform.localPosition.y, transform.localPosition.z);
			break;
		case Align.Center:
			transform.localPosition = new Vector3(TotalWidth / 2 * xScale + defaultLocalPosition.x, transform.localPosition.y, transform.localPosition.z);

			break;
		case Align.Left:
			tempAdditionWidth = (lastItem != null) ? lastItem.Width / 2 : 0;
			transform.localPosition = new Vector3((TotalWidth -tempAdditionWidth) * xScale + defaultLocalPosition.x, transform.localPosition.y, transform.localPosition.z);

			break;
		}
	}

	public void SetNumber(int n)
	{
		if (!m_isInited)
		{
			_init();
		}
		
		m_num = n;
		
		// A negative value is stored in Num but leaves the display unchanged.
		if (m_num < 0)
		{
			return;
		}
		
		m_isNumberSet = true;
		
		// Only the flags are cleared here; the GameObjects are switched later in Update.
		for (int i = 0; i < spriteItemArray.Count; i++)
		{
			spriteItemArray[i].IsActive = false;
		}
		
		m_totalWidth = 0;
		float x = 0.0f;
		
		SpriteTableItem lastItem = null;
		float firstWidth = 0.0f;
		// Once the remaining quotient reaches zero, later Number and Comma items are skipped so
		// that leading zeros never show; Icon items are still placed.
		bool isSkipNumber = false;
		for (int i = 0; i < spriteItemArray.Count; i++)
		{
			if (isSkipNumber == false || spriteItemArray[i].Type == SpriteTableItem.ItemType.Icon)
			{
				if (spriteItemArray[i].Type == SpriteTableItem.ItemType.Number)
				{
					// Digits are taken least significant first. For 305, the items get 5, 0 and 3,
					// the quotient then reaches 0 and the rest are skipped. The number 0 shows a
					// single 0.
					spriteItemArray[i].SingleDigit = n % 10;
					n = Mathf.FloorToInt(n / 10);
	
					if (n <= 0) isSkipNumber = true;

					spriteItemArray[i].SpriteImage.spriteName = strSpriteNumNamePrefix + spriteItemArray[i].SingleDigit + strSpriteNumNamePostfix;
					// Done before the width is read, so the new digit's atlas width is used.
					spriteItemArray[i].SpriteImage.MakePixelPerfect();
				}

				spriteItemArray[i].Width = spriteItemArray[i].SpriteImage.GetAtlasSprite().width * WidthRate;
				spriteItemArray[i].IsActive = true;

				if (!spriteItemArray[i].FixedMargin)
				{
					x += spriteItemArray[i].Width/2;
				}
				else
				{
					x += spriteItemArray[i].RightMargin;
				}
				
				spriteItemArray[i].transform.localPosition = new Vector3(-x, spriteItemArray[i].transform.localPosition.y, spriteItemArray[i].transform.localPosition.z);
				
				if (!spriteItemArray[i].FixedMargin)				
				{
					x += spriteItemArray[i].Width/2;
				}
				else
				{
					x += spriteItemArray[i].LeftMargin;
				}
				

				lastItem = spriteItemArray[i];
				
				if (firstWidth == 0.0f)
				{
					firstWidth = spriteItemArray[i].Width;
				}
			}
		}
		
		if (lastItem != null && lastItem.FixedMargin)
			m_totalWidth = x - lastItem.LeftMargin + lastItem.Width / 2;
		else
			m_totalWidth = x;
		
		float tempAdditionWidth = 0;
		
		switch (align)
		{
		case Align.Right:
			tempAdditionWidth = firstWidth/2;
			transform.localPosition = new Vector3(tempAdditionWidth * xScale + defaultLocalPosition.x, transform.localPosition.y, transform.localPosition.z);

			break;
		case Align.Center:
			transform.localPosition = new Vector3(TotalWidth / 2 * xScale + defaultLocalPosition.x, transform.localPosition.y, transform.localPosition.z);

			break;
		case Align.Left:
			tempAdditionWidth = lastItem.Width / 2;
			transform.localPosition = new Vector3((TotalWidth - tempAdditionWidth) * xScale + defaultLocalPosition.x, transform.localPosition.y, transform.localPosition.z);
			break;
		}
	}
	
	public void OnEnable()
	{
		m_isUpdate = true;
	}
	
	public void OnDisable()
	{
		m_isUpdate = false;
	}
	
	/// <summary>
	/// Order matters: flags are applied and scoring started before it advances, and before the
	/// per-frame re-placement.
	/// </summary>
	public void Update()
	{
		if (!m_isInited)
		{
			return;
		}

		_UpdateNumberListActive();	
		
		_UpdateScoring();

		_UpdateNumPosition();
	}
	
	void _UpdateNumberListActive()
	{
		// Runs once per SetNumber and only while enabled; a number set while disabled is applied
		// on the next enabled frame.
		if (m_isUpdate && m_isNumberSet)
		{
			for (int i = 0; i < spriteItemArray.Count; i++)
			{
				if (spriteItemArray[i].IsActive)
				{
					spriteItemArray[i].gameObject.SetActive(true);
				}
				else
				{
					spriteItemArray[i].gameObject.SetActive(false);
				}
				
				if (IsPlayAnimation && spriteItemArray[i].IsAnimation)
				{
					// Sets each animated digit's frame index to its value.
					spriteItemArray[i].SpriteAnim.currentIndex = spriteItemArray[i].SingleDigit;
				}
			}
			
			m_isNumberSet = false;
			
			if (IsPlayAnimation)
			{
				m_isScoring = true;
				m_scoringIndex = 0;
			}
		}
	}
	
	void _UpdateScoring()
	{
		if (m_isScoring && IsPlayAnimation)
		{
			// Visits digits one at a time from index 0; inactive or non-animated items are passed
			// over at one per frame.
			if (m_scoringIndex < spriteItemArray.Count)
			{
				if (spriteItemArray[m_scoringIndex].IsActive && spriteItemArray[m_scoringIndex].IsAnimation)
				{
					m_scoringTimer += Time.deltaTime;
					// The current digit stops only after m_scoringTime has passed and its frame
					// index equals its value. The timer keeps accumulating until then and resets
					// on each advance.
					if (m_scoringTimer > m_scoringTime)
					{
						if (spriteItemArray[m_scoringIndex].SpriteAnim.currentIndex == spriteItemArray[m_scoringIndex].SingleDigit)
						{
							spriteItemArray[m_scoringIndex].SpriteAnim.Stop();
							m_scoringIndex++;
							m_scoringTimer = 0;
						}
					}
				}
				else
				{
					m_scoringIndex++;
				}
			}
			else
			{
				m_isScoring = false;
			}
		}
	}
	
	void _UpdateNumPosition()
	{
		// While scoring, sprite widths can change every frame, so active items are re-placed with
		// the same spacing rules; this object's alignment offset is not recomputed.
		if (m_isScoring)
		{	
			float x = 0.0f;
			for (int i = 0; i < spriteItemArray.Count; i++)
			{
				if (spriteItemArray[i].IsActive)
				{				
					spriteItemArray[i].Width = spriteItemArray[i].SpriteImage.GetAtlasSprite().width * WidthRate;
					if (!spriteItemArray[i].FixedMargin)
					{
						x += spriteItemArray[i].Width / 2;
					}
					else
					{
						x += spriteItemArray[i].RightMargin;
					}
					
					spriteItemArray[i].transform.localPosition = new Vector3(-x, spriteItemArray[i].transform.localPosition.y, spriteItemArray[i].transform.localPosition.z);
					
					if (!spriteItemArray[i].FixedMargin)				
					{
						x += spriteItemArray[i].Width / 2;
					}
					else
					{
						x += spriteItemArray[i].LeftMargin;
					}
				}
			}
		}
	}
}
