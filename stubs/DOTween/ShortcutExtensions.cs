// Stands in for DOTween's ShortcutExtensions: the DO… methods that tween a transform's position, rotation and
// scale or a material's colour, and DOKill, which kills the tweens of a target.
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			Vector3 start = Vector3.zero;
			return DOTween.Add(target, duration, () => start = target.position,
				f => target.position = _snap(start + (endValue - start) * f, snapping));
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			float start = 0f;
			return DOTween.Add(target, duration, () => start = target.position.y, f =>
			{
				Vector3 pos = target.position;
				pos.y = _snap(start + (endValue - start) * f, snapping);
				target.position = pos;
			});
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			Vector3 start = Vector3.zero;
			return DOTween.Add(target, duration, () => start = target.localPosition,
				f => target.localPosition = _snap(start + (endValue - start) * f, snapping));
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return _localMoveAxis(target, 0, endValue, duration, snapping);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return _localMoveAxis(target, 1, endValue, duration, snapping);
		}

		/// <summary>
		/// This returns a Tweener, whereas DOTween's DOJump returns a Sequence.
		/// </summary>
		public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			if (numJumps < 1)
				numJumps = 1;
			Vector3 start = Vector3.zero;
			return DOTween.Add(target, duration, () => start = target.position, f =>
			{
				float jump = f * numJumps;
				jump -= Mathf.Floor(jump);
				if (f >= 1f)
					jump = 0f;
				Vector3 pos = start + (endValue - start) * f;
				pos.y += jumpPower * 4f * jump * (1f - jump);
				target.position = _snap(pos, snapping);
			});
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			Quaternion startRot = Quaternion.identity;
			Vector3 startEuler = Vector3.zero;
			return DOTween.Add(target, duration, () =>
			{
				startRot = target.rotation;
				startEuler = target.eulerAngles;
			}, f => target.rotation = _rotation(startRot, startEuler, endValue, mode, f));
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			Quaternion startRot = Quaternion.identity;
			Vector3 startEuler = Vector3.zero;
			return DOTween.Add(target, duration, () =>
			{
				startRot = target.localRotation;
				startEuler = target.localEulerAngles;
			}, f => target.localRotation = _rotation(startRot, startEuler, endValue, mode, f));
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 start = Vector3.zero;
			return DOTween.Add(target, duration, () => start = target.localScale,
				f => target.localScale = start + (endValue - start) * f);
		}

		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			return DOShakePosition(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);
		}

		// Shakes the local position by random offsets up to `strength` (less and less when fadeOut), and ends where it began.
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			Vector3 start = Vector3.zero;
			Tweener t = DOTween.Add(target, duration, () => start = target.localPosition, f =>
			{
				if (f >= 1f)
				{
					target.localPosition = start;
					return;
				}
				float power = fadeOut ? 1f - f : 1f;
				// Unlike DOTween, vibrato and randomness are ignored here, and a fresh random
				// offset on each axis is taken every frame. DOTween uses vibrato to set how much
				// the shake vibrates and randomness to vary the direction of each shake.
				Vector3 offset = new Vector3(Random.Range(-1f, 1f) * strength.x, Random.Range(-1f, 1f) * strength.y, Random.Range(-1f, 1f) * strength.z);
				target.localPosition = _snap(start + offset * power, snapping);
			});
			t.easeType = Ease.Linear;
			return t;
		}

		public static Tweener DOColor(this Material target, Color endValue, float duration)
		{
			Color start = Color.white;
			return DOTween.Add(target, duration, () => start = target.color,
				f => target.color = start + (endValue - start) * f);
		}

		// Tweens one axis (0 x, 1 y) of the local position and leaves the others as they are.
		static Tweener _localMoveAxis(Transform target, int axis, float endValue, float duration, bool snapping)
		{
			float start = 0f;
			return DOTween.Add(target, duration, () => start = target.localPosition[axis], f =>
			{
				Vector3 pos = target.localPosition;
				pos[axis] = _snap(start + (endValue - start) * f, snapping);
				target.localPosition = pos;
			});
		}

		static Quaternion _rotation(Quaternion startRot, Vector3 startEuler, Vector3 endValue, RotateMode mode, float f)
		{
			if (f >= 1f)
				return Quaternion.Euler(endValue);
			if (mode == RotateMode.FastBeyond360)
				return Quaternion.Euler(startEuler + (endValue - startEuler) * f);
			return Quaternion.SlerpUnclamped(startRot, Quaternion.Euler(endValue), f);
		}

		static Vector3 _snap(Vector3 v, bool snapping)
		{
			return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
		}

		static float _snap(float v, bool snapping)
		{
			return snapping ? Mathf.Round(v) : v;
		}
	}
}
