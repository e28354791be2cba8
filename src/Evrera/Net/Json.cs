using System.Collections.Generic;

using JsonFx.Json;

namespace Evrera.Net {
	/// <summary>
	/// JSON text of the models sent to and read from the server, through JsonFx.
	/// </summary>
	public static class Json {
		public static string encode( object o ) {
			return JsonWriter.Serialize( o );
		}

		public static T decode<T>( string str ) {
			return JsonReader.Deserialize<T>( str );
		}

		/// <summary>
		/// The fields of a model as a dictionary of plain values, as the model would be written.
		/// </summary>
		public static Dictionary<string , object> fields( object o ) {
			return JsonReader.Deserialize( JsonWriter.Serialize( o ) ) as Dictionary<string , object>;
		}
	}
}
