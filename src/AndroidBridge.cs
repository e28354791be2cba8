/// <summary>
/// The game's bridge to its Android side: clipboard, permissions and the phone's numbers. The
/// calls reach the device only on Android; on any other platform they do nothing and answer
/// empty or false.
/// </summary>
public class AndroidBridge {
	private static AndroidBridge _instance = null;

	public static AndroidBridge instance {
		get {
			if ( null == _instance ) {
				_instance = new AndroidBridge( );
			}
			return _instance;
		}
	}

	public bool setClipBoard( string text ) {
		return false;
	}

	public void requestAllPermission( ) {
	}

	public string getMyPhoneNumber( ) {
		return string.Empty;
	}

	/// <summary>
	/// The numbers of the phone's contacts, comma separated.
	/// </summary>
	public string getAllUserPhoneNumberFilterCSV( ) {
		return string.Empty;
	}
}
