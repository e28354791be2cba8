// Stands in for NGUI's UIProgressBar: a bar's value from 0 to 1. It draws nothing.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}
