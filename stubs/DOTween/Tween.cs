// Stands in for DOTween's Tween and Tweener: a tween runs over the engine's frames (DOTween steps it on
// Engine.onUpdate by Time.deltaTime). It takes its start value on its first step, follows its ease, ends exactly at
// its end value, then calls OnComplete and is killed.
using System;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal object id;
		internal object target;
		internal UnityEngine.Object owner;
		internal float duration;
		internal float elapsed;
		internal Ease easeType = Ease.OutQuad;
		internal bool active = true;
		internal bool isPlaying = true;
		internal bool isComplete;
		internal bool started;
		internal Action onStartup;
		internal Action<float> onApply;
		internal TweenCallback onComplete;

		internal void Step(float deltaTime)
		{
			if (!active || !isPlaying)
				return;
			if ((object)owner != null && owner == null)
			{
				active = false;
				return;
			}
			if (!started)
				_startup();
			elapsed += deltaTime;
			if (elapsed >= duration)
				Complete();
			else
				onApply(EaseUtils.Evaluate(easeType, elapsed / duration));
		}

		internal void Complete()
		{
			if (!active || isComplete)
				return;
			if (!started)
				_startup();
			elapsed = duration;
			onApply(1f);
			isComplete = true;
			isPlaying = false;
			active = false;
			if (onComplete != null)
				onComplete();
		}

		internal void Kill(bool complete)
		{
			if (complete)
				Complete();
			active = false;
		}

		internal bool Matches(object targetOrId)
		{
			return Equals(id, targetOrId) || Equals(target, targetOrId);
		}

		void _startup()
		{
			started = true;
			if (onStartup != null)
				onStartup();
		}
	}

	public sealed class Tweener : Tween
	{
	}
}
