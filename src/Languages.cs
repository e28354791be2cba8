using System;
using System.Collections.Generic;
using UnityEngine;
using Evrera;
using Game;

/// <summary>
/// The game's texts in the player's language. They are read from the language table
/// (table/language): a csv whose first column, "key", holds the key and whose other columns are
/// named after LanguageType (ko, en, ind, th, jp, cn_s, cn_t). Item, skill, character, tutorial,
/// product and CRM texts are rows of the same table under the key of their kind followed by the
/// code, e.g. ITEM_NAME_IT0001. A key with no text in the language gives the key back (the code
/// for the kinds).
/// </summary>
public class Languages {
	private const string TABLE_PATH = "table/language";

	private static Languages _instance = null;

	public static Languages instance {
		get {
			if ( null == _instance ) {
				_instance = new Languages( );
			}
			return _instance;
		}
	}

	private CSVParser _parser = null;
	private LanguageType _language = LanguageType.en;

	private Languages( ) {
		_load( );

		// The language chosen on the language window is kept in the local cache, so it comes back
		// on the next start.
		LocalCache.instance.load( );
		string nation = LocalCache.instance.m.selectNation;
		if ( !string.IsNullOrEmpty( nation ) ) {
			SetLanguageType( nation );
		}
		else {
			_language = _systemLanguage( );
		}
	}

	public CSVParser parser {
		get { return _parser; }
	}

	public LanguageType language {
		get { return _language; }
	}

	/// <summary>
	/// Sets the language by its name (a LanguageType name such as "en" or "cn_s"). An unknown name
	/// leaves the language as it was.
	/// </summary>
	public void SetLanguageType( string strNation ) {
		if ( string.IsNullOrEmpty( strNation ) ) {
			return;
		}

		LanguageType type;
		if ( Enum.TryParse<LanguageType>( strNation, false, out type ) && type != LanguageType.end ) {
			_language = type;
		}
		else {
			MonoConsole.warnning( "unknown language", strNation );
		}
	}

	/// <summary>
	/// The key's text with the arguments in its places, as exchange puts them.
	/// </summary>
	public string find( string key, params object[] args ) {
		if ( string.IsNullOrEmpty( key ) ) {
			return string.Empty;
		}

		string text = _text( key );
		if ( null == text ) {
			return key;
		}
		return 0 < args.Length ? exchange( text, args ) : text;
	}

	public string findItemName( string code ) {
		return _findKind( "ITEM_NAME_", code );
	}

	public string findItemDesc( string code ) {
		return _findKind( "ITEM_DESC_", code );
	}

	public string findSkillDesc( string code ) {
		return _findKind( "SKILL_DESC_", code );
	}

	public string findCharacterName( string code ) {
		return _findKind( "CHARACTER_NAME_", code );
	}

	public string findTutorial( string code ) {
		return _findKind( "TUTORIAL_TEXT_", code );
	}

	public string findProductName( string productId ) {
		return _findKind( "PRODUCT_NAME_", productId );
	}

	public string findProductDesc( string productId ) {
		return _findKind( "PRODUCT_DESC_", productId );
	}

	public string findCrmTitle( string code ) {
		return _findKind( "CRM_TITLE_", code );
	}

	public string findCrmName( string code ) {
		return _findKind( "CRM_NAME_", code );
	}

	public string findCrmDesc( string code ) {
		return _findKind( "CRM_DESC_", code );
	}

	/// <summary>
	/// Puts the arguments in the text's places: {0} takes the first, {1} the second, and so on.
	/// Places without an argument stay as they are.
	/// </summary>
	public string exchange( string text, params object[] args ) {
		if ( string.IsNullOrEmpty( text ) || null == args ) {
			return text;
		}

		for ( int i = 0; i < args.Length; ++i ) {
			string value = null == args[ i ] ? string.Empty : args[ i ].ToString( );
			text = text.Replace( "{" + i + "}", value );
		}
		return text;
	}

	/// <summary>
	/// The item's description with its value in place.
	/// </summary>
	public string exchangeItem( string code, object value ) {
		return exchange( findItemDesc( code ), value );
	}

	private string _findKind( string kind, string code ) {
		if ( string.IsNullOrEmpty( code ) ) {
			return string.Empty;
		}

		string text = _text( kind + code );
		return null == text ? code : text;
	}

	/// <summary>
	/// The key's text in the current language, or null when the table has none.
	/// </summary>
	private string _text( string key ) {
		if ( null == _parser ) {
			return null;
		}

		CSVRow row = _parser[ key ];
		if ( null == row ) {
			return null;
		}

		string text = row[ _language.ToString( ) ];
		return string.IsNullOrEmpty( text ) ? null : text;
	}

	private void _load( ) {
		TextAsset txt = AssetBundleManager.instance.loadFromFile<TextAsset>( TABLE_PATH );
		if ( null != txt && !string.IsNullOrEmpty( txt.text ) ) {
			_parser = new CSVParser( ).parse( txt.text );
		}
		else {
			_parser = null;
		}
	}

	private static LanguageType _systemLanguage( ) {
		switch ( Application.systemLanguage ) {
			case SystemLanguage.Korean:
				return LanguageType.ko;
			case SystemLanguage.Indonesian:
				return LanguageType.ind;
			case SystemLanguage.Thai:
				return LanguageType.th;
			case SystemLanguage.Japanese:
				return LanguageType.jp;
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.Chinese:
				return LanguageType.cn_s;
			case SystemLanguage.ChineseTraditional:
				return LanguageType.cn_t;
			default:
				return LanguageType.en;
		}
	}
}
