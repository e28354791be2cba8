// Stands in for JsonFx.Json's JsonWriter (JsonFx 1.x): public fields and read-write properties
// written as JSON, enums by name, through Newtonsoft.Json.
namespace JsonFx.Json {
	public class JsonWriter {
		public static string Serialize( object value ) {
			return Newtonsoft.Json.JsonConvert.SerializeObject( value, JsonSettings.writer );
		}
	}
}
