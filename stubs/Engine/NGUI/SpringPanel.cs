// Stand-in for NGUI's SpringPanel: eases a panel's position to a target (unscaled time), shifting its clip
// offset by the opposite amount, then disables itself.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;
	UIPanel mPanel;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		if (mPanel == null) mPanel = GetComponent<UIPanel>();
		Transform t = transform;
		Vector3 before = t.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * RealTime.deltaTime));
		if ((after - target).sqrMagnitude < 0.01f) after = target;
		t.localPosition = after;
		if (mPanel != null)
		{
			Vector3 d = after - before;
			mPanel.clipOffset = new Vector2(mPanel.clipOffset.x - d.x, mPanel.clipOffset.y - d.y);
		}
		if (after == target) enabled = false;
	}
}
