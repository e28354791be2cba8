// Stands in for the platform SDK's PPUtils (SelleDor.Unity): its log lines go to the engine's log.
using UnityEngine;

namespace SelleDor.Unity {
	public static class PPUtils {
		public static void Log( params object[] args ) {
			Debug.Log( string.Join( " ", args ) );
		}

		public static void LogWarning( string msg ) {
			Debug.LogWarning( msg );
		}
	}
}
