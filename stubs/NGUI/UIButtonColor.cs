// Stands in for NGUI's UIButtonColor: the base of buttons, with the states a button's look follows.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}
}
