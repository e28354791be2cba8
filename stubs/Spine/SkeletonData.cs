// Stands in for Spine's SkeletonData and Animation (spine-csharp): the data a skeleton is built from. No skeleton
// file is read here: every animation asked for is a placeholder that lasts PLACEHOLDER_DURATION seconds.
using System.Collections.Generic;

namespace Spine
{
	public class Animation
	{
		readonly string name;
		readonly float duration;

		public Animation(string name, float duration)
		{
			this.name = name;
			this.duration = duration;
		}

		public string Name
		{
			get { return name; }
		}

		public float Duration
		{
			get { return duration; }
		}
	}

	public class SkeletonData
	{
		public const float PLACEHOLDER_DURATION = 1f;

		readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

		public Animation FindAnimation(string animationName)
		{
			Animation animation;
			if (!animations.TryGetValue(animationName, out animation))
			{
				animation = new Animation(animationName, PLACEHOLDER_DURATION);
				animations[animationName] = animation;
			}
			return animation;
		}
	}
}
