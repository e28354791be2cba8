// Stands in for DOTween's RotateMode: Fast turns the shortest way to the end rotation, FastBeyond360 turns through
// every degree between the start and end angles.
namespace DG.Tweening
{
	public enum RotateMode
	{
		Fast,
		FastBeyond360,
	}
}
