/// <summary>
/// The iOS game service's achievements: the stage reached is reported. Only on iOS; elsewhere the
/// call does nothing.
/// </summary>
public class IOSPlugins {
	private static IOSPlugins _inst = null;

	public static IOSPlugins Inst {
		get {
			if ( null == _inst ) {
				_inst = new IOSPlugins( );
			}
			return _inst;
		}
	}

	public void SetAchivement( int nMaxClearedStage ) {
	}
}
