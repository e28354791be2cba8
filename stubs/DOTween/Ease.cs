// Stands in for DOTween's Ease: the easing curves that a tween's progress follows.
namespace DG.Tweening
{
	public enum Ease
	{
		Linear,
		InSine,
		OutSine,
		InOutSine,
		InQuad,
		OutQuad,
		InOutQuad,
		InCubic,
		OutCubic,
		OutCirc,
		InBack,
		OutBack,
		OutBounce,
	}
}
