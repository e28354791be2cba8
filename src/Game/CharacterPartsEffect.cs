/*
 * Plays a one-shot Spine animation on the child named spineAni and hides the window near its end.
 * _onAwake caches the skeleton and forwards its events to SpineUtils, and init starts the
 * coroutine.
 */
using System.Collections;
using UnityEngine;
using Spine.Unity;
using Spine;
using Evrera;

namespace Game
{
	public class CharacterPartsEffect : MonoWindow
	{
		private SkeletonAnimation _skeletonAnimation;

		public CharacterPartsEffect()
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
			// The wait is 97% of animationEnd: with an end of 2 seconds, hide runs at 1.94
			// seconds.
			yield return new WaitForSeconds(track.animationEnd * 0.97f);
			hide();
		}

		[SpineAnimation]
		public static readonly string ANIMATION = "animation";
	}
}
