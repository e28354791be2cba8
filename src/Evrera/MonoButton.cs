namespace Evrera {
	/// <summary>
	/// A game object in the world that takes taps on its collider. The UI's input sends OnPress and
	/// OnClick to it, and onMouseEvent gets MOUSE_DOWN, MOUSE_UP and MOUSE_CLICK with this button
	/// as target.
	/// </summary>
	public class MonoButton : MonoObject {
		public delegate void __onMouseEvent( MouseEvent evt );

		public __onMouseEvent onMouseEvent;

		public void OnPress( bool isPress ) {
			_dispatch( isPress ? TouchState.MOUSE_DOWN : TouchState.MOUSE_UP );
		}

		public void OnClick( ) {
			_dispatch( TouchState.MOUSE_CLICK );
		}

		protected override void _onDestroy( ) {
			base._onDestroy( );
			onMouseEvent = null;
		}

		private void _dispatch( TouchState type ) {
			if ( false == TouchConfig.enable || null == onMouseEvent ) {
				return;
			}

			MouseEvent evt = new MouseEvent( );
			evt.type = type;
			evt.target = this;
			onMouseEvent( evt );
		}
	}
}
