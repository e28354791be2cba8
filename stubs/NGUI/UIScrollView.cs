// Stands in for NGUI's UIScrollView: the drag notifications that its users hook. Nothing drags it here.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public OnDragNotification onDragFinished;
	public OnDragNotification onMomentumMove;
}
