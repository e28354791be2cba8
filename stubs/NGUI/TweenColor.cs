// Stands in for NGUI's TweenColor: tweens the colour of the widget on its object.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color value
	{
		get
		{
			// Only a UIWidget here; NGUI's TweenColor also tints a light or a renderer's material.
			UIWidget widget = NGUITools.FindComponent<UIWidget>(gameObject);
			return widget != null ? widget.color : Color.white;
		}
		set
		{
			UIWidget widget = NGUITools.FindComponent<UIWidget>(gameObject);
			if (widget != null)
				widget.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		comp._endIfInstant(duration);
		return comp;
	}
}
