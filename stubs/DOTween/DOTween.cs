// Stands in for DOTween's DOTween class: creates tweens, and finds them by target or id to kill, pause or play
// them. Every live tween is stepped once a frame on the engine's Engine.onUpdate, by Time.deltaTime; an exception
// in a tween's callback kills that tween and is logged and kept as the engine keeps one thrown in a message.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		static List<Tween> tweens = new List<Tween>();

		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			Tweener t = Add(null, duration, null, f => setter(startValue + (endValue - startValue) * f));
			t.owner = setter.Target as UnityEngine.Object;
			return t;
		}

		public static int Kill(object targetOrId, bool complete = false)
		{
			int count = 0;
			foreach (Tween t in tweens.ToArray())
			{
				if (t.active && t.Matches(targetOrId))
				{
					t.Kill(complete);
					++count;
				}
			}
			return count;
		}

		public static bool IsTweening(object targetOrId)
		{
			foreach (Tween t in tweens)
			{
				if (t.active && t.Matches(targetOrId))
					return true;
			}
			return false;
		}

		public static int Pause(object targetOrId)
		{
			int count = 0;
			foreach (Tween t in tweens)
			{
				if (t.active && t.isPlaying && t.Matches(targetOrId))
				{
					t.isPlaying = false;
					++count;
				}
			}
			return count;
		}

		public static int Play(object targetOrId)
		{
			int count = 0;
			foreach (Tween t in tweens)
			{
				if (t.active && !t.isPlaying && t.Matches(targetOrId))
				{
					t.isPlaying = true;
					++count;
				}
			}
			return count;
		}

		internal static Tweener Add(object target, float duration, Action startup, Action<float> apply)
		{
			Tweener t = new Tweener();
			t.target = target;
			t.owner = target as UnityEngine.Object;
			t.duration = duration;
			t.onStartup = startup;
			t.onApply = apply;
			tweens.Add(t);
			Engine.onUpdate -= _update;
			Engine.onUpdate += _update;
			return t;
		}

		static void _update()
		{
			float deltaTime = Time.deltaTime;
			foreach (Tween t in tweens.ToArray())
			{
				try
				{
					t.Step(deltaTime);
				}
				catch (Exception e)
				{
					t.active = false;
					Engine.Fail(e);
				}
			}
			tweens.RemoveAll(t => !t.active);
		}
	}
}
