using UnityEngine;
using System;
using System.Collections;

namespace Game
{
	/// <summary>
	/// Tells the owner when the animation of its object has ended. The clip calls OnAnimEnd with
	/// its last key; without that key the end is taken after the length of the playing clip.
	/// </summary>
	public class AnimationKeyEvent : MonoBehaviour
	{
		public Action AnimEnd;

		private bool _ended = false;

		IEnumerator Start()
		{
			float length = 0f;
			Animator animator = GetComponentInChildren<Animator>();
			if (null != animator)
			{
				AnimatorClipInfo[] clips = animator.GetCurrentAnimatorClipInfo(0);
				if (null != clips && 0 < clips.Length && null != clips[0].clip)
				{
					length = clips[0].clip.length;
				}
			}

			yield return new WaitForSeconds(length);

			OnAnimEnd();
		}

		public void OnAnimEnd()
		{
			if (_ended)
			{
				return;
			}

			_ended = true;
			if (null != AnimEnd)
			{
				AnimEnd();
			}
		}
	}
}
