// Stands in for DOTween's TweenCallback: the callback a tween calls (OnComplete).
namespace DG.Tweening
{
	public delegate void TweenCallback();
}
