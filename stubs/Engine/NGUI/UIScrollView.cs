// Stand-in for NGUI's UIScrollView: the scroll axis; there is no drag input or content bounds here,
// so restricting and scroll bars have nothing to do.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical }

	public Movement movement = Movement.Vertical;

	public bool RestrictWithinBounds(bool instant) { return false; }

	public void UpdateScrollbars(bool recalculateBounds) { }
}
