// Part of the stand-in for the game's server: the JSON of requests and replies.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public static class Json {
		private static readonly JsonSerializer _writer = JsonSerializer.Create( new JsonSerializerSettings {
			NullValueHandling = NullValueHandling.Ignore,
		} );

		public static JObject parse( string body ) {
			if ( string.IsNullOrWhiteSpace( body ) ) {
				return new JObject( );
			}
			JToken token = JToken.Parse( body );
			return token as JObject ?? new JObject( );
		}

		public static JToken from( object o ) {
			return null == o ? JValue.CreateNull( ) : JToken.FromObject( o , _writer );
		}

		public static JObject reply( string route , int code , string msg , object result ) {
			JObject o = new JObject( );
			o[ "code" ] = code;
			o[ "msg" ] = msg;
			o[ "api" ] = route;
			o[ "lastUpdateDtm" ] = State.now( );
			o[ "result" ] = null == result ? new JObject( ) : from( result );
			return o;
		}
	}

	/// <summary>
	/// One request: its route and the values of its JSON body, read leniently (numbers may come as text).
	/// </summary>
	public class Req {
		public string route;
		public JObject body;

		public Req( string route , JObject body ) {
			this.route = route;
			this.body = body;
		}

		public bool has( string key ) {
			JToken t = body[ key ];
			return null != t && JTokenType.Null != t.Type && "" != t.ToString( );
		}

		public string str( string key , string def = null ) {
			JToken t = body[ key ];
			if ( null == t || JTokenType.Null == t.Type ) {
				return def;
			}
			return JTokenType.String == t.Type ? ( string )t : t.ToString( Formatting.None );
		}

		public int num( string key , int def = 0 ) {
			string s = str( key );
			int n;
			if ( null != s && int.TryParse( s , NumberStyles.Integer , CultureInfo.InvariantCulture , out n ) ) {
				return n;
			}
			double d;
			if ( null != s && double.TryParse( s , NumberStyles.Float , CultureInfo.InvariantCulture , out d ) ) {
				return ( int )d;
			}
			return def;
		}

		public bool flag( string key ) {
			string s = str( key );
			return null != s && ( "true" == s.ToLowerInvariant( ) || "1" == s );
		}

		/// <summary>
		/// A list of { goodsType, amount } (usedGoods and the like); empty when absent.
		/// </summary>
		public List<Goods> goods( string key ) {
			List<Goods> list = new List<Goods>( );
			JToken t = body[ key ];
			if ( t is JArray ) {
				foreach ( JToken g in ( JArray )t ) {
					if ( g is JObject && null != g[ "goodsType" ] ) {
						list.Add( new Goods( ( string )g[ "goodsType" ] , null == g[ "amount" ] ? 1 : ( int )g[ "amount" ] ) );
					}
				}
			}
			return list;
		}

		/// <summary>
		/// A value that the client sends as JSON text inside a string (stageInfos), or as is.
		/// </summary>
		public JToken inner( string key ) {
			JToken t = body[ key ];
			if ( null != t && JTokenType.String == t.Type ) {
				try {
					return JToken.Parse( ( string )t );
				}
				catch ( JsonException ) {
					return t;
				}
			}
			return t;
		}

		/// <summary>
		/// Characters go by the enum name ("CHARACTER_5") or number.
		/// </summary>
		public int character( string key ) {
			string s = str( key );
			if ( null == s ) {
				return 0;
			}
			if ( s.StartsWith( "CHARACTER_" ) ) {
				s = s.Substring( "CHARACTER_".Length );
			}
			int n;
			return int.TryParse( s , out n ) ? n : 0;
		}
	}
}
