// Stands in for spine-unity's SkeletonDataAsset: the asset that a skeleton's data comes from. It reads no file: its
// data is a placeholder (see SkeletonData).
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonDataAsset : ScriptableObject
	{
		SkeletonData skeletonData;

		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (skeletonData == null)
				skeletonData = new SkeletonData();
			return skeletonData;
		}
	}
}
