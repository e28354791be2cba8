/*
 * Plays a one-shot Spine animation on the child named spineAni and hides the window before that
 * animation finishes. _onAwake caches the skeleton and subscribes to its events, and init starts
 * the DoAni coroutine.
 */
using System.Collections;
using UnityEngine;
using Spine.Unity;
using Spine;
using Evrera;

namespace Game
{
	public class CharacterNewSpinEffect : MonoWindow
	{
		private SkeletonAnimation _skeletonAnimation;

		public CharacterNewSpinEffect()
		{
		}

		protected override void _onAwake()
		{
			base._onAwake ();
			_skeletonAnimation = Finder.findChild<SkeletonAnimation>(transform, "spineAni");
			_skeletonAnimation.state.Event += _handlerEvent;
		}

		private void _handlerEvent(TrackEntry trackEntry, Spine.Event e)
		{
			SpineUtils.preEventHandler(trackEntry, e);
			if (e.data.Name == "thunder") {
			}
		}

		public override void init()
		{
			base.init ();
			StartCoroutine(DoAni());
			_initialized = true;
		}

		private IEnumerator DoAni()
		{
			TrackEntry track = _skeletonAnimation.state.SetAnimation(0, ANIMATION, false);
			// The wait is 57% of the track's animationEnd: with an end of 2 seconds, hide runs at
			// 1.14 seconds, before the track reaches its end.
			yield return new WaitForSeconds(track.animationEnd * 0.57f);
			hide();
		}

		[SpineAnimation]
		public static readonly string ANIMATION = "animation";
	}
}
