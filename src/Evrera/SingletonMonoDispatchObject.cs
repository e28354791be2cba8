using UnityEngine;

namespace Game {
	/// <summary>
	/// A dispatch object of which one lives at a time: Instance is the one in the scene, found on
	/// first use or made on an object "@" + the type's name when there is none (a placeholder for the
	/// scene's object, so its serialized references come as the scene's content would). It is
	/// cleared when that object is destroyed.
	/// </summary>
	public class SingletonMonoDispatchObject<T> : MonoDispatchObject where T : MonoBehaviour {
		private static T _instance = null;

		public static T Instance {
			get {
				if ( null == _instance ) {
					_instance = FindObjectOfType<T>( );
					if ( null == _instance ) {
						// AddComponent runs Awake at once, which keeps the new component.
						GameObject go = new GameObject( "@" + typeof( T ).Name );
						go.isPlaceholder = true;
						_instance = go.AddComponent<T>( );
					}
				}
				return _instance;
			}
		}

		public static T instance {
			get { return Instance; }
		}

		protected override void _onAwake( ) {
			base._onAwake( );
			if ( null == _instance ) {
				_instance = this as T;
			}
		}

		protected override void _onDestroy( ) {
			if ( _instance == this ) {
				_instance = null;
			}
			base._onDestroy( );
		}
	}
}
