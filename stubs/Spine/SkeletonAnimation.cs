// Stands in for spine-unity's SkeletonAnimation: a skeleton whose AnimationState is stepped once a frame (in its
// Update, by Time.deltaTime times timeScale). AnimationName plays an animation on track 0, looping as `loop` says.
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonAnimation : SkeletonRenderer
	{
		public bool loop;
		public float timeScale = 1f;

		string _animationName;
		AnimationState _state;

		public AnimationState state
		{
			get
			{
				if (!valid)
					Initialize(false);
				return _state;
			}
		}

		public string AnimationName
		{
			get
			{
				TrackEntry entry = valid ? _state.GetCurrent(0) : null;
				return entry == null ? null : entry.Animation.Name;
			}
			set
			{
				if (_animationName == value && AnimationName == value)
					return;
				_animationName = value;
				if (!valid)
					return;
				if (string.IsNullOrEmpty(value))
					_state.ClearTrack(0);
				else
					_state.SetAnimation(0, value, loop);
			}
		}

		public override void Initialize(bool overwrite)
		{
			if (valid && !overwrite)
				return;
			base.Initialize(overwrite);
			_state = new AnimationState(skeleton.Data);
			if (!string.IsNullOrEmpty(_animationName))
				_state.SetAnimation(0, _animationName, loop);
		}

		void Update()
		{
			if (!valid)
				return;
			_state.Update(Time.deltaTime * timeScale);
		}
	}
}
