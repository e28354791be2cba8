// Stands in for NGUI's UICamera: the UI's input. Tap(go) delivers a tap on an object as NGUI would: OnPress(true),
// OnPress(false), then OnClick sent to the object's components (a UIButton's OnClick runs its onClick delegates).
// An inactive object, one whose button is disabled, or one whose colliders are all disabled takes no tap.
// As in NGUI, the UI camera is a Camera: adding a UICamera adds the Camera it needs.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject current;
		public GameObject pressed;
	}

	static List<UICamera> list = new List<UICamera>();

	public static UICamera current;
	public static MouseOrTouch currentTouch;
	public static RaycastHit lastHit;

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	public static void Tap(GameObject go)
	{
		if (go == null || !go.activeInHierarchy)
			return;
		UIButton button = NGUITools.FindComponent<UIButton>(go);
		if (button != null && !button.isEnabled)
			return;
		// NGUI's raycast hits only enabled colliders: an object whose colliders are all off is not hit.
		Collider[] colliders = go.GetComponents<Collider>();
		if (colliders.Length > 0 && System.Array.TrueForAll(colliders, c => !c.enabled))
			return;

		list.RemoveAll(cam => cam == null);
		current = list.Count > 0 ? list[0] : null;
		currentTouch = new MouseOrTouch();
		currentTouch.pos = Input.mousePosition;
		currentTouch.current = go;
		currentTouch.pressed = go;
		lastHit = new RaycastHit();

		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);

		currentTouch = null;
		current = null;
	}
}
