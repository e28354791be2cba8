using UnityEngine;
using Evrera;

namespace Game
{
	/// <summary>
	/// The achievement and daily mission tables (table/achieve, table/daily), one row a mission
	/// under its index ("ACV_" or "DQ_" and the mission's type). A missing table or row gives null.
	/// </summary>
	public class AchieveInspector
	{
		public class MCsvAchieve
		{
			public string code { get; set; }
			public string title { get; set; }
		}

		public class MCsvDaily
		{
			public string code { get; set; }
			public string title { get; set; }
		}

		private static AchieveInspector _instance = null;

		public static AchieveInspector instance
		{
			get
			{
				if ( null == _instance )
				{
					_instance = new AchieveInspector( );
				}
				return _instance;
			}
		}

		private CSVParser _csvAchieve = null;
		private CSVParser _csvDaily = null;

		private AchieveInspector( )
		{
			_csvAchieve = _loadTable( "table/achieve" );
			_csvDaily = _loadTable( "table/daily" );
		}

		public MCsvAchieve findAchieveCsv( string strIndex )
		{
			if ( null == _csvAchieve || null == _csvAchieve[ strIndex ] )
			{
				return null;
			}
			return _csvAchieve.find<MCsvAchieve>( strIndex );
		}

		public MCsvDaily findDailyCsv( string strIndex )
		{
			if ( null == _csvDaily || null == _csvDaily[ strIndex ] )
			{
				return null;
			}
			return _csvDaily.find<MCsvDaily>( strIndex );
		}

		private static CSVParser _loadTable( string strPath )
		{
			TextAsset txt = AssetBundleManager.instance.loadFromFile<TextAsset>( strPath );
			if ( null == txt || string.IsNullOrEmpty( txt.text ) )
			{
				return null;
			}
			return new CSVParser( ).parse( txt.text );
		}
	}
}
