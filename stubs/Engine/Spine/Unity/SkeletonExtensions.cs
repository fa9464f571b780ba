// Stand-in for spine-unity's SkeletonExtensions: SetColor tints the whole skeleton; nothing is drawn here, so
// the tint goes nowhere.
using UnityEngine;

namespace Spine.Unity
{
	public static class SkeletonExtensions
	{
		public static void SetColor(this Skeleton skeleton, Color color) { }
	}
}
