// Stands in for NGUI's UIPanel: the alpha, depth, sorting and clip region of a group of widgets. It draws nothing.
using UnityEngine;

public class UIPanel : UIRect
{
	float mAlpha = 1f;
	int mDepth = 0;
	int mSortingOrder = 0;
	string mSortingLayerName = "Default";
	// NGUI's own default clip region, which a panel keeps until its prefab sets one.
	Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int sortingOrder
	{
		get { return mSortingOrder; }
		set { mSortingOrder = value; }
	}

	public string sortingLayerName
	{
		get { return mSortingLayerName; }
		set { mSortingLayerName = value; }
	}

	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	// The screen's size in the UI's virtual pixels (the UIRoot's active height).
	public Vector2 GetWindowSize()
	{
		Vector2 size = new Vector2(Screen.width, Screen.height);
		for (Transform t = transform; t != null; t = t.parent)
		{
			UIRoot root = NGUITools.FindComponent<UIRoot>(t.gameObject);
			if (root != null)
			{
				if (size.y > 0f)
					size *= root.activeHeight / size.y;
				break;
			}
		}
		return size;
	}

	public Vector2 GetViewSize()
	{
		if (mClipRange.z > 0f && mClipRange.w > 0f)
			return new Vector2(mClipRange.z, mClipRange.w);
		return GetWindowSize();
	}
}
