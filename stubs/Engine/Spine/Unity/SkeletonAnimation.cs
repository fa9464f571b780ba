// Stand-in for spine-unity's SkeletonAnimation: holds a Skeleton and an AnimationState built from
// its SkeletonDataAsset (none: every animation lasts 1 s) and advances the state every frame by
// Time.deltaTime x timeScale. Nothing is drawn.
using System;
using UnityEngine;

namespace Spine.Unity
{
	[RequireComponent(typeof(MeshRenderer))]
	public class SkeletonAnimation : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName;
		public float timeScale = 1f;
		[NonSerialized] public Skeleton skeleton;
		[NonSerialized] public Spine.AnimationState state;
		[NonSerialized] bool valid;

		public static SkeletonAnimation NewSkeletonAnimationGameObject(SkeletonDataAsset skeletonDataAsset)
		{
			GameObject go = new GameObject("New Spine GameObject");
			go.AddComponent<MeshRenderer>();
			SkeletonAnimation animation = go.AddComponent<SkeletonAnimation>();
			animation.skeletonDataAsset = skeletonDataAsset;
			animation.Initialize(true);
			return animation;
		}

		void Awake()
		{
			Initialize(false);
		}

		public void Initialize(bool overwrite)
		{
			if (valid && !overwrite) return;
			SkeletonData data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData() : new SkeletonData();
			skeleton = new Skeleton(data);
			if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") skeleton.SetSkin(initialSkinName);
			state = new Spine.AnimationState(new AnimationStateData(data));
			valid = true;
		}

		void Update()
		{
			if (valid) state.Update(Time.deltaTime * timeScale);
		}
	}
}
