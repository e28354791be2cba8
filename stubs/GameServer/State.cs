// Part of the stand-in for the game's server: the one user's state kept in memory, and the shapes
// (STUser, STGoodsList, STGameFriend, STPlayMap …) that the replies carry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer {
	public class Goods {
		public string goodsType;
		public int amount;

		public Goods( string goodsType , int amount ) {
			this.goodsType = goodsType;
			this.amount = amount;
		}
	}

	public class Product {
		public string productId;
		public string name;
		public string goodsType;
		public int amount;
		public float price;
		public int purchaseMethod;
		public string currency;
		public Goods[] bundle;
		public int expireDay;
	}

	public class Post {
		public string postId;
		public int postType;
		public int reason;	// why it was sent, numbered as the post types: its own type, or ADMIN_SEND (8) for the admin's gifts
		public string senderMid;
		public string title;
		public string content;
		public long sendDtm;
		public List<Goods> attachments = new List<Goods>( );
	}

	public class Friend {
		public string mid;
		public string displayName;
		public string userCode;
		public int activeStage;
		public int score;
		public int leagueGrade;
		public int character = 1;
		public string heartSentDay;
		public int likes;
	}

	public class StageRecord {
		public int grade;
		public int score;
	}

	public class Match {
		public string matchKey;
		public int matchType;
		public int numUser;
		public int stageNum;
		public object stageInfos;
		public bool started;
		public bool saved;
		public List<string> players = new List<string>( );	// the mids that the routes gave the match to, the host first (null: the NPC partner of a pool match)
		public HashSet<string> savedBy = new HashSet<string>( );
		public List<MatchPlayer> ended;	// the players of the match socket's room when it ended, by position
	}

	public class MatchPlayer {
		public string mid;
		public string displayName;
		public bool npc;
		public int removedBlocks;
		public int remainBlocks;	// the blocks left to the player when the room ended (of the shared board in a co-op)
		public bool winner;
	}

	public class State {
		public const string HEART = "IT9001";
		public const string COIN = "IT9002";
		public const string DIAMOND = "IT9003";
		public const string TREASURE_KEY = "IT8010";
		public const string SUMMON_COUPON = "IT8006";
		public const int STAGES_PER_WORLD = 15;
		public const int MAX_STAGE = 150;
		public const int MAX_HEART = 5;
		public const long HEART_MS = 30 * 60000L;
		public const int MAX_FRIENDS = 50;
		public const int MESSAGE_PRICE = 100;
		public const int STARS_PER_REWARD = 10;
		public const long TIME_REWARD_MS = 60 * 60000L;

		// Purchase methods as Http.PURCHASE_METHODS numbers them.
		public const int IAP = 1;
		public const int BY_DIAMOND = 2;
		public const int BY_COIN = 3;

		public string mid = "U0000001";
		public string displayName = "Player";
		public string userCode = "PLAYER0001";
		public string facebookId;
		public Dictionary<string , int> goods = new Dictionary<string , int>( );
		public SortedDictionary<int , int[]> characters = new SortedDictionary<int , int[]>( );	// character → { level, amount }
		public int activeCharacter = 1;
		public string[] equippedCharacters = new string[ 0 ];
		public SortedDictionary<int , StageRecord> stages = new SortedDictionary<int , StageRecord>( );
		public List<Post> posts = new List<Post>( );
		public List<Friend> friends = new List<Friend>( );
		public List<Friend> requested = new List<Friend>( );
		public List<Friend> users = new List<Friend>( );
		public HashSet<string> invited = new HashSet<string>( );
		public HashSet<string> tutorials = new HashSet<string>( );
		public Dictionary<string , int> games = new Dictionary<string , int>( );
		public Dictionary<string , Match> matches = new Dictionary<string , Match>( );
		public Dictionary<string , int> counters = new Dictionary<string , int>( );
		public HashSet<string> rewarded = new HashSet<string>( );
		public Dictionary<string , List<Goods>> coupons = new Dictionary<string , List<Goods>>( );
		public HashSet<string> usedCoupons = new HashSet<string>( );
		public List<Product> products = new List<Product>( );
		public Dictionary<string , object> profile;
		public string partnerMid;
		public List<string[]> ringRequests = new List<string[]>( );	// { mid, goodsType }
		public int leagueWin;
		public int leagueLose;
		public int leagueScore;
		public int leagueGrade = 1;
		public int matchExp;
		public string leagueEntry;	// the league that the last matchmaking entered, paid at match/start
		public int adToday;
		public int referCount;
		public long nextFreeItemSpinAt;	// the time reward is due again then (ms); 0 when due
		public bool questRunning = true;	// a quest world is on
		public long questCreated = now( ) - 86400000L;	// when the quest world on was made (ms)
		public int lastRecvReferCount;
		private int _seq;
		private long _heartAt = now( );
		private Random _random = new Random( 7 );

		public State( ) {
			goods[ HEART ] = MAX_HEART;
			goods[ COIN ] = 3000;
			goods[ DIAMOND ] = 30;
			goods[ "IT0001" ] = 3;
			goods[ "IT0002" ] = 3;
			goods[ "IT0003" ] = 3;
			characters[ 1 ] = new int[] { 1 , 1 };

			friends.Add( _user( "U0000002" , "Mina" , 12 , 2 ) );
			friends.Add( _user( "U0000003" , "Joon" , 8 , 5 ) );
			friends.Add( _user( "U0000004" , "Sora" , 21 , 3 ) );
			requested.Add( _user( "U0000005" , "Hana" , 5 , 4 ) );
			users.Add( _user( "U0000006" , "Tae" , 30 , 6 ) );
			users.Add( _user( "U0000007" , "Yuri" , 17 , 7 ) );
			users.Add( _user( "U0000008" , "Min" , 3 , 8 ) );

			addPost( 4 , null , "Welcome" , "A gift to start with" , new Goods( COIN , 500 ) ).reason = 8;
			addPost( 4 , null , "Items" , "Items for your first stages" , new Goods( "IT0001" , 2 ) , new Goods( "IT1004" , 1 ) ).reason = 8;
			addPost( 2 , "U0000002" , null , null , new Goods( HEART , 1 ) );
			addPost( 1 , "U0000003" , null , null );
			addPost( 10 , "U0000004" , "Hi" , "Good luck on the next world!" );

			ringRequests.Add( new string[] { "U0000003" , "RING_1" } );
			referCount = 3;

			coupons[ "WELCOME001" ] = new List<Goods> { new Goods( COIN , 1000 ) };
			coupons[ "DIAMOND010" ] = new List<Goods> { new Goods( DIAMOND , 10 ) };

			_loadProducts( );
		}

		public static long now( ) {
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds( );
		}

		public static string today( ) {
			return DateTime.UtcNow.ToString( "yyyyMMdd" );
		}

		public string next( string prefix ) {
			return prefix + ( ++_seq ).ToString( "D6" );
		}

		public int random( int min , int max ) {
			return _random.Next( min , max );
		}

		private Friend _user( string mid , string name , int activeStage , int character ) {
			Friend f = new Friend( );
			f.mid = mid;
			f.displayName = name;
			f.userCode = "CODE" + mid.Substring( mid.Length - 6 );
			f.activeStage = activeStage;
			f.score = activeStage * 1500;
			f.leagueGrade = 1 + activeStage / 10;
			f.character = character;
			return f;
		}

		/// <summary>
		/// The products of the shop: the game's product table (table/product.csv, copied beside the
		/// program, else under GAME_RESOURCES), whose item code is the goods bought, x N in the name the amount;
		/// its package rows are left to the special sales of the shop routes.
		/// </summary>
		private void _loadProducts( ) {
			foreach ( Func<string , string> cell in rows( "product" ) ) {
				// Packages are the special sales of the shop routes, not products of the lists.
				if ( "PACKAGE" == cell( "itemcode" ) ) {
					continue;
				}
				Product p = new Product( );
				p.productId = cell( "productId" );
				p.name = cell( "name" );
				p.goodsType = cell( "itemcode" );
				p.price = float.Parse( "" == cell( "price" ) ? "0" : cell( "price" ) , System.Globalization.CultureInfo.InvariantCulture );
				int method;
				int.TryParse( cell( "purchaseMethod" ) , out method );
				p.purchaseMethod = method;
				p.currency = cell( "currency" );
				p.amount = 1;
				int x = p.name.LastIndexOf( " x" );
				int amount;
				if ( 0 <= x && int.TryParse( p.name.Substring( x + 2 ) , out amount ) ) {
					p.amount = amount;
				}
				products.Add( p );
			}
		}

		/// <summary>
		/// The rows of one of the game's tables (table/NAME.csv, copied beside the program, else
		/// under GAME_RESOURCES) after its head, each a lookup of its cells by column name ("" where
		/// the row has none); none when the table is in neither place.
		/// </summary>
		public static List<Func<string , string>> rows( string name ) {
			string path = Path.Combine( AppContext.BaseDirectory , "table" , name + ".csv" );
			string resources = Environment.GetEnvironmentVariable( "GAME_RESOURCES" );
			if ( !File.Exists( path ) && !string.IsNullOrEmpty( resources ) ) {
				path = Path.Combine( resources , "table" , name + ".csv" );
			}
			List<Func<string , string>> list = new List<Func<string , string>>( );
			string[] lines = File.Exists( path ) ? File.ReadAllLines( path ) : new string[ 0 ];
			string[] head = 0 < lines.Length ? lines[ 0 ].Split( ',' ) : null;
			foreach ( string line in lines.Skip( 1 ).Where( l => !string.IsNullOrWhiteSpace( l ) ) ) {
				string[] cells = line.Split( ',' );
				list.Add( column => {
					int n = Array.IndexOf( head , column );
					return 0 <= n && n < cells.Length ? cells[ n ].Trim( ) : "";
				} );
			}
			return list;
		}

		public Product product( string productId ) {
			return products.FirstOrDefault( p => p.productId == productId );
		}

		#region goods
		public int amount( string goodsType ) {
			int n;
			return goods.TryGetValue( goodsType , out n ) ? n : 0;
		}

		public void add( string goodsType , int n ) {
			if ( string.IsNullOrEmpty( goodsType ) ) {
				return;
			}
			if ( goodsType.StartsWith( "CHARACTER_" ) ) {
				addCharacter( int.Parse( goodsType.Substring( "CHARACTER_".Length ) ) , n );
				return;
			}
			goods[ goodsType ] = amount( goodsType ) + n;
		}

		/// <summary>
		/// Takes n of the goods, or fails with the code of its kind when there are not enough.
		/// </summary>
		public void spend( string goodsType , int n ) {
			if ( n <= 0 ) {
				return;
			}
			if ( amount( goodsType ) < n ) {
				throw new ApiError( lackCode( goodsType ) );
			}
			goods[ goodsType ] = amount( goodsType ) - n;
		}

		public static int lackCode( string goodsType ) {
			switch ( goodsType ) {
				case HEART: return ErrorCode.LACK_OF_HEART;
				case COIN: return ErrorCode.LACK_OF_COIN;
				case DIAMOND: return ErrorCode.LACK_OF_DIAMOND;
				case TREASURE_KEY: return ErrorCode.LACK_OF_KEY;
			}
			return ErrorCode.LACK_OF_ITEM;
		}

		/// <summary>
		/// Spends the goods that a game or match uses (usedGoods), all or none.
		/// </summary>
		public void spendUsed( List<Goods> used ) {
			checkOwned( used );
			foreach ( Goods g in used ) {
				spend( g.goodsType , g.amount );
			}
		}

		public void checkOwned( List<Goods> used ) {
			foreach ( Goods g in used ) {
				if ( amount( g.goodsType ) < g.amount ) {
					throw new ApiError( lackCode( g.goodsType ) );
				}
			}
		}

		/// <summary>
		/// One heart comes back every HEART_MS while there are fewer than MAX_HEART.
		/// </summary>
		public void refillHearts( ) {
			long n = now( );
			if ( MAX_HEART <= amount( HEART ) ) {
				_heartAt = n;
				return;
			}
			int back = ( int )( ( n - _heartAt ) / HEART_MS );
			if ( 0 < back ) {
				goods[ HEART ] = Math.Min( MAX_HEART , amount( HEART ) + back );
				_heartAt += back * HEART_MS;
			}
		}

		/// <summary>
		/// Takes what a finished game reports as used, as far as it is owned; time and turn
		/// extensions (IT3xxx) were paid for when they were bought in the game.
		/// </summary>
		public void spendPlayed( List<Goods> used ) {
			foreach ( Goods g in used ) {
				if ( !g.goodsType.StartsWith( "IT3" ) ) {
					goods[ g.goodsType ] = Math.Max( 0 , amount( g.goodsType ) - g.amount );
				}
			}
		}

		public object[] ownGoods( ) {
			return goods.Select( g => ( object )new { goodsType = g.Key , amount = g.Value } ).ToArray( );
		}

		public object[] shape( IEnumerable<Goods> list ) {
			return list.Select( g => ( object )new { goodsType = g.goodsType , amount = g.amount } ).ToArray( );
		}

		public object[] prizes( IEnumerable<Goods> list ) {
			return list.Select( g => ( object )new { goodsType = g.goodsType , amount = g.amount , character = _characterOf( g.goodsType ) } ).ToArray( );
		}

		private static int _characterOf( string goodsType ) {
			int n = 0;
			if ( null != goodsType && goodsType.StartsWith( "CHARACTER_" ) ) {
				int.TryParse( goodsType.Substring( "CHARACTER_".Length ) , out n );
			}
			return n;
		}
		#endregion

		#region user
		public int maxClearedStage {
			get {
				int max = 0;
				while ( stages.ContainsKey( max + 1 ) && 0 < stages[ max + 1 ].grade ) {
					++max;
				}
				return max;
			}
		}

		public int star {
			get { return stages.Where( s => s.Key < 10000 ).Sum( s => s.Value.grade ); }
		}

		/// <summary>
		/// The stars the next star reward needs.
		/// </summary>
		public int starRequireNum {
			get { return ( total( "starReward" ) + 1 ) * STARS_PER_REWARD; }
		}

		public int[] clearGrades( ) {
			int max = maxClearedStage;
			int[] grades = new int[ max ];
			for ( int i = 0 ; i < max ; ++i ) {
				grades[ i ] = stages[ i + 1 ].grade;
			}
			return grades;
		}

		public int count( string key ) {
			int n;
			return counters.TryGetValue( key + "@" + today( ) , out n ) ? n : 0;
		}

		public void countUp( string key , int n = 1 ) {
			counters[ key + "@" + today( ) ] = count( key ) + n;
			int total;
			counters.TryGetValue( key , out total );
			counters[ key ] = total + n;
		}

		public int total( string key ) {
			int n;
			return counters.TryGetValue( key , out n ) ? n : 0;
		}

		public object user( ) {
			int active = Math.Min( maxClearedStage + 1 , MAX_STAGE );
			return new {
				mid = mid,
				displayName = displayName,
				facebookId = facebookId,
				userCode = userCode,
				activeCharacter = activeCharacter,
				activeStage = active,
				activeWorld = ( active - 1 ) / STAGES_PER_WORLD,
				maxClearedStage = maxClearedStage,
				star = star,
				starRequireNum = starRequireNum,
				nextFreeItemSpinAt = now( ) < nextFreeItemSpinAt ? nextFreeItemSpinAt : 0,
				leagueGrade = leagueGrade,
				ownSkins = goods.Where( g => g.Key.StartsWith( "PART_" ) && 0 < g.Value ).Select( g => g.Key ).ToArray( ),
				totalCoin = amount( COIN ),
				totalHeart = amount( HEART ),
				totalDiamond = amount( DIAMOND ),
				freePostMessage = 0 == count( "freeMessage" ),
				freePostCouple = null != partnerMid && 0 == count( "coupleMessage" ),
				newPostArrived = 0 < posts.Count,
				newGift = posts.Any( p => 4 == p.postType ),
				newHeart = posts.Any( p => 1 == p.postType || 2 == p.postType ),
				newMessage = posts.Any( p => 10 == p.postType ),
			};
		}

		/// <summary>
		/// Today's fortune, worked out from the profile and the date: the same all day for one profile.
		/// </summary>
		public Dictionary<string , object> sajuToday( ) {
			int seed = ( profile[ "name" ] + "/" + profile[ "birth" ] + "/" + profile[ "male" ] + "/" + profile[ "lunar" ] + "/" + today( ) ).Aggregate( 17 , ( h , c ) => h * 31 + c );
			Random r = new Random( seed );
			return new Dictionary<string , object> { { "moneyLuck" , r.Next( 0 , 11 ) } , { "loveLuck" , r.Next( 0 , 11 ) } , { "luckScore" , r.Next( 0 , 101 ) } };
		}

		/// <summary>
		/// A reply's result with the user's record, goods and characters added, as every goods change answers.
		/// </summary>
		public Dictionary<string , object> withUser( Dictionary<string , object> result = null ) {
			if ( null == result ) {
				result = new Dictionary<string , object>( );
			}
			result[ "user" ] = user( );
			result[ "ownGoods" ] = ownGoods( );
			if ( null != profile && !result.ContainsKey( "userProfile" ) ) {
				result[ "userProfile" ] = profile;
			}
			if ( null != profile ) {
				result[ "sajuToday" ] = sajuToday( );
				result[ "sajuProfileEditGoods" ] = new { productId = "SAJU_PROFILE_EDIT" , goodsType = "SAJU_PROFILE_EDIT" , amount = 1 , purchaseMethod = BY_DIAMOND , price = 10 , currency = "DIAMOND" };
			}
			result[ "postMessageGoods" ] = new { productId = "POST_MESSAGE" , goodsType = "POST_MESSAGE" , amount = 1 , purchaseMethod = BY_COIN , price = MESSAGE_PRICE , currency = "COIN" };
			result[ "ownCharacters" ] = characters.Keys.Select( c => userCharacter( c ) ).ToArray( );
			result[ "assetProduceInfo" ] = characters.Keys.Where( produces ).ToDictionary( c => c.ToString( ) , c => produceInfo( c ) );
			return result;
		}
		#endregion

		#region characters
		public void addCharacter( int character , int n ) {
			int[] c;
			if ( characters.TryGetValue( character , out c ) ) {
				c[ 1 ] += n;
			}
			else {
				characters[ character ] = new int[] { 1 , n };
			}
		}

		public object userCharacter( int character , int addamount = 0 ) {
			int[] c;
			characters.TryGetValue( character , out c );
			return new {
				character = character,
				level = null == c ? 1 : c[ 0 ],
				amount = null == c ? 0 : c[ 1 ],
				addamount = addamount,
			};
		}

		/// <summary>
		/// Pieces of the character needed for its next level: level + 1 (-1 at the top level 5).
		/// </summary>
		public int nextLevelRequire( int character ) {
			int[] c;
			if ( !characters.TryGetValue( character , out c ) || 5 <= c[ 0 ] ) {
				return -1;
			}
			return c[ 0 ] + 1;
		}

		public int nextLevelCoin( int character ) {
			int[] c;
			if ( !characters.TryGetValue( character , out c ) || 5 <= c[ 0 ] ) {
				return -1;
			}
			return c[ 0 ] * 1000;
		}

		/// <summary>
		/// The characters whose skill (SK016) makes coins, once a day.
		/// </summary>
		public static bool produces( int character ) {
			return 0 == character % 6;
		}

		/// <summary>
		/// Today's coins are ready from the start of the day until they are taken; then the next are due at midnight.
		/// </summary>
		public object produceInfo( int character ) {
			long midnight = new DateTimeOffset( DateTime.UtcNow.Date ).ToUnixTimeMilliseconds( );
			bool taken = rewarded.Contains( "produce:" + character + "@" + today( ) );
			return new {
				beginDtm = taken ? now( ) : midnight - 86400000L,
				endDtm = taken ? midnight + 86400000L : midnight,
				rewards = shape( new[] { new Goods( COIN , 100 * characters[ character ][ 0 ] ) } ),
			};
		}

		public float skillFactor( int character ) {
			int[] c;
			return characters.TryGetValue( character , out c ) ? 1f + 0.1f * ( c[ 0 ] - 1 ) : 1f;
		}

		public Dictionary<string , object> characterTables( Dictionary<string , object> result ) {
			Dictionary<string , object> metas = new Dictionary<string , object>( );
			Dictionary<string , int> requires = new Dictionary<string , int>( );
			Dictionary<string , int> coins = new Dictionary<string , int>( );
			Dictionary<string , float> factors = new Dictionary<string , float>( );
			for ( int ch = 1 ; ch <= 30 ; ++ch ) {
				string key = ch.ToString( );
				metas[ key ] = new {
					grade = 1 + ( ch - 1 ) / 6,
					startMillis = 0,
					endMillis = 0,
					skills = new[] { new { skill = produces( ch ) ? "SK016" : new[] { "SK_COIN" , "SK_SCORE" , "SK_HINT" }[ ch % 3 ] , baseFactor = 1f , levelFactor = 0.1f } },
				};
				requires[ key ] = nextLevelRequire( ch );
				coins[ key ] = nextLevelCoin( ch );
				factors[ key ] = skillFactor( ch );
			}
			result[ "characterMetas" ] = metas;
			result[ "characterNextLevelRequires" ] = requires;
			result[ "nextLevelCoinRequires" ] = coins;
			result[ "characterSkillFactor" ] = factors;
			return result;
		}
		#endregion

		#region posts
		public Post addPost( int postType , string senderMid , string title , string content , params Goods[] attachments ) {
			Post p = new Post( );
			p.postId = next( "P" );
			p.postType = postType;
			p.reason = postType;
			p.senderMid = senderMid;
			p.title = title;
			p.content = content;
			p.sendDtm = now( );
			p.attachments.AddRange( attachments );
			posts.Add( p );
			return p;
		}
		#endregion

		#region friends
		public Friend anyUser( string mid ) {
			return friends.Concat( requested ).Concat( users ).FirstOrDefault( f => f.mid == mid );
		}

		public object gameFriend( Friend f ) {
			if ( null == f ) {
				return new { mid = mid , displayName = displayName , showProfile = true , pictureUrl = "" , statusMessage = "" ,
					userCharacter = userCharacter( activeCharacter ) , activeStage = Math.Min( maxClearedStage + 1 , MAX_STAGE ) , star = star ,
					score = stages.Values.Sum( s => s.score ) , leagueGrade = leagueGrade , lastAttendedAt = now( ) };
			}
			bool isFriend = friends.Contains( f );
			return new {
				mid = f.mid,
				showProfile = true,
				displayName = f.displayName,
				pictureUrl = "",
				statusMessage = "",
				lastAttendedAt = now( ) - 3600000L,
				userCharacter = new { character = f.character , level = 1 + f.activeStage / 10 , amount = 1 , addamount = 0 },
				activeStage = f.activeStage,
				star = f.activeStage * 2,
				score = f.score,
				leagueGrade = f.leagueGrade,
				popularity = f.likes,
				enableHeartSend = isFriend && f.heartSentDay != today( ),
				enableHeartRequest = isFriend,
				invited = invited.Contains( f.mid ),
			};
		}

		public object senderProfile( string senderMid ) {
			Friend f = anyUser( senderMid );
			return new {
				mid = null == f ? "" : f.mid,
				showProfile = null != f,
				displayName = null == f ? "GM" : f.displayName,
				pictureUrl = "",
				statusMessage = "",
			};
		}
		#endregion

		#region stages
		/// <summary>
		/// The play map of a stage, the same every time for the same stage: 13 rows of 11 cells, 0 empty,
		/// 1 a tile to pair (an even count), in a block that grows with the stage.
		/// </summary>
		public object playMap( int stageNum , bool matchStage = false , bool cooperation = false ) {
			int step = Math.Min( ( ( stageNum - 1 ) % 1000 ) / 5 , 4 );
			int rows = 6 + step;
			int cols = 6 + step / 2 * 2;
			int top = ( 13 - rows ) / 2;
			int left = ( 11 - cols ) / 2;
			int[][] blocks = new int[ 13 ][];
			for ( int r = 0 ; r < 13 ; ++r ) {
				blocks[ r ] = new int[ 11 ];
				for ( int c = 0 ; c < 11 ; ++c ) {
					if ( top <= r && r < top + rows && left <= c && c < left + cols ) {
						blocks[ r ][ c ] = 1;
					}
				}
			}
			int pairs = this.pairs( stageNum );
			int timeLimit = 60 + rows * cols;
			return new {
				stageNum = stageNum,
				worldNum = ( ( stageNum - 1 ) % 10000 ) / STAGES_PER_WORLD + 1,
				blocks = blocks,
				pairs = pairs,
				easyPairs = Math.Max( 4 , pairs - 4 ),
				timeLimit = timeLimit,
				twoStarTimeLimit = timeLimit * 2 / 3,
				threeStarTimeLimit = timeLimit / 3,
				turnLimit = 0,
				matchRemovableBlocks = rows * cols,
				matchStage = matchStage,
				cooperation = cooperation,
				beginner = stageNum <= 3,
			};
		}

		public int pairs( int stageNum ) {
			return Math.Min( 8 + stageNum % 1000 , 24 );
		}

		/// <summary>
		/// Every tenth story stage that is no boss stage is played as a match with another player
		/// (or an NPC rival when nobody joins).
		/// </summary>
		public static bool matchStage( int stageNum ) {
			return stageNum < 10000 && 0 == stageNum % 10 && !bossStage( stageNum );
		}

		/// <summary>
		/// The last stage of each story world is a boss stage.
		/// </summary>
		public static bool bossStage( int stageNum ) {
			return stageNum < 10000 && 0 == stageNum % STAGES_PER_WORLD;
		}

		/// <summary>
		/// A boss stage: the boss of the world (the two bosses take turns), its hit points (ten a pair of the
		/// first board) and its attacks, each on its own timer, and the boards it is fought on.
		/// </summary>
		public object bossPlayMap( int stageNum ) {
			int world = stageNum / STAGES_PER_WORLD;
			int limit = timeLimit( stageNum );
			return new {
				stageNum = stageNum,
				stageInfos = new[] { playMap( stageNum ) },
				bossMetas = new[] { new {
					boss = 0 == world % 2 ? "PANGPANG" : "SERA",
					name = "BOSS_" + world,
					hp = pairs( stageNum ) * 10,
					skills = new[] {
						new { bossSkill = "INK_ATTACK" , skillInterval = 10 },
						new { bossSkill = "FREEZE_ATTACK" , skillInterval = 15 },
					},
				} },
				timeLimit = limit,
				twoStarTimeLimit = limit * 2 / 3,
				threeStarTimeLimit = limit / 3,
				cooperation = false,
			};
		}

		public int timeLimit( int stageNum ) {
			int step = Math.Min( ( ( stageNum - 1 ) % 1000 ) / 5 , 4 );
			return 60 + ( 6 + step ) * ( 6 + step / 2 * 2 );
		}

		public object ranking( int rank , Friend f , int score , int grade ) {
			object friend = gameFriend( f );
			return new {
				rank = rank,
				score = score,
				mid = null == f ? mid : f.mid,
				displayName = null == f ? displayName : f.displayName,
				pictureUrl = "",
				character = null == f ? activeCharacter : f.character,
				clearGrade = grade,
				leagueGrade = null == f ? leagueGrade : f.leagueGrade,
				mine = null == f,
				gameFriend = friend,
			};
		}

		/// <summary>
		/// The user and the friends who reached the stage, best score first.
		/// </summary>
		public object[] stageRankings( int stageNum ) {
			List<Tuple<Friend , int , int>> list = new List<Tuple<Friend , int , int>>( );
			StageRecord mine;
			if ( stages.TryGetValue( stageNum , out mine ) && 0 < mine.score ) {
				list.Add( Tuple.Create( ( Friend )null , mine.score , mine.grade ) );
			}
			foreach ( Friend f in friends ) {
				if ( stageNum < f.activeStage ) {
					list.Add( Tuple.Create( f , 1000 + ( f.score + stageNum * 37 ) % 9000 , 1 + ( f.activeStage + stageNum ) % 3 ) );
				}
			}
			list.Sort( ( a , b ) => b.Item2.CompareTo( a.Item2 ) );
			return list.Select( ( t , i ) => ranking( i + 1 , t.Item1 , t.Item2 , t.Item3 ) ).ToArray( );
		}
		#endregion
	}
}
