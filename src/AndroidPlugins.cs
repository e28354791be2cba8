/// <summary>
/// The Android game service's achievements: the stage reached is reported and the achievement
/// board shown. Only on Android; elsewhere the calls do nothing.
/// </summary>
public class AndroidPlugins {
	private static AndroidPlugins _inst = null;

	public static AndroidPlugins Inst {
		get {
			if ( null == _inst ) {
				_inst = new AndroidPlugins( );
			}
			return _inst;
		}
	}

	public void SetAchivement( int nMaxClearedStage ) {
	}

	public void ShowAchivement( ) {
	}
}
