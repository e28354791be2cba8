// Stands in for the platform SDK's JSON helper (SelleDor.Unity.JSON): objects read as
// Dictionary<string, object>, arrays as object[], through the JsonFx stand-in.
namespace SelleDor.Unity {
	public static class JSON {
		public static T FromJson<T>( string json ) {
			return JsonFx.Json.JsonReader.Deserialize<T>( json );
		}

		public static string ToJson( object value ) {
			return JsonFx.Json.JsonWriter.Serialize( value );
		}
	}
}
