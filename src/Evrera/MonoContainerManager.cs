using System.Collections.Generic;

namespace Evrera {
	/// <summary>
	/// The open containers, oldest first. The last one added is current: lists and touches inside
	/// other containers stay still while it is open.
	/// </summary>
	public class MonoContainerManager {
		private static MonoContainerManager _instance;

		private List<MonoContainer> _list = new List<MonoContainer>( );

		public static MonoContainerManager instance {
			get {
				if ( null == _instance ) {
					_instance = new MonoContainerManager( );
				}
				return _instance;
			}
		}

		/// <summary>
		/// A container already held moves to the end.
		/// </summary>
		public void add( MonoContainer c ) {
			if ( null == c ) {
				return;
			}
			_list.Remove( c );
			_list.Add( c );
		}

		public void remove( MonoContainer c ) {
			if ( null != c ) {
				_list.Remove( c );
			}
			_removeDestroyed( );
		}

		/// <summary>
		/// The last container added that is still alive, or null when none is open.
		/// </summary>
		public MonoContainer current( ) {
			_removeDestroyed( );
			if ( 0 == _list.Count ) {
				return null;
			}
			return _list[ _list.Count - 1 ];
		}

		private void _removeDestroyed( ) {
			// The engine's null check is true for a destroyed object.
			_list.RemoveAll( c => null == c );
		}
	}
}
