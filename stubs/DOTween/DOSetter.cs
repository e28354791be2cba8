// Stands in for DOTween's DG.Tweening.Core.DOSetter: the setter that a tween of a virtual value calls.
namespace DG.Tweening.Core
{
	public delegate void DOSetter<in T>(T pNewValue);
}
