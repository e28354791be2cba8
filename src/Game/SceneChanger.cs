using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game {
	/// <summary>
	/// Changes the scene the game plays, behind the loading screen when asked, and remembers its name.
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
			// The loading screen stays up until the new scene hides it.
			if ( showLoading )
				PreLoader.instance.show( string.Empty );
			SceneManager.LoadScene( currentSceneName );
			if ( onProgress != null )
				onProgress( 1f );
		}
	}
}
