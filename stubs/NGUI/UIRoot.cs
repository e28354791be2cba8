// Stands in for NGUI's UIRoot: the top of the UI, with the virtual screen height it is laid out for.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 1280;

	public int activeHeight
	{
		get { return manualHeight; }
	}
}
