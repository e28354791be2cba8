using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads players' profile pictures from their address into the textures that show them. A
/// picture is kept per player (mid) once loaded; a player without a picture, or one whose picture
/// does not load, shows the common "no picture" image.
/// </summary>
public class ProfileLoaderManager : BaseSingleton<ProfileLoaderManager> {
	public static ProfileLoaderManager instance {
		get { return Instance; }
	}

	private const string NO_PICTURE = "common_profile_none";

	private Dictionary<string, Texture2D> _cache = new Dictionary<string, Texture2D>( );

	public void load( string mid, string url, UITexture texture ) {
		if ( null == texture ) {
			return;
		}

		Texture2D cached;
		if ( !string.IsNullOrEmpty( mid ) && _cache.TryGetValue( mid, out cached ) && null != cached ) {
			texture.mainTexture = cached;
			return;
		}

		texture.mainTexture = Resources.Load<Texture2D>( NO_PICTURE );
		if ( string.IsNullOrEmpty( url ) ) {
			return;
		}
		StartCoroutine( _load( mid, url, texture ) );
	}

	/// <summary>
	/// Loads the picture at the address into the given texture.
	/// </summary>
	public void loadTexture( string url, Texture2D target ) {
		if ( string.IsNullOrEmpty( url ) || null == target ) {
			return;
		}
		StartCoroutine( _loadTexture( url, target ) );
	}

	private IEnumerator _load( string mid, string url, UITexture texture ) {
		WWW www = new WWW( url );
		yield return www;

		if ( !string.IsNullOrEmpty( www.error ) ) {
			MonoConsole.warnning( "profile picture not loaded", url, www.error );
			yield break;
		}

		Texture2D picture = www.texture;
		if ( null == picture ) {
			yield break;
		}

		if ( !string.IsNullOrEmpty( mid ) ) {
			_cache[ mid ] = picture;
		}
		if ( null != texture ) {
			texture.mainTexture = picture;
		}
	}

	private IEnumerator _loadTexture( string url, Texture2D target ) {
		WWW www = new WWW( url );
		yield return www;

		if ( !string.IsNullOrEmpty( www.error ) ) {
			MonoConsole.warnning( "profile picture not loaded", url, www.error );
			yield break;
		}
		if ( null != target ) {
			www.LoadImageIntoTexture( target );
		}
	}
}
