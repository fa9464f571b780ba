/*
 * Moves its own transform along one axis to show a 0–1 value: 0 sits at +scrollLength/2, 0.5 at
 * the centre and 1 at -scrollLength/2.
 */
using UnityEngine;

public class ListScrollBar : MonoBehaviour {
	private Transform m_cachedTransform;
	public enum ScrollDir {
		Horizontal,
		Vertical
	}
	public ScrollDir scrollDir;
	public float scrollLength;
	public Transform cachedTransform {
		get {
			if (m_cachedTransform == null) {
				m_cachedTransform = transform;
			}
			return m_cachedTransform;
		}
	}
	public void SetValue(float value) {
		float pos = 0.0f;
		// E.g. with scrollLength 200, value 0.25 gives 50 and value 0.75 gives -50.
		if (value < 0.5f) {
			pos = (scrollLength / 2) * (1f - value / 0.5f);
		} else {
			pos = -(scrollLength / 2) * ((value - 0.5f) / 0.5f);
		}
		if (scrollDir == ScrollDir.Horizontal) {
			// 横スクロール
			cachedTransform.localPosition = new Vector3(pos, 0.0f, 0.0f);
		} else {
			// 縦スクロール
			cachedTransform.localPosition = new Vector3(0.0f, pos, 0.0f);
		}
	}
}
