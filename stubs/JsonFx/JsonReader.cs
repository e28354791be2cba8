// Stands in for JsonFx.Json's JsonReader (JsonFx 1.x): JSON text read into typed objects, or into
// Dictionary<string, object>, object[], int, long, double, string and bool, through Newtonsoft.Json.
using System;

namespace JsonFx.Json {
	public class JsonReader {
		public static object Deserialize( string value ) {
			return Deserialize( value, null );
		}

		public static T Deserialize<T>( string value ) {
			object result = Deserialize( value, typeof( T ) );
			if( result == null ) {
				return default( T );
			}
			return (T)result;
		}

		public static object Deserialize( string value, Type type ) {
			if( string.IsNullOrEmpty( value ) ) {
				return null;
			}
			if( type == null || type == typeof( object ) ) {
				return JsonSettings.parse( value );
			}
			return Newtonsoft.Json.JsonConvert.DeserializeObject( value, type, JsonSettings.reader );
		}
	}
}
