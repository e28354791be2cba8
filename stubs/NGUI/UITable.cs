// Stands in for NGUI's UITable: Reposition lays the active children out in rows of `columns` (0: one row),
// each column as wide and each row as high as its largest widget, with padding around each.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public int columns = 0;
	public Vector2 padding = Vector2.zero;

	void Start()
	{
		Reposition();
	}

	public void Reposition()
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeSelf)
				children.Add(t);
		}

		int cols = columns > 0 ? columns : children.Count;
		int rows = cols > 0 ? (children.Count + cols - 1) / cols : 0;
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[rows];
		for (int i = 0; i < children.Count; ++i)
		{
			Vector2 size = _size(children[i]);
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], size.y);
		}

		for (int i = 0; i < children.Count; ++i)
		{
			float x = padding.x;
			for (int c = 0; c < i % cols; ++c)
				x += colWidth[c] + padding.x * 2f;
			float y = padding.y;
			for (int r = 0; r < i / cols; ++r)
				y += rowHeight[r] + padding.y * 2f;
			children[i].localPosition = new Vector3(x, -y, children[i].localPosition.z);
		}
	}

	static Vector2 _size(Transform t)
	{
		UIWidget w = NGUITools.FindComponent<UIWidget>(t.gameObject);
		return w != null ? w.localSize : Vector2.zero;
	}
}
