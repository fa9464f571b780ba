/*
 * Holds one slot of a SpriteTable: its kind, its margins, and the per-layout state (active flag,
 * digit, width) that the table writes and reads. Init binds the sprite and the optional animation
 * found on a target transform.
 */
using UnityEngine;

public class SpriteTableItem : MonoBehaviour 
{
	public enum ItemType
	{
		Number,  //숫자
		Comma,  //크릿 쉼표
		Icon,	//스프라이트 아이콘
		None,	//사용안함
	}
	
	public ItemType Type = ItemType.Number;
	/// <summary>
	/// When true, LeftMargin and RightMargin replace the sprite width for spacing.
	/// </summary>
	public bool FixedMargin = false;
	public float LeftMargin = 0;
	public float RightMargin = 0;
	
	bool m_isAnimation = false;
	public bool IsAnimation {
		get {
			return m_isAnimation;
		}
	}
	
	UISprite spriteImage = null;
	public UISprite SpriteImage {
		get {
			return spriteImage;
		}
		set {
			spriteImage = value;
		}
	}
	
	AutoNguiSpriteAnim spriteAnim = null;
	public AutoNguiSpriteAnim SpriteAnim {
		get {
			return spriteAnim;
		}
		set {
			spriteAnim = value;
		}
	}
	
	bool m_isActive = false;
	public bool IsActive {
		get {
			return m_isActive;
		}
		set {
			m_isActive = value;
		}
	}
	
	int m_singleDigit = 0;
	public int SingleDigit {
		get {
			return m_singleDigit;
		}
		set {
			m_singleDigit = value;
		}
	}
	
	float m_width = 0.0f;
	public float Width {
		get {
			return m_width;
		}
		set {
			m_width = value;
		}
	}
	
	public Transform targetTransform = null;

	bool m_isInit = false;

	/// <summary>
	/// Components are looked up only on the first call; every call resets the slot to inactive and
	/// hides its GameObject. Without an AutoNguiSpriteAnim, IsAnimation stays false.
	/// </summary>
	public void Init()
	{
		if (!m_isInit)
		{
			if (!targetTransform)
			{
				targetTransform = transform;
			}
			
			spriteImage = targetTransform.GetComponent<UISprite>();
			spriteAnim = targetTransform.GetComponent<AutoNguiSpriteAnim>();
			if (spriteAnim)
			{
				 m_isAnimation = true;
			}
			
			m_isInit = true;
		}
		m_isActive = false;
		gameObject.SetActive(false);
	}
}
