// Stands in for spine-unity's SkeletonRenderer: builds the skeleton from its SkeletonDataAsset (placeholder data
// when it has none). It draws nothing.
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonRenderer : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName = "default";
		public bool valid;
		public Skeleton skeleton;

		public virtual void Awake()
		{
			Initialize(false);
		}

		public virtual void Initialize(bool overwrite)
		{
			if (valid && !overwrite)
				return;
			SkeletonData data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData();
			skeleton = new Skeleton(data);
			if (!string.IsNullOrEmpty(initialSkinName))
				skeleton.SetSkin(initialSkinName);
			valid = true;
		}
	}
}
