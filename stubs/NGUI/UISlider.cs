// Stands in for NGUI's UISlider: a progress bar that can be dragged; nothing drags it here.
using UnityEngine;

public class UISlider : UIProgressBar
{
}
