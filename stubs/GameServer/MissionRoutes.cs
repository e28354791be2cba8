// Part of the stand-in for the game's server: achievements, daily quests, treasure boxes, coupons and
// the character routes. Progress is read from what the other routes counted (State.counters).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public partial class Server {
		private const int ALL_CLEAR = 100;

		// Daily quests (table/daily.csv): the counter that advances them, the goal, the reward.
		private static readonly object[][] _dailies = {
			new object[] { 1 , "play" , 3 , new Goods( State.COIN , 300 ) },
			new object[] { 2 , "heartSend" , 5 , new Goods( State.HEART , 1 ) },
			new object[] { 3 , "match" , 1 , new Goods( State.COIN , 500 ) },
		};
		private static readonly Goods _dailyAllClear = new Goods( State.DIAMOND , 5 );

		// Achievements (table/achieve.csv): the goals of each level and the reward of a level.
		private static readonly int[][] _achieveSteps = {
			new[] { 1 , 5 , 10 , 15 , 30 , 45 , 60 , 90 , 120 , 150 },
			new[] { 3 , 10 , 30 , 60 , 100 , 200 , 300 , 450 },
			new[] { 1 , 3 , 5 , 10 , 20 , 30 },
		};
		private static readonly Goods[] _achieveRewards = { new Goods( State.COIN , 500 ) , new Goods( State.DIAMOND , 3 ) , new Goods( State.COIN , 1000 ) };
		private static readonly int[] _achieveTotalSteps = { 3 , 6 , 10 , 15 };

		private static readonly string[] _boxes = { "NONE" , "GOLD" , "SILVER" , "BRONZE" };
		private static readonly int[] _boxKeys = { 0 , 10 , 5 , 2 };

		private static readonly Dictionary<string , int[]> _collections = new Dictionary<string , int[]> {
			{ "COLLECTION1" , new[] { 1 , 2 , 3 } },
			{ "COLLECTION2" , new[] { 4 , 5 , 6 } },
			{ "COLLECTION3" , new[] { 7 , 8 , 9 , 10 } },
			{ "COLLECTION4" , new[] { 11 , 12 , 13 , 14 , 15 } },
		};

		private void _addMissionRoutes( ) {
			on( "dailyquest/list" , req => _missions( ) );
			on( "achieve/list" , req => _missions( ) );

			on( "dailyquest/reward" , req => {
				int type = req.num( "dailyQuestTypeCode" );
				if ( ALL_CLEAR == type ) {
					if ( !_dailyAllClearReady( ) ) {
						throw new ApiError( ErrorCode.NO_DAILY_MISSION_REWARD_EXISTS );
					}
					state.rewarded.Add( "daily:all@" + State.today( ) );
					state.add( _dailyAllClear.goodsType , _dailyAllClear.amount );
				}
				else {
					object[] q = _dailies.FirstOrDefault( d => ( int )d[ 0 ] == type );
					if ( null == q ) {
						throw new ApiError( ErrorCode.INVALID_DAILY_QUEST );
					}
					if ( !_dailyReady( q ) ) {
						throw new ApiError( ErrorCode.NO_DAILY_MISSION_REWARD_EXISTS );
					}
					state.rewarded.Add( "daily:" + type + "@" + State.today( ) );
					Goods g = ( Goods )q[ 3 ];
					state.add( g.goodsType , g.amount );
				}
				return _missions( );
			} );

			on( "achieve/reward" , req => {
				int type = req.num( "achieveTypeCode" );
				List<Goods> got = new List<Goods>( );
				if ( ALL_CLEAR == type ) {
					int last = state.total( "achieveTotal" );
					int step = _achieveTotalSteps.FirstOrDefault( s => last < s );
					if ( 0 == step || _achieveLevels( ) < step ) {
						throw new ApiError( ErrorCode.NO_REWARD_EXISTS );
					}
					state.counters[ "achieveTotal" ] = step;
					got.Add( new Goods( State.DIAMOND , step ) );
				}
				else {
					if ( type < 1 || _achieveSteps.Length < type ) {
						throw new ApiError( ErrorCode.INVALID_ACHIEVEMENT );
					}
					if ( !_achieveReady( type ) ) {
						throw new ApiError( ErrorCode.NO_REWARD_EXISTS );
					}
					state.counters[ "achieve:" + type ] = state.total( "achieve:" + type ) + 1;
					got.Add( _achieveRewards[ type - 1 ] );
				}
				foreach ( Goods g in got ) {
					state.add( g.goodsType , g.amount );
				}
				Dictionary<string , object> result = _missions( );
				result[ "achieveRewarded" ] = state.shape( got );
				return result;
			} );

			on( "treasure/list" , req => new {
				treasureBoxInfo = new { oneRequiredKeys = _boxKeys[ 3 ] , twoRequiredKeys = _boxKeys[ 2 ] , threeRequiredKeys = _boxKeys[ 1 ] },
			} );

			on( "treasure/reward" , req => {
				int box = Array.IndexOf( _boxes , req.str( "treasureBoxType" ) );
				if ( box <= 0 ) {
					throw new ApiError( ErrorCode.HAVE_NO_SUCH_TREASURE );
				}
				state.spend( State.TREASURE_KEY , _boxKeys[ box ] );
				Goods[] table = {
					new Goods( State.COIN , 500 * ( 4 - box ) ), new Goods( State.DIAMOND , 3 * ( 4 - box ) ), new Goods( "IT0001" , 4 - box ),
					new Goods( "CHARACTER_" + ( 12 + box * 3 ) , 1 ),
				};
				Goods prize = table[ state.random( 0 , table.Length ) ];
				state.add( prize.goodsType , prize.amount );
				// The prize window shows a character from its character field, when the prize names no goods.
				bool character = prize.goodsType.StartsWith( "CHARACTER_" );
				object reward = character ? new { amount = prize.amount , character = int.Parse( prize.goodsType.Substring( "CHARACTER_".Length ) ) } : state.prizes( new[] { prize } )[ 0 ];
				return state.withUser( new Dictionary<string , object> { { "treasureBoxReward" , reward } } );
			} );

			// A coupon's goods arrive as a post.
			on( "coupon/redeem" , req => {
				string code = ( req.str( "code" ) ?? "" ).Trim( ).ToUpperInvariant( );
				List<Goods> goods;
				if ( !state.coupons.TryGetValue( code , out goods ) ) {
					throw new ApiError( ErrorCode.COUPON_INVALID_STATUS );
				}
				if ( !state.usedCoupons.Add( code ) ) {
					throw new ApiError( ErrorCode.COUPON_USED );
				}
				state.addPost( 9 , null , "Coupon" , code , goods.ToArray( ) );
				return state.withUser( );
			} );

			on( "character/meta" , req => state.characterTables( new Dictionary<string , object>( ) ) );

			on( "character/grade/meta" , req => new {
				gradeMaterials = Enumerable.Range( 0 , 6 ).Select( g => new { requireGoods = new { goodsType = "IT700" + g , amount = 1 + g } } ).ToArray( ),
			} );

			on( "character/level/up" , req => {
				int ch = req.character( "character" );
				int[] c;
				if ( !state.characters.TryGetValue( ch , out c ) ) {
					throw new ApiError( ErrorCode.HAVE_NO_SUCH_PET );
				}
				int pieces = state.nextLevelRequire( ch );
				if ( pieces < 0 ) {
					throw new ApiError( ErrorCode.PET_ALREADY_MAX_LEVEL );
				}
				if ( c[ 1 ] < pieces ) {
					throw new ApiError( ErrorCode.LACK_OF_ITEM );
				}
				state.spend( State.COIN , state.nextLevelCoin( ch ) );
				c[ 1 ] -= pieces;
				c[ 0 ] += 1;
				return state.characterTables( state.withUser( new Dictionary<string , object> { { "levelUpCharacter" , state.userCharacter( ch ) } } ) );
			} );

			on( "character/change" , req => {
				string[] list = ( req.str( "characters" ) ?? "" ).Split( new[] { ',' } , StringSplitOptions.RemoveEmptyEntries ).Select( s => s.Trim( ) ).ToArray( );
				int[] chars = list.Select( s => s.StartsWith( "CHARACTER_" ) ? s.Substring( 10 ) : s ).Select( s => { int n; return int.TryParse( s , out n ) ? n : 0; } ).ToArray( );
				if ( 0 == chars.Length ) {
					throw new ApiError( ErrorCode.PARAMETER_MISSED );
				}
				if ( chars.Any( n => 0 != n && !state.characters.ContainsKey( n ) ) ) {
					throw new ApiError( ErrorCode.HAVE_NO_SUCH_PET );
				}
				if ( 0 != chars[ 0 ] ) {
					state.activeCharacter = chars[ 0 ];
				}
				state.equippedCharacters = list;
				return state.withUser( );
			} );

			on( "character/change2" , req => {
				int ch = req.character( "character" );
				if ( !state.characters.ContainsKey( ch ) ) {
					throw new ApiError( ErrorCode.HAVE_NO_SUCH_PET );
				}
				state.activeCharacter = ch;
				return state.withUser( );
			} );

			on( "character/collection/meta" , req => _collectionMeta( new Dictionary<string , object>( ) ) );

			on( "character/collection/reward" , req => {
				string key = req.str( "characterCollection" );
				int[] members;
				if ( null == key || !_collections.TryGetValue( key , out members ) ) {
					throw new ApiError( ErrorCode.PARAMETER_MISSED );
				}
				if ( members.Any( m => !state.characters.ContainsKey( m ) ) || !state.rewarded.Add( "collection:" + key ) ) {
					throw new ApiError( ErrorCode.NO_REWARD_EXISTS );
				}
				Goods g = _collectionReward( key );
				state.add( g.goodsType , g.amount );
				return _collectionMeta( state.withUser( new Dictionary<string , object> { { "characterCollectionRewarded" , state.shape( new[] { g } ) } } ) );
			} );

			// An owned character of a producing skill makes coins once a day, more at higher levels.
			on( "character/produce/reward" , req => {
				int ch = req.character( "character" );
				int[] c;
				if ( !state.characters.TryGetValue( ch , out c ) || !State.produces( ch ) ) {
					throw new ApiError( ErrorCode.HAVE_NO_SUCH_PRODUCE_SKILL );
				}
				if ( !state.rewarded.Add( "produce:" + ch + "@" + State.today( ) ) ) {
					throw new ApiError( ErrorCode.ASSET_PRODUCE_NOT_YET_COMPLETE );
				}
				Goods g = new Goods( State.COIN , 100 * c[ 0 ] );
				state.add( g.goodsType , g.amount );
				return state.withUser( new Dictionary<string , object> { { "produceGoods" , state.shape( new[] { g } ) } } );
			} );
		}

		private bool _dailyReady( object[] q ) {
			return ( int )q[ 2 ] <= state.count( ( string )q[ 1 ] ) && !_dailyRewarded( q );
		}

		private bool _dailyRewarded( object[] q ) {
			return state.rewarded.Contains( "daily:" + q[ 0 ] + "@" + State.today( ) );
		}

		private int _dailyRewardedCount( ) {
			return _dailies.Count( q => state.rewarded.Contains( "daily:" + q[ 0 ] + "@" + State.today( ) ) );
		}

		private bool _dailyAllClearReady( ) {
			return _dailies.Length == _dailyRewardedCount( ) && !state.rewarded.Contains( "daily:all@" + State.today( ) );
		}

		private int _achieveProgress( int type ) {
			switch ( type ) {
				case 1: return state.maxClearedStage;
				case 2: return state.star;
				case 3: return state.characters.Count;
			}
			return 0;
		}

		private int _achieveLevels( ) {
			return Enumerable.Range( 1 , _achieveSteps.Length ).Sum( t => state.total( "achieve:" + t ) );
		}

		private bool _achieveReady( int type ) {
			int level = state.total( "achieve:" + type );
			int[] steps = _achieveSteps[ type - 1 ];
			return level < steps.Length && steps[ level ] <= _achieveProgress( type );
		}

		/// <summary>
		/// Both lists, each ending in its all-clear entry (type 100), as the missions window reads them;
		/// a claimed entry's progress is -1.
		/// </summary>
		private Dictionary<string , object> _missions( ) {
			List<object> dailies = _dailies.Select( q => ( object )new {
				dailyQuestType = ( int )q[ 0 ],
				progress = _dailyRewarded( q ) ? -1 : Math.Min( state.count( ( string )q[ 1 ] ) , ( int )q[ 2 ] ),
				maxProgress = ( int )q[ 2 ],
				rewardExists = _dailyReady( q ),
				rewardGoodsType = ( ( Goods )q[ 3 ] ).goodsType,
				rewardAmount = ( ( Goods )q[ 3 ] ).amount,
			} ).ToList( );
			object allClear = new {
				dailyQuestType = ALL_CLEAR,
				progress = state.rewarded.Contains( "daily:all@" + State.today( ) ) ? -1 : _dailyRewardedCount( ),
				maxProgress = _dailies.Length,
				rewardExists = _dailyAllClearReady( ),
				rewardGoodsType = _dailyAllClear.goodsType,
				rewardAmount = _dailyAllClear.amount,
			};
			dailies.Add( allClear );

			List<object> achieves = Enumerable.Range( 1 , _achieveSteps.Length ).Select( t => {
				int[] steps = _achieveSteps[ t - 1 ];
				int level = Math.Min( state.total( "achieve:" + t ) , steps.Length - 1 );
				return ( object )new {
					achieveType = t,
					progress = steps.Length <= state.total( "achieve:" + t ) ? -1 : _achieveProgress( t ),
					maxProgress = steps[ level ],
					rewardExists = _achieveReady( t ),
					rewardGoodsType = _achieveRewards[ t - 1 ].goodsType,
					rewardAmount = _achieveRewards[ t - 1 ].amount,
				};
			} ).ToList( );
			int lastTotal = state.total( "achieveTotal" );
			int nextTotal = _achieveTotalSteps.FirstOrDefault( s => lastTotal < s );
			object achieveAllClear = new {
				achieveType = ALL_CLEAR,
				progress = 0 == nextTotal ? -1 : _achieveLevels( ),
				maxProgress = _achieveTotalSteps.Last( ),
				rewardExists = 0 != nextTotal && nextTotal <= _achieveLevels( ),
				rewardGoodsType = State.DIAMOND,
				rewardAmount = 0 == nextTotal ? 0 : nextTotal,
			};
			achieves.Add( achieveAllClear );

			long midnight = new DateTimeOffset( DateTime.UtcNow.Date.AddDays( 1 ) ).ToUnixTimeMilliseconds( );
			return state.withUser( new Dictionary<string , object> {
				{ "dailyQuests" , dailies.ToArray( ) },
				{ "dailyQuestAllClear" , allClear },
				{ "dailyQuestResetRemainSeconds" , ( midnight - State.now( ) ) / 1000 },
				{ "achieveList" , achieves.ToArray( ) },
				{ "achieveAllClear" , achieveAllClear },
				{ "achieveRewards" , _achieveTotalSteps.ToDictionary( s => s.ToString( ) , s => state.shape( new[] { new Goods( State.DIAMOND , s ) } ) ) },
				{ "lastRewardedAchieveProgress" , lastTotal },
			} );
		}

		/// <summary>
		/// The user's record in the result marks a daily quest's and an achievement's reward that is
		/// ready to take, as the missions window's lists show them.
		/// </summary>
		private void _addMissionBadges( Dictionary<string , object> result ) {
			JToken missions = Json.from( _missions( ) );
			JObject user = ( JObject )Json.from( result[ "user" ] );
			user[ "hasNewDailyQuestReward" ] = missions[ "dailyQuests" ].Any( q => ( bool )q[ "rewardExists" ] );
			user[ "hasNewAchievementReward" ] = missions[ "achieveList" ].Any( q => ( bool )q[ "rewardExists" ] );
			result[ "user" ] = user;
		}

		private static Goods _collectionReward( string key ) {
			return new Goods( State.DIAMOND , 5 * _collections[ key ].Length );
		}

		private Dictionary<string , object> _collectionMeta( Dictionary<string , object> result ) {
			result[ "characterCollectionMetas" ] = _collections;
			result[ "characterCollectionRewards" ] = _collections.Keys.ToDictionary( k => k , k => state.shape( new[] { _collectionReward( k ) } ) );
			// Claimed collections go without their "COLLECTION" prefix ("COLLECTION3" → "3"), as the window compares them.
			result[ "rewardedCharacterCollections" ] = state.rewarded.Where( r => r.StartsWith( "collection:COLLECTION" ) ).Select( r => r.Substring( 21 ) ).ToArray( );
			return result;
		}
	}
}
