// Stands in for Spine's TrackEntry (spine-csharp): one animation played on a track of an AnimationState, with its
// time and its end.
namespace Spine
{
	public class TrackEntry
	{
		readonly Animation animation;
		internal readonly bool loop;
		internal bool completed;

		public float trackTime;
		public float animationEnd;

		internal TrackEntry(Animation animation, bool loop)
		{
			this.animation = animation;
			this.loop = loop;
			animationEnd = animation.Duration;
		}

		public Animation Animation
		{
			get { return animation; }
		}

		public override string ToString()
		{
			return animation.Name;
		}
	}
}
