// Stands in for the game's server: the HTTP API that Evrera.Net.Http calls, on 127.0.0.1.
// Each route answers { code, msg, api, lastUpdateDtm, result } from the request's parameters and the
// in-memory State. WebSocket requests to /match go to the match socket (MatchServer.Handle).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public partial class Server {
		/// <summary>
		/// Takes the WebSocket requests to /match.
		/// </summary>
		public static Func<HttpListenerContext , Task> matchHandler;

		/// <summary>
		/// MatchServer.Handle, when the program has one, takes the match socket unless matchHandler was set.
		/// </summary>
		static Server( ) {
			Type match = typeof( Server ).Assembly.GetType( "GameServer.MatchServer" );
			MethodInfo handle = null == match ? null : match.GetMethod( "Handle" , new[] { typeof( HttpListenerContext ) } );
			if ( null != handle ) {
				matchHandler = ( Func<HttpListenerContext , Task> )Delegate.CreateDelegate( typeof( Func<HttpListenerContext , Task> ) , handle );
			}
		}

		private static readonly Dictionary<int , Server> _servers = new Dictionary<int , Server>( );

		private HttpListener _listener;

		/// <summary>
		/// Held while a route reads or changes the state; the match socket takes it too.
		/// </summary>
		public readonly object stateLock = new object( );
		private Dictionary<string , Func<Req , object>> _routes;

		/// <summary>
		/// The header that names the client's device (Evrera.Net.Http.DEVICE_HEADER).
		/// </summary>
		public const string DEVICE_HEADER = "X-Device-Id";

		private State _state = new State( );
		private readonly Dictionary<string , State> _devices = new Dictionary<string , State>( );
		[ThreadStatic]
		private static State _current;

		/// <summary>
		/// The user of the request being answered; else the first user, whom the first device seen
		/// takes. Setting it starts over with that one user: every other device's user is dropped.
		/// The match keys of every user's matches are kept in one dictionary.
		/// </summary>
		public State state {
			get { return _current ?? _state; }
			set {
				_state = value;
				_devices.Clear( );
			}
		}

		/// <summary>
		/// The user of a device, made on its first request like a guest account; a request without
		/// a device is the first user's.
		/// </summary>
		private State _user( string device ) {
			if ( string.IsNullOrEmpty( device ) ) {
				return _state;
			}
			State user;
			if ( _devices.TryGetValue( device , out user ) ) {
				return user;
			}
			if ( !_devices.ContainsValue( _state ) ) {
				user = _state;
			}
			else {
				int n = _devices.Count + 1;
				user = new State( );
				user.mid = "U" + ( 1000000 + n );
				user.displayName = "Player " + n;
				user.userCode = "PLAYER" + n.ToString( "D4" );
				user.matches = _state.matches;
			}
			_devices[ device ] = user;
			return user;
		}
		public int Port { get; private set; }
		public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }
		public string MatchUrl { get { return "ws://127.0.0.1:" + Port + "/match"; } }

		public static void Main( string[] args ) {
			int port = 8090;
			string env = Environment.GetEnvironmentVariable( "GAME_SERVER_PORT" );
			if ( !string.IsNullOrEmpty( env ) ) {
				port = int.Parse( env );
			}
			Server server = Start( port );
			Console.WriteLine( "game server stand-in on " + server.Url );
			Thread.Sleep( Timeout.Infinite );
		}

		/// <summary>
		/// Port 0 takes a free port.
		/// </summary>
		public static Server Start( int port ) {
			if ( 0 == port ) {
				TcpListener probe = new TcpListener( IPAddress.Loopback , 0 );
				probe.Start( );
				port = ( ( IPEndPoint )probe.LocalEndpoint ).Port;
				probe.Stop( );
			}

			Server server = new Server( );
			server.Port = port;
			server._routes = new Dictionary<string , Func<Req , object>>( );
			server._addUserRoutes( );
			server._addShopRoutes( );
			server._addPostRoutes( );
			server._addSocialRoutes( );
			server._addMatchRoutes( );
			server._addMissionRoutes( );
			server._addWorldRoutes( );

			server._listener = new HttpListener( );
			server._listener.Prefixes.Add( server.Url );
			server._listener.Start( );
			Task.Run( server._loop );
			lock ( _servers ) {
				_servers[ port ] = server;
			}
			return server;
		}

		/// <summary>
		/// The running server on a port (the match socket finds its matches through it), or null.
		/// </summary>
		public static Server Find( int port ) {
			lock ( _servers ) {
				Server server;
				return _servers.TryGetValue( port , out server ) ? server : null;
			}
		}

		public void Stop( ) {
			lock ( _servers ) {
				_servers.Remove( Port );
			}
			try {
				_listener.Stop( );
				_listener.Close( );
			}
			catch ( ObjectDisposedException ) {
			}
		}

		private async Task _loop( ) {
			while ( _listener.IsListening ) {
				HttpListenerContext ctx;
				try {
					ctx = await _listener.GetContextAsync( );
				}
				catch ( Exception ) {
					return;
				}
				_ = Task.Run( ( ) => _handle( ctx ) );
			}
		}

		private async Task _handle( HttpListenerContext ctx ) {
			string path = ctx.Request.Url.AbsolutePath.Trim( '/' );
			if ( ctx.Request.IsWebSocketRequest ) {
				Func<HttpListenerContext , Task> handler = matchHandler;
				if ( "match" == path && null != handler ) {
					await handler( ctx );
					return;
				}
				ctx.Response.StatusCode = 404;
				ctx.Response.Close( );
				return;
			}

			string body;
			using ( StreamReader reader = new StreamReader( ctx.Request.InputStream , Encoding.UTF8 ) ) {
				body = reader.ReadToEnd( );
			}

			JObject reply;
			Func<Req , object> route;
			if ( MORE_GAMES == path ) {
				_write( ctx , _moreGames( ctx.Request.QueryString ) );
				return;
			}
			if ( !_routes.TryGetValue( path , out route ) ) {
				ctx.Response.StatusCode = 404;
				ctx.Response.Close( );
				return;
			}

			try {
				Req req = new Req( path , Json.parse( body ) );
				object result;
				Dictionary<string , object> user;
				lock ( stateLock ) {
					_current = _user( ctx.Request.Headers[ DEVICE_HEADER ] );
					try {
						state.refillHearts( );
						result = route( req );
						user = state.withUser( );
						_addMetaInfo( user );
						_addMissionBadges( user );
					}
					finally {
						_current = null;
					}
				}
				reply = Json.reply( path , 200 , "SUCCESS" , result );
				// Every reply carries the user's record (with its mission badges) and the meta information, so Player fills from whatever the first screen asks.
				JObject r = reply[ "result" ] as JObject;
				foreach ( KeyValuePair<string , object> kv in user ) {
					if ( null != r && ( null == r[ kv.Key ] || "user" == kv.Key ) ) {
						r[ kv.Key ] = Json.from( kv.Value );
					}
				}
			}
			catch ( ApiError e ) {
				reply = Json.reply( path , e.code , e.Message , null );
			}
			catch ( Exception e ) {
				reply = Json.reply( path , ErrorCode.GENERAL_ERROR , e.Message , null );
			}

			_write( ctx , reply );
		}

		private static void _write( HttpListenerContext ctx , JObject reply ) {
			byte[] bytes = Encoding.UTF8.GetBytes( reply.ToString( Newtonsoft.Json.Formatting.None ) );
			ctx.Response.StatusCode = 200;
			ctx.Response.ContentType = "application/json";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write( bytes , 0 , bytes.Length );
			ctx.Response.Close( );
		}

		private void on( string route , Func<Req , object> handler ) {
			_routes[ route ] = handler;
		}
	}

	/// <summary>
	/// A failure answered with an error code of the game's ErrorType.
	/// </summary>
	public class ApiError : Exception {
		public int code;

		public ApiError( int code ) : base( ErrorCode.name( code ) ) {
			this.code = code;
		}
	}

	/// <summary>
	/// The codes of the game's ErrorType that the stand-in answers.
	/// </summary>
	public static class ErrorCode {
		/// <summary>
		/// The member's name, as the reply's msg carries it.
		/// </summary>
		public static string name( int code ) {
			foreach ( System.Reflection.FieldInfo f in typeof( ErrorCode ).GetFields( ) ) {
				if ( f.IsLiteral && code == ( int )f.GetValue( null ) ) {
					return f.Name;
				}
			}
			return "ERROR_" + code;
		}

		public const int GENERAL_ERROR = 900;
		public const int PARAMETER_MISSED = 902;
		public const int LACK_OF_HEART = 908;
		public const int LACK_OF_DIAMOND = 909;
		public const int LACK_OF_COIN = 910;
		public const int LACK_OF_ITEM = 911;
		public const int UNAVAILABLE_STAGE = 913;
		public const int NO_SUCH_GAMEKEY_EXISTS = 914;
		public const int EXCEED_HEART_LIMIT = 919;
		public const int NO_SUCH_POST = 920;
		public const int PET_ALREADY_MAX_LEVEL = 921;
		public const int NO_SUCH_PRODUCT = 922;
		public const int NO_SUCH_USER = 923;
		public const int ALREADY_PURCHASED = 926;
		public const int ALREADY_REGISTERED_USER = 927;
		public const int ALREADY_INVITED_USER = 928;
		public const int SELF_INVITE_NOT_ALLOWED = 933;
		public const int PURCHASE_NOT_AVAILABLE = 941;
		public const int NO_DAILY_MISSION_REWARD_EXISTS = 945;
		public const int LACK_OF_KEY = 950;
		public const int NO_REWARD_EXISTS = 951;
		public const int INVALID_MATCH_ID = 954;
		public const int HAVE_NO_SUCH_PET = 960;
		public const int UNAVAILABLE_MATCH = 962;
		public const int PAYMENT_INVALID_RECEIPT = 969;
		public const int COUPON_INVALID_STATUS = 975;
		public const int HAVE_NO_SUCH_TREASURE = 980;
		public const int INVALID_DAILY_QUEST = 983;
		public const int LACK_OF_STAR = 989;
		public const int EXCEED_FRIENDS_LIMIT = 990;
		public const int HAVE_NO_SUCH_PRODUCE_SKILL = 993;
		public const int ASSET_PRODUCE_NOT_YET_COMPLETE = 996;
		public const int INVALID_PROFILE_PARAM = 997;
		public const int INVALID_ACHIEVEMENT = 998;
		public const int COUPON_USED = 1015;
	}
}
