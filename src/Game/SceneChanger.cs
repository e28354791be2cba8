using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game {
	/// <summary>
	/// Changes the scene the game plays and remembers its name.
	/// </summary>
	public class SceneChanger {
		private static SceneChanger _instance = null;

		public static SceneChanger instance {
			get {
				if ( _instance == null )
					_instance = new SceneChanger( );
				return _instance;
			}
		}

		public static string currentSceneName = SCENE.INTRO.ToString( );

		public delegate void ProgressHandler( float progress );
		public ProgressHandler onProgress = null;

		public void change( SCENE scene, bool showLoading = true, bool miniLoading = false ) {
			currentSceneName = scene.ToString( );
			SceneManager.LoadScene( currentSceneName );
			if ( onProgress != null )
				onProgress( 1f );
		}
	}
}
