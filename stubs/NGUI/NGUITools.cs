// Stands in for NGUI's NGUITools: adding a prefab's copy under a parent, and finding the camera that draws a layer.
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static Camera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		Camera cam = Camera.main;
		if (cam != null && (cam.cullingMask & layerMask) != 0)
			return cam;
		Camera[] cameras = Camera.allCameras;
		for (int i = 0; i < cameras.Length; ++i)
		{
			if (cameras[i] != null && cameras[i].enabled && (cameras[i].cullingMask & layerMask) != 0)
				return cameras[i];
		}
		return null;
	}

	// The stand-ins' own look-up: the T on the object if there is one, without adding it to a placeholder.
	internal static T FindComponent<T>(GameObject go) where T : Component
	{
		T[] comps = go.GetComponents<T>();
		return comps.Length > 0 ? comps[0] : null;
	}
}
