// Stand-in for spine-unity's SkeletonExtensions: SetColor tints the whole skeleton.
using UnityEngine;

namespace Spine.Unity
{
	public static class SkeletonExtensions
	{
		public static void SetColor(this Skeleton skeleton, Color color)
		{
			skeleton.r = color.r;
			skeleton.g = color.g;
			skeleton.b = color.b;
			skeleton.a = color.a;
		}
	}
}
