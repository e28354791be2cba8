/*
 * Loads CSV text from a Resources TextAsset or a file on disk and splits it into a grid of cells.
 * Each line is kept as a CSVRow keyed by its first cell, with columns named by the first line.
 * Rows are read raw through the indexer, or mapped onto new objects by reflection in convert, find
 * and findAll, which set each public property of T from the column of the same name. The header
 * line is stored like any other row, and list and length leave it out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.IO;
using Evrera.Net;

// it's easy for changed the values between each language by customize 'csv' file.
// because it transform to the used class by this 'csv' file.
//
// example)
// CSVParser parser = new CSVParser().readAndParse(string src,bool isinternal);
// ItemTable tbl = CSVParser.convert<ItemTable>(parser[id]); 
namespace Evrera {
	/// <summary>
	/// csv parser.
	/// </summary>
	public class CSVParser {
		private Dictionary<string , CSVRow> _dic;
		public CSVParser( ) {
			_dic = new Dictionary<string , CSVRow>( );
		}

		/// <summary>
		/// When bInternal is true, the path names a Resources TextAsset; otherwise it is read from
		/// disk as UTF-8. A missing file leaves the table unchanged but still returns this.
		/// </summary>
		public CSVParser readAndParse( string sFilePath , bool bInternal = true ) {
			string src;

			if ( true == bInternal ) {
				// load from inner bundle.
				TextAsset reader = Resources.Load<TextAsset>( sFilePath );
				src = reader.text;
			}
			else {
				// load from outer memory.
				byte[] buf = _getBytes( sFilePath );
				src = ( null == buf ) ? null : System.Text.Encoding.UTF8.GetString( buf );
			}

			parse( src );

			return this;
		}

		byte[] _getBytes( string fileName ) {
			if ( !File.Exists( fileName ) ) {
				MonoConsole.error( "404 file not found :" , fileName );
				return null;
			}

			FileStream fs = new FileStream( fileName , FileMode.Open , FileAccess.Read );
			BinaryReader br = new BinaryReader( fs );
			// The whole file is read at once. Convert.ToInt32 throws OverflowException for files
			// longer than int.MaxValue bytes.
			byte[] bytearrayForConfig = br.ReadBytes( Convert.ToInt32( br.BaseStream.Length ) );
			br.Close( );
			fs.Close( );

			return bytearrayForConfig;
		}

		public CSVParser parse( string str ) {
			if ( null == str ) {
				return null;
			}


			string[,] grid = _parse( str );
			// The grid has one spare column and row, so GetUpperBound stops just after the widest
			// column and the last line.
			for ( int j = 0 ; j < grid.GetUpperBound( 1 ) ; j++ ) {
				CSVRow line = new CSVRow( );
				for ( int i = 0 ; i < grid.GetUpperBound( 0 ) ; i++ ) {
					if ( string.Empty != grid[ i , 0 ] && grid[ i , 0 ] != null ) {
						line[ grid[ i , 0 ] ] = grid [ i , j ];
					}
				}

				// Lines with no first cell, such as blank lines, are skipped. A repeated key is
				// logged, and the first row with that key is kept.
				string tmpSTr = grid [ 0 , j ];
				if ( null == tmpSTr ) {
					continue;
				}

				if ( _dic.ContainsKey( tmpSTr ) ) {
					MonoConsole.error( "overraped key:" , tmpSTr );
					continue;
				}

				_dic.Add( tmpSTr , line );
			}

			return this;
		}

		public static T convert<T>( CSVRow row ) where T : new () {
			object obj = new T();

			PropertyInfo[] properties = typeof( T ).GetProperties();
			if ( 0 == properties.Length ) {
				MonoConsole.error( "type has no properties, you need to set 'get', 'set' methods'" );
			}

			for ( int i = 0 ; i < properties.Length ; ++i ) {
				// Each public property of T is set by name from the row through
				// Convert.ChangeType, so a "10" cell becomes int 10. An absent column gives null,
				// which ChangeType rejects for value types with InvalidCastException.
				foreach ( var prop in obj.GetType().GetProperties().Where( w => w.Name == properties[ i ].Name ) ) {
					prop.SetValue( obj , Convert.ChangeType( row[ properties[ i ].Name ] , properties[ i ].PropertyType ) , null );
				}
			}

			return ( T )obj;
		}

		public T find<T>( string id ) where T : new () {
			if ( !_dic.ContainsKey( id ) ) {
				// An unknown id gives null for reference types; for value types ChangeType of null
				// throws InvalidCastException.
				return ( T )Convert.ChangeType( null , typeof( T ) );
			}

			object obj = new T();

			PropertyInfo[] properties = typeof( T ).GetProperties();
			if ( 0 == properties.Length ) {
				MonoConsole.error( "type has no properties, you need to set 'get', 'set' methods'" );
			}

			for ( int i = 0 ; i < properties.Length ; ++i ) {
				foreach ( var prop in obj.GetType().GetProperties().Where( w => w.Name == properties[ i ].Name ) ) {
					prop.SetValue( obj , Convert.ChangeType( _dic [ id ][ properties [ i ].Name ] , properties [ i ].PropertyType ) , null );
				}
			}

			return ( T )obj;
		}

		public T[] findAll<T>( string field_name , string field_value ) where T : new () {
			List< T > l = new List< T >( );
			foreach ( KeyValuePair<string , CSVRow> temp in _dic ) {
				// Matching is an exact, case-sensitive string comparison, and the header row is
				// tested too.
				if ( temp.Value[ field_name ] != field_value ) {
					continue;
				}

				object obj = new T();

				PropertyInfo[] properties = typeof(T).GetProperties();
				if ( 0 == properties.Length ) {
					MonoConsole.error( "type has no properties, you need to set 'get', 'set' methods'" );
				}

				for ( int i = 0 ; i < properties.Length ; ++i ) {
					foreach ( var prop in obj.GetType().GetProperties().Where( w => w.Name == properties[ i ].Name ) ) {
						prop.SetValue( obj , Convert.ChangeType( _dic[temp.Key][ properties[ i ].Name ] , properties[ i ].PropertyType ) , null );
					}
				}

				l.Add( ( T )obj );
			}

			return l.ToArray( );
		}

		public CSVRow this [ string id ] {
			get {
				return _dic.ContainsKey( id ) ? _dic [ id ] : null;
			}
		}

		/// <summary>
		/// all rows except the header row.
		/// ex) foreach( CSVRow row in Languages.instance.parser.list ) { call... }
		/// </summary>
		public List<CSVRow> list {
			get {
				List<CSVRow> l = new List<CSVRow> ();
				int nIndex = 0;
				foreach ( KeyValuePair<string , CSVRow> row in _dic ) {
					// Skips the first enumerated entry, the header row that parse added first;
					// length subtracts one for the same row.
					if ( 0 == nIndex++ ) { continue; }
					l.Add( row.Value );
				}

				return l;
			}
		}

		public int length {
			get {
				return _dic.Count - 1;
			}
		}

		/// <summary>
		/// _split grid about string have grid.
		/// </summary>
		/// <param name="str">String.</param>
		private string[ , ] _parse( string str ) {
			if ( null == str ) {
				return null;
			}

			return _splitGrid( str );
		}

		/// <summary>
		/// _split grid about string have grid.
		/// </summary>
		/// <param name="csvText">Csv text.</param>
		private string[ , ] _splitGrid( string csvText ) {
			// Each line is split twice: first to find the widest row for the grid width, then to
			// fill cells at [column, line].
			string[] lines = csvText.Split( "\n"[ 0 ] );
			int width = 0;
			for ( int i = 0 ; i < lines.Length ; i++ ) {
				string[] row = _splitLine( lines [ i ] );
				width = Mathf.Max( width , row.Length );
			}

			string[ , ] outputGrid = new string [ width + 1 , lines.Length + 1 ];
			for ( int y = 0 ; y < lines.Length ; y++ ) {
				string[] row = _splitLine( lines [ y ] );
				for ( int x = 0 ; x < row.Length ; x++ ) {
					outputGrid [ x , y ] = row [ x ];
					// Doubled quotes collapse to one quote, and a literal backslash-n becomes a
					// newline.
					outputGrid [ x , y ] = outputGrid [ x , y ].Replace( "\"\"" , "\"" );
					outputGrid [ x , y ] = outputGrid [ x , y ].Replace( "\\n" , "\n" );
				}
			}

			return outputGrid;
		}

		/// <summary>
		/// _split grid about string have grid.
		/// </summary>
		/// <param name="line">Line.</param>
		private string[] _splitLine( string line ) {
			// Each match yields one cell: an empty cell before a comma, a quoted cell that may
			// hold commas and doubled quotes, or an unquoted run up to a comma or line break.
			// "a,,b" gives a, an empty cell, and b, and a trailing \r is left out.
			return Enumerable.ToArray( Enumerable.Select( Enumerable.Cast<System.Text.RegularExpressions.Match>( System.Text.RegularExpressions.Regex.Matches( line , @"(((?<x>(?=[,\r\n]+))|""(?<x>([^""]|"""")+)""|(?<x>[^,\r\n]+)),?)" ,
			    System.Text.RegularExpressions.RegexOptions.ExplicitCapture ) ) , m => m.Groups[ 1 ].Value ) );
		}
	}

	public class CSVRow : BaseModel {
		private Dictionary<string , string> _dic;

		public CSVRow( ) {
			_dic = new Dictionary<string , string> ();
		}

		public int Length( ) {
			return _dic.Count;
		}

		/// <summary>
		/// Unknown column names read as null; setting a name overwrites its value.
		/// </summary>
		public string this[ string str ] {
			get {
				if ( _dic.ContainsKey( str ) ) {
					return _dic [ str ];
				}

				return null;
			}

			set {
				_dic [ str ] = value;

			}
		}
	}
}
