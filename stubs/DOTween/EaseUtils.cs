// Part of the DOTween stand-in: the curves of Ease, mapping a tween's elapsed fraction to its progress.
using System;

namespace DG.Tweening
{
	internal static class EaseUtils
	{
		const float BACK = 1.70158f;

		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InSine:
					return 1f - (float)Math.Cos(t * Math.PI / 2);
				case Ease.OutSine:
					return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InOutSine:
					return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
				case Ease.InQuad:
					return t * t;
				case Ease.OutQuad:
					return -t * (t - 2f);
				case Ease.InOutQuad:
					return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
				case Ease.InCubic:
					return t * t * t;
				case Ease.OutCubic:
					t -= 1f;
					return t * t * t + 1f;
				case Ease.OutCirc:
					t -= 1f;
					return (float)Math.Sqrt(1f - t * t);
				case Ease.InBack:
					return t * t * ((BACK + 1f) * t - BACK);
				case Ease.OutBack:
					t -= 1f;
					return t * t * ((BACK + 1f) * t + BACK) + 1f;
				case Ease.OutBounce:
					if (t < 1f / 2.75f)
						return 7.5625f * t * t;
					if (t < 2f / 2.75f)
					{
						t -= 1.5f / 2.75f;
						return 7.5625f * t * t + 0.75f;
					}
					if (t < 2.5f / 2.75f)
					{
						t -= 2.25f / 2.75f;
						return 7.5625f * t * t + 0.9375f;
					}
					t -= 2.625f / 2.75f;
					return 7.5625f * t * t + 0.984375f;
			}
			// Eases not listed move linearly here; DOTween implements every Ease.
			return t;
		}
	}
}
