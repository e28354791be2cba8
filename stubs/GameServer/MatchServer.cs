// Stands in for the game's match server: the WebSocket on /match that WebSocketClient joins. It keeps the
// rooms of the matches that the match routes made (by match key), with their players and the NPC players
// that fill a room at its start, and answers or relays what the room windows and SocketPassage send:
// join, start, setReady, setProgress, broadcast (PairedBlocks answered with pairedBlocksResult), leave
// and rematch. A request { id, method, param } is answered { id, code, msg, result } after the
// notifications { isNotification, method, param } that it caused.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public static class MatchServer {
		public const int SUCCESS = 200;
		public const int ROOM_IS_NOT_AVAILABLE = 10006;
		public const int ROOM_IS_FULL = 10007;
		public const int NO_ROOM = 10008;

		// The state codes of a room (the game's MatchStateCode and room message codes).
		public const int WAITING = 1;
		public const int PLAYER_CHANGE = 2;
		public const int READY0 = 3;
		public const int PLAYING = 6;
		public const int END = 7;
		public const int WAITING_REMATCH = 9;
		public const int REMATCH = 10;
		public const int CLOSED = 11;

		// MatchType numbers of the game's Api.MatchType.
		private const int MATCH_MAKING = 2;
		private const int STAGE_COOPERATION = 3;
		private const int TEAM_MATCH = 4;
		private const int BINGO = 5;
		private const int TEAM_COOPERATION = 6;
		private const int INDIVIDUAL_COOPERATION = 7;
		private const int STAGE_MATCH = 8;

		// The game's BoradcastType, by name or number.
		private const string PAIRED_BLOCKS = "PairedBlocks";
		private const int PAIRED_BLOCKS_NUMBER = 4;
		private const string SHUFFLE_COOP = "ShuffleCoop";
		private const int SHUFFLE_COOP_NUMBER = 17;
		private const string SHUFFLE_AUTO_COOP = "ShuffleAutoCoop";
		private const int SHUFFLE_AUTO_COOP_NUMBER = 18;

		private static readonly object _lock = new object( );
		private static readonly Dictionary<string , Room> _rooms = new Dictionary<string , Room>( );

		[ModuleInitializer]
		internal static void hook( ) {
			Server.matchHandler = Handle;
		}

		/// <summary>
		/// One connection of a client: its messages go out in order through its queue.
		/// </summary>
		private class Peer {
			public WebSocket socket;
			public int port;
			public Room room;
			public Player player;
			public Channel<string> queue = Channel.CreateUnbounded<string>( );

			public void send( JObject message ) {
				queue.Writer.TryWrite( message.ToString( Formatting.None ) );
			}
		}

		private class Player {
			public string mid;
			public string displayName;
			public int position;
			public bool npc;
			public Peer peer;
			public bool ready;
			public bool left;
			public bool rematch;
			public bool finished;
			public int removedBlocks;
			public bool winner;
			public int npcTotalClearBlocks;
			public int npcPlayTime;
		}

		private class Room {
			public string matchKey;
			public Match match;
			public Server server;
			public int matchType;
			public int numUser;
			public int stageNum;
			public string key;
			public float timeLimit;
			public int totalBlocks;
			public JArray stageInfos;
			public int code = WAITING;
			public int remainBlocks = -1;
			public List<Player> players = new List<Player>( );
			public Dictionary<int , HashSet<int>> cleared = new Dictionary<int , HashSet<int>>( );
			public Dictionary<int , int[][]> faces = new Dictionary<int , int[][]>( );
			public int currentStage;
			public Random random = new Random( 1 );
			public Timer timer;
			public Timer npcTimer;
			public int npcCount;

			public bool cooperation {
				get { return STAGE_COOPERATION == matchType || TEAM_COOPERATION == matchType || INDIVIDUAL_COOPERATION == matchType; }
			}

			public IEnumerable<Player> humans {
				get { return players.Where( p => !p.npc && !p.left ); }
			}
		}

		public static async Task Handle( HttpListenerContext ctx ) {
			HttpListenerWebSocketContext wsc;
			try {
				wsc = await ctx.AcceptWebSocketAsync( null );
			}
			catch ( Exception ) {
				ctx.Response.StatusCode = 500;
				ctx.Response.Close( );
				return;
			}

			Peer peer = new Peer( );
			peer.socket = wsc.WebSocket;
			peer.port = ctx.Request.LocalEndPoint.Port;
			Task pump = _pump( peer );

			byte[] buffer = new byte[ 8192 ];
			System.IO.MemoryStream message = new System.IO.MemoryStream( );
			try {
				while ( WebSocketState.Open == peer.socket.State ) {
					WebSocketReceiveResult result = await peer.socket.ReceiveAsync( new ArraySegment<byte>( buffer ) , CancellationToken.None );
					if ( WebSocketMessageType.Close == result.MessageType ) {
						break;
					}
					message.Write( buffer , 0 , result.Count );
					if ( !result.EndOfMessage ) {
						continue;
					}
					string text = Encoding.UTF8.GetString( message.ToArray( ) );
					message.SetLength( 0 );
					lock ( _lock ) {
						_dispatch( peer , text );
					}
				}
			}
			catch ( Exception ) {
			}

			lock ( _lock ) {
				_disconnect( peer );
			}
			peer.queue.Writer.TryComplete( );
			await pump;
			try {
				if ( WebSocketState.CloseReceived == peer.socket.State || WebSocketState.Open == peer.socket.State ) {
					await peer.socket.CloseAsync( WebSocketCloseStatus.NormalClosure , "bye" , CancellationToken.None );
				}
			}
			catch ( Exception ) {
			}
			peer.socket.Dispose( );
		}

		private static async Task _pump( Peer peer ) {
			ChannelReader<string> reader = peer.queue.Reader;
			while ( await reader.WaitToReadAsync( ) ) {
				string text;
				while ( reader.TryRead( out text ) ) {
					try {
						if ( WebSocketState.Open == peer.socket.State || WebSocketState.CloseReceived == peer.socket.State ) {
							byte[] bytes = Encoding.UTF8.GetBytes( text );
							await peer.socket.SendAsync( new ArraySegment<byte>( bytes ) , WebSocketMessageType.Text , true , CancellationToken.None );
						}
					}
					catch ( Exception ) {
					}
				}
			}
		}

		private static void _dispatch( Peer peer , string text ) {
			JObject request;
			try {
				request = JObject.Parse( text );
			}
			catch ( JsonException ) {
				return;
			}
			int id = null == request[ "id" ] ? 0 : ( int )request[ "id" ];
			string method = ( string )request[ "method" ];
			JObject param = request[ "param" ] as JObject ?? new JObject( );

			if ( "join" == method ) {
				_join( peer , id , param );
				return;
			}

			if ( null == peer.room ) {
				_reply( peer , id , NO_ROOM , "NO_ROOM" , null );
				return;
			}

			switch ( method ) {
			case "start":
				_start( peer.room );
				break;
			case "setReady":
				_ready( peer );
				break;
			case "setProgress":
				_progress( peer , param );
				break;
			case "broadcast":
				_broadcast( peer , param );
				break;
			case "leave":
				_leave( peer );
				break;
			case "rematch":
				_rematch( peer );
				break;
			}
			_reply( peer , id , SUCCESS , "SUCCESS" , null );
		}

		private static void _reply( Peer peer , int id , int code , string msg , JObject result ) {
			JObject reply = new JObject( );
			reply[ "id" ] = id;
			reply[ "isNotification" ] = false;
			reply[ "code" ] = code;
			reply[ "msg" ] = msg;
			if ( null != result ) {
				reply[ "result" ] = result;
			}
			peer.send( reply );
		}

		private static JObject _notification( string method , JObject param ) {
			JObject message = new JObject( );
			message[ "isNotification" ] = true;
			message[ "method" ] = method;
			message[ "param" ] = param;
			return message;
		}

		/// <summary>
		/// To every player of the room that is still connected.
		/// </summary>
		private static void _notify( Room room , string method , JObject param ) {
			JObject message = _notification( method , param );
			foreach ( Player p in room.players ) {
				if ( null != p.peer ) {
					p.peer.send( message );
				}
			}
		}

		private static void _notifyOthers( Room room , Peer except , string method , JObject param ) {
			JObject message = _notification( method , param );
			foreach ( Player p in room.players ) {
				if ( null != p.peer && except != p.peer ) {
					p.peer.send( message );
				}
			}
		}

		#region join
		private static void _join( Peer peer , int id , JObject param ) {
			string matchKey = ( string )param[ "matchKey" ];
			string mid = ( string )param[ "mid" ];
			if ( null == matchKey || null == mid ) {
				_reply( peer , id , ROOM_IS_NOT_AVAILABLE , "ROOM_IS_NOT_AVAILABLE" , null );
				return;
			}

			Room room;
			if ( !_rooms.TryGetValue( matchKey , out room ) ) {
				room = _open( peer.port , matchKey , ( string )param[ "key" ] );
				if ( null == room ) {
					_reply( peer , id , ROOM_IS_NOT_AVAILABLE , "ROOM_IS_NOT_AVAILABLE" , null );
					return;
				}
				// Matchmaking: a battle or a competition from matchmaking goes into a room of the
				// same kind that still waits for players.
				if ( MATCH_MAKING == room.matchType || BINGO == room.matchType ) {
					Room waiting = _rooms.Values.FirstOrDefault( r => r.matchType == room.matchType && READY0 > r.code && r.players.Count < r.numUser
						&& r.humans.Any( p => null != p.peer ) && !r.players.Any( p => mid == p.mid ) );
					if ( null != waiting ) {
						room = waiting;
					}
				}
				_rooms[ matchKey ] = room;
			}

			// A player of the room that comes back (a new connection) takes its place again.
			Player player = room.players.FirstOrDefault( p => !p.npc && !p.left && mid == p.mid );
			if ( null == player ) {
				if ( READY0 <= room.code ) {
					_reply( peer , id , ROOM_IS_NOT_AVAILABLE , "ROOM_IS_NOT_AVAILABLE" , null );
					return;
				}
				if ( room.numUser <= room.players.Count ) {
					_reply( peer , id , ROOM_IS_FULL , "ROOM_IS_FULL" , null );
					return;
				}
				player = new Player( );
				player.mid = mid;
				player.displayName = ( string )param[ "displayName" ] ?? mid;
				// The slot that the match routes gave the player in its join token, when it is free.
				int given = null == room.match ? -1 : room.match.players.IndexOf( mid );
				player.position = 0 <= given && !room.players.Any( p => p.position == given ) ? given : _freePosition( room );
				room.players.Add( player );
				room.players.Sort( ( a , b ) => a.position.CompareTo( b.position ) );
				room.code = PLAYER_CHANGE;
			}
			if ( null != player.peer && peer != player.peer ) {
				player.peer.room = null;
				player.peer.player = null;
			}
			player.peer = peer;
			player.left = false;
			peer.room = room;
			peer.player = player;

			JObject result = new JObject( );
			result[ "matchState" ] = _roomState( room );
			result[ "match" ] = _matchInfo( room );
			_reply( peer , id , SUCCESS , "SUCCESS" , result );

			if ( READY0 > room.code ) {
				_notifyOthers( room , peer , "onMatchStateChange" , new JObject { { "matchState" , _roomState( room ) } } );
			}
		}

		/// <summary>
		/// The room of a match that the match routes made; null for a match key that they did not give.
		/// </summary>
		private static Room _open( int port , string matchKey , string key ) {
			Server server = Server.Find( port );
			if ( null == server ) {
				return null;
			}
			Match m;
			if ( !server.state.matches.TryGetValue( matchKey , out m ) ) {
				return null;
			}

			Room room = new Room( );
			room.matchKey = matchKey;
			room.match = m;
			room.server = server;
			room.matchType = m.matchType;
			room.numUser = Math.Max( 1 , m.numUser );
			room.stageNum = m.stageNum;
			room.key = key;
			if ( null != m.stageInfos ) {
				room.stageInfos = JToken.FromObject( m.stageInfos ) as JArray;
			}
			if ( null == room.stageInfos ) {
				int n = room.cooperation || STAGE_MATCH == room.matchType ? 1 : 3;
				room.stageInfos = new JArray( Enumerable.Range( 0 , n ).Select( i => JToken.FromObject( server.state.playMap( m.stageNum + i , !room.cooperation , room.cooperation ) ) ) );
			}
			foreach ( JToken map in room.stageInfos ) {
				room.totalBlocks += null == map[ "matchRemovableBlocks" ] ? 0 : ( int )map[ "matchRemovableBlocks" ];
			}
			JToken first = room.stageInfos.FirstOrDefault( );
			room.timeLimit = null == first || null == first[ "timeLimit" ] ? 120f : ( float )first[ "timeLimit" ];
			return room;
		}

		private static int _freePosition( Room room ) {
			int position = 0;
			while ( room.players.Any( p => p.position == position ) ) {
				++position;
			}
			return position;
		}

		/// <summary>
		/// The room's state as the room windows read it (MMatchState), with the counts of a match
		/// state (MatchState) in the same players.
		/// </summary>
		private static JObject _roomState( Room room ) {
			JObject state = new JObject( );
			state[ "code" ] = room.code;
			state[ "harmony" ] = 2 <= room.humans.Count( ) && room.cooperation ? 50 : 0;
			state[ "remainBlocks" ] = room.remainBlocks < 0 ? room.totalBlocks : room.remainBlocks;
			JArray players = new JArray( );
			foreach ( Player p in room.players ) {
				JObject o = new JObject( );
				o[ "mid" ] = p.mid;
				o[ "position" ] = p.position;
				o[ "encryptedInfo" ] = _encrypt( room , p );
				o[ "npc" ] = p.npc;
				o[ "npcTotalClearBlocks" ] = p.npcTotalClearBlocks;
				o[ "npcPlayTime" ] = p.npcPlayTime;
				o[ "npcSpeedFactor" ] = new JArray( -20f , 20f , 0f , 0f , 0f );
				o[ "removedBlocks" ] = p.removedBlocks;
				o[ "winner" ] = p.winner;
				players.Add( o );
			}
			state[ "players" ] = players;
			return state;
		}

		private static JObject _matchInfo( Room room ) {
			JObject match = new JObject( );
			match[ "matchKey" ] = room.matchKey;
			match[ "key" ] = room.key;
			match[ "matchType" ] = room.matchType.ToString( );
			match[ "numUser" ] = room.numUser;
			match[ "timeLimit" ] = room.timeLimit;
			match[ "removableBlocks" ] = room.totalBlocks;
			match[ "stageNums" ] = new JArray( room.stageInfos.Select( s => s[ "stageNum" ] ) );
			match[ "npcs" ] = new JArray( room.players.Select( p => p.npc ) );
			match[ "stageInfos" ] = room.stageInfos;
			return match;
		}

		/// <summary>
		/// The player's record (MUserMatch: the league record and active character that the server keeps
		/// for the user; an NPC's is empty) as JSON, encrypted with the room's key (AES, ECB, PKCS7)
		/// in base64, as the client's CryptUtility reads it.
		/// </summary>
		private static string _encrypt( Room room , Player p ) {
			State user = p.npc ? null : room.server.userOf( p.mid );
			int character = null == user ? 1 : user.activeCharacter;
			JObject friend = new JObject( );
			friend[ "mid" ] = p.mid;
			friend[ "displayName" ] = p.displayName;
			friend[ "pictureUrl" ] = "";
			JObject ranking = new JObject( );
			ranking[ "ranking" ] = p.position + 1;
			ranking[ "score" ] = null == user ? 0 : user.leagueScore;
			ranking[ "mine" ] = false;
			ranking[ "gameFriend" ] = friend;
			ranking[ "character" ] = new JObject { { "character" , character.ToString( ) } , { "level" , null == user ? 1 : user.characters[ character ][ 0 ] } , { "grade" , 1 } };
			JObject info = new JObject( );
			info[ "mid" ] = p.mid;
			info[ "name" ] = p.displayName;
			info[ "matchRanking" ] = ranking;
			info[ "win" ] = null == user ? 0 : user.leagueWin;
			info[ "lose" ] = null == user ? 0 : user.leagueLose;
			info[ "npc" ] = p.npc;

			try {
				using ( Aes aes = Aes.Create( ) ) {
					aes.Key = Convert.FromBase64String( room.key );
					aes.Mode = CipherMode.ECB;
					aes.Padding = PaddingMode.PKCS7;
					byte[] plain = Encoding.UTF8.GetBytes( info.ToString( Formatting.None ) );
					using ( ICryptoTransform transform = aes.CreateEncryptor( ) ) {
						return Convert.ToBase64String( transform.TransformFinalBlock( plain , 0 , plain.Length ) );
					}
				}
			}
			catch ( Exception e ) {
				Console.Error.WriteLine( "match server: the key of " + room.matchKey + " is no AES key: " + e.Message );
				return "";
			}
		}
		#endregion

		#region start, ready
		/// <summary>
		/// The countdown starts: the empty slots take NPC players, and every player hears state 3.
		/// </summary>
		private static void _start( Room room ) {
			if ( READY0 <= room.code ) {
				return;
			}
			while ( room.players.Count < room.numUser ) {
				Player npc = new Player( );
				npc.npc = true;
				npc.mid = "NPC" + ( ++room.npcCount ) + "_" + room.matchKey;
				npc.displayName = "NPC " + room.npcCount;
				npc.position = _freePosition( room );
				npc.ready = true;
				npc.npcPlayTime = Math.Max( 10 , ( int )( room.timeLimit * 0.8f ) );
				npc.npcTotalClearBlocks = room.cooperation ? room.totalBlocks / 2 / 2 * 2 : room.totalBlocks * 3 / 4 / 2 * 2;
				room.players.Add( npc );
				room.players.Sort( ( a , b ) => a.position.CompareTo( b.position ) );
			}
			room.code = READY0;
			_notify( room , "onMatchStateChange" , new JObject { { "matchState" , _roomState( room ) } } );
		}

		/// <summary>
		/// When every player still there is ready, the match plays: state PLAYING, and the time limit
		/// (and an NPC rival's play) runs on the server.
		/// </summary>
		private static void _ready( Peer peer ) {
			Room room = peer.room;
			peer.player.ready = true;
			if ( PLAYING <= room.code || room.humans.Any( p => !p.ready ) ) {
				return;
			}
			room.code = PLAYING;
			room.remainBlocks = room.totalBlocks;
			_notify( room , "onMatchStateChange" , new JObject { { "matchState" , _roomState( room ) } } );

			int ms = ( int )( ( room.timeLimit + 5f ) * 1000f );
			room.timer = new Timer( o => {
				lock ( _lock ) {
					if ( PLAYING == room.code ) {
						_end( room );
					}
				}
			} , null , ms , Timeout.Infinite );

			// An NPC rival of a battle clears its blocks on the server; an NPC partner of a co-op is
			// played by the client (CoopNPCManager).
			if ( !room.cooperation && room.players.Any( p => p.npc ) ) {
				room.npcTimer = new Timer( o => {
					lock ( _lock ) {
						_npcStep( room );
					}
				} , null , 1000 , 1000 );
			}
		}

		private static void _npcStep( Room room ) {
			if ( PLAYING != room.code ) {
				return;
			}
			foreach ( Player npc in room.players.Where( p => p.npc ) ) {
				int perSecond = Math.Max( 1 , npc.npcTotalClearBlocks / Math.Max( 1 , npc.npcPlayTime ) );
				npc.removedBlocks = Math.Min( npc.npcTotalClearBlocks , npc.removedBlocks + ( perSecond + 1 ) / 2 * 2 );
				if ( room.totalBlocks <= npc.removedBlocks ) {
					npc.finished = true;
				}
			}
			_notifyCounts( room , null );
			if ( room.players.Any( p => p.npc && p.finished ) ) {
				_end( room );
			}
		}
		#endregion

		#region play
		/// <summary>
		/// A player's count (and, from a co-op, the blocks left): every player hears the counts; the
		/// match ends when the blocks are gone or a battle player has cleared every block.
		/// </summary>
		private static void _progress( Peer peer , JObject param ) {
			Room room = peer.room;
			if ( PLAYING != room.code ) {
				return;
			}
			Player player = peer.player;
			if ( null != param[ "removedBlocks" ] ) {
				player.removedBlocks = ( int )param[ "removedBlocks" ];
			}
			if ( null != param[ "remainBlocks" ] ) {
				room.remainBlocks = ( int )param[ "remainBlocks" ];
			}

			if ( BINGO == room.matchType ) {
				if ( room.totalBlocks <= player.removedBlocks && !player.finished ) {
					player.finished = true;
					player.winner = room.players.Count( p => p.finished ) == 1;
					_notifyCounts( room , null );
					if ( null != player.peer ) {
						player.peer.send( _notification( "onMatchStateChange" , new JObject { { "matchState" , _endState( room , END ) } } ) );
					}
					if ( room.humans.All( p => p.finished ) ) {
						_end( room );
					}
				}
				return;
			}

			_notifyCounts( room , null );
			if ( room.cooperation ) {
				if ( 0 == room.remainBlocks ) {
					player.finished = true;
					_end( room );
				}
			}
			else if ( room.totalBlocks <= player.removedBlocks ) {
				player.finished = true;
				_end( room );
			}
		}

		/// <summary>
		/// The players' counts by player index; a competition hears how many players still play.
		/// </summary>
		private static void _notifyCounts( Room room , Peer except ) {
			JObject param = new JObject( );
			if ( BINGO == room.matchType ) {
				param[ "remainUsers" ] = room.players.Count( p => !p.finished && !p.left );
			}
			else {
				param[ "removedBlocks" ] = new JArray( room.players.Select( p => p.removedBlocks ) );
			}
			_notifyOthers( room , except , "onMatchStateChange" , param );
		}

		/// <summary>
		/// Relayed to every player, the sender too. A PairedBlocks message gets its result: Success when
		/// none of its blocks was cleared before, AlreadyCleared when all were, AlreadyOneBlockCleared
		/// otherwise; its blocks count as cleared from then on.
		/// </summary>
		private static void _broadcast( Peer peer , JObject param ) {
			Room room = peer.room;
			string text = ( string )param[ "message" ];
			if ( null == text ) {
				return;
			}
			JObject message;
			try {
				message = JObject.Parse( text );
			}
			catch ( JsonException ) {
				return;
			}

			JToken type = message[ "messageType" ];
			if ( _isType( type , SHUFFLE_COOP , SHUFFLE_COOP_NUMBER ) || _isType( type , SHUFFLE_AUTO_COOP , SHUFFLE_AUTO_COOP_NUMBER ) ) {
				_shuffle( room , message );
			}
			if ( _isType( type , PAIRED_BLOCKS , PAIRED_BLOCKS_NUMBER ) ) {
				int stage = null == message[ "stageNum" ] || JTokenType.Null == message[ "stageNum" ].Type ? 0 : ( int )message[ "stageNum" ];
				room.currentStage = stage;
				HashSet<int> cleared;
				if ( !room.cleared.TryGetValue( stage , out cleared ) ) {
					cleared = new HashSet<int>( );
					room.cleared[ stage ] = cleared;
				}
				List<int> grids = new List<int>( );
				JArray removed = message[ "removedGrids" ] as JArray;
				if ( null != removed ) {
					foreach ( JToken g in removed ) {
						if ( g is JArray && 2 <= ( ( JArray )g ).Count ) {
							grids.Add( ( int )g[ 0 ] * 1000 + ( int )g[ 1 ] );
						}
					}
				}
				int before = grids.Count( g => cleared.Contains( g ) );
				string result = 0 == before ? "Success" : grids.Count == before ? "AlreadyCleared" : "AlreadyOneBlockCleared";
				foreach ( int g in grids ) {
					cleared.Add( g );
				}
				message[ "pairedBlocksResult" ] = result;
			}

			JObject notice = new JObject( );
			notice[ "from" ] = peer.player.mid;
			notice[ "message" ] = message.ToString( Formatting.None );
			_notify( room , "onBroadcast" , notice );
		}

		private static bool _isType( JToken type , string name , int number ) {
			if ( null == type ) {
				return false;
			}
			return JTokenType.Integer == type.Type ? number == ( int )type : name == type.ToString( );
		}

		/// <summary>
		/// A co-op shuffle: the tiles left on the current stage's board (its blocks without the cleared
		/// cells) get their faces mixed within each block group; the message carries the board
		/// (originData, the groups) and the faces (convertData), rows of 11 cells. A grid [r, c] of
		/// the client is the cell [c][r] of these rows.
		/// </summary>
		private static void _shuffle( Room room , JObject message ) {
			int stage = room.currentStage;
			if ( null == room.stageInfos || room.stageInfos.Count <= stage ) {
				return;
			}
			JArray blocks = room.stageInfos[ stage ][ "blocks" ] as JArray;
			JArray convert = room.stageInfos[ stage ][ "convertBlocks" ] as JArray;
			if ( null == blocks || null == convert ) {
				return;
			}
			int[][] origin = blocks.ToObject<int[][]>( );
			int[][] faces;
			if ( !room.faces.TryGetValue( stage , out faces ) ) {
				faces = convert.ToObject<int[][]>( );
			}

			HashSet<int> cleared;
			if ( room.cleared.TryGetValue( stage , out cleared ) ) {
				foreach ( int g in cleared ) {
					int r = g % 1000;
					int c = g / 1000;
					if ( r < origin.Length && c < origin[ r ].Length ) {
						origin[ r ][ c ] = 0;
					}
				}
			}

			foreach ( IGrouping<int , int[]> group in _cells( origin , faces ).GroupBy( cell => origin[ cell[ 0 ] ][ cell[ 1 ] ] ) ) {
				List<int[]> cells = group.ToList( );
				List<int> mixed = cells.Select( cell => faces[ cell[ 0 ] ][ cell[ 1 ] ] ).OrderBy( f => room.random.Next( ) ).ToList( );
				for ( int i = 0 ; i < cells.Count ; ++i ) {
					faces[ cells[ i ][ 0 ] ][ cells[ i ][ 1 ] ] = mixed[ i ];
				}
			}
			room.faces[ stage ] = faces;
			message[ "originData" ] = JArray.FromObject( origin );
			message[ "convertData" ] = JArray.FromObject( faces );
		}

		private static IEnumerable<int[]> _cells( int[][] origin , int[][] faces ) {
			for ( int r = 0 ; r < origin.Length && r < faces.Length ; ++r ) {
				for ( int c = 0 ; c < origin[ r ].Length && c < faces[ r ].Length ; ++c ) {
					if ( 0 < origin[ r ][ c ] && 0 < faces[ r ][ c ] ) {
						yield return new[] { r , c };
					}
				}
			}
		}

		/// <summary>
		/// The match ends: every player hears END with the counts and the winners, then that the room
		/// waits for a rematch.
		/// </summary>
		private static void _end( Room room ) {
			if ( END <= room.code ) {
				return;
			}
			if ( null != room.timer ) {
				room.timer.Dispose( );
			}
			if ( null != room.npcTimer ) {
				room.npcTimer.Dispose( );
			}

			// Teams are the slots two by two: 0 and 1, 2 and 3.
			Player finisher = room.players.FirstOrDefault( p => p.finished );
			if ( room.cooperation ) {
				bool clear = 0 == room.remainBlocks;
				foreach ( Player p in room.players ) {
					p.winner = TEAM_COOPERATION == room.matchType && null != finisher ? p.position / 2 == finisher.position / 2 : clear;
				}
			}
			else if ( TEAM_MATCH == room.matchType ) {
				int team0 = room.players.Where( p => 0 == p.position / 2 ).Sum( p => p.removedBlocks );
				int team1 = room.players.Where( p => 1 == p.position / 2 ).Sum( p => p.removedBlocks );
				int team = null != finisher ? finisher.position / 2 : team0 > team1 ? 0 : team1 > team0 ? 1 : -1;
				foreach ( Player p in room.players ) {
					p.winner = p.position / 2 == team;
				}
			}
			else if ( BINGO != room.matchType ) {
				List<Player> playing = room.players.Where( p => p.npc || !p.left ).ToList( );
				int best = playing.Count == 0 ? 0 : playing.Max( p => p.removedBlocks );
				foreach ( Player p in room.players ) {
					p.winner = !p.left && best == p.removedBlocks && 1 == playing.Count( q => q.removedBlocks == best );
				}
				if ( null != finisher ) {
					foreach ( Player p in room.players ) {
						p.winner = p == finisher;
					}
				}
			}

			room.code = END;
			int shared = room.remainBlocks < 0 ? room.totalBlocks : room.remainBlocks;
			room.match.ended = room.players.Select( p => new MatchPlayer { mid = p.mid , displayName = p.displayName , npc = p.npc , removedBlocks = p.removedBlocks ,
				remainBlocks = room.cooperation ? shared : Math.Max( 0 , room.totalBlocks - p.removedBlocks ) , winner = p.winner } ).ToList( );
			foreach ( Player p in room.players ) {
				if ( null != p.peer && !( BINGO == room.matchType && p.finished ) ) {
					p.peer.send( _notification( "onMatchStateChange" , new JObject { { "matchState" , _endState( room , END ) } } ) );
				}
			}
			room.code = WAITING_REMATCH;
			_notify( room , "onMatchStateChange" , new JObject { { "matchState" , _endState( room , WAITING_REMATCH ) } } );
		}

		private static JObject _endState( Room room , int code ) {
			JObject state = _roomState( room );
			state[ "code" ] = code;
			return state;
		}
		#endregion

		#region leave, rematch
		/// <summary>
		/// Before the start the player's slot is freed; in the match the others hear onLeave, and a
		/// battle left to one player ends. A room without players is dropped.
		/// </summary>
		private static void _leave( Peer peer ) {
			Room room = peer.room;
			Player player = peer.player;
			peer.room = null;
			peer.player = null;
			if ( null == room || null == player ) {
				return;
			}
			player.peer = null;

			if ( READY0 > room.code ) {
				room.players.Remove( player );
				room.code = PLAYER_CHANGE;
				if ( room.humans.Any( ) ) {
					_notify( room , "onMatchStateChange" , new JObject { { "matchState" , _roomState( room ) } } );
				}
			}
			else {
				player.left = true;
				JObject param = new JObject( );
				param[ "from" ] = player.mid;
				_notify( room , "onLeave" , param );

				if ( PLAYING == room.code && !room.cooperation && BINGO != room.matchType && room.players.Count( p => p.npc || !p.left ) <= 1 ) {
					_end( room );
				}
				else if ( WAITING_REMATCH == room.code && room.players.Any( p => p.rematch && !p.left ) ) {
					// A rematch that waits on a player who is gone does not come.
					room.code = CLOSED;
					_notify( room , "onMatchStateChange" , new JObject { { "matchState" , _endState( room , CLOSED ) } } );
				}
			}

			if ( !room.humans.Any( ) ) {
				_drop( room );
			}
		}

		/// <summary>
		/// A lost connection: before the start it is a leave; in the match the player keeps its place
		/// to come back to.
		/// </summary>
		private static void _disconnect( Peer peer ) {
			if ( null == peer.room || null == peer.player ) {
				return;
			}
			if ( READY0 > peer.room.code || END <= peer.room.code ) {
				_leave( peer );
				return;
			}
			peer.player.peer = null;
			peer.room = null;
			peer.player = null;
		}

		/// <summary>
		/// When every player still there asked for it, they all hear REMATCH.
		/// </summary>
		private static void _rematch( Peer peer ) {
			Room room = peer.room;
			if ( WAITING_REMATCH != room.code ) {
				return;
			}
			peer.player.rematch = true;
			if ( room.humans.All( p => p.rematch ) ) {
				room.code = REMATCH;
				_notify( room , "onMatchStateChange" , new JObject { { "matchState" , _endState( room , REMATCH ) } } );
			}
		}

		private static void _drop( Room room ) {
			if ( null != room.timer ) {
				room.timer.Dispose( );
			}
			if ( null != room.npcTimer ) {
				room.npcTimer.Dispose( );
			}
			foreach ( string matchKey in _rooms.Where( r => r.Value == room ).Select( r => r.Key ).ToList( ) ) {
				_rooms.Remove( matchKey );
			}
		}
		#endregion
	}
}
