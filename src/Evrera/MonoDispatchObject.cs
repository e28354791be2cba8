using Evrera;

namespace Game {
	/// <summary>
	/// A component that others listen to: listeners are kept by event type, as EventDispatcher
	/// keeps them.
	/// </summary>
	public class MonoDispatchObject : MonoObject, IEventDispatcher {
		private EventDispatcher _dispatcher = new EventDispatcher( );

		public bool AddEventListener( string _type , EventListener _listener ) {
			return _dispatcher.AddEventListener( _type , _listener );
		}

		public bool RemoveEventListener( string _type , EventListener _listener ) {
			return _dispatcher.RemoveEventListener( _type , _listener );
		}

		public void RemoveAllEventListener( ) {
			_dispatcher.RemoveAllEventListener( );
		}

		public bool DispatchEvent( IEvent _event ) {
			return _dispatcher.DispatchEvent( _event );
		}

		public bool HasEventListener( string _type , EventListener _listener ) {
			return _dispatcher.HasEventListener( _type , _listener );
		}
	}
}
