using UnityEngine;

/// <summary>
/// Turns the pointer on the screen into MouseEvent3D events on onMouseEvent: MOUSE_DOWN on press,
/// TOUCH_AND_MOVED or STATIONARY on each frame it is held, MOUSE_UP on release. Each event carries
/// the object picked under the pointer through the set camera. Nothing is sent until a camera is
/// set, nor while disabled here or by TouchConfig.
/// </summary>
public class MonoTouch : MonoBehaviour {
	public delegate void __onMouseEvent( MouseEvent3D evt );
	public __onMouseEvent onMouseEvent = null;

	private static MonoTouch _instance = null;

	private Camera _camera = null;
	private bool _isEnable = true;
	private bool _isMouseDown = false;
	private Vector3 _posMousePrev;
	private float _hitDistance = 100.0f;

	public static MonoTouch instance {
		get {
			if ( null == _instance ) {
				// Created on first access as "@MonoTouch"; it goes away with the scene.
				_instance = ( new GameObject( "@" + typeof( MonoTouch ).Name ) ).AddComponent<MonoTouch>( );
			}
			return _instance;
		}
	}

	/// <summary>
	/// Tells whether the instance exists without creating one.
	/// </summary>
	public static bool isAlive {
		get { return null != _instance; }
	}

	public bool enable {
		get { return _isEnable; }
		set {
			_isEnable = value;
			// A press held while disabled is not finished by a release.
			if ( !value ) {
				_isMouseDown = false;
			}
		}
	}

	public void setCamera( Camera cam ) {
		_camera = cam;
	}

	public Camera getCamera( ) {
		return _camera;
	}

	public void Update( ) {
		if ( false == _isEnable || false == TouchConfig.enable || null == _camera ) {
			return;
		}

		Vector3 pos = Input.mousePosition;

		if ( Input.GetMouseButtonDown( 0 ) ) {
			_isMouseDown = true;
			_posMousePrev = pos;
			_send( TouchState.MOUSE_DOWN , pos );
		}
		else if ( _isMouseDown && Input.GetMouseButton( 0 ) ) {
			_send( pos == _posMousePrev ? TouchState.STATIONARY : TouchState.TOUCH_AND_MOVED , pos );
			_posMousePrev = pos;
		}
		else if ( _isMouseDown ) {
			_isMouseDown = false;
			_send( TouchState.MOUSE_UP , pos );
		}
	}

	public void OnDestroy( ) {
		_camera = null;
		onMouseEvent = null;
	}

	/// <summary>
	/// The nearest object hit within _hitDistance under the screen position, or null.
	/// </summary>
	private GameObject pick( Vector3 pos ) {
		if ( null == _camera || !_camera.enabled ) {
			return null;
		}

		Ray ray = _camera.ScreenPointToRay( pos );
		RaycastHit hit;
		if ( Physics.Raycast( ray , out hit , _hitDistance ) ) {
			return hit.transform.gameObject;
		}
		return null;
	}

	private void _send( TouchState type , Vector3 pos ) {
		if ( null == onMouseEvent ) {
			return;
		}

		MouseEvent3D evt = new MouseEvent3D( );
		evt.type = type;
		evt.target = pick( pos );
		evt.coordsPixel = pos;
		// Relative to the camera, so a camera that follows the drag does not change the deltas.
		evt.coordsWorld = _camera.ScreenToWorldPoint( pos ) - _camera.transform.position;
		onMouseEvent( evt );
	}
}
