// Stands in for Spine's Skeleton (spine-csharp): the posed skeleton that a SkeletonAnimation shows, and the skin it
// wears. Nothing is posed or drawn.
namespace Spine
{
	public class Skeleton
	{
		readonly SkeletonData data;
		string skinName;

		public Skeleton(SkeletonData data)
		{
			this.data = data;
		}

		public SkeletonData Data
		{
			get { return data; }
		}

		public void SetSkin(string skinName)
		{
			this.skinName = skinName;
		}

		public void SetSlotsToSetupPose()
		{
		}
	}
}
