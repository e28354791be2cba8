/// <summary>
/// The game's bridge to its iOS side. The calls reach the device only on iOS; on any other
/// platform they do nothing and answer false.
/// </summary>
public class IOSBridge {
	private static IOSBridge _instance = null;

	public static IOSBridge instance {
		get {
			if ( null == _instance ) {
				_instance = new IOSBridge( );
			}
			return _instance;
		}
	}

	public bool setClipBoard( string text ) {
		return false;
	}
}
