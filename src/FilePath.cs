/*
 * Holds static path settings. The local, private and log folders sit under
 * Application.persistentDataPath with a trailing slash, so callers append file names directly. The
 * build target path is fixed to the android platform.
 */
using System.IO;
using UnityEngine;

public class FilePath : MonoBehaviour {

	private static string _remoteAssetsPath;

	public static string remoteAssetsPath {
		get { return _remoteAssetsPath; }
		set { _remoteAssetsPath = value;}
	}

	public static string localAssetPath { get { return Application.persistentDataPath+"/"; } }
	public static string privateFolder { get { return Application.persistentDataPath+"/"; } }
	public static string buildTargetPath { get { return Application.dataPath+"/../../assets/larva/"+platform+"/"; } }

	public static string log { get { return Application.persistentDataPath+"/log/"; } }
	public static string response { get { return log+"response/"; } }
	public static string request { get { return log+"request/"; } }

	public static string platform {
		get {
			return "android";
		}
	}



	/// <summary>
	/// Creates the asset folder only when it is missing.
	/// </summary>
	public static void createAssetFolder() {
		DirectoryInfo di = new DirectoryInfo ( localAssetPath );
		if(!di.Exists) {
			di.Create();
		}
	}
}
