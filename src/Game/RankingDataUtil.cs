/*
 * Copies a server ranking record into a result-window row by reflection. Each readable,
 * non-indexed public property of STRanking is matched by name to a writable public property of
 * RankingData, or else to a public field. The value is copied when the types are assignable;
 * unmatched values are dropped.
 */
using System.Reflection;
using Api;

namespace Game
{
	public static class RankingDataUtil
	{
		/// <summary>
		/// A result window's ranking row from the server's ranking: the values of the same name are
		/// copied over.
		/// </summary>
		public static RankingData adapterRankingData( STRanking st )
		{
			if ( null == st ) {
				return null;
			}

			RankingData data = new RankingData( );
			foreach ( PropertyInfo src in typeof( STRanking ).GetProperties( BindingFlags.Public | BindingFlags.Instance ) ) {
				// Indexers are skipped because GetValue with null index arguments cannot read
				// them.
				if ( !src.CanRead || 0 < src.GetIndexParameters( ).Length ) {
					continue;
				}
				object value = src.GetValue( st, null );

				PropertyInfo dstProp = typeof( RankingData ).GetProperty( src.Name, BindingFlags.Public | BindingFlags.Instance );
				if ( null != dstProp && dstProp.CanWrite && dstProp.PropertyType.IsAssignableFrom( src.PropertyType ) ) {
					dstProp.SetValue( data, value, null );
					continue;
				}

				FieldInfo dstField = typeof( RankingData ).GetField( src.Name, BindingFlags.Public | BindingFlags.Instance );
				if ( null != dstField && dstField.FieldType.IsAssignableFrom( src.PropertyType ) ) {
					dstField.SetValue( data, value );
				}
			}
			return data;
		}
	}
}
