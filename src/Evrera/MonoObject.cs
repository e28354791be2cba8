using UnityEngine;

namespace Evrera {
	/// <summary>
	/// Base of the game's components. The engine's Awake, Start, Update and OnDestroy reach
	/// subclasses through the _onAwake, _onStart, _onUpdate and _onDestroy hooks.
	/// </summary>
	public class MonoObject : MonoBehaviour {
		private MonoWindow _mother;

		public void Awake( ) {
			_onAwake( );
		}

		public void Start( ) {
			_onStart( );
		}

		public void Update( ) {
			_onUpdate( );
		}

		public void OnDestroy( ) {
			_onDestroy( );
		}

		protected virtual void _onAwake( ) {
		}

		protected virtual void _onStart( ) {
		}

		protected virtual void _onUpdate( ) {
		}

		protected virtual void _onDestroy( ) {
		}

		/// <summary>
		/// The nearest window above this object, searched from the parent up, as
		/// WindowsManager.getMother does; null when no ancestor is a window. Found once, then kept.
		/// </summary>
		public MonoWindow mother {
			get {
				if ( null == _mother ) {
					Transform parent = transform.parent;
					while ( null != parent ) {
						_mother = parent.GetComponent<MonoWindow>( );
						if ( null != _mother ) {
							break;
						}
						parent = parent.parent;
					}
				}
				return _mother;
			}
		}

		/// <summary>
		/// Puts the object under parent, keeping its local position, rotation and scale.
		/// </summary>
		public void attachTo( Transform parent ) {
			Vector3 position = transform.localPosition;
			Quaternion rotation = transform.localRotation;
			Vector3 scale = transform.localScale;

			transform.parent = parent;
			transform.localPosition = position;
			transform.localRotation = rotation;
			transform.localScale = scale;
		}

		/// <summary>
		/// Whether the object is shown: its own active flag.
		/// </summary>
		public bool visible {
			get { return gameObject.activeSelf; }
			set { gameObject.SetActive( value ); }
		}

		public float x {
			get { return transform.position.x; }
			set { Vector3 v = transform.position; v.x = value; transform.position = v; }
		}

		public float y {
			get { return transform.position.y; }
			set { Vector3 v = transform.position; v.y = value; transform.position = v; }
		}

		public float z {
			get { return transform.position.z; }
			set { Vector3 v = transform.position; v.z = value; transform.position = v; }
		}

		public float localX {
			get { return transform.localPosition.x; }
			set { Vector3 v = transform.localPosition; v.x = value; transform.localPosition = v; }
		}

		public float localY {
			get { return transform.localPosition.y; }
			set { Vector3 v = transform.localPosition; v.y = value; transform.localPosition = v; }
		}

		public float localZ {
			get { return transform.localPosition.z; }
			set { Vector3 v = transform.localPosition; v.z = value; transform.localPosition = v; }
		}
	}
}
