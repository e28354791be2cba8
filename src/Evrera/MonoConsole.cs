using System.Text;

/// <summary>
/// The game's console: each call joins its values with spaces (null as "null") into one line of
/// the engine's log, at the level the method names.
/// </summary>
public class MonoConsole {
	public static void log( params object[] args ) {
		UnityEngine.Debug.Log( _join( args ) );
	}

	public static void warnning( params object[] args ) {
		UnityEngine.Debug.LogWarning( _join( args ) );
	}

	public static void error( params object[] args ) {
		UnityEngine.Debug.LogError( _join( args ) );
	}

	/// <summary>
	/// A line meant to stand out among the others.
	/// </summary>
	public static void highlight( params object[] args ) {
		UnityEngine.Debug.Log( "*** " + _join( args ) );
	}

	private static string _join( object[] args ) {
		if ( null == args ) {
			return "null";
		}

		StringBuilder sb = new StringBuilder( );
		for ( int i = 0 ; i < args.Length ; i++ ) {
			if ( 0 < i ) {
				sb.Append( " " );
			}
			sb.Append( null == args[ i ] ? "null" : args[ i ].ToString( ) );
		}
		return sb.ToString( );
	}
}
