/*
 * Switches a Spine SkeletonAnimation to the skin listed for the current language, picking
 * skinNames by LangType index with "default" as the fallback. The skin is applied in Start, on
 * each later OnEnable, and whenever LangPack broadcasts OnChangeLang.
 */
using UnityEngine;
using Spine.Unity;

public class LangPackSpineUI : MonoBehaviour 
{
	public string[] skinNames;

	private bool mStarted = false;

	public string GetSkinName()
	{
		if (skinNames != null && skinNames.Length > (int)LangPack.langType && skinNames[(int)LangPack.langType] != null)
		{
			return skinNames[(int)LangPack.langType];
		}
		return "default";
	}

	public string value
	{
		set
		{
			if (!string.IsNullOrEmpty(value))
			{
				var anim = GetComponent<SkeletonAnimation>();
				if (anim != null && anim.skeleton != null)
				{
					anim.skeleton.SetSkin(value);
				}
			}
		}
	}

	private void OnEnable()
	{
		// OnEnable runs before Start on first activation, so the flag leaves the first apply to
		// Start. Later re-enables reapply, which catches a language change made while the object
		// was inactive.
		if (mStarted)
		{
			OnChangeLang();
		}
	}

	void Start()
	{
		mStarted = true;
		OnChangeLang();
	}

	public void OnChangeLang()
	{
		value = GetSkinName();
	}
}
