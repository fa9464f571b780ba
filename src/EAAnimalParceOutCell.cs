/*
 * Shows one possible reward item with its chance. Show looks the item up by ID, fills its name and
 * icon, formats the rate through a localized pattern and then activates the object.
 */
using UnityEngine;

public class EAAnimalParceOutCell : MonoBehaviour {

	#region Variables
	private Transform m_cacheTransform;
	private GameObject m_cacheGameObject;

	public UILabel m_nameLabel;
	public UILabel m_rateLabel;
	public UISprite m_iconSprite;
	#endregion

	#region Properties
	public Transform cacheTransform {
		get {
			if (!m_cacheTransform) m_cacheTransform = transform;

			return m_cacheTransform;
		}
		protected set {
			m_cacheTransform = value;
		}
	}

	public GameObject cacheGameObject {
		get {
			if (!m_cacheGameObject) m_cacheGameObject = gameObject;

			return m_cacheGameObject;
		}
		protected set {
			m_cacheGameObject = value;
		}
	}
	#endregion

	#region Custom Method
	public void Show(int itemID, float rate) {
		EAItemData data = EAItemTable.GetData(itemID);
		if(m_nameLabel) m_nameLabel.text = data.name;
		if(m_iconSprite) m_iconSprite.spriteName = data.IconFileName;
		// The rate is a fraction, so multiplying by 100 turns 0.25 into 25 for the localized
		// percentage pattern.
		if(m_rateLabel) m_rateLabel.text = string.Format(LangPack.Get("ParceOutRewardStoneRate"), rate * 100f);
		cacheGameObject.SetActive(true);
	}
	#endregion
}
