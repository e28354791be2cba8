// Stands in for spine-unity's SkeletonRenderer: builds the skeleton from its SkeletonDataAsset (a placeholder asset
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
			// The art that a prefab's renderer names is missing here: a placeholder asset stands for it.
			if (skeletonDataAsset == null)
				skeletonDataAsset = new SkeletonDataAsset();
			SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
			skeleton = new Skeleton(data);
			if (!string.IsNullOrEmpty(initialSkinName))
				skeleton.SetSkin(initialSkinName);
			valid = true;
		}
	}
}
