// Part of the stand-in for the game's server: the user, world and game routes.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public partial class Server {
		private const string BOOSTER = "IT1005";

		private void _addUserRoutes( ) {
			on( "service/heart" , req => state.withUser( ) );

			on( "user/completeTutorial" , req => {
				if ( !req.has( "tutorial" ) ) {
					throw new ApiError( ErrorCode.PARAMETER_MISSED );
				}
				state.tutorials.Add( req.str( "tutorial" ) );
				return new { clearTutorials = state.tutorials.ToArray( ) };
			} );

			on( "user/profile/put" , req => {
				if ( string.IsNullOrEmpty( req.str( "name" ) ) ) {
					throw new ApiError( ErrorCode.INVALID_PROFILE_PARAM );
				}
				int count = null == state.profile ? 0 : ( int )state.profile[ "profileCount" ];
				state.profile = new Dictionary<string , object> {
					{ "name" , req.str( "name" ) },
					{ "birth" , req.str( "birth" , "" ) },
					{ "male" , req.flag( "male" ) },
					{ "lunar" , req.flag( "lunar" ) },
					{ "profileCount" , count + 1 },
				};
				return state.withUser( new Dictionary<string , object> { { "userProfile" , state.profile } } );
			} );

			on( "user/ad/view" , req => new {
				adReward = _adReward( req ),
				adMaxCount = 5,
				adTodayCount = state.count( "ad" ),
			} );

			on( "user/ad/reward" , req => {
				if ( 5 <= state.count( "ad" ) ) {
					throw new ApiError( ErrorCode.NO_REWARD_EXISTS );
				}
				Goods reward = _adReward( req );
				state.add( reward.goodsType , reward.amount );
				state.countUp( "ad" );
				return state.withUser( new Dictionary<string , object> {
					{ "adReward" , new { goodsType = reward.goodsType , amount = reward.amount } },
					{ "adMaxCount" , 5 },
					{ "adTodayCount" , state.count( "ad" ) },
				} );
			} );

			on( "help/save" , req => {
				if ( string.IsNullOrEmpty( req.str( "message" ) ) && 0 == req.num( "rating" ) ) {
					throw new ApiError( ErrorCode.PARAMETER_MISSED );
				}
				state.countUp( "help" );
				return new { };
			} );

			on( "withdraw" , req => {
				state = new State( );
				return new { };
			} );

			on( "world/stages" , req => new {
				availableMaxStage = State.MAX_STAGE,
				clearGrades = state.clearGrades( ),
				stageClearRewards = _stageClearRewards( ),
				user = state.user( ),
			} );

			on( "world/stageDetail" , req => {
				int stageNum = _stage( req );
				StageRecord record;
				state.stages.TryGetValue( stageNum , out record );
				object[] rankings = state.stageRankings( stageNum );
				// A boss stage comes as its boss map alone; the puzzle takes a stage with a play map for a normal one.
				bool boss = State.bossStage( stageNum );
				return state.withUser( new Dictionary<string , object> {
					{ "playMap" , boss ? null : state.playMap( stageNum , State.matchStage( stageNum ) ) },
					{ "bossPlayMap" , boss ? state.bossPlayMap( stageNum ) : null },
					{ "stageStatus" , new {
						clearGrade = null == record ? 0 : record.grade,
						top3Rankings = rankings.Take( 3 ).ToArray( ),
						friendRankings = rankings,
						myRanking = state.ranking( 0 , null , null == record ? 0 : record.score , null == record ? 0 : record.grade ),
					} },
				} );
			} );

			on( "world/quest" , req => new { questWorld = _questWorld( ) , friendsLocations = _questFriends( ) } );

			on( "world/reward/bingo/view" , req => new {
				bingoEntranceCoin = COMPETITION_COIN,
				bingoRewards = new[] {
					new { rangeMin = 1 , rangeMax = 1 , rewards = new[] { new { goodsType = State.DIAMOND , amount = 5 } } },
					new { rangeMin = 2 , rangeMax = 2 , rewards = new[] { new { goodsType = State.COIN , amount = 1000 } } },
					new { rangeMin = 3 , rangeMax = 4 , rewards = new[] { new { goodsType = State.COIN , amount = 300 } } },
				},
			} );

			on( "game/start" , req => {
				int stageNum = _stage( req );
				List<Goods> used = req.goods( "usedGoods" );
				state.spend( State.HEART , 1 );
				try {
					state.spendUsed( used );
				}
				catch ( ApiError ) {
					state.add( State.HEART , 1 );
					throw;
				}
				string gameKey = state.next( "G" );
				state.games[ gameKey ] = stageNum;
				state.countUp( "play" );
				// Every third game may win a treasure box key on a clear.
				bool key = 0 == state.total( "play" ) % 3;
				if ( key ) {
					state.rewarded.Add( "key:" + gameKey );
				}
				// The score booster taken for this game adds its bonus at the save.
				if ( used.Any( g => BOOSTER == g.goodsType && 0 < g.amount ) ) {
					state.rewarded.Add( "booster:" + gameKey );
				}
				// The puzzle reads the active character's skill from the metas, and its time-extend offer the
				// prices of the extensions that game/extend/second charges.
				return state.characterTables( state.withUser( new Dictionary<string , object> {
					{ "gameStartResult" , new { gameKey = gameKey , treasureBoxKey = key , timeFreezeSeconds = 0 , characterBlockExp = 0 } },
					{ "stageInfo" , state.playMap( stageNum ) },
					{ "productsMap" , new { TIME_EXTENDER = new[] { _extender( "IT3002" , 5 ) , _extender( "IT3004" , 10 ) } } },
				} ) );
			} );

			on( "game/save" , req => _gameSave( req ) );

			on( "game/extend/second" , req => {
				bool twenty = "20" == req.str( "type" );
				_extend( twenty ? "IT3003" : "IT3001" , twenty ? "IT3004" : "IT3002" , twenty ? 10 : 5 );
				return state.withUser( );
			} );

			on( "game/extend/turn" , req => {
				bool twenty = "20" == req.str( "type" );
				_extend( twenty ? "IT3007" : "IT3005" , twenty ? "IT3008" : "IT3006" , twenty ? 10 : 5 );
				return state.withUser( );
			} );
		}

		/// <summary>
		/// A story stage may be played up to the one after the last cleared; quest stages (10001-14000) always.
		/// </summary>
		private int _stage( Req req ) {
			int stageNum = req.num( "stageNum" );
			bool quest = 10000 < stageNum && stageNum < 14001;
			if ( stageNum <= 0 || ( !quest && ( State.MAX_STAGE < stageNum || state.maxClearedStage + 1 < stageNum ) ) ) {
				throw new ApiError( ErrorCode.UNAVAILABLE_STAGE );
			}
			return stageNum;
		}

		/// <summary>
		/// The coupon when owned, else a bought extension when owned, else diamonds.
		/// </summary>
		private void _extend( string coupon , string bought , int diamonds ) {
			if ( 0 < state.amount( coupon ) ) {
				state.spend( coupon , 1 );
			}
			else if ( 0 < state.amount( bought ) ) {
				state.spend( bought , 1 );
			}
			else {
				state.spend( State.DIAMOND , diamonds );
			}
		}

		private object _extender( string goodsType , int diamonds ) {
			return new {
				productId = goodsType , name = goodsType , goodsType = goodsType , amount = 1 ,
				purchaseMethod = State.BY_DIAMOND , price = diamonds , discountedPrice = diamonds , currency = "DIAMOND" ,
			};
		}

		private Goods _adReward( Req req ) {
			switch ( req.str( "adRequest" , "SEQUENCE" ) ) {
				case "HEART":
				case "1":
					return new Goods( State.HEART , 1 );
				case "DOBULE_COIN":
				case "2":
					return new Goods( State.COIN , Math.Max( req.num( "coinAmount" ) , 100 ) );
				case "TIME_EXTEND":
				case "3":
					return new Goods( "IT3001" , 1 );
			}
			return new Goods( State.COIN , 100 );
		}

		/// <summary>
		/// Scores the game from what the client counted, stores the stage record and pays the clear coins.
		/// A co-op save (matchTypeCode 3) carries the match key as its game key.
		/// </summary>
		private object _gameSave( Req req ) {
			string gameKey = req.str( "gamekey" );
			int stageNum;
			if ( null != gameKey && state.games.TryGetValue( gameKey , out stageNum ) ) {
				state.games.Remove( gameKey );
			}
			else if ( null != gameKey && state.matches.ContainsKey( gameKey ) && !state.matches[ gameKey ].saved ) {
				state.matches[ gameKey ].saved = true;
				stageNum = 0 < req.num( "stageNum" ) ? req.num( "stageNum" ) : state.matches[ gameKey ].stageNum;
			}
			else {
				throw new ApiError( ErrorCode.NO_SUCH_GAMEKEY_EXISTS );
			}
			state.spendPlayed( req.goods( "usedGoods" ) );

			bool cleared = req.flag( "cleared" ) && !req.flag( "aborted" );
			int timeLimit = state.timeLimit( stageNum );
			int remain = Math.Max( 0 , Math.Min( timeLimit , req.num( "remainSeconds" ) ) );
			int clearTime = timeLimit - remain;
			int score = req.num( "clearedBlockPairCount" ) * 100 + req.num( "fiveComboCount" ) * 500 + req.num( "tenComboCount" ) * 1000
				+ req.num( "goldBlockCount" ) * 200 + ( cleared ? remain * 50 : 0 );
			int grade = !cleared ? 0 : clearTime <= timeLimit / 3 ? 3 : clearTime <= timeLimit * 2 / 3 ? 2 : 1;
			// The booster's value in the item table is its bonus in percent of the score.
			int boosterScore = state.rewarded.Remove( "booster:" + gameKey ) && req.flag( "boosterItemUsed" ) ? score * _itemValue( BOOSTER ) / 100 : 0;
			score += boosterScore;
			bool wasTopRanker = _topRanker( stageNum );

			StageRecord record;
			state.stages.TryGetValue( stageNum , out record );
			bool firstClear = cleared && ( null == record || 0 == record.grade );
			int clearCoin = cleared ? 100 + ( stageNum % 1000 ) * 10 : 0;
			int gradeCoin = grade * 50;
			List<Goods> worldRewards = new List<Goods>( );
			object treasure = null;
			object stageClearReward = null;
			object questReward = null;
			if ( cleared ) {
				if ( null == record ) {
					record = new StageRecord( );
					state.stages[ stageNum ] = record;
				}
				record.grade = Math.Max( record.grade , grade );
				record.score = Math.Max( record.score , score );
				state.add( State.COIN , clearCoin + gradeCoin );
				if ( firstClear && stageNum < 10000 && 0 == stageNum % State.STAGES_PER_WORLD ) {
					worldRewards.Add( _worldClearReward );
					state.add( _worldClearReward.goodsType , _worldClearReward.amount );
				}
				state.countUp( "clear" );
				_questRewards( stageNum , firstClear , out stageClearReward , out questReward );
				if ( state.rewarded.Remove( "key:" + gameKey ) && req.flag( "treasureBoxKey" ) ) {
					treasure = new { goodsType = State.TREASURE_KEY , amount = 1 };
					state.add( State.TREASURE_KEY , 1 );
				}
			}

			// Heading the stage's ranking over the friends for the first time wins a prize.
			Goods topRankPrize = !wasTopRanker && _topRanker( stageNum ) ? new Goods( State.DIAMOND , 1 ) : null;
			if ( null != topRankPrize ) {
				state.add( topRankPrize.goodsType , topRankPrize.amount );
			}

			object[] rankings = state.stageRankings( stageNum );
			object mine = state.ranking( 0 , null , null == record ? score : record.score , null == record ? 0 : record.grade );
			return state.withUser( new Dictionary<string , object> {
				{ "gameResult" , new {
					cleared = cleared,
					score = score,
					characterScore = 0,
					clearCoin = clearCoin,
					clearGradeCoin = gradeCoin,
					characterCoin = 0,
					clearGrade = grade,
					firstClear = firstClear,
					worldClearRewards = state.prizes( worldRewards ),
					bestRanking = mine,
					myRanking = mine,
					friendRankings = rankings,
					beforeLevelUpCharacters = new object[ 0 ],
					activeCharacter = state.userCharacter( state.activeCharacter ),
					lastBonusCoin = 0,
					boosterScore = boosterScore,
					becameTopRanker = null != topRankPrize,
					topRankPrize = null == topRankPrize ? null : state.prizes( new[] { topRankPrize } )[ 0 ],
					treasureRandomBox = treasure,
					stageClearReward = stageClearReward,
					questReward = questReward,
					crmItem = _crmOffer( cleared , stageNum ),
				} },
				{ "clearGrades" , state.clearGrades( ) },
			} );
		}

		/// <summary>
		/// Whether the user heads the stage's ranking, ahead of every friend in it.
		/// </summary>
		private bool _topRanker( int stageNum ) {
			JArray rankings = JArray.FromObject( state.stageRankings( stageNum ) );
			return 1 < rankings.Count && ( bool )rankings[ 0 ][ "mine" ] && ( int )rankings[ 0 ][ "score" ] > ( int )rankings[ 1 ][ "score" ];
		}

		/// <summary>
		/// The value of an item in the game's item table (table/item.csv), 0 when it is not there.
		/// </summary>
		private static int _itemValue( string code ) {
			Func<string , string> row = State.rows( "item" ).FirstOrDefault( cell => code == cell( "code" ) );
			int value;
			return null != row && int.TryParse( row( "value" ) , out value ) ? value : 0;
		}
	}
}
