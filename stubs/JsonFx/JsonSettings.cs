// Part of the JsonFx stand-in: the Newtonsoft.Json settings that give JsonFx's reading and writing.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json {
	internal static class JsonSettings {
		/// <summary>
		/// Replace swaps a collection or object that a field's initializer already set for the one
		/// read; Newtonsoft's default, Auto, would append read items to the existing list.
		/// </summary>
		internal static readonly JsonSerializerSettings reader = new JsonSerializerSettings {
			NullValueHandling = NullValueHandling.Ignore,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			DateParseHandling = DateParseHandling.None,
			FloatParseHandling = FloatParseHandling.Double,
			Converters = { new PlainObjectConverter() }
		};

		internal static readonly JsonSerializerSettings writer = new JsonSerializerSettings {
			ContractResolver = new WriterContractResolver(),
			Converters = { new StringEnumConverter() }
		};

		internal static object parse( string value ) {
			using( JsonTextReader text = new JsonTextReader( new System.IO.StringReader( value ) ) ) {
				text.DateParseHandling = DateParseHandling.None;
				text.FloatParseHandling = FloatParseHandling.Double;
				return toPlain( JToken.ReadFrom( text ) );
			}
		}

		// JSON objects become Dictionary<string, object>, arrays object[], whole numbers int or long.
		internal static object toPlain( JToken token ) {
			switch( token.Type ) {
			case JTokenType.Object: {
				Dictionary<string, object> dic = new Dictionary<string, object>();
				foreach( JProperty property in ((JObject)token).Properties() ) {
					dic[property.Name] = toPlain( property.Value );
				}
				return dic;
			}
			case JTokenType.Array: {
				JArray array = (JArray)token;
				object[] items = new object[array.Count];
				for( int i = 0; i < items.Length; i++ ) {
					items[i] = toPlain( array[i] );
				}
				return items;
			}
			case JTokenType.Integer: {
				object v = ((JValue)token).Value;
				if( v is long ) {
					long l = (long)v;
					if( l >= int.MinValue && l <= int.MaxValue ) {
						return (int)l;
					}
					return l;
				}
				return Convert.ToDouble( v );
			}
			case JTokenType.Float:
				return Convert.ToDouble( ((JValue)token).Value );
			case JTokenType.Null:
			case JTokenType.Undefined:
				return null;
			default:
				return ((JValue)token).Value;
			}
		}

		class PlainObjectConverter : JsonConverter {
			public override bool CanConvert( Type objectType ) {
				return objectType == typeof( object );
			}

			public override bool CanWrite {
				get { return false; }
			}

			/// <summary>
			/// Newtonsoft gives a member typed object a JObject or JArray by default; this
			/// converter gives it the same dictionaries, arrays and numbers as parse.
			/// </summary>
			public override object ReadJson( Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer ) {
				return toPlain( JToken.ReadFrom( reader ) );
			}

			public override void WriteJson( Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer ) {
				throw new NotSupportedException();
			}
		}

		// Like JsonFx, a property is written only when it can be read and set (anonymous types excepted).
		class WriterContractResolver : DefaultContractResolver {
			protected override JsonProperty CreateProperty( MemberInfo member, MemberSerialization memberSerialization ) {
				JsonProperty property = base.CreateProperty( member, memberSerialization );
				PropertyInfo info = member as PropertyInfo;
				if( info != null && !info.CanWrite && !info.DeclaringType.IsDefined( typeof( CompilerGeneratedAttribute ), false ) ) {
					property.ShouldSerialize = o => false;
				}
				return property;
			}
		}
	}
}
