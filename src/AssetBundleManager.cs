using UnityEngine;

/// <summary>
/// Loads the game's assets by their path in the asset bundles ("ui/pref_tip", "table/item",
/// "worldset/world_1" …). The bundles are the files shipped under Resources: an asset is read
/// from there when it is shipped, and the engine gives a blank one of the asked type when it is not.
/// </summary>
public class AssetBundleManager {
	private static AssetBundleManager _instance = null;

	public static AssetBundleManager instance {
		get {
			if ( null == _instance ) {
				_instance = new AssetBundleManager( );
			}
			return _instance;
		}
	}

	public T loadFromFile<T>( string strPath ) where T : Object {
		if ( string.IsNullOrEmpty( strPath ) ) {
			return null;
		}
		return Resources.Load<T>( strPath );
	}

	/// <summary>
	/// Untyped loads are prefabs: windows, effects and world sets.
	/// </summary>
	public Object loadFromFile( string strPath ) {
		return loadFromFile<GameObject>( strPath );
	}
}
