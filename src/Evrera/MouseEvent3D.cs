using UnityEngine;

/// <summary>
/// A touch on the screen: target is the object under it (or null), coordsPixel its screen position
/// and coordsWorld its world position relative to the camera.
/// </summary>
public class MouseEvent3D : MouseEvent {
	public new GameObject target;
	public Vector2 coordsPixel;
	public Vector3 coordsWorld;
}
