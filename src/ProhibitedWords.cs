using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Words a player may not use in names and messages, one a line in the table
/// table/prohibitedWords. find gives the first of them that the text holds, or an empty string.
/// </summary>
public static class ProhibitedWords {
	private static List<string> _words = null;

	public static string find( string text ) {
		if ( string.IsNullOrEmpty( text ) ) {
			return string.Empty;
		}

		_load( );
		for ( int i = 0; i < _words.Count; ++i ) {
			if ( text.IndexOf( _words[ i ], StringComparison.OrdinalIgnoreCase ) >= 0 ) {
				return _words[ i ];
			}
		}
		return string.Empty;
	}

	private static void _load( ) {
		if ( null != _words ) {
			return;
		}

		_words = new List<string>( );
		TextAsset txt = AssetBundleManager.instance.loadFromFile<TextAsset>( "table/prohibitedWords" );
		if ( null == txt || string.IsNullOrEmpty( txt.text ) ) {
			return;
		}

		string[] lines = txt.text.Split( '\n' );
		for ( int i = 0; i < lines.Length; ++i ) {
			string word = lines[ i ].Trim( );
			if ( 0 < word.Length ) {
				_words.Add( word );
			}
		}
	}
}
