using UnityEngine;

namespace Evrera {
	/// <summary>
	/// Debug console.
	/// view container debug informations.
	/// </summary>
	public class DebugConsole : MonoBehaviour {
		private static DebugConsole _instance;

		private bool _enable;

		private string _phase;

		private GUIStyle _style;
		private string _str;

		private float _stateChangedTime;

		public static DebugConsole instance {
			get {
				// Created lazily as a persistent object named "@DebugConsole" that survives scene
				// loads.
				if ( null == _instance ) {
					_instance = new GameObject( "@" + typeof( DebugConsole ).Name ).AddComponent< DebugConsole >( );
					DontDestroyOnLoad( _instance.gameObject );
				}

				return _instance;
			}
		}

		/// <summary>
		/// Use this for console start.
		/// </summary>
		public void start( ) {
		}

		/// <summary>
		/// Toggle console.
		/// accepted at most once per second.
		/// </summary>
		public void toggle( ) {
			// _stateChangedTime starts at 0, so toggles in the first second of play are ignored.
			if ( Time.time < _stateChangedTime + 1.0f ) {
				return;
			}

			_stateChangedTime = Time.time;
		}

		public string str {
			get {
				return _str;
			}

			set {
				_str = value;
			}
		}
	}
}
